/*
 * Builds the join panel for the project named by the id query value and also handles its own
 * password post. The form posts id and pwd back to ProjectJoin.aspx, where the password is checked
 * against the project's stored hash. On a match the user is added through XJoiners.Append and a
 * script sends the parent window to the project page. The panel markup is left in PageBuffer for
 * the page template; it shows either the wrong-password message or the default prompt, beside an
 * apply button that calls SendApply with the project id.
 */
using System;
using System.Text;


using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Computer_Include_ProjectJoin : System.Web.UI.Page
    {
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo myInfo = Users.Browse;
            // Response.Redirect(url) ends the request, so visitors who are not logged in never
            // reach the project lookup.
            if (!myInfo.IsLogin) Response.Redirect("/Computer/Login.aspx");

            int pid = 0;
            // Without an id query value, pid stays 0 and is still passed to XProjects.Load.
            if (Request["id"] != null) { pid = int.Parse(Request["id"].ToString()); }
            ProjectInfo info = XProjects.Load(pid);

            #region POST&检查
            string post_msg = "";
            string post_pwd = "";
            // The check runs only when a pwd field is present, so the first GET skips it and
            // post_msg stays empty.
            if (Request["pwd"] != null)
            {
                // The password is lowercased, so letter case typed by the user does not affect the
                // comparison.
                post_pwd = Request["pwd"].ToString().ToLower();
                // A project with an empty stored password skips the check entirely, so a post to
                // it neither joins nor shows an error.
                if (info.cPassword.Length > 0)
                {
                    // The stored value is compared with XString.MD5 of the lowercased title, a
                    // hyphen and the lowercased password; for title "Alpha" and password "Secret",
                    // the hashed text is "alpha-secret", so renaming a project changes what the
                    // same password produces.
                    if (info.cPassword != XString.MD5(info.cTitle.ToLower() + "-" + post_pwd))
                    {
                        // The English message replaces the Chinese one only when IsEnglish is set;
                        // otherwise the Chinese text is kept.
                        post_msg = "加入口令错误，请咨询管理员！";
                        if (XConfig.IsEnglish) post_msg = "Error join password!";
                    }
                    else
                    {
                        XJoiners.Append(66273823, new JoinerInfo(pid, myInfo.id));
                        // The redirect script targets window.parent, so it acts on the enclosing
                        // window, choosing the mobile or desktop project page; the panel below is
                        // still built into PageBuffer afterwards.
                        if (Me.IsMobileBrower()) {
                            Response.Write("<script language=\"javascript\">window.parent.location='/Mobile/Project.aspx?id=" + pid + "';</script>");
                        } else {
                            Response.Write("<script language=\"javascript\">window.parent.location='/Computer/Project.aspx?id=" + pid + "';</script>");
                        }
                    }
                }
            }
            #endregion

            #region 显示
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div id=\"blog_st\">");

            #region CSS
            sb.AppendLine("<style>");
            sb.AppendLine("select { font-size:14px; }");
            sb.AppendLine("option { font-size:14px; }");
            sb.AppendLine("</style>");
            #endregion
            sb.AppendLine("<form id=\"frmJoin\" name=\"frmJoin\" action=\"ProjectJoin.aspx\" method=\"post\" autocomplete=\"off\">");
            sb.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td style=\"font-size:12px;height:45px;line-height:22px;\">");
            if (XConfig.IsChinese)
            {
                sb.AppendLine("项目&nbsp;:&nbsp;");
                sb.AppendLine("<b>" + Common.Html(info.cTitle) + "</b>");
                sb.AppendLine("<br>时间&nbsp;:&nbsp;" + info.dStart.ToString(Common.F4) + " ~ " + info.dEnd.ToString(Common.F4));
                sb.AppendLine("<br>简介&nbsp;:&nbsp;" + Common.Html(info.cContent));
                sb.AppendLine("<br>创建&nbsp;:&nbsp;" + "<a id=\"user_icon\" tips=\"" + info.idUser + "\" href=\"" + UrlHelper.MemberUrl(info.idUser) + "\">" + Users.NameOf(info.idUser) + "</a> 创建于" + info.dCreate.ToString(Common.F1));
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("ProjectName&nbsp;:&nbsp;");
                sb.AppendLine("<b>" + Common.Html(info.cTitle) + "</b>");
                sb.AppendLine("<br>Time&nbsp;:&nbsp;" + info.dStart.ToString(Common.F4) + " to " + info.dEnd.ToString(Common.F4));
                sb.AppendLine("<br>Subtract&nbsp;:&nbsp;" + Common.Html(info.cContent));
                sb.AppendLine("<br>Create by&nbsp;:&nbsp;" + "<a id=\"user_icon\" tips=\"" + info.idUser + "\" href=\"" + UrlHelper.MemberUrl(info.idUser) + "\">" + Users.NameOf(info.idUser) + "</a> at " + info.dCreate.ToString(Common.F1));
            }
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td style=\"font-size:12px;height:45px;line-height:22px;\">");
            #region 加入 - 验证口令
            sb.AppendLine("<div style=\"float:left;width:300px;height:120px;padding:20px;line-height:22px;border:dotted 1px #AAAAAA;\">");
            // A wrong-password message replaces the default prompt instead of being shown above
            // it.
            if (post_msg.Length > 0)
            {
                sb.AppendLine("<font class=\"check_echo\">" + post_msg + "</font><br><br>");
            }
            else
            {
                if (XConfig.IsChinese)
                {
                    sb.AppendLine("本项目被创建者设置为保护型，需要口令。<br>如果不知道口令，可点击右侧[申请加入]按钮！<br><br>");
                }
                if (XConfig.IsEnglish)
                {
                    sb.AppendLine("You should know password to join this project, or click APPLY button!<br><br>");
                }
            }
            // The hidden id keeps pid across the post, so the check reloads the same project.
            sb.AppendLine("<input type=\"hidden\" id=\"id\" name=\"id\" value=\"" + pid + "\">");
            sb.AppendLine("<input type=\"password\" id=\"pwd\" name=\"pwd\" value=\"\" size=\"20\"><br>");
            sb.AppendLine("      <div class=\"sbt\" onclick=\"document.frmJoin.submit();return true;\"><img src=\"/images/right.gif\"></div>");
            // The cancel button sends the parent window to the project list without posting
            // anything.
            sb.AppendLine("      <div class=\"sbt\" onclick=\"window.parent.location = '/Computer/ProjectList.aspx';\"><img src=\"/images/error.gif\"></div>");
            sb.AppendLine("</div>");
            #endregion
            #region 加入 - 发送申请
            sb.AppendLine("<div style=\"float:right;width:200px;height:120px;padding:20px;line-height:22px;border:dotted 1px #AAAAAA;\">");
            if (XConfig.IsChinese)
            {
                sb.AppendLine("点击下面的按钮将向创建者发送一个申请，待TA批准即自动加入，同时您将收到一条系统消息。<br><br>");
                // SendApply receives info.id, the loaded project's own id, rather than the raw pid
                // from the request.
                sb.AppendLine("<div name=\"over_obj\" class=\"add_out\" style=\"width:140px;\" onclick=\"SendApply(this," + info.id + ")\">申请加入</div>");
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("Click APPLY button to send a message to project creator<br><br>");
                sb.AppendLine("<div name=\"over_obj\" class=\"add_out\" style=\"width:140px;\" onclick=\"SendApply(this," + info.id + ")\">APPLY</div>");
            }
            sb.AppendLine("</div>");
            #endregion
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</form>");
            sb.AppendLine("</div>");
            PageBuffer = sb.ToString();
            #endregion
        }
    }
}
