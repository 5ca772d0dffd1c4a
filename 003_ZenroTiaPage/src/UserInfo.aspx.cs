/*
 * Writes an HTML fragment that describes the member named by the id parameter. It shows the avatar
 * and, when the member is someone other than the viewer, a follow or unfollow button and a
 * private-message button. It then lists the login name, department, name, phone, mobile, mail and
 * QQ. Labels pass through Z.C, and the profile text fields other than the login name pass through
 * Common.Html. The fragment is written straight to the response with no page markup around it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_UserInfo : System.Web.UI.Page
    {
        /// <summary>
        /// 页面输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo me = Users.Browse;
            // Without an id, you stays a new UserInfo, so the fragment is built from that object's
            // default values.
            UserInfo you = new UserInfo();
            int owner = 0;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric id.
                owner = int.Parse(Request["id"].ToString());
                you = Users.Find(owner);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div style=\"padding:10px;\">");
            sb.Append("<div style=\"float:left;width:100px;height:120px;\">");
            sb.Append("<img src=\"" + you.cAvatar + "\" width=\"90\" height=\"90\" style=\"float:left;margin-bottom:10px;\">");
            // The buttons are left out when the viewer looks at their own card.
            if (me.id != you.id)
            {
                // Both variants call FocusAction with the member id and XString.MD5 of that id,
                // the checksum FocusCreate.aspx checks. Only the class, the title ("delete" or
                // "create") and the label differ.
                if (XFocus.IsMyFocus(me.id, you.id))
                {
                    sb.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:65px;\" title=\"delete\" onclick=\"FocusAction(this," + you.id + ",'" + XString.MD5(you.id.ToString()) + "')\">" + Z.C("取消关注") + "</div>");
                }
                else
                {
                    sb.AppendLine("<div name=\"over_obj\" class=\"fcs_out\" style=\"width:65px;\" title=\"create\" onclick=\"FocusAction(this," + you.id + ",'" + XString.MD5(you.id.ToString()) + "')\">" + Z.C("关注") + "</div>");
                }
                // DropMobile opens the private-message page with listener set to this member,
                // passing the numbers 320 and 570.
                sb.AppendLine("<div name=\"over_obj\" class=\"msg_out\" style=\"width:65px;\" style=\"float:left;\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + you.id + "')\">" + Z.C("私信") + "</div>");
            }
            sb.Append("</div>");


            sb.Append("<div style=\"float:right;width:180px;height:150px;\">");

            sb.Append("<div id=\"blog_d_usr_line\">");
            sb.Append("" + Z.C("用户") + "&nbsp;:&nbsp;" + you.cLoginName + " ");
            // A department id above 0 shows the department name, and otherwise the localized
            // unknown-department label is shown. Both link to the same department page.
            if (you.idDepartment > 0)
            {
                sb.AppendLine("<a href=\"/Computer/Department.aspx\">" + Common.Html(you.cDepartment) + "</a>");
            }
            else
            {
                sb.AppendLine("<a href=\"/Computer/Department.aspx\">" + Z.C("未知部门") + "</a>");
            }
            sb.AppendLine("</div>");
            sb.Append("<div id=\"blog_d_usr_line\">");
            sb.Append("" + Z.C("姓名") + "&nbsp;:&nbsp;" + Common.Html(you.cName) + "");
            sb.AppendLine("</div>");

            sb.Append("<div id=\"blog_d_usr_line\">");
            sb.Append("" + Z.C("电话") + "&nbsp;:&nbsp;" + Common.Html(you.cPhone) + "");
            sb.AppendLine("</div>");

            sb.Append("<div id=\"blog_d_usr_line\">");
            sb.Append("" + Z.C("手机") + "&nbsp;:&nbsp;" + Common.Html(you.cMobile) + "");
            sb.AppendLine("</div>");

            sb.Append("<div id=\"blog_d_usr_line\">");
            sb.Append("" + Z.C("邮箱") + "&nbsp;:&nbsp;" + Common.Html(you.cMail) + "");
            sb.AppendLine("</div>");

            sb.Append("<div id=\"blog_d_usr_line\">");
            sb.Append("ＱＱ&nbsp;:&nbsp;" + Common.Html(you.cQQ) + "");
            sb.AppendLine("</div>");

            sb.AppendLine("</div>");

            sb.AppendLine("</div>");
            Response.Write(sb.ToString());
        }
    }
}
