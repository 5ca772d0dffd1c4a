/*
 * Builds, for a logged-in mobile viewer, an HTML table of the projects in XProjects.TreeNodes that
 * fall inside a date window, and stores it in PageBuffer; anonymous viewers are redirected to the
 * mobile login page. Each row links the project name and offers a signed leave link when the
 * viewer has joined the project. Otherwise the row offers a join action: a JoinForm script call
 * for projects with a password, or a signed join link for open ones.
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
    public partial class _Mobile_ProjectList : System.Web.UI.Page
    {
        /// <summary>
        /// Starts as an empty UserInfo and is replaced by Users.Browse on load.
        /// </summary>
        public UserInfo browse = new UserInfo();
        public string PageBuffer = "";

        public string PageNavigate = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;

            if (!browse.IsLogin)
            {
                Response.Redirect("/Mobile/Login.aspx");
                return;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("<div name=\"over_obj\" class=\"add_out\" style=\"width:65px;\" onclick=\"window.location='/Mobile/Department.aspx';\">" + Z.C("部门列表") + "</div>");
            sb.AppendLine("<span id=\"prj_crt\"></span>");

            sb.AppendLine("<table id=\"tabPrj\" border=\"0\" bordercolor=\"#EEEEEE\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;border-collapse:collapse;border-bottom:solid 1px #EEEEEE;\">");
            foreach (ProjectInfo p in XProjects.TreeNodes)
            {
                // A project is skipped if it starts more than a month from now or ended more than
                // seven days ago; on the 10th, for example, a project starting on the 15th of next
                // month is skipped, and so is one that ended on the 2nd of this month.
                if (p.dStart > DateTime.Now.AddMonths(1))
                {
                    continue;
                }
                if (p.dEnd < DateTime.Now.AddDays(-7))
                {
                    continue;
                }
                string prjName = HttpUtility.HtmlEncode(p.cTitle);
                // A non-empty cPassword marks a protected project: its name gets a bracketed
                // suffix, and it is joined through JoinForm instead of a direct link.
                if (p.cPassword.Length > 0)
                {
                    prjName = prjName + " [" + Z.C("保密") + "]";
                }

                // For joined projects the name links to the project URL with /Computer/ rewritten
                // to /Mobile/; for other projects it is plain text in a row with id item_not_me.
                if (XJoiners.Find(p.id, browse.id))
                {
                    sb.AppendLine("<tr>");
                    sb.Append("<td nowrap><div id=\"prjIcon\"><img src=\"" + p.cAvatar + "\" width=34 height=34></div></td>");
                    sb.Append("<td nowrap><div id=\"prjInfo\">" + XProjects.PreImage(p.iLevel) + "<div style=\"float:left;padding-top:10px;\"><a href=\"" + UrlHelper.ProjectUrl(p.id).Replace("/Computer/","/Mobile/") + "\" style=\"font-size:12px;\">" + prjName + "</a></div></td>");
                }
                else
                {
                    sb.AppendLine("<tr id=\"item_not_me\">");
                    sb.Append("<td nowrap><div id=\"prjIcon\"><img src=\"" + p.cAvatar + "\" width=34 height=34></div></td>");
                    sb.Append("<td nowrap><div id=\"prjInfo\">" + XProjects.PreImage(p.iLevel) + "<div style=\"float:left;padding-top:10px;font-size:12px;\">" + prjName + "</div></td>");
                }

                sb.Append("<td>");
                if (XJoiners.Find(p.id, browse.id))
                {
                    sb.Append(Z.C("已加入") + " ");
                    // The md5 value is Common.Sign applied to the id, the action and the viewer
                    // id; project 12 and user 5, for example, sign "12!leave.5". The join link
                    // below follows the same pattern with "!join.".
                    sb.AppendLine("   <a href=\"/Utility/ProjectOpr.aspx?opr=leave&id=" + p.id + "&md5=" + Common.Sign(p.id + "!leave." + browse.id) + "\" class=\"sa2\">" + Z.C("退出") + "</a> ");
                }
                else
                {
                    if (p.cPassword.Length > 0)
                    {
                        sb.Append(" <font class=\"a\" onclick=\"JoinForm(" + p.id + ")\" class=\"sa3\">" + Z.C("加入") + "</font>");
                    }
                    else
                    {
                        sb.AppendLine("   <a href=\"/Utility/ProjectOpr.aspx?opr=join&id=" + p.id + "&md5=" + Common.Sign(p.id + "!join." + browse.id) + "\" class=\"sa3\">" + Z.C("加入") + "</a> ");
                    }
                }
                sb.AppendLine("</td>");
                sb.AppendLine("<td style=\"padding-right:0px;\">");
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table>");

            sb.AppendLine("<br>");
            sb.AppendLine("<div style=\"clear:both;padding:10px;border:solid 1px #EEEEEE;\">");
            sb.AppendLine("&bull; 使用：须[加入]项目后，方能浏览与发布项目信息！<br>");
            sb.AppendLine("&bull; 创建：手机用户不能创建新项目，请用PC端浏览器！<br>");
            sb.AppendLine("</div>");

            this.PageBuffer = sb.ToString();
        }
    }
}
