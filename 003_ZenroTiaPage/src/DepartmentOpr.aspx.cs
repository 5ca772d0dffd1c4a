/*
 * Handles department delete, join and leave requests for the logged-in user, then sends the
 * browser to the mobile or desktop department list. Each operation runs only when the md5
 * parameter matches Common.Sign of a string built from the department id, the operation name and
 * the user id, so a link signed for one user and operation does not work for another. Join and
 * leave update both the cached user object and the member record. If the user is not logged in or
 * a parameter is missing, the response is empty and there is no redirect.
 */
using System;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_DepartmentOpr : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
                return;
            if (Request["id"] == null)
                return;
            if (Request["opr"] == null)
                return;
            if (Request["md5"] == null)
                return;

            // int.Parse throws on a non-numeric id, so a malformed id ends the request with an
            // exception before any operation runs.
            int id = int.Parse(Request["id"].ToString());
            // The signed string is id, "!delete." and user id: department 12 and user 5 give
            // "12!delete.5". The match ignores case (string.Compare with ignoreCase true).
            if (Request["opr"].ToString() == "delete" && 
                string.Compare( Common.Sign(id.ToString() + "!delete." + browse.id) , Request["md5"].ToString() , true )==0)
            { 
                XDepartments.Delete(id, browse.id);
            }
            if (Request["opr"].ToString() == "join" &&
                string.Compare(Common.Sign(id.ToString() + "!join." + browse.id), Request["md5"].ToString(), true) == 0)
            {
                DepartmentInfo dai = XDepartments.Load(id);

                // The session's user object and the stored member row are updated together so the
                // page shows the new department without a reload.
                browse.idDepartment = id;
                browse.cDepartment = dai.cTitle;
                XMembers.Entity.UpdateByCommand(browse.id , "IDDEPARTMENT=" + id.ToString()); 
            }
            if (Request["opr"].ToString() == "leave" &&
                string.Compare(Common.Sign(id.ToString() + "!leave." + browse.id), Request["md5"].ToString(), true) == 0)
            {
                browse.idDepartment = 0;
                XMembers.Entity.UpdateByCommand(browse.id, "IDDEPARTMENT=0"); 
            }

            // Response.Redirect(url) ends the response by default, so the desktop redirect below
            // runs only for browsers that are not mobile.
            if (Me.IsMobileBrower())
                Response.Redirect("/Mobile/Department.aspx");

            Response.Redirect("/Computer/DepartmentList.aspx");
        }


    }
}
