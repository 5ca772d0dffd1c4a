/*
 * Handles a department-creation form for a logged-in user. A request with no form fields, or a
 * post whose title is empty or whose insert fails, builds the form HTML into PageBuffer. A post
 * with a title inserts a new DepartmentInfo under the chosen parent. It then writes a script that
 * sends the parent window to the department list and leaves PageBuffer empty. The release check
 * runs before any post is read, so with a different release value nothing is inserted.
 */
using System;
using System.Text;
using SWB = ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Computer_Include_DepartmentCreate : System.Web.UI.Page
    {
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            SWB.UserInfo oUser = SWB.Users.Browse;
            // Response.Redirect with only a URL ends the response, so everything below runs only
            // for a logged-in user.
            if (!oUser.IsLogin)
                Response.Redirect("/Computer/Login.aspx");
            // Any release value other than 2012 yields only a cancel button that leads back to the
            // list.
            if (XConfig.GetRelease != 2012)
            {
                PageBuffer = "<div class=\"sbt\" onclick=\"window.parent.location = '/Computer/DepartmentList.aspx';\"><img src=\"/images/error.gif\"></div>";
                return;
            }

            if (Request.Form.Count > 0)
            {
                int intRoot = 0;
                // A missing idRoot leaves 0, which skips the parent lookup below.
                if (Request["idRoot"] != null)
                    intRoot = int.Parse(Request["idRoot"].ToString());

                string strTitle = "";
                if (Request["cTitle"] != null)
                    strTitle = XString.SqlSafe(Request["cTitle"].ToString());

                if (strTitle.Length > 0)
                {
                    SWB.DepartmentInfo oItem = new SWB.DepartmentInfo();
                    oItem.idUser = oUser.id;
                    oItem.idRoot = intRoot;
                    // The new level is one below the parent's: a parent at iLevel 2 gives 3. With
                    // idRoot 0 the level stays at whatever DepartmentInfo sets by default.
                    if (intRoot > 0)
                    {
                        SWB.DepartmentInfo oRoot = SWB.XDepartments.Load(intRoot);
                        oItem.iLevel = oRoot.iLevel + 1;
                    }
                    oItem.cTitle = strTitle;
                    if (SWB.XDepartments.Insert(oItem))
                    {
                        Response.Write("<script language=\"javascript\">window.parent.location = '/Computer/DepartmentList.aspx';</script>");
                        return;
                    }
                }
            }

            StringBuilder sb = new StringBuilder();            
            sb.AppendLine("<form id=\"frmPrj\" name=\"frmPrj\" action=\"DepartmentCreate.aspx\" method=\"post\" autocomplete=\"off\">");
            sb.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"border-collapse:collapse;\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Z.C("上级") + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            // The select's name idRoot and the text box's name cTitle below must match the keys
            // read from the post.
            sb.AppendLine(SWB.XDepartments.AsSelect(0, "idRoot"));
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Z.C("名称") + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<input type=\"text\" id=\"cTitle\" name=\"cTitle\" size=\"32\" maxlength=\"32\" value=\"\" style=\"width:248px;height:25px;\">");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td>");
            sb.AppendLine("</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
            sb.AppendLine("<div class=\"sbt\" onclick=\"window.parent.location = '/Computer/DepartmentList.aspx';\"><img src=\"/images/error.gif\"></div>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</form>");
            this.PageBuffer = sb.ToString();
        }
    }
}
