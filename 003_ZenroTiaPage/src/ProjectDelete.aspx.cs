/*
 * Deletes a project for the logged-in user when id is positive and the checksum parameter matches
 * Common.Sign of the id followed by the user id. Apart from the early returns, the request ends
 * with a redirect to the project list whether or not anything was deleted.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenroTia.Entity;
using ThumbDBLib; 

namespace ZenroTia.Page
{
    public class _Utility_ProjectDelete : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
                return;

            int id = 0;
            if (Request["id"] != null)
                id = int.Parse(Request["id"].ToString());

            // A missing, zero or negative id returns an empty response; a non-numeric id makes
            // int.Parse throw.
            if (id <= 0)
                return;

            string checksum = "";
            if (Request["checksum"] != null)
            {
                checksum = XString.SqlSafe(Request["checksum"].ToString().ToLower());
                // The id and user id are joined with no separator: project 12 and user 5 sign
                // "125".
                if ( string.Compare( checksum , Common.Sign (  id.ToString() + browse.id.ToString() ) , true ) == 0)
                { 
                    XProjects.Delete(id, browse.id);
                }
            }
  
            // Also reached when the checksum is missing or wrong, so a failed delete looks the
            // same as a successful one.
            Response.Redirect("/Computer/ProjectList.aspx" ); 
        }
         
    }
}
