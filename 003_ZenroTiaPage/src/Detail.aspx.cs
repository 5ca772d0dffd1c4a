/*
 * Builds the member profile page for a signed-in viewer. When the page is about the viewer it is
 * an edit form that posts back to itself; for anyone else it is a read-only table. Page_Load finds
 * the target user from the "id" value, or uses the viewer when there is none, then loads the
 * member record. It applies any posted field changes as one column-assignment string sent to the
 * member store, then renders HTML into the public strings the markup reads. Page_Error turns
 * exceptions raised here into an error message in the response.
 */
using System;
using System.Text;
using System.Web;
//
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_Detail : System.Web.UI.Page
    {
        /// <summary>
        /// Finished profile HTML, assigned once at the end of Page_Load.
        /// </summary>
        public string PageBuffer = "";
        /// <summary>
        /// Status text, set only after an update is sent. It is embedded in the edit form's last
        /// row, so it must be set before the form is built, which the order in Page_Load keeps.
        /// </summary>
        public string PageEcho   = "";
        public string PageTitle  = "";
        /// <summary>
        /// Script call carrying the target user's id, read by the page markup.
        /// </summary>
        public string PageScript = "";
        //
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the request, so everything below runs only for
            // signed-in viewers.
            UserInfo iUser = Users.Browse;
            if (!iUser.IsLogin)
            {
                Response.Redirect("/Computer/Login.aspx");
            }

            // 此人的资料
            UserInfo iDetail = new UserInfo();
            int iMemberID = 0;
            // With an "id" value, the target is that member only if IndexHelper.IsUser accepts the
            // id. Otherwise iDetail stays a fresh UserInfo and the check below rejects it. A
            // non-numeric id makes int.Parse throw, and Page_Error reports it.
            if (Request["id"] != null)
            {
                iMemberID = int.Parse(Request["id"].ToString());
                if (IndexHelper.IsUser(iMemberID))
                {
                    iDetail = Users.Find(iMemberID);
                }
            }
            else
            {
                iDetail = iUser;
            }

            // One check covers an id rejected above and a viewer whose own id fails the same test;
            // the message reaches the page through Page_Error.
            if (!IndexHelper.IsUser(iDetail.id))
            {
                throw (new Exception("错误的用户ID!<br>Error user id!"));
            }

            // For login name "li" this gives "@li #个人信息# @" followed by the company name. The
            // English branch replaces the whole title, not just the middle word.
            this.PageTitle = "@" + iDetail.cLoginName + " #个人信息# @" + XConfig.Info.cCompanyName;
            if (XConfig.IsEnglish)
            { 
                this.PageTitle = "@" + iDetail.cLoginName + " #Personal informations# @" + XConfig.Info.cCompanyName;
            }

            // Members without a stored member record are sent to registration, and the redirect
            // ends the request.
            MemberInfo iMember = XMembers.Entity.Load(iDetail.id);
            if (iMember == null)
            {
                Response.Redirect("/Computer/Regist.aspx");
            }
            

            // 修改 ?
            if (Request.Form.Count > 0)
            {
                // Each posted field is compared with the stored value, ignoring case, and only
                // differing fields add a "COLUMN='value'," fragment. For example, a post that
                // changes only the phone to 123 yields "CPHONE='123',". Every field is read with
                // ToString(), so the post must contain all seven. The form below supplies them,
                // and a post missing one throws into Page_Error.
                StringBuilder iEdit = new StringBuilder();
                if (String.Compare(iMember.cName, Request["cName"].ToString().Trim(), true) != 0)
                {
                    iUser.cName = XString.SqlSafe(Request["cName"].ToString().Trim());
                    iEdit.Append("CNAME='" + iUser.cName + "',");
                }
                // Gender comes from the hidden idGender input and is appended as a bare number,
                // without quotes.
                if (iMember.idGender != int.Parse(Request["idGender"].ToString()))
                {
                    iUser.idGender = int.Parse(Request["idGender"].ToString());
                    iEdit.Append("IDGENDER=" + iUser.idGender + ",");
                }

                if (String.Compare(iMember.cPhone, Request["cPhone"].ToString().Trim(), true) != 0)
                {
                    iUser.cPhone = XString.SqlSafe(Request["cPhone"].ToString().Trim());
                    iEdit.Append("CPHONE='" + iUser.cPhone + "',");
                }

                if (String.Compare(iMember.cMobile, Request["cMobile"].ToString().Trim(), true) != 0)
                {
                    iUser.cMobile = XString.SqlSafe(Request["cMobile"].ToString().Trim());
                    iEdit.Append("CMOBILE='" + iUser.cMobile + "',");
                }

                if (String.Compare(iMember.cMail, Request["cMail"].ToString().Trim(), true) != 0)
                {
                    iUser.cMail = XString.SqlSafe(Request["cMail"].ToString().Trim());
                    iEdit.Append("CMAIL='" + iUser.cMail + "',");
                }

                if (String.Compare(iMember.cQQ, Request["cQQ"].ToString().Trim(), true) != 0)
                {
                    iUser.cQQ = XString.SqlSafe(Request["cQQ"].ToString().Trim());
                    iEdit.Append("CQQ='" + iUser.cQQ + "',");
                }

                if (String.Compare(iMember.cInterests, Request["cInterests"].ToString().Trim(), true) != 0)
                {
                    iUser.cInterests = XString.SqlSafe(Request["cInterests"].ToString().Trim());
                    iEdit.Append("CINTERESTS='" + iUser.cInterests + "',");
                }
                
                // 提交到服务
                string iEdits = XString.UnTail(iEdit.ToString());
                // An empty fragment string means no field differed, so no update is sent and
                // PageEcho stays empty.
                if (iEdits.Length > 0)
                {
                    // The update is keyed by the viewer's id. The member is then reloaded so the
                    // form below shows the stored values, not the posted ones.
                    XMembers.Entity.UpdateByCommand(iUser.id, iEdits);
                    // 重新加载，让用户看到最新的资料
                    iMember = XMembers.Entity.Load(iDetail.id);
                    PageEcho = "修改完成OK!";
                }
            }
            

            // The "lead=delete" link clears the leader flag on a copy fetched with Users.Find and
            // writes only its IDSTYLE column. This runs after form handling and before rendering.
            if (Request.QueryString["lead"] != null && (Request.QueryString["lead"]).ToString() == "delete")
            {
                UserInfo iLUser = Users.Find(iUser.id);
                iLUser.IsCompanyLeader = false;

                // 提交到服务：权限字段
                XMembers.Entity.UpdateByCommand(iUser.id, "IDSTYLE=" + iLUser.idStyle);
            }


            //
            StringBuilder iBuilder = new StringBuilder();
            iBuilder.AppendLine("<div id=\"blog_st0\" class=\"blog_sz\" style=\"border-top:solid 0px #FFFFFF;\">");
            // The edit form appears only when the viewer is the target. Because the form posts to
            // Detail.aspx with no id, a post-back always resolves the target to the viewer.
            if (iUser.id == iDetail.id)
            {
                // 修改页面
                iBuilder.AppendLine("<style>.itab td { padding:5px; } </style>");
                iBuilder.AppendLine("<form id=\"frmModify\" name=\"frmModify\" action=\"Detail.aspx\" method=\"post\">");
                iBuilder.AppendLine("<table class=\"itab\" width=\"100%\">");
                iBuilder.AppendLine("<tr><td></td><td>这里修改您的注册信息，点击<a href=\"javascript:history.back(-1);\">返回...</a></td></tr>");
                // The leader notice links back to this page with lead=delete to drop the role.
                if (iUser.IsCompanyLeader==true)
                {
                    iBuilder.AppendLine("<tr>");
                    iBuilder.AppendLine("<td align=right style=\"width:60px;\"></td>");
                    iBuilder.AppendLine("<td style=\"font-size:14px;color:#EE0000;padding-top:20px;padding-bottom:20px;border-top:solid 1px #CCCCCC;border-bottom:solid 1px #CCCCCC;\" colspan=\"2\">");
                    // The language flags are tested separately, not as else-if, so each flag that
                    // is true adds its own text.
                    if (XConfig.IsChinese)
                    { 
                        iBuilder.AppendLine("您被指定成为公司领导！如不是，请<a href=\"Detail.aspx?lead=delete\">点击取消领导身份</a>");
                    }
                    if (XConfig.IsEnglish)
                    {
                        iBuilder.AppendLine("You are invited as leader, if not please click <a href=\"Detail.aspx?lead=delete\">Cancel...</a>");
                    }
		            iBuilder.AppendLine("</td>");
                    iBuilder.AppendLine("</tr>");
                }

		        iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right style=\"width:60px;\"></td>");
                iBuilder.AppendLine("<td>");
                if (XConfig.IsChinese)
                {
                    // Class radio1 marks the current gender and radio2 the other. With idGender 1,
                    // the male div gets "radio2" and the female div "radio1". The post handler
                    // reads the hidden idGender input below, not these divs.
                    iBuilder.AppendLine("<div class=\"radio" + (iMember.idGender == 0 ? "1" : "2") + "\" id=\"idGender_radio\" name=\"idGender_radio\" value=\"0\">男</div>");
                    iBuilder.AppendLine("<div class=\"radio" + (iMember.idGender == 1 ? "1" : "2") + "\" id=\"idGender_radio\" name=\"idGender_radio\" value=\"1\">女</div>");
                }
                if (XConfig.IsEnglish)
                {
                    iBuilder.AppendLine("<div class=\"radio" + (iMember.idGender == 0 ? "1" : "2") + "\" id=\"idGender_radio\" name=\"idGender_radio\" value=\"0\">Male</div>");
                    iBuilder.AppendLine("<div class=\"radio" + (iMember.idGender == 1 ? "1" : "2") + "\" id=\"idGender_radio\" name=\"idGender_radio\" value=\"1\">Female</div>");
                }
                iBuilder.AppendLine("<input type=\"hidden\" id=\"idGender\" name=\"idGender\" value=\"" + iMember.idGender + "\">");
                iBuilder.AppendLine("</td>");
                // The avatar column uses rowspan 10 to sit beside the following field rows. Its
                // iframe loads from the configured image server with the target's id.
                iBuilder.AppendLine("<td rowspan=\"10\" style=\"width:260px;padding:20px;color:#006699;\" valign=\"top\">");
                iBuilder.AppendLine("<iframe src=\"" + XConfig.Info.cImageServer + "/Computer/Include/MemberAvatar.aspx?id=" + iDetail.id + "\" border=\"0\" width=\"260\" height=\"400\" frameborder=\"no\" scrolling=\"no\"></iframe>");
                iBuilder.AppendLine("</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("姓名") + "&nbsp;:&nbsp;</td>");
                // Stored values pass through Common.Html before going into the value attribute,
                // and the same applies to each field below.
                iBuilder.AppendLine("<td><input type=\"text\" id=\"cName\" name=\"cName\" size=\"8\" value=\"" + Common.Html(iMember.cName) + "\"></td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("电话") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td><input type=\"text\" id=\"cPhone\" name=\"cPhone\" value=\""+Common.Html(iMember.cPhone)+"\"></td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("手机") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td><input type=\"text\" id=\"cMobile\" name=\"cMobile\" value=\"" + Common.Html(iMember.cMobile) + "\"></td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("邮箱") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td><input type=\"text\" id=\"cMail\" name=\"cMail\" size=\"24\" value=\"" + Common.Html(iMember.cMail) + "\"></td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>ＱＱ&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td><input type=\"text\" id=\"cQQ\" name=\"cQQ\" value=\"" + Common.Html(iMember.cQQ) + "\"></td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td></td>");
                iBuilder.AppendLine("<td>");
                if (XConfig.IsChinese)
                {
                    iBuilder.AppendLine("<span class=\"check_echo\">设置1...5个最关心的词，高亮显示相关微博！<br>请用空格分开哦！</span><br>");
                }
                if (XConfig.IsEnglish)
                {
                    iBuilder.AppendLine("<span class=\"check_echo\">Words you focus...</span><br>");
                }
                iBuilder.AppendLine("<textarea id=\"cInterests\" name=\"cInterests\" cols=\"25\" rows=\"3\">" + Common.Html(iMember.cInterests) + "</textarea>");
                iBuilder.AppendLine("</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right></td>");
                // Clicking the image div submits frmModify, which starts the Request.Form branch
                // on the next load.
                iBuilder.AppendLine("<td><div class=\"sbt\" onclick=\"document.frmModify.submit();return true;\"><img src=\"/images/right.gif\"></div></td>");
                iBuilder.AppendLine("</tr>");

                // PageEcho shows the success text here when an update was sent on this request.
                iBuilder.AppendLine("<tr><td></td><td>" + PageEcho + "<a href=\"javascript:history.back(-1);\">返回...</a></td></tr>");
                iBuilder.AppendLine("</table>");
                iBuilder.AppendLine("</form>");
            }
            else
            {
                // 查看页面
                iBuilder.AppendLine("<style>.norm_table td { padding:5px; }</style>");
                iBuilder.AppendLine("<table class=\"norm_table\">");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap></td>");
                // Read-only view for another member's profile.
                iBuilder.AppendLine("<td>“" + iMember.cLoginName + "”的详细个人资料：</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right style=\"width:60px;\"></td>");
                if (XConfig.IsChinese)
                {
                    // A gender of 0 shows male, and any other value shows female.
                    iBuilder.AppendLine("<td>" + (iMember.idGender == 0 ? "男" : "女") + "</td>");
                }
                if (XConfig.IsEnglish)
                {
                    iBuilder.AppendLine("<td>" + (iMember.idGender == 0 ? "Male" : "Female") + "</td>");
                }
                iBuilder.AppendLine("</tr>");

               iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("姓名") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td>" + Common.Html(iMember.cName) + "</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("电话") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td>" + Common.Html(iMember.cPhone) + "</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("手机") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td>" + Common.Html(iMember.cMobile) + "</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("邮箱") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td>" + Common.Html(iMember.cMail) + "</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>ＱＱ&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td>" + Common.Html(iMember.cQQ) + "</td>");
                iBuilder.AppendLine("</tr>");

               

                iBuilder.AppendLine("<tr>");
                iBuilder.AppendLine("<td align=right nowrap>" + Z.C("关注热点") + "&nbsp;:&nbsp;</td>");
                iBuilder.AppendLine("<td>" + Common.Html(iMember.cInterests) + "</td>");
                iBuilder.AppendLine("</tr>");

                iBuilder.AppendLine("</table>");
            }
            iBuilder.AppendLine("</div>");
             
            PageBuffer = iBuilder.ToString();
            // Uses the target's id, not the viewer's, in both the edit and view cases.
            PageScript = "ShowSummary2(" + iDetail.id + ");";
        }

        /// <summary>
        /// GetBaseException takes the innermost exception, so the message thrown in Page_Load is
        /// shown. ClearError stops ASP.NET from rendering its default error page after this output.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception lastError = Server.GetLastError().GetBaseException();

            Response.Write(Common.Error(lastError.Message));
            Server.ClearError();
        }
    }
}
