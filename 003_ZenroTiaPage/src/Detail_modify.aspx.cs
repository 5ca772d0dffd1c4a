/*
 * Shows and saves the member profile form for the mobile site. Page_Load first sends anonymous
 * visitors to the login page. It then picks the profile owner from the "id" request value, or uses
 * the visitor when there is none, and loads that owner's member record; with no record it sends
 * the visitor to registration. On a post it compares each submitted field with the loaded record,
 * joins only the changed ones into column assignments, stores them under the visitor's id and
 * redirects to the detail page. Otherwise it builds the form HTML into the public PageBuffer
 * field.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.IO.Compression;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
   public class _Mobile_Detail_Modify : System.Web.UI.Page
      {
      /// <summary>
      /// The logged-in user, replaced in Page_Load by Users.Browse; each changed form value is also
      /// copied onto it before the update is written.
      /// </summary>
      public UserInfo browse = new UserInfo();
      /// <summary>
      /// The user whose profile is shown; it stays a fresh UserInfo when an "id" is given but
      /// IndexHelper.IsUser rejects it.
      /// </summary>
      public UserInfo onwer = new UserInfo();
      /// <summary>
      /// Member record for onwer.id; the form's initial values and every change comparison on post
      /// come from it.
      /// </summary>
      public MemberInfo record;
      public string PageNavigate = "";	        // 分页导航
      public string PageBuffer = "";	        // 记录列表
      public string PageEcho = "";	           // 回传信息

      protected void Page_Load(object sender, EventArgs e)
         {
         //...............................................
         // 登录用户
         browse = Users.Browse;
         // Response.Redirect(url) ends the request, so the steps below run only for logged-in
         // users.
         if (!browse.IsLogin)
            {
            Response.Redirect("/Mobile/Login.aspx");
            }

         //...............................................
         // 微博拥护者
         onwer = new UserInfo();
         int idMember;
         // Request["id"] checks the query string and form values; a non-numeric id makes int.Parse
         // throw.
         if ( Request["id"] != null )
            {
            idMember = int.Parse(Request["id"].ToString());
            // When this check fails, onwer keeps its default id and the record lookup below uses
            // that id.
            if(IndexHelper.IsUser(idMember))
               {
               onwer = Users.Find(idMember);
               }
            }
         else
            {
            onwer = browse;
            }

         //...............................................
         // 查找会员档案
         record = XMembers.Entity.Load(onwer.id);
         // No member record for the chosen id means the visitor is sent to registration instead of
         // an empty form.
         if (record == null)
            {
            Response.Redirect("/Mobile/Regist.aspx");
            }

         //...............................................
         // 保存会员档案
         if (Request.Form.Count > 0)
            {
            // Any posted field counts as a submission. Each block below appends "COLUMN=value,"
            // only when the submitted value differs, so resubmitting an unchanged form appends
            // nothing.
            StringBuilder sbSqlNamed = new StringBuilder();
            // The comparison ignores case, so changing only letter case, e.g. "li" to "Li", is not
            // treated as a change; the trimmed value passes through XString.SqlSafe before it is
            // placed in quotes.
            if (string.Compare(record.cName, Request["cName"].ToString().Trim(), true) != 0)
               {
               browse.cName = XString.SqlSafe(Request["cName"].ToString().Trim());
               sbSqlNamed.Append("CNAME='" + browse.cName + "',");
               }

            // Gender is compared as an integer; a post without idGender, or with a non-numeric
            // value, throws here.
            if (record.idGender != int.Parse(Request["idGender"].ToString()))
               {
               browse.idGender = int.Parse(Request["idGender"].ToString());
               sbSqlNamed.Append("IDGENDER=" + browse.idGender + ",");
               }

            if (string.Compare(record.cPhone, Request["cPhone"].ToString().Trim(), true) != 0)
               {
               browse.cPhone = XString.SqlSafe(Request["cPhone"].ToString().Trim());
               sbSqlNamed.Append("CPHONE='" + browse.cPhone + "',");
               }

            if (string.Compare(record.cMobile, Request["cMobile"].ToString().Trim(), true) != 0)
               {
               browse.cMobile = XString.SqlSafe(Request["cMobile"].ToString().Trim());
               sbSqlNamed.Append("CMOBILE='" + browse.cMobile + "',");
               }

            if (string.Compare(record.cMail, Request["cMail"].ToString().Trim(), true) != 0)
               {
               browse.cMail = XString.SqlSafe(Request["cMail"].ToString().Trim());
               sbSqlNamed.Append("CMAIL='" + browse.cMail + "',");
               }

            if (string.Compare(record.cQQ, Request["cQQ"].ToString().Trim(), true) != 0)
               {
               browse.cQQ = XString.SqlSafe(Request["cQQ"].ToString().Trim());
               sbSqlNamed.Append("CQQ='" + browse.cQQ + "',");
               }

            // The length test below decides whether anything is written; when no field changed the
            // builder is empty.
            string sbSQL = XString.UnTail(sbSqlNamed.ToString());

            if (sbSQL.Length > 0)
               {
               // The update is keyed by browse.id and is followed by a redirect to Detail.aspx;
               // with no change the form is simply built again.
               XMembers.Entity.UpdateByCommand(browse.id,sbSQL);
               Response.Redirect("/Mobile/Detail.aspx");
               }
            }

         //...............................................
         // 输出档案
         StringBuilder sbLine = new StringBuilder();

         sbLine.AppendLine("<style>");
         sbLine.AppendLine("table td { font-size:16px; }");
         sbLine.AppendLine("a { font-size:16px; }");
         sbLine.AppendLine("a:hover { font-size:16px; }");
         sbLine.AppendLine("</style>");

         // The form posts back to this page without an id, so on submit onwer falls back to the
         // visitor.
         sbLine.AppendLine("<form id=\"frmModify\" name=\"frmModify\" action=\"detail_modify.aspx\" method=\"post\">");
         sbLine.AppendLine("<table>");

         sbLine.AppendLine("<tr>");
         // The first cell spans the eleven rows as an empty left column.
         sbLine.AppendLine("<td rowspan=\"11\" style=\"padding:8px;padding-top:3px;\" valign=\"top\">");
         sbLine.AppendLine("</td>");

         sbLine.AppendLine("<td align=right>" + Z.C("部门") + "&nbsp;:&nbsp;</td>");
         // A department link with its encoded title appears only for idDepartment above zero;
         // otherwise a generic department link with a fixed label is shown.
         if (record.idDepartment > 0)
            {
            DepartmentInfo department = XDepartments.Load(record.idDepartment);
            sbLine.AppendLine("<td><a href=\"/Mobile/Department.aspx?id=" + department.id + "\">" + Common.Html(department.cTitle) + "</a></td>");
            }
         else
            {
            sbLine.AppendLine("<td><a href=\"/Mobile/Department.aspx\">" + Z.C("未知部门") + "</a></td>");
            }
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right>" + Z.C("用户") + "&nbsp;:&nbsp;</td>");
         // The login name is shown as encoded text, not an input, so it cannot be changed through
         // this form.
         sbLine.AppendLine("<td>" + HttpUtility.HtmlEncode(record.cLoginName) + "</td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right>" + Z.C("姓名") + "&nbsp;:&nbsp;</td>");
         // Stored values are attribute-encoded so a quote in the data cannot end the value
         // attribute.
         sbLine.AppendLine("<td><input type=\"text\" id=\"cName\" name=\"cName\" size=\"8\" value=\"" + HttpUtility.HtmlAttributeEncode(record.cName) + "\"></td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right>" + Z.C("性别") + "&nbsp;:&nbsp;</td>");
         sbLine.AppendLine("<td>");
         // The two language checks are separate ifs; a radio is checked only when idGender is 0 or
         // 1, so any other value leaves both unchecked.
         if (XConfig.IsChinese)
            {
            sbLine.AppendLine("<input type=\"radio\" id=\"idGender\" name=\"idGender\" " + ((record.idGender == 0) ? "checked" : "") + " value=\"0\">男</div>");
            sbLine.AppendLine("<input type=\"radio\" id=\"idGender\" name=\"idGender\" " + ((record.idGender == 1) ? "checked" : "") + " value=\"1\">女</div>");
            }
         if (XConfig.IsEnglish)
            {
            sbLine.AppendLine("<input type=\"radio\" id=\"idGender\" name=\"idGender\" " + ((record.idGender == 0) ? "checked" : "") + " value=\"0\">Male</div>");
            sbLine.AppendLine("<input type=\"radio\" id=\"idGender\" name=\"idGender\" " + ((record.idGender == 1) ? "checked" : "") + " value=\"1\">Female</div>");
            }
         sbLine.AppendLine("</td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right>" + Z.C("电话") + "&nbsp;:&nbsp;</td>");
         sbLine.AppendLine("<td><input type=\"text\" id=\"cPhone\" name=\"cPhone\" value=\"" + HttpUtility.HtmlAttributeEncode(record.cPhone) + "\"></td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right>" + Z.C("手机") + "&nbsp;:&nbsp;</td>");
         sbLine.AppendLine("<td><input type=\"text\" id=\"cMobile\" name=\"cMobile\" value=\"" + HttpUtility.HtmlAttributeEncode(record.cMobile) + "\"></td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right>" + Z.C("邮箱") + "&nbsp;:&nbsp;</td>");
         sbLine.AppendLine("<td><input type=\"text\" id=\"cMail\" name=\"cMail\" value=\"" + HttpUtility.HtmlAttributeEncode(record.cMail) + "\"></td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         // This label is fixed text and does not pass through Z.C like the others.
         sbLine.AppendLine("<td align=right>ＱＱ&nbsp;:&nbsp;</td>");
         sbLine.AppendLine("<td><input type=\"text\" id=\"cQQ\" name=\"cQQ\" value=\"" + HttpUtility.HtmlAttributeEncode(record.cQQ) + "\"></td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("<tr>");
         sbLine.AppendLine("<td align=right></td>");
         sbLine.AppendLine("<td><div class=\"sbt\" onclick=\"document.frmModify.submit();return true;\"><img src=\"/images/right.gif\"></div></td>");
         sbLine.AppendLine("</tr>");

         sbLine.AppendLine("</table>");
         sbLine.AppendLine("</form>");

         // Any desktop path in the built markup is rewritten for the mobile site, e.g.
         // "/Computer/Detail.aspx" becomes "/Mobile/Detail.aspx".
         this.PageBuffer = sbLine.ToString().Replace("/Computer/", "/Mobile/");
         }
      } // class
   } // ns
