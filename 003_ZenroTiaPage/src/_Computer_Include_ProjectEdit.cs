/*
 * Lets the owner of a project edit it inside a frame, and also renders the edit form. A GET
 * request builds the form into PageBuffer. A POST from that form compares each field with the
 * loaded ProjectInfo and collects "COLUMN=value," fragments for changed fields into one update
 * command. XProjects.UpdateByCommand applies the command, then a script sends the parent window
 * back to the project list. Both paths need a logged-in user, a positive id and ownership of the
 * project.
 */
using System;
using System.Text;
using System.Web;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
	public class _Computer_Include_ProjectEdit : System.Web.UI.Page
	{
		public string PageBuffer = "";

		protected void Page_Load(object sender, EventArgs e)
		{
			UserInfo theUser = Users.Browse;
			if ( !theUser.IsLogin )
			{
				// Response.Redirect(string) ends the response, so an anonymous request never
				// reaches the code below.
				Response.Redirect("/Computer/Login.aspx");
			}

			//项目ID
			int theId = 0;
			if ( Request["id"] != null )
			{
				// A non-numeric id throws FormatException here, and nothing in this method catches
				// it.
				theId = int.Parse( Request["id"].ToString() );
			}

			if ( theId <= 0 )
			{
				Response.Redirect("/Computer/ProjectList.aspx");
			}

			//项目主人
			ProjectInfo theInfo = XProjects.Load(theId);
			// A user who does not own the project gets an empty response, because PageBuffer stays
			// "".
			if ( theInfo.idUser != theUser.id )
			{
				return;
			}

			//提交处理
			if ( Request.Form.Count > 0 )
			{
				// Every fragment ends with a comma. The joined string passes through
				// XString.UnTail before it goes to UpdateByCommand.
				StringBuilder theCommand = new StringBuilder();

				//检查项目名称的变化
				if ( string.Compare(theInfo.cTitle.ToLower(),Request["cTitle"].ToString().Trim().ToLower(),true) != 0 )
				{
					theInfo.cTitle = XString.SqlSafe( Request["cTitle"].ToString().Trim() );
					if ( theInfo.cTitle.Length > 120 )
					{
						theInfo.cTitle = theInfo.cTitle.Substring(0,120);
					}
					theCommand.Append("CTITLE='" + theInfo.cTitle + "',ICHECKSUM=" + Checksum.Value(theUser.id + ":" + theInfo.cTitle.ToLower()) + ",");
				}

				//检查是否有下级项目---顶级项目?
				if ( !XProjects.HasChildren(theId) )
				{
					int iRootId = int.Parse( Request["idRoot"].ToString() );
					// The parent is left alone if it is unchanged or if the user picks the project
					// itself. A new level is the parent's level plus one, so a parent at level 0
					// gives 1. An idRoot of 0 makes the project top level, with ILEVEL 0.
					if ( theInfo.idRoot != iRootId && theInfo.id != iRootId )
					{
						theCommand.Append("IDROOT=" + iRootId + ",");
						if ( iRootId > 0 )
						{
							ProjectInfo ipi = XProjects.Load(iRootId);
							theCommand.Append("ILEVEL=" + (ipi.iLevel + 1) + ",");
						}
						else
						{
							theCommand.Append("ILEVEL=0,");
						}
					}
				}

				//检查变化：iGrade
				if ( theInfo.iGrade != int.Parse(Request["iGrade"].ToString()) )
				{
					theCommand.Append("IGRADE=" + int.Parse(Request["iGrade"].ToString()) + ",");
				}

				//检查变化内容
				if ( string.Compare(theInfo.cContent,Request["cContent"].ToString().Trim(),true) != 0 )
				{
					string cValue = XString.SqlSafe(Request["cContent"].ToString().Trim());
					// Content longer than 512 characters is cut to 510, so a value of 511 or 512
					// characters is stored whole.
					if ( cValue.Length > 512 )
					{
						cValue = cValue.Substring(0,510);
					}
					theCommand.Append("CCONTENT='" + cValue + "',");
				}

				//检查变化：口令
				if ( Request["cPassword"] != null )
				{
					string cValue = Request["cPassword"].ToString();
					if ( cValue.Length >= 6 && cValue.Length <= 16 )
					{
						// The hash combines theInfo.cTitle with the password, and that title is
						// already the new one if this same post renamed the project.
						theCommand.Append("CPASSWORD='" + XString.MD5(theInfo.cTitle.ToLower() + "-" + cValue.ToLower()) + "',");
					}

					if ( cValue.Length == 1 )
					{
						theCommand.Append("CPASSWORD='',");
					}
				}

				//检查变化：开始时间 终止时间
				theCommand.Append("DSTART='" + XString.SqlSafe(Request["dStart"].ToString().Trim()) + "',");
				theCommand.Append("DEND='" + XString.SqlSafe(Request["dEnd"].ToString().Trim()) + "',");

				//最后的更新
				string theValue = XString.UnTail(theCommand.ToString());
				if ( theValue.Length > 0 )
				{
					XProjects.UpdateByCommand(theId,theValue,true);
				}

				// The page runs inside a frame, so the script moves the parent window and not this
				// one.
				PageBuffer = "<script language=\"javascript\">window.parent.location='/Computer/ProjectList.aspx';</script>";
				Response.Write(PageBuffer);

				return;
			}

			//显示窗体：修改项目窗体
			StringBuilder html = new StringBuilder();
			// The form posts back to this page. The hidden id field near the end lets the POST
			// pass the id check.
			html.AppendLine("<form id=\"frmPrj\" name=\"frmPrj\" action=\"ProjectEdit.aspx\" method=\"post\" autocomplete=\"off\">");

			html.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;background-repeat:no-repeat;\">");

			html.AppendLine("<tr>");
			html.AppendLine("<td class=\"caption\" nowrap></td>");
			html.AppendLine("<td>");

			//项目重要级
			if ( XConfig.IsChinese )
			{
				// The div for the current grade gets class radio1 and the others get radio2. The
				// Chinese block and the English block each run when their own flag is set.
				html.AppendLine("<div class=\"radio" + (theInfo.iGrade == 2 ? "1" : "2" ) + "\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"2\">一般</div>");
				html.AppendLine("<div class=\"radio" + (theInfo.iGrade == 1 ? "1" : "2" ) + "\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"1\">重要</div>");
				html.AppendLine("<div class=\"radio" + (theInfo.iGrade == 0 ? "1" : "2" ) + "\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"0\">紧急</div>");
			}
			if ( XConfig.IsEnglish )
			{
				html.AppendLine("<div class=\"radio" + (theInfo.iGrade == 2 ? "1" : "2" ) + "\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"2\">General</div>");
				html.AppendLine("<div class=\"radio" + (theInfo.iGrade == 1 ? "1" : "2" ) + "\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"1\">Important</div>");
				html.AppendLine("<div class=\"radio" + (theInfo.iGrade == 0 ? "1" : "2" ) + "\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"0\">Emergency</div>");
			}

			// Only this hidden field is posted, so the radio divs count only through what the page
			// script writes into it.
			html.AppendLine("<input type=\"hidden\" id=\"iGrade\" name=\"iGrade\" value=\"" + theInfo.iGrade + "\">");

			html.AppendLine("</td>");
			//项目图标
			html.AppendLine("<td rowspan=\"6\" style=\"width:220px;\">");
			if ( XConfig.IsChinese )
			{
				html.AppendLine("点击输入框或浏览按钮修改项目图标！<br>");
				html.AppendLine("无需点击左侧提交按钮！<br>");
			}
			if ( XConfig.IsEnglish )
			{
				html.AppendLine("Click browse to change project avatar.<br>");
				html.AppendLine("No need to click submit.<br>");
			}
			// The avatar is changed in a separate iframe on the image server, so the form submit
			// does not affect it.
			html.AppendLine("<iframe src=\"" + XConfig.Info.cImageServer + "/Computer/Include/ProjectAvatar.aspx?id=" + theInfo.id + "\" border=\"0\" width=\"160\" height=\"200\" frameborder=\"no\" scrolling=\"no\"></iframe>");
			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			//上级项目
			html.AppendLine("<tr>");
			html.AppendLine("<td class=\"caption\" nowrap>" + Z.C("上级") + "&nbsp;:&nbsp;</td>");
			html.AppendLine("<td>");
			html.AppendLine("<div class=\"div_radio_container\">");
			if ( XProjects.HasChildren(theId) )
			{
				// "disabled" is added by replacing the exact text `name="idRoot" ` in the markup
				// from AsSelect. If that text differs, the select stays enabled.
				html.AppendLine( XProjects.AsSelect(theInfo.idRoot,"idRoot").Replace("name=\"idRoot\" ","name=\"idRoot\" disabled ") );
			}
			else
			{
				html.AppendLine( XProjects.AsSelect(theInfo.idRoot,"idRoot") );
			}
			html.AppendLine("</div>");
			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			//时间段：开始 终止
			html.AppendLine("<tr>");
			html.AppendLine("<td class=\"caption\" nowrap>" + Z.C("时间段") + "&nbsp;:&nbsp;</td>");
			html.AppendLine("<td>");
			// Dates are shown as yyyy-MM-dd in read-only inputs, and the user sets them through
			// GDate.
			html.AppendLine("<input type=\"text\" id=\"dStart\" name=\"dStart\" size=\"16\" maxlength=\"16\" readonly value=\"" + theInfo.dStart.ToString("yyyy-MM-dd") + "\" onclick=\"GDate(this);\"> -- ");
			html.AppendLine("<input type=\"text\" id=\"dEnd\" name=\"dEnd\" size=\"16\" maxlength=\"16\" readonly value=\"" + theInfo.dEnd.ToString("yyyy-MM-dd") + "\" onclick=\"GDate(this);\">");
			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			//项目名称
			html.AppendLine("<tr>");
			html.AppendLine("<td class=\"caption\" nowrap>" + Z.C("名称") + "&nbsp;:&nbsp;</td>");
			html.AppendLine("<td>");
			// The field allows 255 characters, but the server keeps only 120.
			html.AppendLine("<input type=\"text\" id=\"cTitle\" name=\"cTitle\" size=\"32\" maxlength=\"255\" style=\"width:248px;height:25px;\" value=\"" + HttpUtility.HtmlEncode(theInfo.cTitle) + "\">");
			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			//项目简介
			html.AppendLine("<tr>");
			html.AppendLine("<td class=\"caption\" nowrap>" + Z.C("简介") + "&nbsp;:&nbsp;</td>");
			html.AppendLine("<td>");
			html.AppendLine("<textarea id=\"cContent\" name=\"cContent\" cols=\"34\" rows=\"5\" style=\"width:248px;height:48px;\">" + HttpUtility.HtmlEncode(theInfo.cContent) + "</textarea>");
			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			//项目口令：可空
			html.AppendLine("<tr>");
			html.AppendLine("<td class=\"caption\" nowrap></td>");
			html.AppendLine("<td>");

			// A project without a password gets a hidden password input and a protect button. A
			// protected project gets change and remove buttons with an empty span.
			if ( theInfo.cPassword.Length < 1 )
			{
				html.AppendLine("<div name=\"over_obj\" class=\"add_out\" style=\"width:110px;margin-right:0px;\" onclick=\"ProtectIt(this)\">" + Z.C("口令保护") + "(至少6位)</div>");
				html.AppendLine("<span id=\"pwd_echo\" style=\"display:none;\">");
				html.AppendLine("<input type=\"password\" id=\"cPassword\" name=\"cPassword\" size=\"20\" maxlength=\"16\" style=\"\" value=\"\"><br>" + Z.C("知道口令的同事方能加入项目") );
				html.AppendLine("</span>");
			}
			else
			{
				html.AppendLine("<div id=\"update_1\" name=\"over_obj\" class=\"usl_out\" style=\"width:110px;\" onclick=\"ChangeIt(this)\">" + Z.C("修改口令") + "(至少6位)</div>");
				html.AppendLine("<div id=\"update_2\" name=\"over_obj\" class=\"usl_out\" style=\"width:110px;\" onclick=\"UnprotectIt(this)\">" + Z.C("取消口令") + "</div>");
				html.AppendLine("<span id=\"pwd_echo\" style=\"display:none;\">");
				html.AppendLine("</span>");
			}

			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			//按钮：ID 提交 取消
			html.AppendLine("<tr>");
			html.AppendLine("<td>");
			html.AppendLine("<input type=\"hidden\" id=\"id\" name=\"id\" value=\"" + theInfo.id + "\">");
			html.AppendLine("</td>");
			html.AppendLine("<td style=\"text-align:left;\">");
			html.AppendLine("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
			html.AppendLine("<div class=\"sbt\" onclick=\"window.parent.location = '/Computer/ProjectList.aspx';\"><img src=\"/images/error.gif\"></div>");
			html.AppendLine("</td>");
			html.AppendLine("</tr>");

			html.AppendLine("</table>");
			html.AppendLine("</form>");

			PageBuffer = html.ToString();
		}
	}
}
