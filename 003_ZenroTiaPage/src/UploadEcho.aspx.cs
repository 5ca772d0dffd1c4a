/*
 * Writes the logged-in visitor's attachment count from Attachments.My as plain text, or "0" for
 * visitors who are not logged in.
 */
using System;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_UploadEcho : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if(!browse.IsLogin) {
                Response.Write("0");
                return;
            }
            BlogWriter blogwriter = Attachments.My(browse.id);
            Response.Write(blogwriter.files.Count + "");
        }
    }
}
