/*
 * Redirect-only entry point. Visitors who are not logged in go to the mobile or desktop login
 * page, depending on Me.IsMobileBrower. Logged-in users go to the mobile welcome page or the
 * desktop home.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;


namespace ZenroTia.Page
{
    public partial class _Home_Default : System.Web.UI.Page
    {
        /// <summary>
        /// 页面输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo me = Users.Browse;
            if (me.IsLogin == false)
            {
                if (Me.IsMobileBrower())
                {
                    Response.Redirect("/Mobile/Login.aspx");
                    return;
                }
                Response.Redirect("/Computer/Login.aspx");
                return;
            }
            // The same browser check routes signed-in users, and desktop is the fallback.
            if (Me.IsMobileBrower())
            {
                Response.Redirect("/Mobile/Welcome.aspx");
                return;
            }
            Response.Redirect("/Computer/");
        }
    }
}
