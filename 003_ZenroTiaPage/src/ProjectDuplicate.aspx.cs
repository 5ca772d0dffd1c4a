/*
 * Answers a plain-text "OK" or "ERROR" about a project title under a root project, based on
 * XProjects.Duplicate applied to the lowercased, SqlSafe title. A missing or empty "ctitle" gives
 * "ERROR" without calling Duplicate, a missing "root" leaves rootId at 0, and a non-numeric "root"
 * makes int.Parse throw.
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
    public partial class _Utility_ProjectDuplicate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int rootId = 0;
            if (Request["root"] != null)
                rootId = int.Parse(Request["root"].ToString());

            string cTitle = "";
            if (Request["ctitle"] != null)
                cTitle = XString.SqlSafe(Request["ctitle"].ToString().ToLower());

            if (cTitle.Length > 0)
            {
                if (XProjects.Duplicate(rootId, cTitle))
                {
                    Response.Write("OK");
                }
                else
                {
                    Response.Write("ERROR");
                }
            }
            else
            {
                Response.Write("ERROR");
            }
        }
    }
}
