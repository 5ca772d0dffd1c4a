/*
 * Writes an HTML fragment linking to the next-newer and next-older blog entries of one user,
 * relative to the entry id in the query string. Each neighbour comes from its own query. Newer
 * entries have an id above the current one, sorted ascending, and older entries have an id below
 * it, sorted descending. When the viewer's id differs from iduser, entries whose IDSTYLE is not
 * below BlogStyle.Project are left out. Each link text is the entry content with HTML stripped,
 * cut to 60 characters and HTML-encoded again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_BlogNext : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";

            UserInfo browse = Users.Browse;

            int id = 0;

            // A missing id or iduser stays 0, while a non-numeric one makes int.Parse throw.
            if (Request["id"] != null) { id = int.Parse(Request["id"].ToString()); }

            int iduser = 0;

            if (Request["iduser"] != null) { iduser = int.Parse(Request["iduser"].ToString()); }

            string qstring = "WHERE ID>" + id + " AND IDUSER=" + iduser + "";

            if (browse.id != iduser)
            {
                qstring = "WHERE ID>" + id + " AND IDSTYLE<" + (int)BlogStyle.Project + " AND IDUSER=" + iduser + "";
            }

            // Only newer[0] is used, and ascending order makes it the lowest id above id. For
            // example, current 10 with entries 12 and 15 gives 12.
            List<BlogInfo> newer = XBlogs.Entity.Query(1, qstring, "ORDER BY ID ASC");

            StringBuilder sb = new StringBuilder();

            if (newer.Count > 0)
            {
                // The content is decoded before truncation and encoded after it, so the
                // 60-character cut applies to the decoded text.
                sb.AppendLine("" + Z.C("较新") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.BlogUrl(newer[0].id) + "\">" + HttpUtility.HtmlEncode(XString.Trunc(HttpUtility.HtmlDecode(XString.StripHTML(newer[0].cContent)), 60)) + "</a><br>");
            }
            else
            {
                sb.AppendLine("" + Z.C("较新") + "&nbsp;:&nbsp;" + Z.C("没有了！") + "<br>");
            }

            qstring = "WHERE ID<" + id + " AND IDUSER=" + iduser + "";

            if (browse.id != iduser)
            {
                qstring = "WHERE ID<" + id + " AND IDSTYLE<" + (int)BlogStyle.Project + " AND IDUSER=" + iduser + "";
            }

            // Descending order makes older[0] the highest id below the current one.
            List<BlogInfo> older = XBlogs.Entity.Query(1, qstring, "ORDER BY ID DESC");

            if (older.Count > 0)
            {
                sb.AppendLine("" + Z.C("稍旧") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.BlogUrl(older[0].id) + "\">" + HttpUtility.HtmlEncode(XString.Trunc(HttpUtility.HtmlDecode(XString.StripHTML(older[0].cContent)), 60)) + "</a>");
            }
            else
            {
                sb.AppendLine("" + Z.C("稍旧") + "&nbsp;:&nbsp;" + Z.C("没有了！") + "");
            }

            Response.Write(sb.ToString());
        }
    }
}
