/*
 * Sends a file from the server's disk as a download to signed-in users. The "file" value is turned
 * into a path by XString.UrlDecrypt, and the part after the last '/' becomes the attachment name,
 * URL-encoded as UTF-8 for IE. Read failures are swallowed, so the response then carries the
 * headers with no body.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
//
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_FileShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Clear();
            Response.Buffer = true;

            string iFileName = "";
            if (Request["file"] != null)
            {
                iFileName = XString.UrlDecrypt(Request["file"].ToString());
            }

            //(1)登录用户可以下载
            UserInfo iUser = Users.Browse;
            if (!iUser.IsLogin)
            {
                // Returning here skips Response.End, leaving the cleared, empty buffered response.
                return;
            }

            // "docs/a/report.doc" gives "report.doc". A path with no '/' gives -1 + 1 = 0, so the
            // whole string is used.
            string iItemFile = iFileName.Substring(iFileName.LastIndexOf("/") + 1);
            
            //(2)IE下中文文件名用URLencode
            System.Web.HttpBrowserCapabilities iBrowser = Request.Browser;
            if (iBrowser.Browser == "IE")
            {
                iItemFile = HttpUtility.UrlEncode(iItemFile, System.Text.Encoding.UTF8);
            }

            Response.ContentType = "application/octet-stream";
            Response.AddHeader("content-disposition", "attachment;filename=" + iItemFile);

            try
            {
                byte[] iFile = File.ReadAllBytes(iFileName);
                Response.BinaryWrite(iFile);
                Response.Flush(); 
            }
            catch (Exception)
            { 
            }

            Response.End();
        }
    }
}
