/*
 * Renders a preview panel for one uploaded document into PageBuffer instead of writing to the
 * response. It needs a logged-in user and a positive id matching a document row. Access is decided
 * by XBlogs.CanRead on the blog the document belongs to, using the reader's department. Two
 * layouts differ only in where the displayed text comes from: XContent.Load when the stored
 * content starts with "unknow", the stored content otherwise. Both add a preview button with a
 * signed link and a download button.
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
    /// 文件预览
    /// </summary>
    public partial class _Computer_Include_FileShow : System.Web.UI.Page
    {
        /// <summary>
        /// Every return path sets this field, to a short message or to the rendered table.
        /// </summary>
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo user = Users.Browse;
            if (user.IsLogin == false)
            {
                this.PageBuffer = "not login";
                return;
            }
            int file = 0;
            if (Request["id"] != null)
            {
                file = int.Parse(Request["id"].ToString());
            }
            // A missing id leaves 0 and gets the same not-found message as an unknown id; a
            // non-numeric id throws from int.Parse.
            if (file <= 0)
            {
                this.PageBuffer = "not found file!";
                return;
            }
            // file is an int, so only digits are put into the WHERE clause.
            List<DocumentInfo> docs = XDocuments.Entity.Query("WHERE ID=" + file, "");
            if (docs.Count == 0)
            {
                this.PageBuffer = "not found file!";
                return;
            }
            DocumentInfo info = docs[0];
            // Permission comes from the blog that owns the document through idInfo, not from the
            // document itself.
            BlogInfo blog = XBlogs.Load(info.idInfo);
            // The user is looked up again to get the department that CanRead needs.
            UserInfo reader = Users.Find(user.id);
            if (XBlogs.CanRead(user.id, reader.idDepartment, blog) == false)
            {
                this.PageBuffer = "您没有阅读本文的权利!";
                if (XConfig.IsEnglish)
                {
                    PageBuffer = "Cann't access this file!";
                }
                return;
            }
            StringBuilder sb = new StringBuilder();
            // For content marked "unknow", the text is loaded by the file's cImageUrl and creation
            // time instead of the stored content.
            if (info.cContent.StartsWith("unknow"))
            {
                sb.AppendLine("<table>");
                sb.AppendLine("<tr><td style=\"width:90px;\" align=\"right\">" + Z.C("文件名") + "&nbsp;:&nbsp;</td><td>" + Common.Html(info.cThumbUrl) + "</td></tr>");
                sb.AppendLine("<tr><td align=\"right\">" + Z.C("字节") + "&nbsp;:&nbsp;</td><td>" + info.iFilesize + " bytes</td></tr>");
                sb.AppendLine("<tr><td align=\"right\">" + Z.C("上传时间") + "&nbsp;:&nbsp;</td><td>" + info.dCreate.ToString(Common.F1) + "</td></tr>");
                sb.AppendLine("<tr>");
                sb.AppendLine("<td align=\"right\">" + Z.C("文本") + "&nbsp;:&nbsp;</td>");
                String text = XContent.Load(info.cImageUrl, info.dCreate);
                sb.AppendLine("<td><textarea style=\"width:650px;height:300px;border:solid 0px #CCCCCC;\" readonly>" + Common.Html(text) + "</textarea></td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("<tr>");
                sb.AppendLine("<td align=\"right\"></td>");
                sb.AppendLine("<td>");
                // The preview link carries a signature over the file id, the user id and the
                // remote IP, so the link is tied to this reader and address; the download link has
                // only the id.
                sb.AppendLine("<div style=\"float:left;width:140px;height:50px;margin-right:10px;cursor:pointer;background-image:url(/images/blog/fileopr.png);\" onclick=\"window.open('/Preview/Default.aspx?id=" + file + "&user=" + user.id + "&md5=" + Common.Sign(file+"." + user.id + "!"+Me.remoteIP) + "');\"></div> ");
                sb.AppendLine("<div style=\"float:left;width:140px;height:50px;margin-right:10px;cursor:pointer;background-image:url(/images/blog/fileopr.png);background-position:-154px -0px;\" onclick=\"window.open('/Utility/filedownload.aspx?id=" + file + "');\"></div> ");
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("</table>");
            }
            else
            {
                // This branch shows the stored cContent, escaped, in the read-only text area.
                sb.AppendLine("<table>");
                sb.AppendLine("<tr><td style=\"width:90px;\" align=\"right\">" + Z.C("文件名") + "&nbsp;:&nbsp;</td><td>" + Common.Html(info.cThumbUrl) + "</td></tr>");
                sb.AppendLine("<tr><td align=\"right\">" + Z.C("字节") + "&nbsp;:&nbsp;</td><td>" + info.iFilesize + " bytes</td></tr>");
                sb.AppendLine("<tr><td align=\"right\">" + Z.C("上传时间") + "&nbsp;:&nbsp;</td><td>" + info.dCreate.ToString(Common.F1) + "</td></tr>");
                sb.AppendLine("<tr>");
                sb.AppendLine("<td align=\"right\">" + Z.C("文本") + "&nbsp;:&nbsp;</td>");
                sb.AppendLine("<td><textarea style=\"width:650px;height:300px;border:solid 0px #CCCCCC;\" readonly>" + Common.Html(info.cContent) + "</textarea></td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("<tr>");
                sb.AppendLine("<td align=\"right\"></td>");
                sb.AppendLine("<td>");
                sb.AppendLine("<div style=\"float:left;width:140px;height:50px;margin-right:10px;cursor:pointer;background-image:url(/images/blog/fileopr.png);\" onclick=\"window.open('/Preview/Default.aspx?id="+file+"&user="+user.id+"&md5=" + Common.Sign(file + "."+user.id+"!"+Me.remoteIP) + "');\"></div> ");
                sb.AppendLine("<div style=\"float:left;width:140px;height:50px;margin-right:10px;cursor:pointer;background-image:url(/images/blog/fileopr.png);background-position:-154px -0px;\" onclick=\"window.open('/Utility/filedownload.aspx?id=" + file + "');\"></div> ");
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("</table>");
            }
            this.PageBuffer = sb.ToString();
        }
    }
}
