/*
 * Searches members by the trimmed words value and writes their cards as an HTML fragment for
 * signed-in users. In the desktop layout, Highlight escapes each field and marks the matches. The
 * mobile layout is chosen whenever a mobile query value exists. It escapes fields without
 * highlighting and adds focus, fan and blog counts. The from value only decides whether the
 * blog_sz wrapper is written. For mobile requests, every /Computer/ in the finished output is
 * replaced with /Mobile/.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web;
    using System.Web.UI;

    public class _Utility_UserFind : Page
    {
        /// <summary>
        /// Both strings are HTML-encoded before Replace, so matching runs on escaped text:
        /// searching a&amp;b finds a&amp;amp;b in the encoded value. Replace is ordinal and
        /// case-sensitive, so tom does not mark Tom. Page_Load never passes an empty term, which
        /// Replace would reject with an ArgumentException.
        /// </summary>
        private static string Highlight(string value, string searchfor)
        {
            string word = HttpUtility.HtmlEncode(searchfor);
            return HttpUtility.HtmlEncode(value).Replace(word, "<font class=\"r12\">" + word + "</font>");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo login = Users.Browse;
            if (!login.IsLogin)
            {
                return;
            }
            string searchfor = "";
            if (Request["words"] != null)
            {
                // The value is trimmed before the length test, so a value of only spaces returns
                // nothing.
                searchfor = Request["words"].ToString().Trim();
            }
            if (searchfor.Length < 1)
            {
                return;
            }
            List<UserInfo> list = Users.Search(searchfor);
            StringBuilder sb = new StringBuilder();
            // Any from value, even an empty one, suppresses both this opening tag and its closing
            // tag below, which keeps the two in step.
            if (Request["from"] == null)
            {
                sb.AppendLine("<div class=\"blog_sz\">");
            }
            foreach (UserInfo user in list)
            {
                // Only the presence of mobile matters, not its value; it picks the layout for
                // every card.
                if (Request["mobile"] == null)
                {
                    sb.AppendLine("<div style=\"float:left;padding:10px;width:290px;height:160px;\">");
                    sb.Append("<div style=\"float:left;width:100px;height:120px;\">");
                    sb.Append("<img src=\"" + HttpUtility.HtmlAttributeEncode(user.cAvatar) + "\" width=\"90\" height=\"90\" onerror=\"ShowDefaultImage(this);\" style=\"float:left;margin-bottom:10px;\">");
                    // The caller's own card gets no focus or message buttons.
                    if (login.id != user.id)
                    {
                        // XFocus.IsMyFocus picks between the two button states. Both call
                        // FocusAction with the member id and XString.MD5 of that id, and differ
                        // only in class, title and label.
                        if (XFocus.IsMyFocus(login.id, user.id))
                        {
                            sb.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:65px;\" title=\"delete\" onclick=\"FocusAction(this," + user.id + ",'" + XString.MD5(user.id.ToString()) + "')\">" + Z.C("取消关注") + "</div>");
                        }
                        else
                        {
                            sb.AppendLine("<div name=\"over_obj\" class=\"fcs_out\" style=\"width:65px;\" title=\"create\" onclick=\"FocusAction(this," + user.id + ",'" + XString.MD5(user.id.ToString()) + "')\">" + Z.C("关注") + "</div>");
                        }
                        // The message button asks DropMobile to open the chat page for this member
                        // at 320 by 570.
                        sb.AppendLine("<div name=\"over_obj\" class=\"msg_out\" style=\"width:65px;\" style=\"float:left;\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + user.id + "')\">" + Z.C("私信") + "</div>");
                    }
                    sb.Append("</div>");
                    sb.Append("<div style=\"float:right;width:180px;height:150px;\">");
                    sb.Append("<div id=\"blog_d_usr_line\">");
                    // The login name links to the member page, and matches of the search term are
                    // wrapped by Highlight.
                    sb.Append("" + Z.C("用户") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.MemberUrl(user.id) + "\">" + Highlight(user.cLoginName, searchfor) + "</a>");
                    sb.AppendLine("</div>");
                    sb.Append("<div id=\"blog_d_usr_line\">");
                    sb.Append("" + Z.C("姓名") + "&nbsp;:&nbsp;" + Highlight(user.cName, searchfor) + "");
                    sb.AppendLine("</div>");
                    sb.Append("<div id=\"blog_d_usr_line\">");
                    sb.Append("" + Z.C("电话") + "&nbsp;:&nbsp;" + Highlight(user.cPhone, searchfor) + "");
                    sb.AppendLine("</div>");
                    sb.Append("<div id=\"blog_d_usr_line\">");
                    sb.Append("" + Z.C("手机") + "&nbsp;:&nbsp;" + Highlight(user.cMobile, searchfor) + "");
                    sb.AppendLine("</div>");
                    sb.Append("<div id=\"blog_d_usr_line\">");
                    sb.Append("" + Z.C("邮箱") + "&nbsp;:&nbsp;" + Highlight(user.cMail, searchfor) + "");
                    sb.AppendLine("</div>");
                    sb.Append("<div id=\"blog_d_usr_line\">");
                    sb.Append("ＱＱ&nbsp;:&nbsp;" + Highlight(user.cQQ, searchfor) + "");
                    sb.AppendLine("</div>");
                    sb.AppendLine("</div>");
                    sb.AppendLine("</div>");
                }
                else
                {
                    sb.AppendLine("<div style=\"clear:both;height:120px;padding-top:5px;border-top:dotted 1px #CCCCCC;margin-bottom:10px;\">");
                    sb.AppendLine("<div style=\"float:left;width:100px;height:100px;padding-left:5px;padding-top:2px;\">");
                    // On mobile, the avatar itself links to the chat page for this member.
                    sb.AppendLine("<a href=\"/Mobile/WeiXin/Default.aspx?listener=" + user.id + "\"><img id=\"user_icon\" tips=\"" + user.id + "\" src=\"" + HttpUtility.HtmlAttributeEncode(user.cAvatar) + "\" width=\"90\" style=\"margin-bottom:2px;\"></a>");
                    // As on desktop, focus buttons are left out on the caller's own card.
                    if (login.id != user.id)
                    {
                        if (XFocus.IsMyFocus(login.id, user.id))
                        {
                            sb.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:66px;\" title=\"delete\" onclick=\"FocusAction(this," + user.id + ",'" + XString.MD5(user.id.ToString()) + "')\">" + Z.C("取消关注") + "</div>");
                        }
                        else
                        {
                            sb.AppendLine("<div name=\"over_obj\" class=\"fcs_out\" style=\"width:66px;\" title=\"create\" onclick=\"FocusAction(this," + user.id + ",'" + XString.MD5(user.id.ToString()) + "')\">" + Z.C("关注") + "</div>");
                        }
                    }
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"float:left;width:200px;height:110px;overflow:hidden;\">");
                    // Mobile fields go through plain HtmlEncode, so the search term is not
                    // highlighted in them.
                    sb.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + user.id + "\" style=\"font-size:16px;\">" + HttpUtility.HtmlEncode(user.cLoginName) + "</a> ");
                    sb.AppendLine("<a href=\"/Mobile/Focus.aspx?id=" + user.id + "\">" + Z.C("关注") + "</a> " + user.iFocus + " ");
                    sb.AppendLine("<a href=\"/Mobile/Fans.aspx?id=" + user.id + "\">" + Z.C("粉丝") + "</a> " + user.iFans + " ");
                    sb.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + user.id + "\">" + Z.C("微博") + "</a> " + user.iBlogs + "<br>");
                    sb.AppendLine("" + Z.C("姓名") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(user.cName) + "<br>");
                    sb.AppendLine("" + Z.C("电话") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(user.cPhone) + " <br>");
                    sb.AppendLine("" + Z.C("手机") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(user.cMobile) + " <br>");
                    // The mail address is attribute-encoded inside the mailto link and
                    // HTML-encoded in its visible text.
                    sb.AppendLine("" + Z.C("邮箱") + "&nbsp;:&nbsp;<a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(user.cMail) + "\">" + HttpUtility.HtmlEncode(user.cMail) + "</a> <br>");
                    sb.AppendLine("ＱＱ&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(user.cQQ) + " ");
                    sb.AppendLine("</div>");
                    sb.AppendLine("</div>");
                }
            }
            // This clearing element ends the floated cards before the optional wrapper closes.
            sb.AppendLine("<div style=\"clear:both;\"></div>");
            if (Request["from"] == null)
            {
                sb.AppendLine("</div>");
            }
            string content = sb.ToString();
            if (Request["mobile"] != null)
            {
                // This is a plain Replace over the whole fragment, so any /Computer/ text changes,
                // including text inside member fields.
                content = content.Replace("/Computer/", "/Mobile/");
            }
            Response.Write(content);
        }
    }
}
