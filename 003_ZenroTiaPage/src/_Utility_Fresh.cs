/*
 * Answers a polling request with a small HTML notice of how many new blogs the signed-in user has.
 * It scans XBlogs.QueryFor for posts by other users with ids above browse.HomeIndex, raising
 * HomeIndex as it counts. When anything is counted it writes a clickable box with the number; with
 * no login or nothing new it writes a single space.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_Fresh : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            // 检验登录,处理存在的微博输出
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // Anonymous callers get a single space rather than an empty body.
                Response.Write(" ");
                return;
            }
            int cnt = 0;
            List<BlogInfo> buffers = XBlogs.QueryFor(browse.id);
            foreach (BlogInfo blog in buffers)
            {
                // The count depends on list order, because HomeIndex is raised to each counted id.
                // With HomeIndex 10 and other users' ids 11, 12, 13 in ascending order, cnt is 3
                // and HomeIndex ends at 13. The same ids in descending order count only 13.
                if (blog.id > browse.HomeIndex && blog.idUser!=browse.id)
                {
                    browse.HomeIndex = blog.id;
                    cnt++;
                } 
            }
            if (cnt > 0)
            {
                StringBuilder builder_message = new StringBuilder();
                builder_message.AppendLine("<div style=\"clear:both;width:218px;height:40px;background-color:#FFFFFF;padding:10px;padding-bottom:5px;cursor:pointer;border:dotted 1px #FF6701;\">");
                builder_message.AppendLine("<div style=\"float:left;width:30px;height:40px;\"><img src=\"/images/blog/new.gif\"></div>");
                // Clicking the message goes to the FIRST anchor of the site root.
                builder_message.AppendLine("<div style=\"float:left;width:150px;height:40px;\" onclick=\"window.location = '/#FIRST';\">");
                if (XConfig.IsChinese)
                {
                    builder_message.AppendLine("有"+cnt+"条新微博啦！<br>请点击查看！");
                }
                else
                {
                    builder_message.AppendLine("There have " + cnt + " new blogs.<br>Click to show!");
                }
                builder_message.AppendLine("</div>");
                builder_message.AppendLine("</div>");
                Response.Write(builder_message.ToString());
            }
            else
            {
                Response.Write(" ");
                return;
            }
        }
    }
}
