/*
 * Private-message chat page between the signed-in user and the listener named in the query string.
 * A posted form stores the new message, trimmed to 250 characters plus an ellipsis, and leaves the
 * listener an in-site notice. The page then removes the current user's notice for this
 * conversation. It renders the pair's messages from the last 15 days, oldest first, as right-side
 * bubbles for the user's own messages and left-side bubbles for the listener's. Script variables
 * holding the last message id and both user ids follow, and all of this goes into PageBuffer,
 * while UserId and UserName describe the listener.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_WeiXin_Default : System.Web.UI.Page
    {
        /// <summary>
        /// The listener's id as text; UserName holds the listener's login name.
        /// </summary>
        public string UserId   = "";
        public string UserName = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // 检测是否登录
            UserInfo browse = Users.Browse;
            // Visitors who are not logged in get the page with every field empty.
            if (!browse.IsLogin)
            {
                return;
            }
            // 请求页面
            int listener = 0;
            if (Request["listener"] != null)
            {
                listener = int.Parse(Request["listener"].ToString());
            }
            // A missing listener (0) or any id below 100000000 is sent to Friends.aspx, and
            // Redirect ends the response there.
            if (listener < 100000000)
            {
                Response.Redirect("Friends.aspx");
            }
            UserInfo other = Users.Find(listener);
            UserName = other.cLoginName;
            UserId   = listener.ToString();

            // 发布内容
            if (Request.Form.Count > 0)
            {
                string content = Request["content"].ToString();
                // Text longer than 250 characters becomes 253 with the ellipsis, which still
                // passes the 256 limit below. Empty content is not stored.
                if (content.Length > 250)
                {
                    content = content.Substring(0, 250) + "...";
                }
                if (content.Length > 0 && content.Length <= 256)
                {
                    // 保存私信
                    XWeiXin.Append(new WeiXinInfo(browse.id, listener, XString.UnHtml(content)));
                    // 存储站内消息
                    StringBuilder builder = new StringBuilder();
                    if (XConfig.IsChinese)
                    {
                        builder.Append("“" + browse.cLoginName + "”给您发了私信！");
                        builder.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener="+browse.id+"')\">点击查看</font>");
                    }
                    if (XConfig.IsEnglish)
                    {
                        builder.Append("" + browse.cLoginName + " send message to you. ");
                    builder.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener="+browse.id+"')\">detail...</font>");
                    }
                    // The notice is keyed by CodeOfWeiXin(sender, listener) and addressed to the
                    // listener, and its link opens this chat with the sender as the listener.
                    XMessage.Append(new MessageInfo(XMessage.CodeOfWeiXin(browse.id, listener), listener, browse.id, builder.ToString()));
                }
            }
            // 离开微信页面
            XMessage.Remove(browse.id, XMessage.CodeOfWeiXin(listener, browse.id));

            // 查询获得所有的聊天信息
            // 格式化微信信息
            List<WeiXinInfo> buffers = XWeiXin.Entity.Query("WHERE IDGROUP=" + XWeiXin.Group(browse.id, listener) + " AND DCREATE>'" + DateTime.Now.AddDays(-15) + "'", "ORDER BY ID ASC");
            StringBuilder prints = new StringBuilder();
            // After the loop this holds the id of the last, and so newest, message rendered; it
            // stays 0 when there are none.
            int id_last = 0;
            foreach (WeiXinInfo xin in buffers)
            {
                prints.AppendLine("<div style=\"background-color:#F3F1DA;\">");
                id_last = xin.id;
                // 自己说的 
                if (xin.idSayer == browse.id)
                {
                    // The user's own messages are right-aligned, with the user's avatar in the
                    // right-hand cell.
                    prints.AppendLine("<table class=\"new_table\" style=\"width:300px;\">");
                    prints.AppendLine("<tr><td colspan=\"2\" style=\"color:#AAAAAA;text-align:right;padding-right:50px;font-size:10px;\">" + Common.DateFormating(xin.dCreate) + "</td></tr>");
                    prints.AppendLine("<tr><td>");

                    // Content starting with an img tag is written as is, as is content containing
                    // onclick=. Any other text goes through XString.TruncWidth(content, 210, 30).
                    if (xin.cContent.StartsWith("<img "))
                    {
                        prints.AppendLine("" + xin.cContent + "");
                    }
                    else
                    {
                        prints.AppendLine("<div class=\"right_memo\">");
                        prints.AppendLine("" + (xin.cContent.Contains("onclick=") ? xin.cContent : XString.TruncWidth(xin.cContent, 210, 30)) + "");
                        prints.AppendLine("</div>");
                    }

                    prints.AppendLine("<td style=\"width:50px;text-align:right;\" valign=\"top\"><img src=\"" + browse.cAvatar + "\" width=\"40\" height=\"40\"></td></tr></table>");
                }
                else
                {
                    // The listener's messages are left-aligned, with the listener's avatar in the
                    // left-hand cell.
                    prints.AppendLine("<table class=\"new_table\" style=\"width:300px;\">");
                    prints.AppendLine("<tr><td colspan=\"2\" style=\"color:#AAAAAA;text-align:left;padding-left:50px;font-size:10px;\">" + Common.DateFormating(xin.dCreate) + "</td></tr>");
                    prints.AppendLine("<tr>");
                    prints.AppendLine("<td style=\"width:50px;text-align:left;\" valign=\"top\"><img src=\"" + other.cAvatar + "\" width=\"40\" height=\"40\"></td>");
                    prints.AppendLine("<td>");

                    if (xin.cContent.StartsWith("<img "))
                    {
                        prints.AppendLine("" + xin.cContent + "");
                    }
                    else
                    {
                        prints.AppendLine("<div class=\"left_memo\">");
                        prints.AppendLine("" + (xin.cContent.Contains("onclick=") ? xin.cContent : XString.TruncWidth(xin.cContent, 210, 30)) + "");
                        prints.AppendLine("</div>");
                    }

                    prints.AppendLine("</td></tr></table>");
                }
                prints.AppendLine("<div style=\"clear:both;width:1px;height:0px;font-size:0px;line-height:0px;\"></div>");
                prints.AppendLine("</div>");
                prints.AppendLine("");
            }
            // 记录末尾ID
            prints.AppendLine("<script language=\"javascript\">");
            // These variables expose the last message id and both user ids to the page's client
            // script.
            prints.AppendLine("var last_index=" + id_last + ";");
            prints.AppendLine("var id_dayer=" + browse.id + ";");
            prints.AppendLine("var id_listener=" + listener + ";");
            prints.AppendLine("</script>");

            PageBuffer = prints.ToString();
        }

        /// <summary>
        /// The rendered conversation plus its trailing script block.
        /// </summary>
        public string PageBuffer = "";
    }
}
