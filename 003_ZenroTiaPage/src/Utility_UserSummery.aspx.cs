/*
 * Builds a user's profile sidebar as one HTML fragment. The iduser parameter chooses the subject:
 * a negative value returns only a short philosophy panel, a missing value shows the viewer, and
 * any other value shows that user. The fragment holds the avatar, name, rank, the follow, fan and
 * post counts, and controls that depend on whether viewers see their own card. It adds departments
 * and projects under release 2012, twenty hot topics, and widgets when the HttpFrom value ends at
 * the computer home page. With a mobile parameter, "/Computer/" links are rewritten to "/Mobile/".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;
using System.Text;

namespace ZenroTia.Page
{
    public class _Utility_UserSummery : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo browse = Users.Browse;
            UserInfo p = new UserInfo();
            int iduser = 0;
            if (Request["iduser"] != null)
            {
                // A non-numeric iduser throws. Zero is not negative, so it goes on to
                // Users.Find(0).
                iduser = int.Parse(Request["iduser"].ToString());
                if (iduser < 0)
                {
                    StringBuilder k = new StringBuilder();

                    // The Chinese panel comes from LorriTro.QueryRight and the English one is
                    // fixed text; the two language checks are independent.
                    if (XConfig.IsChinese)
                    {
                        k.AppendLine("<div id=\"blog_d_mid\">");
                        k.Append(LorriTro.QueryRight());
                        k.AppendLine("<div id=\"blog_d_clear\"></div>");
                        k.AppendLine("</div>");
                    }
                    //----------------
                    if (XConfig.IsEnglish)
                    {
                        k.Append("<div id=\"blog_d_mid\" style=\"white-space: normal; word-break: keep-all;\">");
                        k.Append("<div style=\"clear:both;margin-bottom:10px;\"><img src=\"/images/kz.gif\"></div>");
                        k.Append("<font style=\"font-family:楷体;font-size:16px;color:#AAAAAA;\">");
                        k.Append("The Confucius(Circa 551-479 BC), ");
                        k.Append("Chinese name LorriTro, ");
                        k.Append("a leader of philosophy and great educator, ");
                        k.Append("your best source of ideas and thinking.");
                        k.Append("</font>");
                        k.Append("<div id=\"blog_d_clear\"></div>");
                        k.AppendLine("</div>");
                    }
                    //----------------
                    Response.Write(k.ToString());
                    // The panel is the whole response; none of the profile below is written.
                    return;
                }
                p = Users.Find(iduser);
            }
            else
            {
                // Without iduser the card shows the viewer, so browse.id equals p.id and the
                // own-card controls below are chosen.
                p = Users.Browse;
            }
            //--------------------
            StringBuilder s = new StringBuilder();
            //--------------------
            s.AppendLine("<div id=\"blog_d_mid\" class=\"right_msg\" style=\"width:240px;height:0px;display:none;padding:0px;\">");
            s.AppendLine("<span id=\"blog_first\"></span>");
            s.AppendLine("<span id=\"msg_pad\"></span>");
            s.AppendLine("<span id=\"sound_pad\"></span>");
            s.AppendLine("</div>");
            //--------------------
            s.AppendLine("<div id=\"blog_d_mid2\" style=\"clear:both;\">");

            s.Append("<div style=\"float:left;width:100px;height:90px;\" ");
            // Clicking the avatar area goes to Detail.aspx for the shown user.
            s.AppendLine("onclick=\"window.location='/Computer/Detail.aspx?id=" + p.id + "';\">");

            // The avatar URL is attribute-encoded; ShowDefaultImage runs if the image fails to
            // load.
            s.Append("<img src=\"" + HttpUtility.HtmlAttributeEncode(p.cAvatar) + "\" width=\"90\" height=\"90\" onerror=\"ShowDefaultImage(this);\" ");
            if (XConfig.IsChinese)
            {
                s.Append("onmouseover=\"document.getElementById('blog_d_me').innerHTML='点击查看与修改个人信息及头像';\" ");
            }
            if (XConfig.IsEnglish)
            {
                s.Append("onmouseover=\"document.getElementById('blog_d_me').innerHTML='click to see personal info.';\" ");
            }
            s.AppendLine("onmouseout=\"document.getElementById('blog_d_me').innerHTML='';\">");
            s.AppendLine("</div>");

            s.AppendLine("<div style=\"float:right;width:100px;height:45px;text-align:left;font-size:12px;\" onclick=\"window.location='/Computer/Top.aspx'\">");
            s.AppendLine("<font style=\"font-size:14px;\">" + HttpUtility.HtmlEncode(p.cLoginName) + "</font><br>");
            // The rank label comes from Users.RankOf, followed by the numeric iRank score.
            s.AppendLine("<div class=\"rank\">" + Users.RankOf(p.id) + "</div>");
            s.AppendLine("<div class=\"rank_score\">" + p.iRank + "</div>");
            s.AppendLine("</div>");
            s.AppendLine("<div id=\"blog_d_me\"></div>");

            s.AppendLine("<div style=\"clear:both;width:200px;height:10px;font-size:1px;line-height:1px;\"></div>");

            s.AppendLine("<table width=\"200\">");
            s.AppendLine("<tr>");

            s.Append("<td style=\"font-size:12px;border-right:solid 1px #EEEEEE;color:#888888;\">");
            // Each count links to its own list page for the shown user: focus, fans and blog list.
            s.AppendLine("<a href=\"/Computer/Focus.aspx?id=" + p.id + "\" style=\"font-size:20px;\">" + p.iFocus + "</a><br>" + Z.C("关注") + "</td>");

            s.AppendLine("<td style=\"width:5px;\"></td>");

            s.Append("<td style=\"font-size:12px;border-right:solid 1px #EEEEEE;color:#888888;\">");
            s.AppendLine("<a href=\"/Computer/Fans.aspx?id=" + p.id + "\" style=\"font-size:20px;\">" + p.iFans + "</a><br>" + Z.C("粉丝") + "</td>");

            s.AppendLine("<td style=\"width:5px;\"></td>");

            s.Append("<td style=\"font-size:12px;color:#888888;\">");
            s.AppendLine("<a href=\"/Computer/BlogList.aspx?id=" + p.id + "\"  style=\"font-size:20px;\">" + p.iBlogs + "</a><br>" + Z.C("微博") + "</td>");

            s.AppendLine("</tr>");
            s.AppendLine("</table>");
            //--------------------
            if (browse.id != p.id)
            {
                s.AppendLine("<div style=\"padding-top:10px;\">");
                s.AppendLine("<div id=\"focus_pad\" style=\"float:left;\">");
                if (XFocus.IsMyFocus(browse.id, p.id))
                {
                    // FocusAction receives the user id and XString.MD5 of the id as text, for
                    // example the MD5 of "5" for user 5. The two buttons differ only in class,
                    // title and label.
                    s.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:65px;\" title=\"delete\" onclick=\"FocusAction(this," + p.id + ",'" + XString.MD5(p.id.ToString()) + "')\">" + Z.C("取消关注") + "</div>");
                }
                else
                {
                    s.AppendLine("<div name=\"over_obj\" class=\"fcs_out\" style=\"width:65px;\" title=\"create\" onclick=\"FocusAction(this," + p.id + ",'" + XString.MD5(p.id.ToString()) + "')\">" + Z.C("关注") + "</div>");
                }
                s.AppendLine("</div>");
                s.AppendLine("<div name=\"over_obj\" class=\"msg_out\" style=\"width:45px;\" style=\"float:left;\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + p.id + "')\">" + Z.C("私信") + "</div>");
                s.AppendLine("</div>");
            }
            else
            {
                // On the viewer's own card there is a message button with no listener and a logout
                // button.
                s.AppendLine("<div style=\"padding-top:10px;\">");
                s.AppendLine("<div id=\"focus_pad\" style=\"float:left;\">");
                s.AppendLine("<div name=\"over_obj\" class=\"msg_out\" style=\"width:45px;\" style=\"float:left;\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx')\">" + Z.C("私信") + "</div>");
                s.AppendLine("<div name=\"over_obj\" class=\"del_out\" style=\"width:45px;\" style=\"float:left;\" onclick=\"window.location='/Computer/Logout.aspx';\">" + Z.C("退出") + "</div>");
                s.AppendLine("</div>");
            }
            //--------------------
            s.AppendLine("</div>");
            s.AppendLine("</div>");
            //--------------------
            if (XConfig.GetRelease == 2012)
            {
                s.AppendLine("<div id=\"blog_d_mid\">");
                s.AppendLine("<div style=\"clear:both;height:25px;\">");
                s.AppendLine("<div style=\"float:left;font-size:14px;\">" + Z.C("部门与项目") + "</div>");
                s.AppendLine("</div>");
                s.AppendLine("<div style=\"clear:both;width:200px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
                if (p.idDepartment > 0)
                {
                    // A department name that is empty or one character long is not shown, even
                    // though idDepartment is set.
                    if (p.cDepartment.Length > 1)
                    {
                        s.AppendLine("&bull; <a href=\"/Computer/Department.aspx\">" + HttpUtility.HtmlEncode(p.cDepartment) + "</a><br>");
                    }
                }
                else
                {
                    s.AppendLine("&bull; " + Z.C("未入职任何部门") + " ");
                    if (browse.id == p.id)
                    {
                        s.AppendLine("<a href=\"/Computer/DepartmentList.aspx\">" + Z.C("点击加入") + "</a><br>");
                    }
                    else
                    {
                        s.AppendLine("<br>");
                    }
                }
                int project_count = 0;
                // Lists each non-expired project in XProjects.TreeNodes that XJoiners.Find reports
                // the shown user has joined, and counts them for the empty check below.
                foreach (ProjectInfo info in XProjects.TreeNodes)
                {
                    if (!info.Expired)
                    {
                        if (XJoiners.Find(info.id, p.id))
                        {
                            s.AppendLine("&bull; <a href=\"" + UrlHelper.ProjectUrl(info.id) + "\">" + HttpUtility.HtmlEncode(info.cTitle) + "</a><br>");
                            project_count++;
                        }
                    }
                }

                if (project_count == 0)
                {
                    s.AppendLine("&bull; " + Z.C("未参加任何项目") + " ");
                    // The join links are offered only on the viewer's own card; other viewers see
                    // plain text.
                    if (browse.id == p.id)
                    {
                        s.AppendLine("<a href=\"/Computer/ProjectList.aspx\">" + Z.C("点击参加") + "</a>");
                    }
                }
                s.AppendLine("</div>");
                s.AppendLine("</div>");
            }
            //--------------------
            s.AppendLine("<div id=\"blog_d_mid\">");
            s.AppendLine("<div style=\"clear:both;height:25px;\">");
            s.AppendLine("<div style=\"float:left;font-size:14px;\">热门话题&nbsp;&nbsp;<a href=\"/Computer/Top.aspx\"><img src=\"/Images/Plus.gif\" style=\"margin-right:3px;\">更多排行榜</a></div>");
            s.AppendLine("</div>");
            s.AppendLine("<div style=\"clear:both;width:200px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
            // Appends the top 20 entries from XTopics.HotTopics.
            s.Append(XTopics.HotTopics(20));
            s.AppendLine("</div>");
            s.AppendLine("<div id=\"blog_d_clear\"></div>");
            s.AppendLine("</div>");
            //--------------------
            string HTTP_FROM = Me.HttpFrom.ToLower();
            // The HttpFrom value is lowercased, so "/Computer/Default.aspx" also matches. Each
            // widget then appears only when its XConfig.Info flag equals 1.
            if (HTTP_FROM.EndsWith("/computer/default.aspx") || HTTP_FROM.EndsWith("/computer/"))
            {
                if (XConfig.Info.iWeatherWidget == 1)
                {
                    s.AppendLine("<div id=\"blog_d_mid\" style=\"width:228px;padding:6px;\">");
                    s.AppendLine("<iframe name=\"weather_inc\" src=\"http://tianqi.xixik.com/cframe/8\" width=\"225\" height=\"90\" frameborder=\"0\" marginwidth=\"0\" marginheight=\"0\" scrolling=\"no\"></iframe>");
                    s.AppendLine("</div>");
                }

                if (XConfig.Info.iStockWidget == 1)
                {
                    DateTime dtn = DateTime.Now;
                    // DayOfWeek numbers Sunday as 0 and Saturday as 6, so the stock chart shows
                    // only from Monday to Friday.
                    if (Convert.ToInt16(dtn.DayOfWeek) != 6)//Saturday
                    {
                        DateTime dts = DateTime.Now;
                        if (Convert.ToInt16(dts.DayOfWeek) != 0)//Sunday
                        {
                            s.AppendLine("<div id=\"blog_d_mid\" style=\"width:228px;padding:6px;\">");
                            s.AppendLine("<a href=\"http://stock.sina.com.cn\" target=\"_blank\"><img src=\"http://image.sinajs.cn/newchart/min/n/sh000001.gif\" width=\"228\" border=0></a>");
                            s.AppendLine("</div>");
                        }
                    }
                }
            }
            //--------------------
            string code = s.ToString();
            if (Request["mobile"] != null)
            {
                // Replace is case-sensitive: "/Computer/Detail.aspx?id=5" becomes
                // "/Mobile/Detail.aspx?id=5", but a lowercase "/computer/" would stay unchanged.
                code = code.Replace("/Computer/", "/Mobile/");
            }
            Response.Write(code);
        }
    }
}
