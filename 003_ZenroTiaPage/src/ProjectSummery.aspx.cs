/*
 * Builds an HTML fragment that summarises one project for a logged-in user and writes it straight
 * to the response. It loads the project by the id request value and stops if the project has a
 * password and the user is not a member. It then lists the project's parents and children, its
 * creator, its dates, its description and its department. The members are listed last, sorted by
 * their user's idStyle. Linked titles for parent and child projects appear only where
 * XJoiners.Find reports the user as a member.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    /// <summary>
    /// 项目说明
    /// </summary>
    public partial class _Utility_ProjectSummery : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The content type is set first so that even the early empty returns are sent as UTF-8
            // HTML.
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo user = Users.Browse;
            if (!user.IsLogin)
            {
                // An anonymous visitor gets an empty body, not an error.
                return;
            }
            int id = 0;
            if (Request["id"] != null)
            {
                // A missing id leaves 0, which is passed to XProjects.Load unchecked; a
                // non-numeric id throws from int.Parse.
                id = int.Parse(Request["id"].ToString());
            }
            //项目
            ProjectInfo project = XProjects.Load(id);
            //保密项目只给成员看
            if (project.cPassword.Length > 0 && !XJoiners.Find(id, user.id))
            {
                // A non-empty cPassword marks the project as restricted, and a non-member gets an
                // empty body.
                return;
            }
            List<ProjectInfo> parents = new List<ProjectInfo>();
            parents.Add(project);
            // Parents are looked up from project.idRoot, not project.id, while children below use
            // project.id.
            List<ProjectInfo> ups = XProjects.Parents(project.idRoot);
            List<ProjectInfo> downs = XProjects.Sons(project.id);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<span id=\"blog_first\"></span>");
            sb.AppendLine("<span id=\"msg_pad\"></span>");
            sb.AppendLine("<span id=\"sound_pad\"></span>");
            sb.AppendLine("<div id=\"blog_d_mid2\" style=\"\">");
            sb.AppendLine("<img src=\"" + project.cAvatar + "\" style=\"margin-bottom:10px;\"><br>");
            sb.AppendLine("<b style=\"font-size:16px;\">" + Common.Html(project.cTitle) + "</b><br>");
            // Each parent is a link only when the current user joins that parent; otherwise its
            // escaped title is shown as plain text.
            foreach (ProjectInfo up in ups)
            {
                if (XJoiners.Find(up.id, user.id))
                {
                    sb.Append("" + Z.C("上级") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.ProjectUrl(up.id) + "\">" + Common.Html(up.cTitle) + "</a><br>");
                }
                else
                {
                    sb.Append("" + Z.C("上级") + "&nbsp;:&nbsp;" + Common.Html(up.cTitle) + "<br>");
                }
            }
            // The Count check does not change the output, because an empty list simply skips the
            // loop.
            if (downs.Count > 0)
            {
                foreach (ProjectInfo down in downs)
                {
                    if (XJoiners.Find(down.id, user.id))
                    {
                        sb.Append("" + Z.C("下级") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.ProjectUrl(down.id) + "\">" + Common.Html(down.cTitle) + "</a><br>");
                    }
                    else
                    {
                        sb.Append("" + Z.C("下级") + "&nbsp;:&nbsp;" + Common.Html(down.cTitle) + "<br>");
                    }
                }
            }
            // Users.Find returns the creator by project.idUser; its login name is written without
            // Common.Html escaping, unlike the titles.
            UserInfo my = Users.Find(project.idUser);
            sb.AppendLine("" + Z.C("创建") + "&nbsp;:&nbsp;" + my.cLoginName + "<br>");
            sb.AppendLine("" + Z.C("开始") + "&nbsp;:&nbsp;" + project.dStart.ToString(Common.F4) + "<br>");
            sb.AppendLine("" + Z.C("结束") + "&nbsp;:&nbsp;" + project.dEnd.ToString(Common.F4) + "<br>");
            // Content must be longer than one character, so a single-character description such as
            // "x" is left out along with an empty one.
            if (project.cContent.Length > 1)
            {
                sb.AppendLine("" + Common.Html(project.cContent) + "<br>");
            }
            sb.AppendLine("<a href=\"/Computer/ProjectList.aspx\">"+Z.C("全部项目")+"</a>");
            sb.AppendLine("<div id=\"blog_d_clear\"></div>");
            sb.AppendLine("</div>");
            sb.AppendLine("<div id=\"blog_d_mid\">");
            // A positive idDepartment shows a link to the department; zero or less shows the
            // unknown-department label.
            if (project.idDepartment > 0)
            {
                DepartmentInfo dept = XDepartments.Load(project.idDepartment);
                sb.AppendLine("<a href=\"" + UrlHelper.DepartmentUrl(dept.id) + "\">" + Common.Html(dept.cTitle) + "</a>");
            }
            else
            {
                sb.AppendLine("<span id=\"department_name\">" + Z.C("未知部门") + "</span> ");
                // The offer to attach the project to a department appears only to the project's
                // creator, and only if that creator has a department of their own.
                if (project.idUser == user.id && user.idDepartment>0)
                {
                    if (XConfig.IsChinese)
                    {
                        // The signature covers the project id and the current user id, so the
                        // client call carries a value tied to this project and this user.
                        sb.AppendLine("<font class=\"a\" onclick=\"Project2Department(this," + project.id + ",'" + Common.Sign(project.id + "!depart." + user.id) + "')\">设项目属于我的部门...</font> ");
                    }
                    if (XConfig.IsEnglish)
                    {
                        sb.AppendLine("<font class=\"a\" onclick=\"Project2Department(this," + project.id + ",'" + Common.Sign(project.id + "!depart." + user.id) + "')\">Project as my dept.</font> ");
                    }
                }
            }
            sb.AppendLine("</div>");
            sb.AppendLine("<div id=\"blog_d_mid\">");
            //属于该项目的所有成员
            List<JoinerInfo> members = XJoiners.MembersOf(id);
            //排序用级别
            foreach (JoinerInfo member in members)
            {
                // A joiner has no level of its own to sort by, so each user's idStyle is copied
                // onto the joiner before the sort.
                UserInfo who = Users.Find(member.idUser);
                member.idStyle = who.idStyle;
            }
            //按级别排序
            members.Sort(delegate(JoinerInfo a, JoinerInfo b)
            {
                // Comparing b to a sorts in descending order: joiners with idStyle 3, 1 and 2 come
                // out as 3, 2, 1.
                return Comparer<int>.Default.Compare(b.idStyle, a.idStyle);
            });
            if (members.Count > 0)
            {
                foreach (JoinerInfo member in members)
                {
                    // The user is looked up again per member to get the avatar, name, rank and
                    // score for the card.
                    UserInfo who = Users.Find(member.idUser);
                    sb.Append("<div style=\"clear:both;height:50px;margin-bottom:5px;border:solid 1px #EEEEEE;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\">");
                    sb.Append("<div style=\"float:left;width:60px;height:50px;\"><img id=\"user_icon\" tips=\""+who.id+"\" src=\"" + who.cAvatar + "\" width=\"50\" height=\"50\"></div>");
                    sb.Append("<div style=\"float:left;width:130px;padding-top:3px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
                    sb.Append("" + UrlHelper.MemberUrl(who.id, who.cLoginName) + " ");
                    sb.AppendLine("<div>");
                    sb.AppendLine("<div class=\"rank\">"+Users.RankOf(who.id)+"</div>");
                    sb.AppendLine("<div class=\"rank_score\">"+who.iRank+"</div>");
                    sb.AppendLine("</div>");
                    sb.AppendLine("</div>");
                    sb.AppendLine("</div>");
                }
            }
            else
            {
                // Both language checks are independent, so the text appears once under each
                // configuration flag that is set.
                if (XConfig.IsChinese)
                {
                    sb.AppendLine("本项目尚无成员...<br>");
                }
                if (XConfig.IsEnglish)
                {
                    sb.AppendLine("No members...<br>");
                }
            }
            sb.AppendLine("</div>");
            sb.AppendLine("<span id=\"msg_pad\"></span>");
            // The whole fragment is written in one piece at the end; none of the early returns
            // write any markup.
            Response.Write(sb.ToString());
        }
    }
}
