/*
 * Sends visitors without a login to the mobile login page; for logged-in users it leaves all three
 * page strings empty.
 */
namespace ZenroTia.Page
{
    using System;
    using ZenroTia.Entity;
    using System.Web.UI;

    public class _Mobile_SearchMember : Page
    {
        public string PageBuffer = "";
        public string PageNavigate = "";
        public string PageWords = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                base.Response.Redirect("/Mobile/Login.aspx");
            }
        }
    }
}
