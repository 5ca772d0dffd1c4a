/*
 * Renders a member's profile card for the mobile site into PageBuffer. Anonymous visitors are sent
 * to the mobile login page. With no id in the query the card shows the viewer; otherwise it shows
 * the member with that id. If no member record exists, the visitor is redirected to registration.
 * The markup holds an avatar cell, labelled rows for department, login, name, gender, phone,
 * mobile, mail and QQ, links to follow and fan lists, and the non-expired projects the viewer has
 * joined. Finally every /Computer/ path in the markup is rewritten to /Mobile/.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Text;
    using System.Web;
    using System.Web.UI;

    public class _Mobile_Detail : Page
    {
        /// <summary>
        /// The member row loaded for onwer; it supplies every value shown in the card.
        /// </summary>
        public MemberInfo record;
        public UserInfo browse = new UserInfo();
        public string PageBuffer = "";
        public string PageEcho = "";
        public string PageNavigate = "";
        /// <summary>
        /// The user whose card is shown. It is either the viewer or a user looked up by id.
        /// </summary>
        public UserInfo onwer = new UserInfo();

        protected void Page_Load(object sender, EventArgs e)
        {
            this.browse = Users.Browse;
            if (!this.browse.IsLogin)
            {
                // Response.Redirect with only a URL ends the response, so nothing below runs for
                // anonymous visitors.
                base.Response.Redirect("/Mobile/Login.aspx");
            }
            this.onwer = new UserInfo();
            int id;
            if (base.Request["id"] != null)
            {
                id = int.Parse(base.Request["id"].ToString());
                // If IndexHelper.IsUser rejects the id, onwer stays the empty UserInfo created
                // above, and the Load below uses that object's id.
                if (IndexHelper.IsUser(id))
                {
                    this.onwer = Users.Find(id);
                }
            }
            else
            {
                this.onwer = this.browse;
            }
            this.record = XMembers.Entity.Load(this.onwer.id);
            if (this.record == null)
            {
                // A missing record leads to the registration page, and PageBuffer stays empty.
                base.Response.Redirect("/Mobile/Regist.aspx");
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("<style>");
                builder.AppendLine(
                    "table td { font-size:16px; }");
                builder.AppendLine("a { font-size:16px; }");
                builder.AppendLine("a:hover { font-size:16px; }");
                builder.AppendLine(
                    "</style>");
                builder.AppendLine("<table>");
                builder.AppendLine("<tr>");
                // rowspan 11 lets the avatar column run down beside all the labelled rows that
                // follow.
                builder.AppendLine(
                    "<td rowspan=\"11\" style=\"padding:8px;padding-top:3px;\" valign=\"top\">");
                // The avatar path is attribute-encoded because it is placed inside the src quotes.
                builder.AppendLine(
                    "<img src=\"" + HttpUtility.HtmlAttributeEncode(this.record.cAvatar) + "\" width=\"90\" height=\"90\">");
                builder.AppendLine(
                    "<br><a href=\"Detail_Avatar.aspx\" style=\"font-size:12px;\">点击修改头像</a>");
                builder.AppendLine("<br>");
                builder.AppendLine(
                    "<br><a href=\"Detail_Modify.aspx\" style=\"font-size:12px;\">点击修改信息</a>");
                builder.AppendLine("</td>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("部门") + "&nbsp;:&nbsp;</td>");
                // With a department id above 0, the department is loaded and linked by its id.
                // Otherwise the link goes to the department page with no id.
                if (this.record.idDepartment > 0)
                {
                    DepartmentInfo department =
                        XDepartments.Load(this.record.idDepartment);
                    builder.AppendLine(
                        "<td><a href=\"/Mobile/Department.aspx?id=" + department.id +
                        "\">" + HttpUtility.HtmlEncode(department.cTitle) + "</a></td>");
                }
                else
                {
                    builder.AppendLine(
                        "<td><a href=\"/Mobile/Department.aspx\">" + Z.C("未知部门") +
                        "</a></td>");
                }
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("用户") + "&nbsp;:&nbsp;</td>");
                builder.AppendLine("<td>" + HttpUtility.HtmlEncode(this.record.cLoginName) + "</td>");
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("姓名") + "&nbsp;:&nbsp;</td>");
                builder.AppendLine("<td>" + HttpUtility.HtmlEncode(this.record.cName) + "</td>");
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("性别") + "&nbsp;:&nbsp;</td>");
                // The two language checks are separate ifs. If neither flag is set, this row has
                // only its label cell; if both are set, it gets two value cells. In either
                // language, idGender 0 maps to male and every other value maps to female.
                if (XConfig.IsChinese)
                {
                    builder.AppendLine("<td>" +
                                       ((this.record.idGender == 0)
                                           ? "男"
                                           : "女") + "</td>");
                }
                if (XConfig.IsEnglish)
                {
                    builder.AppendLine(
                        "<td>" +
                        ((this.record.idGender == 0)
                            ? "Male"
                            : "Female") + "</td>");
                }
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("电话") + "&nbsp;:&nbsp;</td>");
                builder.AppendLine("<td>" + HttpUtility.HtmlEncode(this.record.cPhone) + "</td>");
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("手机") + "&nbsp;:&nbsp;</td>");
                builder.AppendLine("<td>" + HttpUtility.HtmlEncode(this.record.cMobile) + "</td>");
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                builder.AppendLine(
                    "<td align=right>" + Z.C("邮箱") + "&nbsp;:&nbsp;</td>");
                builder.AppendLine("<td>" + HttpUtility.HtmlEncode(this.record.cMail) + "</td>");
                builder.AppendLine("</tr>");
                builder.AppendLine("<tr>");
                // This label is a literal and is not passed through Z.C like the other labels.
                builder.AppendLine("<td align=right>ＱＱ&nbsp;:&nbsp;</td>");
                builder.AppendLine("<td>" + HttpUtility.HtmlEncode(this.record.cQQ) + "</td>");
                builder.AppendLine("</tr>");
                builder.AppendLine("</table>");
                builder.AppendLine(
                    "<div style=\"clear:both;padding:8px;padding-left:108px;\">");
                // On the viewer's own card the follow and fan links carry no id. On another
                // member's card they carry onwer.id, so those pages list that member instead.
                if (this.browse.id == this.onwer.id)
                {
                    builder.AppendLine(
                        "<div name=\"over_obj\" class=\"add_out\" style=\"width:65px;\" " +
                        "onclick=\"window.location='Focus.aspx';\">" + Z.C("我的关注") +
                        "</div>");
                    builder.AppendLine(
                        "<div name=\"over_obj\" class=\"add_out\" style=\"width:65px;\" onclick=\"window.location='Fans.aspx';\">" +
                        Z.C("我的粉丝") + "</div>");
                }
                else
                {
                    builder.AppendLine(
                        "<div name=\"over_obj\" class=\"add_out\" style=\"width:65px;\" onclick=\"window.location='Focus.aspx?id=" +
                        this.onwer.id + "';\">" + Z.C("TA的关注") + "</div>");
                    builder.AppendLine(
                        "<div name=\"over_obj\" class=\"add_out\" style=\"width:65px;\" onclick=\"window.location='Fans.aspx?id=" +
                        this.onwer.id + "';\">" + Z.C("TA的粉丝") + "</div>");
                }
                builder.AppendLine("</div>");
                builder.AppendLine(
                    "<div style=\"clear:both;padding:8px;padding-left:108px;line-height:25px;\">");
                // The project list below is built from the viewer's memberships, not onwer's, so
                // it is the same whichever card is shown.
                builder.AppendLine("" + Z.C("您已参加如下项目") +
                                   "&nbsp;:&nbsp;<br>");
                foreach (ProjectInfo info in XProjects.TreeNodes)
                {
                    if (!info.Expired)
                    {
                        string title = HttpUtility.HtmlEncode(info.cTitle);
                        // A non-empty cPassword only adds a marker to the title; the project is
                        // still listed and linked.
                        if (info.cPassword.Length > 0)
                        {
                            title = title + " [" + Z.C("保密") + "]";
                        }
                        if (XJoiners.Find(info.id, this.browse.id))
                        {
                            builder.Append("&bull; ");
                            // Projects with a department id above 0 get a department link before
                            // the project link, separated by &gt;.
                            if (info.idDepartment > 0)
                            {
                                DepartmentInfo department =
                                    XDepartments.Load(info.idDepartment);
                                builder.Append("<a href=\"" +
                                               UrlHelper.DepartmentUrl(department.id) +
                                               "\">" + HttpUtility.HtmlEncode(department.cTitle) +
                                               "</a> &gt; ");
                            }
                            builder.Append(
                                "<a href=\"" + UrlHelper.ProjectUrl(info.id) + "\">" +
                                title + "</a><br>");
                        }
                    }
                }
                builder.AppendLine("</div>");
                // The replacement runs over the finished markup. Every /Computer/ substring,
                // including any in links from UrlHelper or in encoded user text, becomes /Mobile/.
                this.PageBuffer =
                    builder.ToString().Replace("/Computer/", "/Mobile/");
            }
        }
    }
}
