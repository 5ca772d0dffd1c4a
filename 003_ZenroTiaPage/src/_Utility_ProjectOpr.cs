/*
 * Handles project membership actions for the signed-in user. The id, opr and md5 parameters are
 * all required, and each action runs only when md5 matches Common.Sign of id + "!" + opr + "." +
 * user id, compared case-insensitively. join adds the user to a project with no password, leave
 * removes the user, and delete deletes the project. depart, for the project owner only, moves the
 * project into the user's department and writes the department name back. Every other path ends
 * with a redirect to the mobile or desktop project list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_ProjectOpr : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // 检验登录,处理存在的微博输出
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                return;
            }
            // 需要
            if (Request["id"] == null)
            {
                return;
            }
            if (Request["opr"] == null)
            {
                return;
            }
            if (Request["md5"] == null)
            {
                return;
            }
            int idproject = int.Parse(Request["id"].ToString());
            // For project 12 and user 5, the join signature must equal Common.Sign("12!join.5").
            if (Request["opr"].ToString() == "join" && string.Compare(Common.Sign(idproject + "!join." + browse.id), Request["md5"].ToString(), true) == 0)
            {
                ProjectInfo pinfo = XProjects.Load(idproject);
                // Projects with a password are not joined here, and the request simply falls
                // through to the redirect.
                if (pinfo.cPassword.Length == 0)
                {
                    XJoiners.Append(66273823, new JoinerInfo(idproject, browse.id));
                }
            }
            if (Request["opr"].ToString() == "leave" && string.Compare(Common.Sign(idproject + "!leave." + browse.id), Request["md5"].ToString(), true) == 0)
            {
                XJoiners.Remove(idproject, browse.id);
            }
            if (Request["opr"].ToString() == "delete" && string.Compare(Common.Sign(idproject + "!delete." + browse.id), Request["md5"].ToString(), true) == 0)
            {
                XProjects.Delete(idproject, browse.id);
            }
            // The owner check loads the project before the signature is compared.
            if (Request["opr"].ToString() == "depart" && XProjects.Load(idproject).idUser == browse.id && string.Compare(Common.Sign(idproject + "!depart." + browse.id), Request["md5"].ToString(), true) == 0)
            {
                ProjectInfo info = XProjects.Load(idproject);
                info.idDepartment = browse.idDepartment;
                // The database is changed through UpdateByCommand with the IDDEPARTMENT assignment
                // built from the user's department.
                XProjects.UpdateByCommand(idproject, "IDDEPARTMENT=" + browse.idDepartment, false);
                // Unlike the other actions, depart answers with the department name and returns
                // without redirecting.
                Response.Write(browse.cDepartment);
                return;
            }

            // 重定向
            if (Me.IsMobileBrower())
            {
                // Redirect ends the response, so mobile browsers never reach the desktop redirect.
                Response.Redirect("/Mobile/ProjectList.aspx");
            }
            Response.Redirect("/Computer/ProjectList.aspx");
        }
    }
}
