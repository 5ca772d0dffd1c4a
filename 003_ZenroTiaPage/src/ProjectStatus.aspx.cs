/*
 * Checks that the browsing user is logged in, reads optional integer id and cmd request values,
 * and replies with a single space; a user who is not logged in gets an empty response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZenroTia.Page
{
    /// <summary>
    /// 项目状态管理
    /// </summary>
    public partial class _Utility_ProjectStatus : System.Web.UI.Page
    {
        /// <summary>
        /// 处理参数，取得项目ID
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //检查登录
            ZenroTia.Entity.UserInfo user = ZenroTia.Entity.Users.Browse;
            if (user.IsLogin == false) return;
            string echo = " ";

            int id = 0;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric value, so a malformed id or cmd ends the
                // request with an exception instead of leaving zero.
                id = int.Parse(Request["id"].ToString());
            }
            int cmd = 0;
            if (Request["cmd"] != null)
            {
                cmd = int.Parse(Request["cmd"].ToString());
            }
            //回显不用缓冲
            Response.Write(echo);
        }
    }
}
