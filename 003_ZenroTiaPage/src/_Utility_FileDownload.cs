/*
 * Streams a stored document as an attachment when the requester may read the blog entry it belongs
 * to. A logged-in user is checked as themselves. Anyone else must pass user and a 32-character md5
 * equal to Common.Sign of "id.user!" plus their remote address, and is then treated as that user.
 * Any failed check ends with an empty response.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using SWB = ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_FileDownload : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Clear();
            Response.Buffer = true;

            int intId = 0;
            if (Request["id"] != null)
                intId = int.Parse(Request["id"].ToString());
            int intUser = 0;
            if (Request["user"] != null)
                intUser = int.Parse(Request["user"].ToString());
            string strMd5 = "";
            if (Request["md5"] != null)
                strMd5 = Request["md5"].ToString();

            SWB.UserInfo oUser = SWB.Users.Browse;
            if (!oUser.IsLogin)
            {
                if (intUser == 0)
                    return;
                if (strMd5.Length != 32)
                    return;
                // For id 15 and user 7 the signed text is 15.7! followed by the caller's remote
                // address, so a link works only for that document, user and address.
                if (String.Compare(strMd5, Common.Sign(intId + "." + intUser + "!" + Me.remoteIP)) != 0)
                    return;

                oUser = SWB.Users.Find(intUser);
            }
            

            List<SWB.DocumentInfo> items = SWB.XDocuments.Entity.Query("WHERE ID=" + intId, "");
            if (items.Count > 0)
            {
                SWB.DocumentInfo oDoc = items[0];
                SWB.BlogInfo oBlog = SWB.XBlogs.Load(oDoc.idInfo);
                SWB.UserInfo oWriter = SWB.Users.Find(oUser.id);
                if (SWB.XBlogs.CanRead(oUser.id, oWriter.idDepartment, oBlog))
                {
                    this.Response.ContentType = "application/octet-stream";
                    // The download name comes from cThumbUrl while the bytes are loaded from
                    // cImageUrl and dCreate; only IE gets the name UTF-8 URL-encoded.
                    string strFilenam = oDoc.cThumbUrl;
                    HttpBrowserCapabilities host = Request.Browser;
                    if (host.Browser == "IE")
                    {
                        strFilenam = HttpUtility.UrlEncode(strFilenam, Encoding.UTF8);
                    }
                    Response.AddHeader("content-disposition", "attachment;filename=" + strFilenam);

                    byte[] data = SWB.XContent.LoadBinary(oDoc.cImageUrl, oDoc.dCreate);
                    if (data != null)
                    {
                        Response.BinaryWrite(data);
                        Response.Flush();
                    }

                    // End runs even when no data was loaded, giving an empty attachment.
                    Response.End();
                }
            }
        }
    }
}
