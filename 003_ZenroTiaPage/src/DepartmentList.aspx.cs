/*
 * Builds the department list page as one HTML string in PageBuffer. Page_Load first checks the
 * login. It then walks XDepartments.TreeNodes once and writes one table row per department, with a
 * join or leave link, an optional delete action, the member count and, for top-level rows, the
 * score and rank. A usage note in the active language follows the table. Page_Error turns an
 * unhandled exception into the text from Common.Error and clears it, so the request ends with that
 * message instead of the default error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_DepartmentList : System.Web.UI.Page
    {
        public string PageTitle = "";
        public string PageBuffer = "";
        public string PageScript = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 判断

            // The Chinese title is the default and the English one overwrites it, so any language
            // other than English keeps the Chinese title.
            PageTitle = "#部门列表 @" + XConfig.Info.cCompanyName;
            if (XConfig.IsEnglish)
            {
                PageTitle = "#Department List @" + XConfig.Info.cCompanyName;
            }

            // Response.Redirect with a single argument ends the request, so anonymous visitors
            // never reach the list building below.
            UserInfo user = Users.Browse;
            if (user.IsLogin == false)
            {
                Response.Redirect("/Computer/Login.aspx");
            }

            #endregion

            StringBuilder builder = new StringBuilder();

            #region 公司管理...

            builder.AppendLine("<div id=\"blog_st0\" class=\"blog_sz\" style=\"border-top:solid 0px #FFFFFF;\">");

            // （新建）...
            builder.AppendLine("<div style=\"height:40px;margin-bottom:10px;border-bottom:solid 1px #EEEEEE;\">");
            builder.AppendLine("<div class=\"add_out\" style=\"width:70px;\" onclick=\"CreateForm()\">" + Z.C("新建部门") + "</div>");
            builder.AppendLine("</div>");

            builder.AppendLine("<span id=\"prj_crt\"></span>");

            // The rnd value is the current time to the second. The background image URL therefore
            // changes every second, and the browser fetches it again instead of reusing a cached
            // copy.
            builder.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;background-image:url(/utility/departmentback.aspx?rnd=" + DateTime.Now.ToString("yyyyMMddHHmmss") + ");background-repeat:no-repeat;\">");

            // 部门列表...
            builder.AppendLine("<tr>");
            builder.AppendLine("<td style=\"font-size:12px;padding-top:5px;padding-bottom:5px;\">");
            builder.AppendLine("<b class=\"fb\">" + XConfig.Info.cCompanyName + "</b>&nbsp;" + Z.C("部门列表") + "&nbsp;");
            builder.AppendLine("</td>");
            builder.AppendLine("   <td style=\"text-align:right;\" nowrap>" + Z.C("成员") + "</td>");
            builder.AppendLine("   <td style=\"text-align:right;\" nowrap>" + Z.C("积分与排名") + "</td>");
            builder.AppendLine("</tr>");

            #region 列出部门...

            // i is the zero-based row index. It feeds PreImage for the tree prefix and, after the
            // loop, tells whether any department was listed at all.
            int i = 0;
            foreach (DepartmentInfo item in XDepartments.TreeNodes)
            {
                builder.AppendLine("<tr>");
                builder.AppendLine("<td>" + XDepartments.PreImage(item.iLevel, i) + "");
                builder.AppendLine("   <div style=\"float:left;width:300px;padding-top:6px;padding-left:20px;font-size:12px;\">");
                // The user's single department (idDepartment) is the only row with a link to the
                // department page and a leave action. Every other row shows the plain title and a
                // join action.
                if (user.idDepartment == item.id)
                {
                    // The title is uppercased, HTML-encoded and cut by TruncTail at 16 characters
                    // for display. The full uppercased title stays in the tooltip.
                    builder.AppendLine("   <a href=\"" + UrlHelper.DepartmentUrl(item.id) + "\" style=\"font-size:16px;\" title=\"" + Common.Html(item.cTitle.ToUpper()) + "\">" + Common.Html(XString.TruncTail(item.cTitle.ToUpper(), 16)) + "</a> ");
                    // The md5 value signs the id, the operation and the user id together. For
                    // department 5 and user 9 it signs "5!leave.9", so a link built for another
                    // user or operation carries a different signature.
                    builder.AppendLine("   <a href=\"/Utility/DepartmentOpr.aspx?opr=leave&id=" + item.id + "&md5=" + Common.Sign(item.id + "!leave." + user.id) + "\" class=\"sa3\">" + Z.C("离职") + "</a> ");
                }
                else
                {
                    builder.AppendLine("   <font style=\"font-size:16px;\" title=\"" + Common.Html(item.cTitle.ToUpper()) + "\">" + Common.Html(XString.TruncTail(item.cTitle.ToUpper(), 16)) + "</font> ");
                    builder.AppendLine("   <a href=\"/Utility/DepartmentOpr.aspx?opr=join&id=" + item.id + "&md5=" + Common.Sign(item.id + "!join." + user.id) + "\" class=\"sa1\">" + Z.C("入职") + "</a> ");
                }

                // Delete is offered only to the creator (idUser), and only when
                // Users.CountOfMember is 0 and the department has no children. The signature uses
                // "!delete." and goes to the client-side DeleteForm together with the id.
                if (user.id == item.idUser && Users.CountOfMember(item.id) == 0 && XDepartments.HasChildren(item.id) == false)
                {
                    builder.AppendLine("   <font class=\"a\" onclick=\"DeleteForm(" + item.id + ",'" + Common.Sign(item.id + "!delete." + user.id) + "')\" class=\"sa4\">" + Z.C("删除") + "</font> ");
                }
                builder.AppendLine("   </div>");
                builder.AppendLine("   </td>");
                builder.AppendLine("   <td style=\"text-align:right;\">" + Users.CountOfMember(item.id) + "</td>");

                // Score and rank appear only on top-level rows (iLevel 0). Child rows get an empty
                // cell so every row keeps three columns.
                if (item.iLevel == 0)
                {
                    builder.AppendLine("   <td style=\"text-align:right;\">");
                    builder.AppendLine("   <div class=\"rank_score\" style=\"float:right;\">" + item.iRank + "</div>");
                    builder.AppendLine("   <div class=\"rank\" style=\"float:right;\">" + XDepartments.RankOf(item.id) + "</div>");
                    builder.AppendLine("   </td>");
                }

                else
                {
                    builder.AppendLine("   <td></td>");
                }

                builder.AppendLine("</tr>");

                i++;
            }

            #endregion

            builder.AppendLine("</table>");

            // The help image is shown only when at least one department was listed and the user
            // has joined none (idDepartment 0).
            if (i > 0 && user.idDepartment == 0)
            {
                builder.AppendLine("<img src=\"/Images/Help/Department.png\">");
            }

            builder.AppendLine("</div>");

            #endregion

            #region 说明

            builder.AppendLine("<div id=\"blog_ct\" style=\"clear:both;\">");

            if (XConfig.IsChinese)
            {
                builder.AppendLine("&bull; 使用：须[入职]部门后，方能浏览与发布项目信息！<br>");
                builder.AppendLine("&bull; 创建：任何人均可以创建新部门，但不要被老板KO哦！<br>");
            }

            if (XConfig.IsEnglish)
            {
                builder.AppendLine("&bull; After join a department, you can write blog and more...<br>");
                builder.AppendLine("&bull; Anyone can create a department, if your boss agree.<br>");
            }
                

            builder.AppendLine("</div>");

            #endregion

            PageBuffer = builder.ToString();
        }
        /// <summary>
        /// GetBaseException unwraps to the innermost exception, so the message shown is the root
        /// cause. ClearError stops ASP.NET from rendering its own error page after this text.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception objErr = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(objErr.Message));
            Server.ClearError();
        }
    }
}
