/*
 * Builds the HTML for an administrator page that deletes a user's records or chosen posts, and
 * returns it through PageBuffer. A request passes three gates in order: a logged-in admin, a site
 * root folder older than seven days, and a witness who has signed in through the form, remembered
 * in Session["ADMIN_CHECK"]. Past those gates, a posted hidden command field picks the deletion to
 * perform, and the cmd parameter picks which of the two forms to render, with any result message
 * on top. Each early exit sets PageBuffer and returns, so later steps never run for that request.
 */
using System;
using System.Text;
using System.IO;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Admin_Default : System.Web.UI.Page
    {
        /// <summary>
        /// Starts empty; each path below replaces it whole rather than appending to it.
        /// </summary>
        public string PageBuffer = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            // Response.Redirect with one argument ends the response, so visitors who are not
            // logged in or are not admins go no further.
            if (!browse.IsLogin)
            {
                Response.Redirect("/Computer/Login.aspx");
            }
            if (!browse.IsAdmin)
            {
                Response.Redirect("/Computer/");
            }

            // Age gate: if the folder that "/" maps to was created within the last seven days,
            // only a notice is shown, and the method returns before any witness or deletion step.
            DirectoryInfo dirx = new DirectoryInfo(Server.MapPath("/"));
            if (dirx.CreationTime > DateTime.Now.AddDays(-7))
            {
                StringBuilder sb0 = new StringBuilder();
                sb0.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                sb0.AppendLine("<div style=\"width:506px;height:260px;padding-left:50px;padding-top:50px;line-height:22px;\">");
                sb0.AppendLine("欢迎来到管理程序！这里将可以删除用户信息或微博信息！<br>");
                sb0.AppendLine("<br>");
                sb0.AppendLine("<font style=\"color:#EE0000;\">系统的运行时间不足1周，不允许进行管理员操作。" + "</font><br>");
                sb0.AppendLine("</div>");
                sb0.AppendLine("</div>");

                PageBuffer = sb0.ToString();
                return;
            }

            // Witness step: the posted credentials are checked through a fresh Members instance,
            // and a set members.Default is taken as a successful login.
            if (Request.Form["loginNameCert"] != null && Request.Form["passwordCert"] != null)
            {
                string loginNameCert = Request.Form["loginNameCert"].ToString();
                string passwordCert = Request.Form["passwordCert"].ToString();
                ZenroTia.Entity.Members members = new ZenroTia.Entity.Members();
                members.Login(loginNameCert, passwordCert, false);
                if (members.Default != null)
                {
                    // Users.Find by the Members id supplies the dCreate and iBlogs values the
                    // witness test needs; a null result ends the witness step silently.
                    UserInfo cert = Users.Find(members.Default.id);
                    if (cert != null)
                    {
                        // The witness must be someone other than the admin, registered more than
                        // ten days ago, and credited with at least ten posts in iBlogs; failing
                        // any test leaves the session unset, and the witness form appears again.
                        if (cert.id != browse.id && cert.dCreate < DateTime.Now.AddDays(-10) && cert.iBlogs >= 10)
                        {
                            // Keeps the witness's login name for the rest of the session, so later
                            // requests skip this form until the session ends.
                            Session["ADMIN_CHECK"] = members.Default.cLoginName;
                        }
                    }
                }
            }

            // Witness form, shown until ADMIN_CHECK is set; it posts back to this page, where the
            // block above reads loginNameCert and passwordCert.
            if (Session["ADMIN_CHECK"] == null)
            {
                StringBuilder sb0 = new StringBuilder();
                sb0.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                sb0.AppendLine("<div style=\"width:506px;height:260px;padding-left:10px;padding-top:40px;line-height:22px;\">");

                sb0.AppendLine("<form id=\"loginForm\" name=\"loginForm\" method=\"post\" action=\"default.aspx\">");
                sb0.AppendLine("<table border=\"0\" bordercolor=\"#EEEEEE\" style=\"width:600px;border-collapse:collapse;\">");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td style=\"width:130px;\"></td>");
                sb0.AppendLine("<td>");
                sb0.AppendLine("欢迎来到管理程序！这里将<font style=\"color:#EE0000;\">删除用户信息或微博信息！" + "</font><br>");
                sb0.AppendLine("为维护信息平台的公正性与安全性，多可智慧社区软件系统采用“双认证”制度！<br>");
                sb0.AppendLine("");
                sb0.AppendLine("您必须邀请一位用户（证人）来本机输入登录信息！<br>");
                // The date shown is today minus ten days, the same cut-off the server test applies
                // to cert.dCreate.
                sb0.AppendLine("TA必须是：注册早于" + DateTime.Now.AddDays(-10).ToString("yyyy年MM月dd日") + "，发布过10条微博！<br>");
                sb0.AppendLine("<br></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap>证人登录名：</td>");
                sb0.AppendLine("<td nowrap><input type=\"text\" id=\"loginNameCert\" name=\"loginNameCert\" class=\"normal_text\" size=\"16\" value=\"" + "\"></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap>证人密码：</td>");
                sb0.AppendLine("<td nowrap><input type=\"password\" id=\"passwordCert\" name=\"passwordCert\" class=\"normal_text\" size=\"24\" value=\"" + "\"></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap></td>");
                // The permissionCert checkbox is required only by the Finish script below; the
                // server code reads just the two text fields.
                sb0.AppendLine("<td nowrap><input type=\"checkbox\" id=\"permissionCert\" name=\"permissionCert\" value=\"1\" style=\"margin-bottom:-2px;\">"
                    + "<font style=\"color:#0000EE;\">我作为证人允许管理员(" + browse.cLoginName + ")可以删除用户与微博信息" + "</font></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td></td>");
                sb0.AppendLine("<td>");
                sb0.AppendLine("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
                sb0.AppendLine("</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("</table>");
                sb0.AppendLine("</form>");

                sb0.AppendLine("</div>");
                sb0.AppendLine("</div>");

                // Finish blocks submission when either field is empty or the checkbox is
                // unchecked, alerting on the first problem it meets.
                sb0.AppendLine("<script language=\"javascript\">");
                sb0.AppendLine("function Finish()");
                sb0.AppendLine("{");
                sb0.AppendLine("   if(document.getElementById(\"loginNameCert\").value.length < 1) { alert(\"登录名！\"); return false; } ");
                sb0.AppendLine("   if(document.getElementById(\"passwordCert\").value.length < 1) { alert(\"密码！\"); return false; } ");
                sb0.AppendLine("   if(!document.getElementById(\"permissionCert\").checked) { alert(\"不同意？\"); return false; } ");
                sb0.AppendLine("   document.loginForm.submit();");
                sb0.AppendLine("   return true;");
                sb0.AppendLine("}");
                sb0.AppendLine("</script>");

                PageBuffer = sb0.ToString();
                return;
            }

            // cmd is read from any request source and lowercased, so ?cmd=WEIBO becomes weibo; it
            // only decides which form is rendered and defaults to user.
            string command = "user";
            if (Request["cmd"] != null)
            {
                command = Request["cmd"].ToString().ToLower();
            }
            string strResult = "";
            // The hidden command field decides which deletion runs and is compared
            // case-sensitively; it echoes the cmd in force when the form was built.
            if (Request["command"] != null)
            {
                // Both deletion tests run in turn against the same command value, so at most one
                // of them matches.
                if (Request["command"].ToString() == "user")
                {
                    if (Request.Form["loginNameDel"] != null && Request.Form["useridDel"] != null)
                    {
                        string loginNameDel = Request.Form["loginNameDel"].ToString();
                        string useridDel = Request.Form["useridDel"].ToString();
                        // The login name must be non-empty, and XString.PureNumber of the id must
                        // be nine characters long; the raw id string is then parsed as it is.
                        if (loginNameDel.Length > 0 && XString.PureNumber(useridDel).Length == 9)
                        {
                            UserInfo useractor = Users.Find(int.Parse(useridDel));
                            if (useractor != null)
                            {
                                // Deletion proceeds only when the typed login name matches the
                                // stored one, ignoring case, so a mismatched id and name delete
                                // nothing and leave strResult empty.
                                if (useractor.cLoginName.ToLower() == loginNameDel.ToLower())
                                {
                                    // Removal runs through Members, then Users, then
                                    // XBlogs.RemoveOf for all of the user's posts, each keyed by
                                    // the same id.
                                    ZenroTia.Entity.Members members = new ZenroTia.Entity.Members();
                                    members.Remove(int.Parse(useridDel), loginNameDel, 127823492);
                                    Users.Remove(useractor.id);
                                    XBlogs.RemoveOf(useractor.id);
                                    strResult = "删除了用户(" + loginNameDel + ")的所有信息！";
                                }
                            }
                        }
                    }
                }
                if (Request["command"].ToString() == "weibo")
                {
                    if (Request.Form["onwerDel"] != null && Request.Form["weiboList"] != null)
                    {
                        string onwerDel = Request.Form["onwerDel"].ToString();
                        string weiboList = Request.Form["weiboList"].ToString();
                        // The owner id must be exactly nine characters as typed, and the list must
                        // yield at least nine characters from XString.PureNumber.
                        if (onwerDel.Length == 9 && XString.PureNumber(weiboList).Length >= 9)
                        {
                            // The whole comma-separated list and the owner go to
                            // XBlogs.Entity.Remove first; the loop below then reconciles XBlogs
                            // and XAttributes with what that call left behind.
                            XBlogs.Entity.Remove(712312, weiboList, int.Parse(onwerDel));
                            // Each entry is trimmed, so "200000001, 200000002" works; entries that
                            // do not parse are skipped, and ids for which Load still returns a row
                            // with a non-zero id keep their XBlogs and XAttributes entries.
                            foreach (string idDel in weiboList.Split(','))
                            {
                                int id;
                                // 只移除数据库中已删除的微博
                                if (int.TryParse(idDel.Trim(), out id) && XBlogs.Entity.Load(id).id == 0) { XBlogs.Remove(id); XAttributes.Remove(id); }
                            }
                            // The message is set whenever the input checks pass, whatever Remove
                            // actually deleted.
                            strResult = "删除了用户(" + onwerDel + ")的指定微博信息！";
                        }
                    }
                }
            }
            // Deletion form for users; both forms post to default.aspx with no cmd, so the page
            // shown after any submit is this one, with strResult on top.
            if (command == "user")
            {
                StringBuilder sb0 = new StringBuilder();
                sb0.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                sb0.AppendLine("<div style=\"width:506px;height:260px;padding-left:10px;padding-top:40px;line-height:22px;\">");

                sb0.AppendLine("<form id=\"loginForm\" name=\"loginForm\" method=\"post\" action=\"default.aspx\">");
                sb0.AppendLine("<table border=\"0\" bordercolor=\"#EEEEEE\" style=\"width:600px;border-collapse:collapse;\">");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td style=\"width:130px;\"></td>");
                sb0.AppendLine("<td>");
                sb0.AppendLine("<a href=\"default.aspx?cmd=user\">删除用户信息" + "</a> | <a href=\"default.aspx?cmd=weibo\">删除微博信息" + "</a><br><br>");
                // Empty unless a deletion above finished.
                sb0.AppendLine(strResult);
                sb0.AppendLine("请输入用户信息并删除其注册、微博、项目、部门等全部信息！<br>");
                sb0.AppendLine("</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap>用户登录名：</td>");
                sb0.AppendLine("<td nowrap><input type=\"text\" id=\"loginNameDel\" name=\"loginNameDel\" class=\"normal_text\" size=\"24\" value=\"" + "\"></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap>用户编码：</td>");
                sb0.AppendLine("<td nowrap><input type=\"text\" id=\"useridDel\" name=\"useridDel\" class=\"normal_text\" size=\"16\" value=\"" + "\"> [<a href=\"javascript:void(0)\" onclick=\"showHelp();return false;\">怎么知道编码？" + "</a>]</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td></td>");
                sb0.AppendLine("<td>");
                // Carries the current cmd into the next post as command, which ties the submitted
                // fields to the matching deletion branch.
                sb0.AppendLine("<input type=\"hidden\" id=\"command\" name=\"command\" value=\"" + command + "\">");
                sb0.AppendLine("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
                sb0.AppendLine("</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap></td>");
                // Hidden help image, revealed by showHelp and hidden again on click.
                sb0.AppendLine("<td colspan=\"2\"><img id=\"helpimage\" src=\"/images/help/admin-01.jpg\" style=\"display:none;\" onclick=\"this.style.display='none';\"></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("</table>");
                sb0.AppendLine("</form>");

                sb0.AppendLine("</div>");
                sb0.AppendLine("</div>");

                sb0.AppendLine("<script language=\"javascript\">");
                sb0.AppendLine("function showHelp()");
                sb0.AppendLine("{");
                sb0.AppendLine("document.getElementById(\"helpimage\").style.display = \"\";");
                sb0.AppendLine("}");
                sb0.AppendLine("</script>");

                PageBuffer = sb0.ToString();
            }
            // Deletion form for posts; it has the same layout as the user form but asks for the
            // owner id and a comma-separated id list.
            if (command == "weibo")
            {
                StringBuilder sb0 = new StringBuilder();
                sb0.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                sb0.AppendLine("<div style=\"width:506px;height:260px;padding-left:10px;padding-top:40px;line-height:22px;\">");

                sb0.AppendLine("<form id=\"loginForm\" name=\"loginForm\" method=\"post\" action=\"default.aspx\">");
                sb0.AppendLine("<table border=\"0\" bordercolor=\"#EEEEEE\" style=\"width:600px;border-collapse:collapse;\">");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td style=\"width:130px;\"></td>");
                sb0.AppendLine("<td>");
                sb0.AppendLine("<a href=\"default.aspx?cmd=user\">删除用户信息" + "</a> | <a href=\"default.aspx?cmd=weibo\">删除微博信息" + "</a><br><br>");
                sb0.AppendLine(strResult);
                sb0.AppendLine("请输入微博信息：<br>");
                sb0.AppendLine("</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap>博主编码：</td>");
                sb0.AppendLine("<td nowrap><input type=\"text\" id=\"onwerDel\" name=\"onwerDel\" class=\"normal_text\" size=\"16\" value=\"" + "\"></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap>微博编码：</td>");
                sb0.AppendLine("<td nowrap><input type=\"text\" id=\"weiboList\" name=\"weiboList\" class=\"normal_text\" size=\"32\" value=\"" + "\"> [<a href=\"javascript:void(0)\" onclick=\"showHelp();return false;\">怎么知道编码？" + "</a>]</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td></td>");
                sb0.AppendLine("<td>");
                sb0.AppendLine("微博编码可以多个，用半角逗号分开！如:200000001,200000002");
                sb0.AppendLine("</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td></td>");
                sb0.AppendLine("<td>");
                sb0.AppendLine("<input type=\"hidden\" id=\"command\" name=\"command\" value=\"" + command + "\">");
                sb0.AppendLine("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
                sb0.AppendLine("</td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("<tr>");
                sb0.AppendLine("<td align=right nowrap></td>");
                sb0.AppendLine("<td colspan=\"2\"><img id=\"helpimage\" src=\"/images/help/admin-02.jpg\" style=\"display:none;\" onclick=\"this.style.display='none';\"></td>");
                sb0.AppendLine("</tr>");
                sb0.AppendLine("</table>");
                sb0.AppendLine("</form>");

                sb0.AppendLine("</div>");
                sb0.AppendLine("</div>");

                sb0.AppendLine("<script language=\"javascript\">");
                sb0.AppendLine("function showHelp()");
                sb0.AppendLine("{");
                sb0.AppendLine("document.getElementById(\"helpimage\").style.display = \"\";");
                sb0.AppendLine("}");
                sb0.AppendLine("</script>");

                // If cmd is anything other than user or weibo, neither block runs and PageBuffer
                // stays the empty string it started as.
                PageBuffer = sb0.ToString();
            }

        }
    }
}
