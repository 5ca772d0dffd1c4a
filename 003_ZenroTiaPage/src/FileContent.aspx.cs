/*
 * Returns an HTML fragment about one stored document to a signed-in user who may read the blog
 * entry that owns it, and writes nothing otherwise. The document row is queried by numeric id and
 * its blog is loaded through doc.idInfo. XBlogs.CanRead then checks the caller's id and department
 * against that blog. If cThumbUrl contains SOURCE_, only the document text is shown. Any other
 * document also gets file details, a help box, a preview button and a download button.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web.UI;

    public class _Utility_FileContent : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo login = Users.Browse;
            if (!login.IsLogin)
            {
                return;
            }
            int id = 0;
            if (Request["id"] != null)
            {
                // Non-numeric input throws here, so the id is always an integer by the time it
                // reaches the WHERE text.
                id = int.Parse(Request["id"].ToString());
            }
            List<DocumentInfo> list = XDocuments.Entity.Query("WHERE ID=" + id, "");
            // An unknown id gives an empty list, and the page then writes nothing.
            if (list.Count > 0)
            {
                DocumentInfo doc = list[0];
                BlogInfo blog = XBlogs.Load(doc.idInfo);
                // The caller is looked up again through Users.Find to get the idDepartment that
                // the read check needs.
                UserInfo user = Users.Find(login.id);
                if (XBlogs.CanRead(login.id, user.idDepartment, blog))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<div style=\"clear:both;width:546px;height:200px;background-color:#FFFFFF;padding:10px;overflow:auto;margin-bottom:2px;\">");
                    if (!doc.cThumbUrl.Contains("SOURCE_"))
                    {
                        sb.AppendLine("Filename&nbsp;:&nbsp;" + Common.Html(doc.cThumbUrl) + "<br>");
                        sb.AppendLine("Bytes&nbsp;:&nbsp;" + doc.iFilesize + " bytes<br>");
                        sb.AppendLine("Upload at&nbsp;:&nbsp;" + doc.dCreate.ToString(Common.F1) + "<br>");
                    }
                    // The content is escaped first and then each newline gets a <br> after it, so
                    // the line breaks still show in the page.
                    sb.AppendLine("" + Common.Html(doc.cContent).Replace("\n", "\n<br>") + "");
                    sb.AppendLine("</div>");
                    if (!doc.cThumbUrl.Contains("SOURCE_"))
                    {
                        if (XConfig.IsChinese)
                        {
                            sb.AppendLine("<div style=\"float:left;width:140px;height:31px;margin-right:10px;padding:10px;padding-top:7px;border:dotted 1px #EEEEEE;color:#FFFF00;\" onclick=\"window.open('/Preview/Help.aspx');\">如果不能准确预览<br>请点击这里获取帮助...</div>");
                        }
                        else
                        {
                            sb.AppendLine("<div style=\"float:left;width:140px;height:31px;margin-right:10px;padding:10px;padding-top:7px;border:dotted 1px #EEEEEE;color:#FFFF00;\" onclick=\"window.open('/Preview/Help.aspx');\">If you can't preview<br>click here get help...</div>");
                        }
                        // The preview link carries a Common.Sign value over the id, a dot, the
                        // user id, an exclamation mark and Me.remoteIP; for id 42 and user
                        // 100000001 the signed text starts 42.100000001!.
                        sb.AppendLine("<div style=\"float:left;width:140px;height:50px;margin-right:10px;cursor:pointer;background-image:url(/images/blog/fileopr.png);\" onclick=\"window.open('/Preview/Default.aspx?id=" + id + "&user=" + login.id + "&md5=" + Common.Sign(id + "." + login.id + "!" + Me.remoteIP + "") + "');\"></div> ");
                        // The download button passes only the document id.
                        sb.AppendLine("<div style=\"float:left;width:140px;height:50px;margin-right:10px;cursor:pointer;background-image:url(/images/blog/fileopr.png);background-position:-154px -0px;\" onclick=\"window.open('/Utility/FileDownload.aspx?id=" + id + "');\"></div> ");
                    }
                    Response.Write(sb.ToString());
                }
            }
        }
    }
}
