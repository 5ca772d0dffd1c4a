/*
 * Renders the signed-in user's department page. It first confirms the user is logged in and that
 * the requested department is the user's own. It then loads the department, sets a localized
 * title, and renders a form for posting department notices into PageNavigate. The department's
 * blogs for the requested page go into PageBuffer, and PageScript gets the paging variables plus a
 * DepartmentSummary call. All four public strings are filled during Page_Load for the markup to
 * read, and Page_Error writes any unhandled exception as an error message instead.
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
    public partial class _Computer_Department : System.Web.UI.Page
    {
        /// <summary>
        /// The paged blog list HTML for this department, or a placeholder block when the first page
        /// is empty.
        /// </summary>
        public string PageBuffer     = "";
        /// <summary>
        /// The posting form HTML.
        /// </summary>
        public string PageNavigate   = "";
        /// <summary>
        /// Script lines declaring page_size and page_index and calling DepartmentSummary with the
        /// department id.
        /// </summary>
        public string PageScript     = "";
        public string PageTitle      = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // 微博项目
            UserInfo browse = Users.Browse;
            // Response.Redirect(string) ends the response by default, so an anonymous visitor
            // never reaches the department lookup below.
            if (!browse.IsLogin)
            {
                Response.Redirect("/Computer/Login.aspx");
            }
            // 通过id获取 部门
            int id = browse.idDepartment;
            // Without an id parameter the user's own department is shown. A non-numeric id makes
            // int.Parse throw, which Page_Error then reports.
            if (Request["id"] != null)
            {
                id = int.Parse(Request["id"].ToString());
            }
            // Any id other than the user's current department gets an alert and is sent to the
            // department list. The early return leaves every page field empty.
            if (id != browse.idDepartment)
            {
                Response.Write("<script language=\"javascript\">alert(\"您已经不是该部门的成员(虽然您可能是部门创建者)！\");window.location.href='/Computer/DepartmentList.aspx';</script>");
                return;
            }
            DepartmentInfo depart = XDepartments.Load(id);

            // 设置Title
            PageTitle =  "部门:" + Common.Html(depart.cTitle) + " @" + XConfig.Info.cCompanyName;
            // The English title overwrites the Chinese one assigned just above.
            if (XConfig.IsEnglish)
            {
                PageTitle = "DEPARTMENT:" + Common.Html(depart.cTitle) + " @" + XConfig.Info.cCompanyName;
            }

            // 发布一个博客
            StringBuilder docmp = new StringBuilder();
            // Reset runs on the user's attachment writer before the form is built, and the counter
            // in echo_img_count shows files.Count as read after that call.
            BlogWriter blogwr = Attachments.My(browse.id);
            blogwr.Reset();
            docmp.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");
            docmp.AppendLine("部门&nbsp;:&nbsp;<a href=\"/Computer/Department.aspx?id=" + id + "\">" + Common.Html(depart.cTitle) + "</a><br>");
            docmp.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
            docmp.Append("<tr>");
            docmp.Append("<td style=\"padding-top:2px;padding-bottom:1px;\">");
            docmp.Append("<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\"></textarea>");
            docmp.Append("</td>");
            docmp.AppendLine("</tr>");
            docmp.AppendLine("<tr>");
            docmp.AppendLine("   <td>");
            docmp.AppendLine("      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
            docmp.AppendLine("         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" title=\"发布微博附件(文档图片等)\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
            docmp.AppendLine("         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">" + blogwr.files.Count + "</span>");
            docmp.AppendLine("         </div>");
            // The hidden from and idstyle fields carry the target department and the DepartNotice
            // style along with the posted content.
            docmp.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"" + id + "\">");
            docmp.AppendLine("         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.DepartNotice + "\">");
            docmp.AppendLine("<div style=\"float:left;width:200px;color:#AAAAAA;padding-top:5px;padding-left:10px;\">");
            if (XConfig.IsChinese)
            {
                docmp.AppendLine("这里发布部门公告");
            }
            if (XConfig.IsEnglish)
            {
                docmp.AppendLine("Here write blogs for " + Common.Html(depart.cTitle));
            }
            docmp.AppendLine("</div>");
            docmp.AppendLine("      </div>");
            // MagicSubmit posts back to this same page with the same department id.
            docmp.AppendLine("      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, 'Department.aspx?id=" + id + "')\"><img src=\"/images/right.gif\"></div>");
            docmp.AppendLine("   </td>");
            docmp.AppendLine("</tr>");
            docmp.AppendLine("</table>");
            docmp.AppendLine("</div>");
            PageNavigate = docmp.ToString();

            // 浏览部门信息
            // 分割页面
            int pagesize = 20;
            int pageindex = 1;
            if (Request["page"] != null)
            {
                pageindex = int.Parse(Request["page"].ToString());
                // Page numbers outside 1..100 fall back to 1, so page=0 and page=150 both show the
                // first page.
                if (pageindex < 1 || pageindex > 100)
                {
                    pageindex = 1;
                }
            }
            // 查询条件
            int total = 0;
            // Limits the list to this department and to posts created before the current time,
            // which is formatted with Common.F1.
            string ps = "WHERE IDDEPARTMENT=" + id + " AND (DCREATE<'" + DateTime.Now.ToString(Common.F1) + "')";
            PageBuffer = XBlogs.List(id, 0, 0, browse.id, pageindex, pagesize, ps, "", "/Computer/Department.aspx?id=" + id, "", "", out total);
            // 分页脚本
            StringBuilder script = new StringBuilder();
            // The placeholder is used only when the first page is empty. An empty later page stays
            // an empty string.
            if (PageBuffer.Length < 1 && pageindex <= 1)
            {
                PageBuffer = Common.SpaceBlog("");
            }
            script.AppendLine("var page_size = " + pagesize + ";");
            script.AppendLine("var page_index = " + pageindex + ";");
            script.AppendLine("DepartmentSummary(" + id + ");");
            PageScript = script.ToString();
        }
        /// <summary>
        /// GetBaseException takes the innermost exception for its message. ClearError then stops
        /// ASP.NET from showing its own error page after this output.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(error.Message));
            Server.ClearError();
        }
    }
}
