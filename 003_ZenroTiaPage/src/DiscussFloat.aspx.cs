/*
 * Renders a small HTML page with a quick comment box for one blog post and the five newest
 * comments on that post. It runs inside a frame, since its links and redirect move
 * `window.parent`. Page_Load first checks that the visitor is logged in and that the post is not
 * in the form `IsFormatedWeibo` detects. In that second case it only sends a script that sends the
 * parent window to the full blog page. Otherwise it writes the whole response from one
 * StringBuilder. The form posts the comment text, the post id and `mode=1` to
 * `DiscussCreate.aspx`.
 */
using System;
using System.Web;
using System.Text;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_DiscussFloat : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // The content type is set by hand because all markup is written straight to Response,
            // and it includes non-ASCII text.
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo Employee = Users.Browse;
            // Anonymous visitors get nothing written by Page_Load, and no redirect.
            if(!Employee.IsLogin)
            {
                return;
            }

            int idBlog = 0;
            // A missing id leaves idBlog at 0, which is still passed to XBlogs.Load. A non-numeric
            // id makes int.Parse throw a FormatException.
            if (Request["id"] != null) { idBlog = int.Parse(Request["id"].ToString());}
            BlogInfo Blog = XBlogs.Load(idBlog);
            // For such posts the only output is the script below, which points the parent window
            // at the blog page with the same id. The return skips all other markup.
            if (FormatedWeibo.IsFormatedWeibo(Blog.cContent))
            {
                Response.Write("<script language=\"javascript\">window.parent.location='/Computer/Blog.aspx?id=" + idBlog + "';</script>");
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"x-ua-compatible\" content=\"IE=edge\">");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<style>");
            sb.AppendLine("* { font-size:12px;color:#666666; }");
            sb.AppendLine(".a { font-size:12px;color:#058CD5;cursor:pointer;text-decoration: underline; }");
            sb.AppendLine(".sbt       { float:left;width:60px;height:18px;padding-top:7px;background-color:#EEEEEE;border:solid 1px #CCCCCC;font-size:12px;text-align:center;cursor:pointer;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-right:3px; }");
            sb.AppendLine(".sbt:hover { float:left;width:60px;height:18px;padding-top:7px;background-color:#DADADA;border:solid 1px #CCCCCC;font-size:12px;text-align:center;cursor:pointer;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-right:3px; }");
            sb.AppendLine("</style>");
            sb.AppendLine("<table id=\"tab2\" width=\"300\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
            // The form sits inside the table element. It posts DiscussContent, idBlog and mode to
            // DiscussCreate.aspx.
            sb.AppendLine("<form id=\"frmFloatDiscuss\" name=\"frmFloatDiscuss\" action=\"/Utility/DiscussCreate.aspx\" method=\"post\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("   <td>");
            sb.AppendLine("      <textarea id=\"DiscussContent\" name=\"DiscussContent\" cols=\"20\" rows=\"3\" style=\"width:315px;height:80px;padding:10px;border:solid 1px #CCCCCC;\"></textarea>");
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("   <td>");
            // IsChinese and IsEnglish are tested one after the other. The link appears once for
            // each flag that is true, and is missing when neither is set.
            if (XConfig.IsChinese)
            {
                sb.AppendLine("      <font class=\"a\" onclick=\"window.parent.location='/Computer/Blog.aspx?id=" + idBlog + "';\">点击这里查看全部评论...</font>");
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("      <font class=\"a\" onclick=\"window.parent.location='/Computer/Blog.aspx?id=" + idBlog + "';\">Click read all discuss...</font>");
            }
            sb.AppendLine("         <input type=\"hidden\" id=\"idBlog\" name=\"idBlog\" value=\"" + idBlog + "\">");
            sb.AppendLine("         <input type=\"hidden\" id=\"mode\" name=\"mode\" value=\"1\">");
            // The button refuses an empty textarea on the client before calling the form's submit.
            sb.AppendLine("         <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"if(document.getElementById('DiscussContent').value.length==0) { return false; } document.frmFloatDiscuss.submit();return true;\"><img src=\"/images/right.gif\"></div>");
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</form>");
            sb.AppendLine("</table>");

            // ID DESC puts the newest comments first, so the five the loop keeps are the five most
            // recent.
            List<DiscussInfo> infos = XDiscuss.Entity.Query("WHERE IDINFO="+idBlog, "ORDER BY ID DESC");
            if (infos.Count>0)
            {
                int count = 0;
                foreach (DiscussInfo info in infos)
                {
                    // The author of each comment is looked up to build the member link and show
                    // the login name.
                    UserInfo Publisher = Users.Find(info.idUser);
                    sb.AppendLine("<div style=\"overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
                    sb.AppendLine("" + info.dCreate.ToString("MM-dd HH:mm") +" <a href=\"" + UrlHelper.MemberUrl(Publisher.id) + "\">"+Publisher.cLoginName+"</a> ");
                    sb.AppendLine(info.cContent + "<br>");
                    sb.AppendLine("</div>");
                    count++;
                    // The loop stops after the fifth row. For example, with 8 comments only the 5
                    // with the highest IDs are rendered.
                    if (count >= 5) { break; }
                }
            }
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            Response.Write(sb.ToString());
        }
    }
}
