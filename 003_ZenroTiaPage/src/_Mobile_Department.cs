/*
 * Mobile department page. With a positive id it lists that department's projects that have not
 * expired, then its members. Without one it shows the whole department tree with join, leave and
 * delete links, each carrying a value made by Common.Sign from the department id, the action and
 * the user id. Every "/Computer/" in the finished markup becomes "/Mobile/", so desktop links from
 * shared helpers point to the mobile pages.
 */
using System;
using System.Text;
using System.Web;
using ZenroTia.Entity;
using EntityDepartments = ZenroTia.Entity.XDepartments;
using EntityProjects = ZenroTia.Entity.XProjects;

namespace ZenroTia.Page
{
	public class _Mobile_Department : System.Web.UI.Page
	{
		//全局属性
		public string PageBuffer = "";
		public string PageTitle = "";
		/// <summary>
		/// PageScript is the back action: browser history by default, or the department list when a
		/// single department is shown.
		/// </summary>
		public string PageScript = "window.history.back(-1);";

		protected void Page_Load(object sender, EventArgs e)
		{
			//必须登录状态
			UserInfo theUser = Users.Browse;
			if ( !theUser.IsLogin )
			{
				// Response.Redirect(string) ends the response, so the rest only runs for a
				// logged-in user.
				Response.Redirect("/Computer/Login.aspx");
			}

			//用户意图：浏览哪个部门
			int theId = 0;
			if ( Request["id"] != null )
			{
				// A non-numeric id throws FormatException. A missing id or 0 shows the department
				// list.
				theId = int.Parse( Request["id"].ToString() );
			}

			//显示窗体：部门列表或部门首页
			StringBuilder html = new StringBuilder();
			if ( theId > 0 )
			{
				//部门首页
				DepartmentInfo theInfo = EntityDepartments.Load(theId);
				PageTitle = HttpUtility.HtmlEncode(theInfo.cTitle);
				PageScript = "window.location='Department.aspx';";
				html.AppendLine("<style>");
				html.AppendLine("#prjTotal { clear:both;height:52px;border:dotted 1px #EEEEEE;padding:10px;margin-bottom:5px; }");
				html.AppendLine("#prjIcon { float:left;width:52px;height:52px;margin-right:10px;border:solid 1px #EEEEEE;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px; }");
				html.AppendLine("#prjInfo { float:left;width:180px;height:52px;font-size:12px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis; }");
				html.AppendLine("#prjInfo2 { clear:both;height:37px;font-size:12px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis; }");
				html.AppendLine("</style>");
				html.AppendLine("<div style=\"padding:5px;\">");
				html.AppendLine("" + Z.C("该部门的项目") + "&nbsp;:&nbsp;<br>");
				foreach (ProjectInfo item in EntityProjects.TreeNodes)
				{
					// Projects are picked from the full project tree by idDepartment, and expired
					// ones are skipped.
					if ( !item.Expired && item.idDepartment == theId )
					{
						string cTitle = HttpUtility.HtmlEncode(item.cTitle);
						if ( item.cPassword.Length > 0 )
						{
							// The suffix is added after HtmlEncode, so it goes into the link text
							// as plain markup.
							cTitle = cTitle + " [" + Z.C("保密") + "]";
						}
						html.Append("<div id=\"prjTotal\">");
						html.Append("<div id=\"prjIcon\"><img src=\"" + item.cAvatar + "\" width=50 height=50></div>");
						html.Append("<div id=\"prjInfo\"><a href=\"" + UrlHelper.ProjectUrl(item.id).Replace("/Computer/","/Mobile/") + "\">" + cTitle + "</a> ");
						// The notice appears next to each project the current user has not joined.
						if ( !XJoiners.Find(item.id,theUser.id) )
						{
							html.Append("" + Z.C("您尚未参加该项目！") + "");
						}
						html.Append("<br>" + item.dStart.ToString("yyyy-MM-dd") + " ~ " + item.dEnd.ToString("yyyy-MM-dd") + " ");
						html.AppendLine("</div>");
						html.AppendLine("</div>");
					}
				}
				html.AppendLine("</div>");

				html.AppendLine("<div style=\"padding:5px;\">");
				html.AppendLine("" + Z.C("该部门的成员") + "&nbsp;:&nbsp;<br>");
				html.AppendLine( Users.MemberOf(theId) );
				html.AppendLine("</div>");
			}
			else
			{
				//部门列表
				html.AppendLine("<!--部门列表（所有部门）-->");
				html.AppendLine("<div style=\"padding:5px;\">");
				html.AppendLine("<div name=\"over_obj\" class=\"add_out\" style=\"width:65px;\" onclick=\"window.location='/Mobile/ProjectList.aspx';\">" + Z.C("项目列表") + "</div>");

				html.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
				html.AppendLine("<tr>");
				html.AppendLine("<td style=\"font-size:16px;padding-top:5px;padding-bottom:5px;\">");
				html.AppendLine( XConfig.Info.cCompanyName );
				html.AppendLine("</td>");
				html.AppendLine("</tr>");

				// iLev counts the rows rendered so far and is passed to PreImage together with
				// each department's iLevel.
				int iLev = 0;
				foreach (DepartmentInfo item in EntityDepartments.TreeNodes)
				{
					html.AppendLine("<tr>");
					html.AppendLine("<td>" + EntityDepartments.PreImage(item.iLevel,iLev) + "");
					html.AppendLine("   <div style=\"float:left;width:200px;padding-top:6px;padding-left:10px;font-size:12px;\">");
					html.AppendLine("   <a href=\"" + UrlHelper.DepartmentUrl(item.id) + "\" style=\"font-size:16px;\">" + HttpUtility.HtmlEncode(item.cTitle) + "</a> ");
					// The user's current department gets a leave link and every other department
					// gets a join link. For department 5 and user 9, the signed text is
					// "5!leave.9" or "5!join.9".
					if ( theUser.idDepartment == item.id )
					{
						html.AppendLine("   [<a href=\"/Utility/DepartmentOpr.aspx?opr=leave&id=" + item.id + "&md5=" + Common.Sign( item.id + "!leave." + theUser.id ) + "\" style=\"color:#00AA00;\">" + Z.C("离职") + "</a>] ");
					}
					else
					{
						html.AppendLine("   [<a href=\"/Utility/DepartmentOpr.aspx?opr=join&id=" + item.id + "&md5=" + Common.Sign( item.id + "!join." + theUser.id ) + "\" style=\"color:#0000AA;\">" + Z.C("入职") + "</a>] ");
					}
					// A delete link appears only for the department's creator, and only if it has
					// no members and no child departments.
					if ( theUser.id == item.idUser && Users.CountOfMember(item.id) == 0 && !EntityDepartments.HasChildren(item.id) )
					{
						html.AppendLine("   [<a href=\"/Utility/DepartmentOpr.aspx?opr=delete&id=" + item.id + "&md5=" + Common.Sign( item.id + "!delete." + theUser.id ) + "\" style=\"color:#AA0000;\">" + Z.C("删除") + "</a>] ");
					}
					html.AppendLine("   </div>");
					html.AppendLine("   </td>");
					html.AppendLine("</tr>");

					iLev ++;
				}
				html.AppendLine("</table>");

				//最后的描述
				html.AppendLine("<br>");
				html.AppendLine("<div style=\"clear:both;padding:10px;border:solid 1px #EEEEEE;\">");
				html.AppendLine("&bull; 使用：须[入职]部门后，方能浏览与发布部门信息！<br>");
				html.AppendLine("&bull; 创建：手机用户不能创建新部门，请用PC端浏览器！<br>");
				html.AppendLine("</div>");

				html.AppendLine("</div>");

				//显示标题
				PageTitle = "部门列表";
			}

			//最后的显示
			PageBuffer = html.ToString().Replace("/Computer/","/Mobile/");
		}
	}
}
