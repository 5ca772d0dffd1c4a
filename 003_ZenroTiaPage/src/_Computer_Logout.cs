/*
 * Logs the member out through Members.Logout, then redirects to the desktop login page, which ends
 * the response.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Web.UI;

    public class _Computer_Logout : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Members members = new Members();
            members.Logout();
            base.Response.Redirect("/Computer/Login.aspx");
        }
    }
}
