/*
 * Renders the project list page into PageBuffer. After the login check, Page_Load walks
 * XProjects.TreeNodes once and writes one row per project. The actions on each row depend on
 * whether XJoiners lists the user as a member and whether the user created the project. Members
 * get a project link and a signed leave action. Others get a join action: a signed link for open
 * projects, or the client-side JoinForm for password-protected ones. Creators also get edit,
 * invite and, when allowed, delete. Top-level rows carry the score and rank.
 */
using System;
using System.Collections;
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
    public partial class _Computer_ProjectList : System.Web.UI.Page
    {
        public string PageTitle = "";
        public string PageBuffer = "";
        public string PageScript = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 判断

            // The title stays empty unless the language is Chinese or English. If both flags are
            // set, English wins because it is assigned last.
            if (XConfig.IsChinese)
            {
                PageTitle = "项目列表 @" + XConfig.Info.cCompanyName;
            }
            if (XConfig.IsEnglish)
            {
                PageTitle = "Project List @" + XConfig.Info.cCompanyName;
            }

            UserInfo user = Users.Browse;
            // A single-argument Response.Redirect ends the request, so nothing below runs for
            // anonymous visitors.
            if (user.IsLogin == false)
            {
                Response.Redirect("/Computer/Login.aspx");
            }

            #endregion

            StringBuilder builder = new StringBuilder();

            #region 项目列表

            builder.AppendLine("<div id=\"blog_st0\" class=\"blog_sz\" style=\"border-top:solid 0px #FFFFFF;\">");

            // （新建/搜索）...
            builder.AppendLine("<div style=\"height:40px;margin-bottom:10px;border-bottom:solid 1px #EEEEEE;\">");
            builder.AppendLine("<div class=\"add_out\" style=\"width:70px;\" onclick=\"CreateForm()\">" + Z.C("新建项目") + "</div>");
            builder.AppendLine("<div class=\"srh_out\" style=\"width:70px;\" onclick=\"SearchProject()\">" + Z.C("查找项目") + "</div>");
            builder.AppendLine("<div id=\"searchForm\" style=\"float:left;\"></div>");
            builder.AppendLine("</div>");

            builder.AppendLine("<span id=\"prj_crt\"></span>");
            builder.AppendLine("<span id=\"searchPanel\"></span>");

            // The timestamped rnd value changes the background URL every second, so a cached image
            // is not reused.
            builder.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;background-image:url(/Utility/ProjectBack.aspx?rnd=" + DateTime.Now.ToString("yyyyMMddHHmmss") + ");background-repeat:no-repeat;\">");

            // 项目列表...
            builder.AppendLine("<tr>");
            builder.AppendLine("<td style=\"font-size:12px;padding-top:5px;padding-bottom:5px;\">");
            builder.AppendLine("<b class=\"fb\">" + XConfig.Info.cCompanyName + "</b> " + Z.C("全部项目") + "&nbsp;&nbsp;");
            builder.AppendLine("</td>");
            builder.AppendLine("<td style=\"text-align:right;\" nowrap>" + Z.C("项目成员") + "</td>");
            builder.AppendLine("<td style=\"text-align:right;\" nowrap>" + Z.C("积分与排名") + "</td>");
            builder.AppendLine("</tr>");

            // i counts the listed rows and also serves as the row index for PreImage.
            // myprojectcount counts the rows the user has joined. After the loop, both decide
            // whether the help image is shown.
            int i = 0;
            int myprojectcount = 0;
            foreach (ProjectInfo item in XProjects.TreeNodes)
            {
                builder.AppendLine("<tr>");
                builder.AppendLine("<td nowrap>" + XProjects.PreImage(item.iLevel, i) + "");
                builder.AppendLine("   <div style=\"float:left;width:300px;padding-top:6px;padding-left:20px;font-size:12px;\">");
                // XJoiners.Find decides membership, which selects a link versus a plain title and
                // leave versus join.
                if (XJoiners.Find(item.id, user.id))
                {
                    {
                        // The title is uppercased, HTML-encoded and cut at 20 characters, while
                        // the tooltip keeps the full title. iGrade 0, 1 and 2 each append one
                        // label; any other value appends none.
                        builder.AppendLine("   <a href=\"" + UrlHelper.ProjectUrl(item.id) + "\" style=\"font-size:16px;\" title=\"" + Common.Html(item.cTitle.ToUpper()) + "\">" + Common.Html(XString.TruncTail(item.cTitle.ToUpper(), 20)) + "</a> ");
                        if (item.iGrade == 2)
                        {
                            builder.AppendLine("(一般)");
                        }
                        if (item.iGrade == 1)
                        {
                            builder.AppendLine("(重要)");
                        }
                        if (item.iGrade == 0)
                        {
                            builder.AppendLine("(紧急)");
                        }
                    }
                    // The leave link is signed over the project id, "!leave." and the user id. For
                    // project 3 and user 8 the signed text is "3!leave.8".
                    builder.AppendLine("   <a href=\"/Utility/ProjectOpr.aspx?opr=leave&id=" + item.id + "&md5=" + Common.Sign(item.id + "!leave." + user.id) + "\" class=\"sa2\">" + Z.C("退出") + "</a> ");

                    myprojectcount++;
                }
                else
                {
                    builder.AppendLine("   <font style=\"font-size:16px;\" title=\"" + Common.Html(item.cTitle.ToUpper()) + "\">" + Common.Html(XString.TruncTail(item.cTitle.ToUpper(), 20)) + "</font> ");
                    // The same grade labels as in the member branch, so members and non-members
                    // see the same marker.
                    if (item.iGrade == 2)
                    {
                        builder.AppendLine("(一般)");
                    }
                    if (item.iGrade == 1)
                    {
                        builder.AppendLine("(重要)");
                    }
                    if (item.iGrade == 0)
                    {
                        builder.AppendLine("(紧急)");
                    }

                    // An empty cPassword marks an open project, joined through a signed link. A
                    // non-empty password shows a lock icon and leaves joining to the client-side
                    // JoinForm with only the id.
                    if (item.cPassword.Length < 1)
                    {
                        builder.AppendLine("   <a href=\"/Utility/ProjectOpr.aspx?opr=join&id=" + item.id + "&md5=" + Common.Sign(item.id + "!join." + user.id) + "\" class=\"sa3\">" + Z.C("加入") + "</a> ");
                    }
                    else
                    {
                        builder.AppendLine("   <img src=\"/Images/Lock.gif\"> <font class=\"a\" onclick=\"JoinForm(" + item.id + ")\" class=\"sa3\">" + Z.C("加入") + "</font> ");
                    }
                }

                // Only the creator gets edit. Delete additionally requires Users.CountOfMember to
                // be 0 and no child projects. Its signature uses "!delete." and is passed to
                // DeleteForm.
                if (user.id == item.idUser)
                {
                    builder.AppendLine("   <font class=\"a\" onclick=\"UpdateForm(" + item.id + ")\" class=\"sa1\">" + Z.C("修改") + "</font> ");

                    if (Users.CountOfMember(item.id) == 0 && XProjects.HasChildren(item.id) == false)
                    {
                        builder.AppendLine("   <font class=\"a\" onclick=\"DeleteForm(" + item.id + ",'" + Common.Sign(item.id + "!delete." + user.id) + "')\" class=\"sa4\">" + Z.C("删除") + "</font> ");
                    }
                }

                builder.AppendLine("   </div>");

                builder.AppendLine("   </td>");

                // The number shown in the member column is the size of the XJoiners list for this
                // project.
                IList<JoinerInfo> list = XJoiners.MembersOf(item.id);

                builder.AppendLine("   <td style=\"text-align:right;\">");

                // The creator also gets an invite action, placed in the member-count cell.
                if (user.id == item.idUser)
                {
                    builder.AppendLine(" <font class=\"a\" onclick=\"InviteForm(" + item.id + ")\" class=\"sa1\">" + Z.C("邀请领导") + "</font> ");
                }

                builder.AppendLine("" + list.Count + " ");
                builder.AppendLine("</td>");

                // Score and rank appear only on top-level rows (iLevel 0). Other rows get an empty
                // cell to keep three columns.
                if (item.iLevel == 0)
                {
                    builder.AppendLine("   <td style=\"text-align:right;\">");
                    builder.AppendLine("   <div class=\"rank_score\" style=\"float:right;\">" + item.iRank + "</div>");
                    builder.AppendLine("   <div class=\"rank\" style=\"float:right;\">" + XProjects.RankOf(item.id) + "</div>");
                    builder.AppendLine("   </td>");
                }

                else
                {
                    builder.AppendLine("   <td></td>");
                }

                builder.AppendLine("</tr>");

                i++;
            }

            builder.AppendLine("</table>");

            // The help image appears when projects exist but the user has joined none of them.
            if (i > 0 && myprojectcount == 0)
            {
                builder.AppendLine("<img src=\"/Images/Help/Project.png\">");
            }

            builder.AppendLine("</div>");

            #endregion

            #region 说明

            builder.AppendLine("<div id=\"blog_ct\" style=\"clear:both;\">");

            if (XConfig.IsChinese)
            {
                builder.AppendLine("&bull; 使用：须[加入]项目后，方能浏览与发布项目信息！<br>");
                builder.AppendLine("&bull; 创建：任何人均可以创建新项目，但不要被老板KO哦！<br>");
            }
            if (XConfig.IsEnglish)
            {
                builder.AppendLine("&bull; After join a project, you can write blog and more...<br>");
                builder.AppendLine("&bull; Anyone can create a project, if your boss agree.<br>");
            }

            builder.AppendLine("</div>");
            #endregion

            PageBuffer = builder.ToString();
        }
        /// <summary>
        /// GetBaseException reports the innermost cause. ClearError prevents the default error page
        /// from following this message.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception objErr = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(objErr.Message));
            Server.ClearError();
        }
    }
}
