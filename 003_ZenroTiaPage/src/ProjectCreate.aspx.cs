/*
 * Shows a project-creation form and, when it is posted, creates a project and its two timeline
 * entries. Page_Load first requires a logged-in user and a release value of 2012. When form fields
 * are present it parses and checks them, then inserts a ProjectInfo. Because the insert returns
 * only success, the new project's id is found afterwards by scanning XProjects.TreeNodes. It then
 * adds the creator as a joiner and stores a start and an end blog entry, each with a matching
 * attribute. The form HTML is always rebuilt into PageBuffer, with any warnings added in a last
 * row.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page {

public partial class _Computer_Include_ProjectCreate : System.Web.UI.Page
{
    /// <summary>
    /// Stays empty until Page_Load sets it, either to a single return button or to the full form.
    /// </summary>
    public string PageBuffer = "";

    protected void Page_Load(object sender, System.EventArgs e) {
        UserInfo Me = Users.Browse;
        if (!Me.IsLogin) {
            Response.Redirect("/Computer/Login.aspx");
        }
        // When the release value is not 2012, only a button that sends the parent window back to
        // ProjectList is produced, and posted data is ignored.
        if (XConfig.GetRelease != 2012) {
            PageBuffer = "<div class=\"sbt\" onclick=\"window.parent.location = '/Computer/ProjectList.aspx';\"><img src=\"/images/error.gif\"></div>";
            return ;
        }
        // Collects validation messages, each ending in <br>. When it is not empty, the messages
        // are appended as an extra table row below the buttons.
        StringBuilder Warning = new StringBuilder();
        // Any posted field marks the request as a submission; a plain GET only renders the blank
        // form.
        if (Request.Form.Count > 0) {
            int iGrade = 0;
            // A missing field leaves 0, and a value that is not numeric makes int.Parse throw.
            // Only the hidden iGrade input posts this value; the radio divs are not form inputs.
            if (Request["iGrade"] != null) { iGrade = int.Parse(Request["iGrade"].ToString()); }
            int idRoot = 0;
            if (Request["idRoot"] != null) { idRoot = int.Parse(Request["idRoot"].ToString()); }
            // The length limits below are measured on the text after XString.SqlSafe, not on the
            // raw input. The 64 limit matches the input's maxlength.
            string cTitle = ""; if (Request["cTitle"] != null) { cTitle = XString.SqlSafe(Request["cTitle"].ToString()); }
            if (cTitle.Length < 1) { Warning.AppendLine("项目名称太短!<br>"); }
            if (cTitle.Length > 64) { Warning.AppendLine("项目名称太长!<br>"); }
            string cContent = ""; if (Request["cContent"] != null) { cContent = XString.SqlSafe(Request["cContent"].ToString()); }
            string cPassword = ""; if (Request["cPassword"] != null) { cPassword = XString.SqlSafe(Request["cPassword"].ToString()); }
            DateTime dStart = DateTime.Now;
            // Only a yyyy-MM-dd date is posted, so the current time of day is appended. For
            // example, day D posted at 14:05:09 becomes D 14:05:09.
            if (Request["dStart"] != null) { dStart = DateTime.Parse(Request["dStart"].ToString() + " " + dStart.ToString("HH:mm:ss")); }
            DateTime dEnd = DateTime.Now;
            if (Request["dEnd"] != null) { dEnd = DateTime.Parse(Request["dEnd"].ToString() + " " + dEnd.ToString("HH:mm:ss")); }
            // Start and end carry nearly the same time of day, so in effect whole days are
            // compared. An end on D+7 passes and one on D+6 warns.
            if (dEnd < dStart.AddDays(7)) { Warning.AppendLine("项目的时间不得少于7天！<br>"); }
            // Creation goes ahead only when the title is non-empty and the span is at least seven
            // days.
            if (cTitle.Length > 0 && dEnd >= dStart.AddDays(7)) {
                ProjectInfo Projectinfo = new ProjectInfo();
                Projectinfo.idUser = Me.id;
                Projectinfo.iGrade = iGrade;
                Projectinfo.idDepartment = Me.idDepartment;
                Projectinfo.idRoot = idRoot;
                // A child sits one level below its parent, so a parent at iLevel 2 gives 3. With
                // idRoot 0, iLevel keeps the ProjectInfo default.
                if (idRoot > 0) {
                    ProjectInfo rootinfo = XProjects.Load(idRoot);
                    Projectinfo.iLevel = rootinfo.iLevel+1;
                }
                Projectinfo.cTitle = cTitle; if (Projectinfo.cTitle.Length > 128) { Projectinfo.cTitle = Projectinfo.cTitle.Substring(0,128); }
                Projectinfo.cContent = cContent; if (Projectinfo.cContent.Length > 512) { Projectinfo.cContent = Projectinfo.cContent.Substring(0,510); }
                // An empty password leaves cPassword at its ProjectInfo default rather than
                // storing "".
                if (cPassword.Length > 0) {
                    Projectinfo.cPassword = cPassword;
                }
                Projectinfo.dStart = dStart;
                Projectinfo.dEnd = dEnd;
                if (XProjects.Insert(Projectinfo)) {
                    int idProject = 0;
                    // Finds the new project by its parent id plus a case-insensitive title match.
                    // Each match gets the creator appended as a joiner, and idProject ends as the
                    // id of the last match.
                    foreach (ProjectInfo _infi in XProjects.TreeNodes) {
                        if (_infi.idRoot == Projectinfo.idRoot && string.Compare(_infi.cTitle,Projectinfo.cTitle,true)==0) {
                            idProject = _infi.id;
                            XJoiners.Append(66273823,new JoinerInfo(_infi.id, Me.id));
                        }
                    }
                    // With no match, no blog entries are made, and the redirect below uses
                    // ProjectUrl(0).
                    if (idProject > 0) {
                        int idBlog = 0;
                        // Class 2001 tags the start attribute; it is changed to 2002 for the end
                        // attribute.
                        int idClass = 2001;
                        BlogInfo Blog = new BlogInfo();
                        Blog.idUser = Me.id;
                        Blog.idProject = idProject;
                        Blog.idStyle = (int)BlogStyle.Changable;
                        // The language flag picks the text. If both flags are set, the English
                        // branch runs last and wins.
                        if (XConfig.IsChinese) {
                            Blog.cContent = Me.cLoginName +"创建了新项目“" + XString.UnHtml(Projectinfo.cTitle) + "”";
                        }
                        if (XConfig.IsEnglish) {
                            Blog.cContent = Me.cLoginName +" create new project " + XString.UnHtml(Projectinfo.cTitle) + "";
                        }
                        // The start entry is dated at the project's start moment.
                        Blog.dCreate = Projectinfo.dStart;
                        Blog.cClient = Me.remoteIP;
                        // The store assigns the id through the out parameter. It must be set on
                        // Blog before XBlogs.Append and before the AttributeInfo is built, since
                        // both use it.
                        XBlogs.Entity.Insert(Blog, out idBlog);
                        Blog.id = idBlog;
                        XBlogs.Append(Blog);
                        XAttributes.Append(new AttributeInfo(idBlog, Blog.idProject, Me.id, idClass, "start", Blog.dCreate));

                        // The end entry is built from Clone() of the start blog and then gets its
                        // own content, date, id and class.
                        BlogInfo endBlog = Blog.Clone() as BlogInfo;
                        endBlog.cContent = "end of " + XString.UnHtml(Projectinfo.cTitle) + "";
                        // Dated at the project end, which is at least seven days ahead. Mobile
                        // Subject redirects away from any blog whose dCreate is still in the
                        // future.
                        endBlog.dCreate = Projectinfo.dEnd;
                        idClass = 2002;
                        XBlogs.Entity.Insert(endBlog, out idBlog);
                        endBlog.id = idBlog;
                        XBlogs.Append(endBlog);
                        XAttributes.Append(new AttributeInfo(idBlog, endBlog.idProject, Me.id, idClass, "end", endBlog.dCreate));
                        // Counts the two entries just stored.
                        Me.iBlogs += 2;
                    }
                    // The script moves the parent window to the project. Rendering still
                    // continues, so the form below is also built.
                    Response.Write("<script language=\"javascript\">window.parent.location='" + UrlHelper.ProjectUrl(idProject) + "';</script>");
                }
            }
        }
        // Built on every request, including after a successful post. Posted values are not echoed
        // back, so the fields come up blank.
        StringBuilder buffer = new StringBuilder();
        buffer.AppendLine("<form id=\"frmPrj\" name=\"frmPrj\" action=\"ProjectCreate.aspx\" method=\"post\" autocomplete=\"off\">");
        buffer.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;background-repeat:no-repeat;\">");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap></td>");
        buffer.AppendLine("<td>");
        if (XConfig.IsChinese) {
            buffer.AppendLine("<div class=\"radio1\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"2\">一般</div>");
            buffer.AppendLine("<div class=\"radio2\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"1\">重要</div>");
            buffer.AppendLine("<div class=\"radio2\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"0\">紧急</div>");
        }
        if (XConfig.IsEnglish) {
            buffer.AppendLine("<div class=\"radio1\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"2\">General</div>");
            buffer.AppendLine("<div class=\"radio2\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"1\">Important</div>");
            buffer.AppendLine("<div class=\"radio2\" id=\"iGrade_radio\" name=\"iGrade_radio\" value=\"0\">Emergency</div>");
        }
        // Posts grade 2 by default, matching the first option shown; the divs carry 2, 1 and 0.
        buffer.AppendLine("<input type=\"hidden\" id=\"iGrade\" name=\"iGrade\" value=\"2\">");
        buffer.AppendLine("</td>");
        buffer.AppendLine("<td rowspan=\"7\" style=\"color:#666666;padding:10px;\" valign=\"top\">");
        buffer.AppendLine("<div style=\"width:160px;\"></div>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Z.C("上级") + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<div class=\"div_radio_container\">");
        buffer.AppendLine("" + XProjects.AsSelect(0,"idRoot") + "");
        buffer.AppendLine("</div>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Z.C("时间段") + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
		string cDate = DateTime.Now.ToString("yyyy-MM-dd");
        // Both date boxes are readonly and filled by GDate. The defaults of today and one year
        // later already pass the seven-day rule.
        buffer.AppendLine("<input type=\"text\" id=\"dStart\" name=\"dStart\" size=\"16\" maxlength=\"16\" readonly value=\"" + cDate +"\" onclick=\"GDate(this);\"> -- ");
        buffer.AppendLine("<input type=\"text\" id=\"dEnd\" name=\"dEnd\" size=\"16\" maxlength=\"16\" readonly value=\"" + DateTime.Now.AddYears(1).ToString("yyyy-MM-dd") +"\" onclick=\"GDate(this);\">");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Z.C("名称") + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<input type=\"text\" id=\"cTitle\" name=\"cTitle\" size=\"32\" maxlength=\"64\" value=\"\" style=\"width:248px;height:25px;\">");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Z.C("简介") + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<textarea id=\"cContent\" name=\"cContent\" cols=\"35\" rows=\"2\" style=\"width:248px;height:48px;\"></textarea>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap></td>");
        buffer.AppendLine("<td style=\"padding-top:5px;\">");
        buffer.AppendLine("<div name=\"over_obj\" class=\"add_out\" style=\"width:110px;\" onclick=\"ProtectIt(this)\">" + Z.C("口令保护") + "</div>");
        // Hidden at first; ProtectIt on the div above is wired to it. A password posted from here
        // is stored with the project.
        buffer.AppendLine("<span id=\"pwd_echo\" style=\"display:none;\">");
        buffer.AppendLine("<input type=\"password\" id=\"cPassword\" name=\"cPassword\" size=\"20\" maxlength=\"32\" style=\"\" value=\"\"><br>" + Z.C("知道口令的同事方能加入项目") + "");
        buffer.AppendLine("</span>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
        buffer.AppendLine("<div class=\"sbt\" onclick=\"window.parent.location = '/Computer/ProjectList.aspx';\"><img src=\"/images/error.gif\"></div>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        if (Warning.Length > 0) {
            buffer.AppendLine("<tr>");
            buffer.AppendLine("<td>");
            buffer.AppendLine("</td>");
            buffer.AppendLine("<td>");
            buffer.Append(Warning.ToString());
            buffer.AppendLine("</td>");
            buffer.AppendLine("</tr>");
        }
        buffer.AppendLine("</table>");
        buffer.AppendLine("</form>");
        PageBuffer = buffer.ToString();
    }
}

}
