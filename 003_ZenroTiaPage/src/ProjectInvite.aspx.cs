/*
 * Shows the owner of a project a panel for inviting others to it. The project id comes from the
 * query string. Output is built only when the viewer is logged in and is the creator of the loaded
 * project; otherwise PageBuffer stays empty. The user list itself comes from Users.List.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page {
public partial class _Computer_Include_ProjectInvite : System.Web.UI.Page
{
    public string PageBuffer = "";

    protected void Page_Load(object sender, System.EventArgs e) {
        UserInfo Me = Users.Browse;
        // Returns silently instead of redirecting, so a visitor who is not logged in gets an empty
        // PageBuffer.
        if (!Me.IsLogin) {
            return ;
        }
        int id = 0;
        if (Request["id"] != null) { id = int.Parse(Request["id"].ToString()); }
        ProjectInfo Prj = XProjects.Load(id);
        // Only the project's creator may invite; anyone else also gets empty output.
        if (Prj.idUser != Me.id) {
            return ;
        }
        StringBuilder buffer = new StringBuilder();
        buffer.AppendLine("<div style=\"float:left;width:120px;height:150px;padding-top:40px;text-align:center;\">");
        buffer.AppendLine("<img src=\"" + Prj.cAvatar + "\" width=90><br><br>");
        buffer.AppendLine("<a href=\"\">"+ Z.C("刷新") +"</a> ");
        buffer.AppendLine("<font class=\"a\" onclick=\"window.parent.location = '/Computer/ProjectList.aspx';\">"+ Z.C("返回") +"</font>");
        buffer.AppendLine("</div>");
        buffer.AppendLine("<div style=\"float:left;width:510px;height:280px;overflow-y:auto;\">");
        if (XConfig.IsChinese) {
            // The title is HTML-encoded before it goes into the markup.
            buffer.AppendLine("请点击领导邀请其加入您创建的项目 <b class=\"fb\">" + HttpUtility.HtmlEncode(Prj.cTitle) + "</b><br><br>");
        }
        if (XConfig.IsEnglish) {
            buffer.AppendLine("Invite company leaders to visit your project<b class=\"fb\">" + HttpUtility.HtmlEncode(Prj.cTitle) + "</b><br><br>");
        }
        // Users.List receives both the current user's id and the project id and supplies the
        // clickable entries.
        buffer.Append(Users.List(Me.id, id));
        buffer.AppendLine("</div>");
        PageBuffer = buffer.ToString();
    }
}

}
