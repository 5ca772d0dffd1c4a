/*
 * Returns one counter of a blog post as the whole response body: iDiscuss when cmd is 0 or absent,
 * and iTransmit when cmd is 1. It writes "0" when the user is not logged in or no id is given, and
 * writes nothing for any other cmd.
 */
using System;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_BlogInfo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                Response.Write("0");
                return;
            }

            int id = 0;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric id or cmd.
                id = int.Parse(Request["id"].ToString());

                int cmd = 0;
                if (Request["cmd"] != null)
                {
                    cmd = int.Parse(Request["cmd"].ToString());
                }

                BlogInfo binfo = XBlogs.Load(id);

                if (cmd == 0)
                {
                    Response.Write(binfo.iDiscuss);
                }

                if (cmd == 1)
                {
                    Response.Write(binfo.iTransmit);
                }
                return;
            }

            Response.Write("0");
        }
    }
}
