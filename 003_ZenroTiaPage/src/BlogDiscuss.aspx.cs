/*
 * Renders the discussion block for one blog entry and writes it straight to the response as UTF-8
 * HTML. Page_Load checks that the viewer is logged in and validates the "id" value and the blog's
 * owner, date, style and project membership, throwing on the first failure. Page_Error then writes
 * only that exception's message and clears the error, so each failure reaches the client as a
 * short text. After the checks the page loads the blog's discussions newest first and notes
 * whether the viewer has already posted one. It builds either a notice, for content FormatedWeibo
 * recognizes, or a posting form, and then lists the discussions.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_BlogDiscuss : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set before any output so the fragment, including its Chinese text, is declared as
            // UTF-8.
            Response.ContentType = "text/html;charset=UTF-8";

            UserInfo browse = Users.Browse;

            if (!browse.IsLogin)
            {
                // Throwing instead of redirecting hands control to Page_Error, which makes the
                // message text the whole response.
                throw new Exception("ERROR LOGIN");
            }

            // A missing "id" leaves 0 to be judged by IndexHelper.IsBlog; a non-numeric value
            // makes int.Parse throw, and Page_Error reports that the same way.
            int blogId = 0;
            if (Request["id"] != null)
            {
                blogId = int.Parse(Request["id"].ToString());
            }
            if (!IndexHelper.IsBlog(blogId))
            {
                throw new Exception("ERROR BLOG ID");
            }
            BlogInfo blog = XBlogs.Load(blogId);
            // The checks run in order and the first failing one ends the request; a Mine-style
            // blog in a project, for example, reports the read-access error before membership is
            // checked.
            if (blog.idUser < 1)
            {
                throw new Exception("ERROR BLOG ONWER ID");
            }
            // Entries dated in the future are refused.
            if (blog.dCreate > DateTime.Now)
            {
                throw new Exception("ERROR BLOG DATETIME");
            }
            // Blogs of the Mine style can be read only by their owner.
            if (blog.idStyle == (int)BlogStyle.Mine && blog.idUser != browse.id)
            {
                throw new Exception("ERROR BLOG READ ACCESS");
            }
            // When the blog belongs to a project (idProject above 0), the viewer must be a joiner
            // of it; an idProject of 0 skips this check.
            if (blog.idProject > 0)
            {
                if (!XJoiners.Find(blog.idProject, browse.id))
                {
                    throw new Exception("ERROR BLOG PROJECT ACCESS");
                }
            }

            // bMy becomes true once any of the blog's discussions was written by the viewer, and
            // the loop stops at the first match.
            bool bMy = false;
            // Discussions come back with the highest ID first, and they are rendered below in that
            // order.
            List<DiscussInfo> discusses = XDiscuss.Entity.Query("WHERE IDINFO=" + blogId, "ORDER BY ID DESC");
            foreach (DiscussInfo di in discusses)
            {
                if (di.idUser == browse.id)
                {
                    bMy = true;
                    break;
                }
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Content that FormatedWeibo recognizes gets no form; the viewer sees one of two
            // messages, chosen by whether they have already posted.
            if (FormatedWeibo.IsFormatedWeibo(blog.cContent))
            {
                if (!bMy)
                {
                    sb.AppendLine("<a name=\"AA\"></a>");
                    sb.AppendLine("<div id=\"blog_speak_mem\" style=\"display:;\">");
                    sb.AppendLine("请在上面回答问题");
                    sb.AppendLine("</div>");
                }
                else
                {
                    sb.AppendLine("<a name=\"AA\"></a>");
                    sb.AppendLine("<div id=\"blog_speak_mem\" style=\"display:;\">");
                    sb.AppendLine("哦！您已经回答过问题，不得再答！");
                    sb.AppendLine("</div>");
                }
                // Anyone other than the blog owner has the list emptied, so in this branch only
                // the owner sees the answers and everyone else reaches the empty-list message
                // below.
                if (browse.id != blog.idUser)
                {
                    discusses.Clear();
                }
            }
            else
            {
                // Other content gets a form that posts to DiscussCreate.aspx and carries the blog
                // id in a hidden field.
                sb.AppendLine("<a name=\"AA\"></a>");
                sb.AppendLine("<div id=\"blog_speak_mem\" style=\"display:;\">");
                sb.AppendLine("<form id=\"form1\" name=\"form1\" action=\"/Utility/DiscussCreate.aspx\" method=\"post\">");
                sb.AppendLine("<input type=\"hidden\" id=\"idBlog\" name=\"idBlog\" value=\"" + blogId + "\">");
                if (Me.IsMobileBrower())
                {
                    sb.AppendLine("<br><textarea id=\"cContent\" name=\"cContent\" cols=\"70\" rows=\"2\" style=\"font-size:14px;padding:5px;width:325px;height:40px;background-color:#F6F6F6;border:solid 1px #EEEEEE;\"></textarea><br>");
                }
                else
                {
                    sb.AppendLine("<textarea id=\"cContent\" name=\"cContent\" cols=\"70\" rows=\"2\" style=\"font-size:14px;padding:5px;width:625px;height:40px;background-color:#F6F6F6;border:solid 1px #EEEEEE;\"></textarea><br>");
                }
                sb.AppendLine("<table style=\"width:100%;\"><tr><td>");
                // Emits 26 emotion images, 0.gif through 25.gif, and each one calls AddEmotion
                // with its own index.
                for (int i = 0; i <= 25; i++)
                {
                    sb.AppendLine("<img src=\"/Images/Emotion/" + i + ".gif\" onclick=\"AddEmotion(" + i + ")\"> ");
                }
                sb.AppendLine("</td></tr></table>");
                // The form has no submit button, so sending it depends on the CreateDiscussSingle
                // script called from this div.
                sb.AppendLine("<div class=\"sbt\" onclick=\"CreateDiscussSingle();\"><img src=\"/images/right.gif\"></div>");
                sb.AppendLine("</form>");
                sb.AppendLine("</div>");
            }

            sb.AppendLine("<div style=\"clear:both;padding-top:10px;\">");
            // The list is empty either because the blog has no discussions or because it was
            // cleared above; the extra Chinese line shown when bMy is true covers the second case
            // for a viewer who has already answered.
            if (discusses.Count == 0)
            {
                // The Chinese and English checks are separate ifs, so each flag adds its own
                // message independently.
                if (XConfig.IsChinese)
                {
                    sb.AppendLine("没有您可以浏览的评论！");
                    if (bMy)
                    {
                        sb.AppendLine("<br>出题者才能看到所有答案！您无权限！");
                    }
                }
                if (XConfig.IsEnglish)
                {
                    sb.AppendLine("No discuss！");
                }
            }

            foreach (DiscussInfo di in discusses)
            {
                sb.AppendLine("<div id=\"blog_diz\">");
                sb.AppendLine("<div id=\"blog_diz_img\">");
                // When Users.Find returns null for the author, the entry gets the placeholder
                // avatar and a header line with only the date.
                UserInfo ui = Users.Find(di.idUser);
                if (ui == null)
                {
                    sb.AppendLine("<img src=\"/images/noname.gif\" width=\"40\" height=\"40\">");
                }
                else
                {
                    if (Me.IsMobileBrower())
                    {
                        sb.AppendLine("<div class=\"icon_pad\"><img id=\"user_icon\" src=\"" + ui.cAvatar + "\" width=\"40\" height=\"40\"></div>");
                    }
                    else
                    {
                        // The non-mobile variant adds a tips attribute that carries the author's
                        // user id.
                        sb.AppendLine("<div class=\"icon_pad\"><img id=\"user_icon\" tips=\"" + ui.id + "\" src=\"" + ui.cAvatar + "\" width=\"40\" height=\"40\"></div>");
                    }
                }
                sb.AppendLine("</div>");
                sb.AppendLine("<div id=\"blog_diz_mem\">");
                if (ui != null)
                {
                    sb.AppendLine("<a href=\"" + UrlHelper.MemberUrl(ui.id) + "\">" + HttpUtility.HtmlEncode(ui.cLoginName) + "</a> " + di.dCreate.ToString(Common.F1) + "<br>");
                }
                else
                {
                    sb.AppendLine(di.dCreate.ToString(Common.F1) + "<br>");
                }
                sb.AppendLine(di.cContent + "");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
            }
            sb.AppendLine("</div>");
            sb.AppendLine("<div style=\"clear:both;\"></div>");
            Response.Write(sb.ToString());
        }

        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException returns the innermost exception, so a wrapped error still reports
            // the message thrown in Page_Load.
            Exception err = Server.GetLastError().GetBaseException();
            Response.Write(err.Message);
            // Clearing the error ends error handling here, so the written message stays as the
            // response instead of an error page.
            Server.ClearError();
        }
    }
}
