/*
 * Writes an HTML table of projects from XProjects.TreeNodes directly to the response for a
 * logged-in user, skipping expired projects and those starting more than a month ahead. Each row
 * depends on membership as reported by XJoiners.Find. Members get a clickable icon calling
 * ProjectSelect, a project link and a JoinAction button with argument 2. Others get a plain title
 * and either a link to the password join page or JoinAction with argument 1. The owner also gets
 * an edit button, plus a delete link carrying a Common.Sign checksum when the project has no
 * children.
 */
using System;
using System.Text;
using System.Web;


using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_ProjectList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo myInfo = Users.Browse;
            // A visitor who is not logged in gets an empty body, because the content type is set
            // and output written only after this check.
            if (!myInfo.IsLogin) return;

            Response.ContentType = "text/html;charset=UTF-8";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<style>");
            sb.AppendLine("#tabPrj td { padding-top:5px;padding-bottom:5px;font-size:12px;border:solid 0px #FFFFFF;border-top:solid 1px #EEEEEE; }");
            sb.AppendLine("#prjIcon { float:left;width:34px;height:34px;margin-right:10px;border:solid 1px #EEEEEE;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px; }");
            sb.AppendLine("#prjInfo { float:left;width:240px;font-size:12px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis; }");
            sb.AppendLine("</style>");
            sb.AppendLine("<div style=\"clear:both;width:638px;height:306px;\">");
            sb.AppendLine("<div id=\"prj_pad\" style=\"clear:both;width:638px;height:306px;cursor:pointer;overflow:hidden;\">");
            sb.AppendLine("<table id=\"tabPrj\" border=\"0\" bordercolor=\"#EEEEEE\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;border-collapse:collapse;border-bottom:solid 1px #EEEEEE;\">");

            #region 列表显示
            foreach (ProjectInfo info in XProjects.TreeNodes)
            {
                // Projects starting more than one month from now are hidden; one starting in 40
                // days is skipped, and one starting in 20 days is listed.
                if (info.dStart > DateTime.Now.AddMonths(1)) continue;
                if (info.Expired) continue;

                string info_title = Common.Html(info.cTitle);
                // Password-protected projects get a bracketed marker appended to the
                // already-encoded title, so both row variants show it.
                if (info.cPassword.Length > 0) info_title += " [" + Z.C("保密") + "]";
                if (XJoiners.Find(info.id, myInfo.id))
                {
                    sb.AppendLine("<tr>");
                    // The title is HTML-decoded, then encoded as a JavaScript string, then
                    // attribute-encoded, so it sits as a single-quoted literal inside the onclick
                    // handler.
                    sb.Append("<td nowrap><div id=\"prjIcon\"><img src=\"" + info.cAvatar + "\" width=34 height=34 onclick=\"ProjectSelect(" + info.id + ",'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlDecode(info.cTitle))) + "')\"></div></td>");

                    sb.Append("<td nowrap>");
                    // XProjects.PreImage supplies leading markup chosen by the project's iLevel,
                    // in front of each name.
                    sb.Append("<div id=\"prjInfo\">" + XProjects.PreImage(info.iLevel));
                    sb.Append("<div style=\"float:left;padding-top:10px;\">");
                    // A department link with its encoded title is shown only when idDepartment is
                    // positive, with a &gt; separator before the project name.
                    if (info.idDepartment > 0)
                    {
                        DepartmentInfo depart = XDepartments.Load(info.idDepartment);
                        sb.Append("<a href=\"" + UrlHelper.DepartmentUrl(depart.id) + "\">" + Common.Html(depart.cTitle) + "</a> &gt; ");
                    }
                    sb.Append("<a href=\"" + UrlHelper.ProjectUrl(info.id) + "\" style=\"font-size:12px;\">" + info_title + "</a>");
                    sb.Append("</div>");
                    sb.Append("</td>");
                }
                else
                {
                    // Rows for projects the user has not joined get the id item_not_me, and their
                    // icon has no click handler.
                    sb.AppendLine("<tr id=\"item_not_me\">");
                    sb.Append("<td nowrap><div id=\"prjIcon\"><img src=\"" + info.cAvatar + "\" width=34 height=34></div></td>");

                    sb.Append("<td nowrap>");
                    sb.Append("<div id=\"prjInfo\">" + XProjects.PreImage(info.iLevel));
                    sb.Append("<div style=\"float:left;padding-top:10px;font-size:12px;\">");
                    if (info.idDepartment > 0)
                    {
                        DepartmentInfo depart = XDepartments.Load(info.idDepartment);
                        sb.Append("<a href=\"" + UrlHelper.DepartmentUrl(depart.id) + "\">" + Common.Html(depart.cTitle) + "</a> &gt; ");
                    }
                    sb.Append(info_title + "</div>");
                    sb.Append("</td>");
                }
                sb.Append("<td>");
                // Membership is looked up again here, so each row calls XJoiners.Find twice.
                if (XJoiners.Find(info.id, myInfo.id))
                {
                    sb.Append("<div name=\"over_obj\" class=\"usl_out\" style=\"width:40px;margin-right:0px;\" onclick=\"JoinAction(this,2," + info.id + ")\">" + Z.C("退出") + "</div>");
                }
                else if (info.cPassword.Length > 0)
                {
                    sb.Append("<div name=\"over_obj\" class=\"add_out\" style=\"width:40px;margin-right:0px;\" onclick=\"window.parent.location='/Computer/Include/ProjectJoin.aspx?id=" + info.id + "';\">" + Z.C("加入") + "</div>");
                }
                else
                {
                    sb.Append("<div name=\"over_obj\" class=\"add_out\" style=\"width:40px;margin-right:0px;\" onclick=\"JoinAction(this,1," + info.id + ")\">" + Z.C("加入") + "</div>");
                }
                sb.AppendLine("</td>");
                sb.AppendLine("<td style=\"padding-right:0px;\">");

                // Edit and delete appear only for the project's creator, whose id is stored in
                // idUser.
                if (myInfo.id == info.idUser)
                {
                    sb.AppendLine("<div class=\"marker_over\" onclick=\"ProjectEdit(" + info.id + ");\">" + Z.C("修改") + "</div>");
                    // Delete is offered only when XProjects.HasChildren reports no child projects.
                    if (!XProjects.HasChildren(info.id))
                    {
                        sb.Append("<div class=\"marker_over\" style=\"margin-right:0px;\" ");
                        // The checksum is Common.Sign of the project id and the user id joined as
                        // text; project 12 and user 7 sign "127".
                        sb.Append("onclick=\"if(confirm('" + Z.C("确实要删除这个项目吗？") + "')) { window.location='/Utility/ProjectDelete.aspx?id=" + info.id + "&checksum=" + Common.Sign(info.id.ToString() + myInfo.id.ToString()) + "'; }\">" + Z.C("删除") + "</div>");
                    }
                }
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
            }
            #endregion

            sb.AppendLine("</table>");
            sb.AppendLine("</div>");
            sb.AppendLine("</div>");
            // The whole table is written at once, with no surrounding html or body element.
            Response.Write(sb.ToString());
        }
    }
}
