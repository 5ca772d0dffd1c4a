/*
 * Adds or removes a user as a joiner of a project, taken from prj and usr in the query. It writes
 * OK when the signed-in user owns the project, otherwise a single space. Without a cmd value the
 * user is added, flagged as company leader, has their style updated and receives an invitation
 * message in the site's language. With any cmd value the joiner is removed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_ProjectJoin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            // Anonymous requests get an empty response.
            if (!browse.IsLogin) return;

            string buffer = " ";

            int idProject = 0;
            if (Request["prj"] != null) { idProject = int.Parse(Request["prj"].ToString()); }
            ProjectInfo project = XProjects.Load(idProject);

            int idUser = 0;
            if (Request["usr"] != null) { idUser = int.Parse(Request["usr"].ToString()); }

            // Only the project's owner, matched by the project's idUser, may change its joiners.
            if (project.idUser == browse.id)
            {
                //必须项目领导才可以加入管理员
                if (Request["cmd"] == null)
                {
                    XJoiners.Append(66273823, new JoinerInfo(idProject, idUser));
                    UserInfo user = Users.Find(idUser);
                    // The flag is set before idStyle is read for the update below.
                    user.IsCompanyLeader = true;

                    //更新管理员权限
                    XMembers.Entity.UpdateByCommand(idUser, "IDSTYLE=" + user.idStyle);

                    //写消息Message---项目管理员加入
                    string info = "您被邀请加入" + Common.Html(project.cTitle) + "项目！<a href=\"" + UrlHelper.ProjectUrl(project.id) + "\">点击浏览...</a>";
                    if (XConfig.IsEnglish)
                    {
                        info = "You were invited as leader to join project(" + Common.Html(project.cTitle) + ")! <a href=\"" + UrlHelper.ProjectUrl(project.id) + "\">visit...</a>";
                    }
                    XMessage.Append(new MessageInfo(XMessage.CodeOfJoin(idProject, idUser), idUser, browse.id, info));
                }
                else
                {
                    XJoiners.Remove(idProject, idUser);
                }
                buffer = "OK";
            }

            Response.Write(buffer);
        }
    }
}
