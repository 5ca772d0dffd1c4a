/*
 * Shows the details of one attached document to a signed-in reader. It looks the document up by
 * the id parameter, loads the blog it belongs to, and asks XBlogs.CanRead about the reader's id
 * and department. Only if reading is allowed does it fill PageFile with the escaped file name and
 * PageBuffer with the name, size, upload time and text. Otherwise PageBuffer holds a not-login,
 * no-permission or not-found message.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Include_FileShow : System.Web.UI.Page
    {
        public string PageBuffer = "";
        /// <summary>
        /// Escaped cThumbUrl of the document; it stays empty unless reading is allowed.
        /// </summary>
        public string PageFile = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // 检测是否登录
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                PageBuffer = "not login";
                return;
            }
            // 展示附件的清单
            int id = 0;
            // A missing id leaves 0, so the query asks for ID=0.
            if (Request["id"] != null)
            {
                id = int.Parse(Request["id"].ToString());
            }
            // 只获取一行
            List<DocumentInfo> l = XDocuments.Entity.Query("WHERE ID=" + id, "");
            
            // 查找文件的
            if (l.Count > 0)
            {
                // 获取文档 
                DocumentInfo doc = l[0];
                // 获取博客
                BlogInfo blog = XBlogs.Load(doc.idInfo);
                // 浏览者权限
                UserInfo mine = Users.Find(browse.id);
                // The department passed to CanRead comes from a fresh Users.Find of the reader
                // rather than from the browse object.
                if (XBlogs.CanRead(browse.id, mine.idDepartment, blog))
                {
                    // 展示文档
                    StringBuilder b = new StringBuilder();
                    // 重写下载文件
                    PageFile = Common.Html(doc.cThumbUrl);
                    b.AppendLine("" + Z.C("文件") + "&nbsp;:&nbsp;" + Common.Html(doc.cThumbUrl) + "<br>");
                    b.AppendLine("" + Z.C("字节") + "&nbsp;:&nbsp;" + doc.iFilesize + " bytes<br>");
                    b.AppendLine("" + Z.C("上传") + "&nbsp;:&nbsp;" + doc.dCreate.ToString(Common.F1) + "<br>");
                    // The content is escaped first, then each newline gets a trailing br tag so
                    // line breaks show in HTML.
                    b.AppendLine("" + Common.Html(doc.cContent).Replace("\n", "\n<br>") + "");
                    PageBuffer = b.ToString();
                    return;
                }
                // The English message replaces the Chinese one when English is configured.
                PageBuffer = "您没有阅读本文的权利!";
                if (XConfig.IsEnglish)
                {
                    PageBuffer = "You do not have the right to read this blog!";
                }
                return;
            }
            PageBuffer = "not found file!";
        }
    }
}
