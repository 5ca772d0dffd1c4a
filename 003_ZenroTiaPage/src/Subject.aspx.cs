/*
 * Shows the discussion thread for one blog entry: a reply box at the top and a paged list of
 * replies below. Page_Load requires sign-in and loads the entry named by "id". It throws on a
 * missing entry, a bad user id, a future date, a private entry owned by someone else, or a project
 * the viewer has not joined, and Page_Error prints the message. PageSay holds the reply form,
 * PageBuffer the list returned by XBlogs.List, and PageSummary a script call for the entry's
 * author.
 */
using System;
using System.Text;
using System.Web;
//
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_Subject : System.Web.UI.Page
    {
        /// <summary>
        /// Default page heading, left unchanged by Page_Load.
        /// </summary>
        public string PageName    = "专题讨论";
        public string PageSay     = "";
        public string PageBuffer  = "";
        public string PageSummary = "";
        //
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo iUser = Users.Browse;
            if (!iUser.IsLogin)
            {
                Response.Redirect("/Computer/Login.aspx");
            }

            // BLOG
            int iBlogID = 0;
            if (Request["id"] != null)
            {
                // A missing "id" leaves 0, which still goes to XBlogs.Load and is rejected if no
                // entry comes back. A non-numeric value makes int.Parse throw.
                iBlogID = int.Parse(Request["id"].ToString());
            }
            
            BlogInfo iBlog = XBlogs.Load(iBlogID);
            if (iBlog == null)
            {
                throw (new Exception("错误的微博ID!<br>Error blog id!"));
            }

            if (iBlog.idUser < 1)
            {
                throw (new Exception("错误的微博USER ID!<br>Error user id!"));
            }

            // An entry dated later than the server's current time is refused.
            if (iBlog.dCreate > DateTime.Now)
            {
                throw (new Exception("微博时间错误!<br>Error blog datetime!"));
            }

            // 这个微博只能自己看到
            if (iBlog.idStyle == (int)BlogStyle.Private)
            {
                // A private entry opens only for its owner.
                if (iBlog.idUser != iUser.id)
                {
                    throw (new Exception("微博权限错误!<br>Cann't access this blog!"));
                }
            }

            // 项目、部门不能跨域发布
            if (iBlog.idProject > 0)
            {
                // The project check runs only when idProject is above 0, and XJoiners.Find must
                // report the viewer as a member.
                if (!XJoiners.Find(iBlog.idProject, iUser.id))
                {
                    throw (new Exception("项目权限错误!<br>Cann't access project!"));
                }
            }

            //
            StringBuilder iBuild = new StringBuilder();
            iBuild.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");
            iBuild.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
            iBuild.AppendLine("<tr>");
            iBuild.Append("<td style=\"padding-top;2px;padding-bottom:1px;\">");
            iBuild.Append("<textarea id=\"cContent\" name=\"cContent\" class=\"say_text\" cols=\"78\" rows=\"3\"></textarea>");
            iBuild.Append("</td>");
            iBuild.AppendLine("</tr>");
            iBuild.AppendLine("<tr>");
            iBuild.AppendLine("   <td>");
            iBuild.AppendLine("      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
            iBuild.AppendLine("         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" title=\"发布微博附件(文档图片等)\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
            iBuild.AppendLine("         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">0</span>");
            iBuild.AppendLine("         </div>");
            // Hidden inputs carry the parent entry's id and copy its style, so a reply has the
            // same visibility as the entry. MagicSubmit posts to this same page with the entry's
            // id.
            iBuild.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"" + iBlogID + "\">");
            iBuild.AppendLine("         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" + iBlog.idStyle + "\">");
            iBuild.AppendLine("      </div>");
            iBuild.AppendLine("      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, 'Subject.aspx?id=" + iBlogID + "')\"><img src=\"/images/right.gif\"></div>");
            iBuild.AppendLine("   </td>");
            iBuild.AppendLine("</tr>");
            iBuild.AppendLine("</table>");
            iBuild.AppendLine("</div>");
            PageSay = iBuild.ToString();

            // 显示
            int iPageSize   = 20;
            int iPageIndex  = 1;
            if (Request["page"] != null)
            {
                iPageIndex = int.Parse(Request["page"].ToString());
                // Page numbers outside 1 to 100 fall back to 1, so page=150 shows page 1. A
                // non-numeric value throws in int.Parse.
                if (iPageIndex < 1 || iPageIndex > 100)
                {
                    iPageIndex = 1;
                }
            }
        
            // The filter selects replies linked to this entry through IDHREF, drops the entry
            // itself with ID!=IDHREF, and limits rows to those created before five seconds from
            // now, formatted with Common.F1.
            string  iWhere  = "WHERE IDHREF=" + iBlogID + " AND ID!=IDHREF AND (DCREATE<'" + DateTime.Now.AddSeconds(5).ToString(Common.F1) + "')";
            int iRecords = 0;
            PageBuffer = XBlogs.List(0, iBlogID, 0, iUser.id, iPageIndex, iPageSize, iWhere, "", "", "", "", out iRecords);
            // The summary script is given the author's id, not the viewer's.
            PageSummary = "ShowSummary2(" + iBlog.idUser + ");";
        }

        /// <summary>
        /// The base exception's message is written through Common.Error, and ClearError keeps
        /// ASP.NET's default error page from replacing it.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception lastError = Server.GetLastError().GetBaseException();

            Response.Write(Common.Error(lastError.Message));
            Server.ClearError();
        }
    }
}
