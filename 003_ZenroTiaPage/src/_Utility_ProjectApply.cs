/*
 * Handles both sides of a request to join a project. Without "opr", the applicant sends the
 * project owner a message with approve and ignore links. Those links carry the project id, the
 * applicant id and a Common.Sign value over "project:applicant.owner". When a link is followed,
 * the pending join notice is removed. For "add", the signature is rebuilt with the current user in
 * the owner position, and on a match the applicant is added through XJoiners and told of the
 * approval.
 */
using System;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_ProjectApply : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin) return;

            int idProject = 0;
            if (Request["id"] != null)
            {
                idProject = int.Parse(Request["id"].ToString());
            }
            string opr = "";
            if (Request["opr"] != null)
            {
                opr = Request["opr"].ToString().ToLower();
            }
            // The project is loaded before branching because both sides need its title and owner.
            ProjectInfo proj = XProjects.Load(idProject);

            if (opr.Length == 0)
            {
                StringBuilder buf = new StringBuilder();
                if (XConfig.IsChinese)
                {
                    buf.Append("" + browse.cLoginName + "申请加入您创建的项目(" + Common.Html(proj.cTitle) + ")！");
                    // The signed string for project 5, applicant 7 and owner 9 is "5:7.9". Both
                    // links carry the same signature.
                    buf.Append("<a href=\"/Utility/ProjectApply.aspx?opr=add&id=" +
                        proj.id + "&user=" + browse.id + "&md5=" + Common.Sign(proj.id + ":" + browse.id + "." + proj.idUser) + "\">批准</a> 或 ");
                    buf.Append("<a href=\"/Utility/ProjectApply.aspx?opr=del&id=" +
                        proj.id + "&user=" + browse.id + "&md5=" + Common.Sign(proj.id + ":" + browse.id + "." + proj.idUser) + "\">忽略</a>");
                }
                if (XConfig.IsEnglish)
                {
                    buf.Append("" + browse.cLoginName + " apply to join your project(" + Common.Html(proj.cTitle) + ")！");
                    buf.Append("<a href=\"/Utility/ProjectApply.aspx?opr=add&id=" +
                        proj.id + "&user=" + browse.id + "&md5=" + Common.Sign(proj.id + ":" + browse.id + "." + proj.idUser) + "\">Approve</a> or ");
                    buf.Append("<a href=\"/Utility/ProjectApply.aspx?opr=del&id=" +
                        proj.id + "&user=" + browse.id + "&md5=" + Common.Sign(proj.id + ":" + browse.id + "." + proj.idUser) + "\">Ignore</a>");
                }

                MessageInfo msg = new MessageInfo(XMessage.CodeOfJoin(idProject, proj.idUser), proj.idUser, browse.id, buf.ToString());
                XMessage.Append(msg);
                Response.Write("OK");
                return;
            }

            // This runs for any non-empty opr, so "del" only removes the notice and redirects.
            XMessage.Remove(proj.idUser, XMessage.CodeOfJoin(idProject, proj.idUser));

            if (opr == "add")
            {
                int idUser = int.Parse(Request["user"].ToString());
                string md5 = Request["md5"].ToString();
                // The current user's id fills the owner slot, so the check matches only when the
                // owner the link was signed for follows it. The comparison ignores case.
                if (string.Compare(md5, Common.Sign(idProject + ":" + idUser + "." + browse.id), true) == 0)
                {
                    XJoiners.Append(66273823, new JoinerInfo(idProject, idUser));

                    string tipContent = "您加入" + Common.Html(proj.cTitle) + "项目的申请被批准了，<a href=\"" + UrlHelper.ProjectUrl(proj.id) + "\">点击浏览...</a>";
                    if (XConfig.IsEnglish)
                    {
                        tipContent = "Your applycation for " + Common.Html(proj.cTitle) + " have approved, <a href=\"" + UrlHelper.ProjectUrl(proj.id) + "\">visit...</a>";
                    }
                    // The approval notice is keyed by CodeOfJoin(project, applicant) and addressed
                    // to the applicant.
                    XMessage.Append(new MessageInfo(XMessage.CodeOfJoin(idProject, idUser), idUser, browse.id, tipContent));
                }
            }

            // Reached for "add" whether or not the signature matched, and for every other opr.
            Response.Redirect(UrlHelper.ProjectUrl(idProject));
        }
    }
}
