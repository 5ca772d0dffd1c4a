/*
 * Builds an HTML fragment describing one department and writes it straight to the response. The
 * department is chosen by the id query value, which defaults to 0 when absent. The loaded record
 * drives three lookups: its ancestors through idRoot, its direct children through its own id, and
 * the member markup from Users.MemberOf. Projects come from the whole XProjects.TreeNodes list and
 * are filtered in memory. The signed-in user from Users.Browse decides whether each project title
 * is shown as a link.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web.UI;

    public class _Utility_DepartmentSummery : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo login = Users.Browse;
            int id = 0;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric id, so a malformed query value fails the
                // request instead of falling back to 0.
                id = int.Parse(Request["id"].ToString());
            }
            DepartmentInfo dept = XDepartments.Load(id);
            List<DepartmentInfo> list = new List<DepartmentInfo>();
            list.Add(dept);
            // Ancestors are keyed by dept.idRoot while children are keyed by dept.id, so the two
            // lists come from different fields of the same record; each entry becomes one label
            // line.
            List<DepartmentInfo> parents = XDepartments.Parents(dept.idRoot);
            List<DepartmentInfo> sons = XDepartments.Sons(dept.id);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<span id=\"blog_first\"></span>");
            sb.AppendLine("<span id=\"msg_pad\"></span>");
            sb.AppendLine("<span id=\"sound_pad\"></span>");
            sb.AppendLine("<div id=\"blog_d_mid\" style=\"\">");
            sb.AppendLine("<img src=\"" + dept.cAvatar + "\" style=\"margin-bottom:10px;\"><br>");
            sb.AppendLine("<b style=\"font-size:16px;\">" + Common.Html(dept.cTitle) + "</b><br>");
            foreach (DepartmentInfo parent in parents)
            {
                sb.Append("" + Z.C("上级") + "&nbsp;:&nbsp;" + Common.Html(parent.cTitle) + "<br>");
            }
            if (sons.Count > 0)
            {
                foreach (DepartmentInfo son in sons)
                {
                    sb.Append("" + Z.C("下级") + "&nbsp;:&nbsp;" + Common.Html(son.cTitle) + "<br>");
                }
            }
            // An empty or one-character description is left out; a longer one is appended
            // verbatim.
            if (dept.cContent.Length > 1)
            {
                sb.AppendLine("" + dept.cContent + "<br>");
            }
            sb.AppendLine("<a href=\"/Computer/DepartmentList.aspx\">" + Z.C("所有部门") + "</a>");
            sb.AppendLine("</div>");
            sb.AppendLine("<div id=\"blog_d_mid\">");
            sb.AppendLine("<div style=\"clear:both;width:200px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
            // The two language flags are tested separately, so the heading appears twice if both
            // are set and not at all if neither is; the projects heading below follows the same
            // rule.
            if (XConfig.IsChinese)
            {
                sb.AppendLine("本部门的成员<br>");
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("Members<br>");
            }
            sb.AppendLine(Users.MemberOf(id));
            sb.AppendLine("</div>");
            sb.AppendLine("</div>");
            sb.AppendLine("<div id=\"blog_d_mid\">");
            sb.AppendLine("<div style=\"clear:both;width:200px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
            if (XConfig.IsChinese)
            {
                sb.AppendLine("本部门的项目<br>");
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("Projects<br>");
            }
            foreach (ProjectInfo project in XProjects.TreeNodes)
            {
                // Example: with id 7, an active project of department 7 is listed, while an
                // expired project of department 7 and an active one of department 8 are both
                // skipped.
                if (!project.Expired && (project.idDepartment == id))
                {
                    sb.Append("<div style=\"clear:both;height:50px;margin-bottom:5px;border:solid 1px #EEEEEE;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\" onclick=\"window.location='" + UrlHelper.ProjectUrl(project.id) + "'\">");
                    sb.Append("<div style=\"float:left;width:60px;height:50px;\"><img id=\"user_icon\" tips=\"" + project.id + "\" src=\"" + project.cAvatar + "\" width=\"50\" height=\"50\"></div>");
                    sb.Append("<div style=\"float:left;width:130px;padding-top:3px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
                    // XJoiners.Find, called with the project id and the caller's id, picks the
                    // title form: a link for a joined user, otherwise escaped plain text with a
                    // marker.
                    if (XJoiners.Find(project.id, login.id))
                    {
                        sb.Append("<a href=\"" + UrlHelper.ProjectUrl(project.id) + "\">" + Common.Html(project.cTitle) + "</a>");
                    }
                    else
                    {
                        sb.Append("" + Common.Html(project.cTitle) + " (未加入)");
                    }
                    sb.Append("<br>" + project.dEnd.ToString(Common.F4) + "");
                    sb.Append("</div>");
                    sb.AppendLine("</div>");
                }
            }
            sb.AppendLine("</div>");
            sb.AppendLine("<div id=\"blog_d_clear\"></div>");
            // Closes the projects box opened above, after the clearing element so the floated
            // cards stay inside it.
            sb.AppendLine("</div>");
            sb.AppendLine("<span id=\"msg_pad\"></span>");
            Response.Write(sb.ToString());
        }
    }
}
