/*
 * Logs the current member out through `Members.Logout`, then redirects to the mobile login page,
 * which ends the request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Logout : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            Members members = new Members();
            members.Logout();

            //跳转到登录页面
            Response.Redirect("/Mobile/Login.aspx");
        }
    }
}
