/*
 * Mobile welcome page that sends anonymous visitors to the login page and picks one of six welcome
 * images by the day of the month.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Welcome : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // 检测微博登录状态
            // 检测是否登录
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                Response.Redirect("/Mobile/Login.aspx");
            }
        }

        /// <summary>
        /// Day % 6 + 1 always lies in 1..6, so on day 14 the page shows Welcome3.gif. The value is
        /// computed when the page object is created.
        /// </summary>
        public string ImageName = "/Images/Mobile/Welcome" + (DateTime.Now.Day % 6 + 1) + ".gif";
    }
}
