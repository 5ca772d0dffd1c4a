/*
 * Manages the list of shared directories kept in XConfig, for administrators or for requests
 * coming from the server's own host. With no opr, an existing server directory is normalised and
 * added if it is not already listed. With opr "del", a URL-encrypted path is decoded, removed if
 * the directory exists, and the browser is redirected. With opr "qry", the application-level
 * template directory is written back.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_PathPrc : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                Response.Write("NOT LOGIN!");
                return;
            }

            bool bLan = false;
            // A request whose remote IP equals the host name counts as local and skips the admin
            // check below.
            if (Me.Hostname == Me.remoteIP)
                bLan = true;
            if (!bLan && !browse.IsAdmin)
            {
                Response.Write("NOT ADMIN! ");
                return;
            }

            string path = "";
            if (Request["path"] != null)
                path = Request["path"].ToString();

            string opr = "";
            if (Request["opr"] != null)
                opr = Request["opr"].ToString().ToLower();

            // opr is lower-cased, so "DEL" and "del" behave the same; a value other than del or
            // qry writes nothing.
            if (opr.Length == 0)
            {
                if (Directory.Exists(path))
                {
                    // The path is normalised before the lookup so that "D:\Docs" and "D:/Docs/"
                    // are both stored as "D:/Docs/". The existence check comes first, so only real
                    // directories are added.
                    path = path.Replace("\\", "/");
                    if (!path.EndsWith("/"))
                        path += "/";

                    if( ! XConfig.ShareExists( path ) )
                        XConfig.ShareAppend(path);
                }
                else 
                { 
                    Response.Write("INVALID DIRECTORY! "); 
                    return; 
                }
            }
            else
            {
                if (opr == "del")
                {
                    // The delete path arrives URL-encrypted, is decoded with XString.UrlDecrypt,
                    // and is not normalised, unlike the add branch.
                    path = XString.UrlDecrypt(path);
                    if (Directory.Exists(path))
                        XConfig.ShareRemove(path);

                    Response.Redirect("/Computer/Browse.aspx");
                }
                else if (opr == "qry")
                {
                    // When the application value is unset, a single space is written instead of an
                    // empty body.
                    if (Application["template_directory"] != null ) 
                        Response.Write (Application["template_directory"]); 

                    else 
                        Response.Write(" ");
                }
            }
        }
    }
}
