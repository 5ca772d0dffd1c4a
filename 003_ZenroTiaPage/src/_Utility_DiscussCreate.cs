/*
 * Adds a comment by the logged-in user to a blog post, increments the post's comment counter, and
 * notifies the post's author unless the commenter is that author. Without a "mode" value the
 * browser is redirected to the post's "#AA" anchor. With a mode value, a script calls
 * window.parent.BlogEcho instead. A failed check returns with an empty response.
 */
using System;
using System.Text;
using System.Web.Security;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_DiscussCreate : System.Web.UI.Page
    {
        public string PageResult = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                return;
            }

            int idBlog = 0;
            if (Request["idBlog"] != null)
            {
                idBlog = int.Parse(Request["idBlog"].ToString());
            }
            if (idBlog <= 0)
            {
                return;
            }

            DiscussInfo entity = new DiscussInfo();
            entity.idInfo = idBlog;                   //发言的ID号
            entity.idUser = browse.id;                //发表用户
            if (Request["cContent"] != null)
            {
                entity.cContent = Request["cContent"].ToString();
            }
            // When both fields are sent, DiscussContent overrides cContent.
            if (Request["DiscussContent"] != null)
            {
                entity.cContent = Request["DiscussContent"].ToString();
            }
            // Empty text stops here. Common.BadContent then checks the raw text, before
            // XString.UnHtml processes it.
            if (entity.cContent.Length == 0)
            {
                return;
            }

            if (Common.BadContent(entity.cContent))
            {
                return;
            }

            entity.cContent = XString.UnHtml(entity.cContent);
            // "[EM]" markers are turned into emotion HTML after UnHtml, so that generated HTML
            // does not pass through UnHtml.
            if (entity.cContent.Contains("[EM]"))
            {
                entity.cContent = XString.Emotion2Html(entity.cContent);
            }
            XDiscuss.Entity.Insert(entity);
            // The counter is raised in the database by an SQL expression rather than by writing
            // back a loaded value.
            XBlogs.Entity.UpdateByCommand(entity.idInfo, "IDISCUSS=IDISCUSS+1");

            // The post is loaded after the insert to find its author for the notice.
            BlogInfo blog = XBlogs.Load(idBlog);
            if (browse.id != blog.idUser)
            {
                StringBuilder buf = new StringBuilder();
                if (XConfig.IsChinese)
                {
                    buf.Append("" + browse.cLoginName + "给您微博发表评论说“" + entity.cContent + "”");
                    buf.Append("<a href=\"" + UrlHelper.BlogUrl(blog.id) + "#AA\">点击查看...</a>");
                }
                if (XConfig.IsEnglish)
                {
                    buf.Append("" + browse.cLoginName + " write discuss " + entity.cContent + " for your blog, ");
                    buf.Append("<a href=\"" + UrlHelper.BlogUrl(blog.id) + "#AA\">detail...</a>");
                }
                // The notice is keyed by CodeOfDiscuss(post, author) and addressed to the author.
                MessageInfo msg = new MessageInfo(XMessage.CodeOfDiscuss(idBlog, blog.idUser), blog.idUser, browse.id, buf.ToString());
                XMessage.Append(msg);
            }
            blog.iDiscuss += 1;

            if (Request["mode"] == null)
            {
                Response.Redirect(UrlHelper.BlogUrl(idBlog) + "#AA");
                return;
            }

            Response.Write("<script language=\"javascript\">window.parent.BlogEcho(" + idBlog + ",0);</script>");
        }
    }
}
