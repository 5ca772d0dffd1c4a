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

            if (Request["id"] != null) { id = int.Parse(Request["id"].ToString()); }

            int iduser = 0;

            if (Request["iduser"] != null) { iduser = int.Parse(Request["iduser"].ToString()); }

            string qstring = "WHERE ID>" + id + " AND IDUSER=" + iduser + "";

            if (browse.id != iduser)
            {
                qstring = "WHERE ID>" + id + " AND IDSTYLE<" + (int)BlogStyle.Project + " AND IDUSER=" + iduser + "";
            }

            List<BlogInfo> l1 = XBlogs.Entity.Query(1, qstring, "ORDER BY ID ASC");

            StringBuilder b1 = new StringBuilder();

            if (l1.Count > 0)
            {
                b1.AppendLine("" + Z.C("较新") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.BlogUrl(l1[0].id) + "\">" + HttpUtility.HtmlEncode(XString.Trunc(HttpUtility.HtmlDecode(XString.StripHTML(l1[0].cContent)), 60)) + "</a><br>");
            }
            else
            {
                b1.AppendLine("" + Z.C("较新") + "&nbsp;:&nbsp;" + Z.C("没有了！") + "<br>");
            }

            qstring = "WHERE ID<" + id + " AND IDUSER=" + iduser + "";

            if (browse.id != iduser)
            {
                qstring = "WHERE ID<" + id + " AND IDSTYLE<" + (int)BlogStyle.Project + " AND IDUSER=" + iduser + "";
            }

            List<BlogInfo> l2 = XBlogs.Entity.Query(1, qstring, "ORDER BY ID DESC");

            if (l2.Count > 0)
            {
                b1.AppendLine("" + Z.C("稍旧") + "&nbsp;:&nbsp;<a href=\"" + UrlHelper.BlogUrl(l2[0].id) + "\">" + HttpUtility.HtmlEncode(XString.Trunc(HttpUtility.HtmlDecode(XString.StripHTML(l2[0].cContent)), 60)) + "</a>");
            }
            else
            {
                b1.AppendLine("" + Z.C("稍旧") + "&nbsp;:&nbsp;" + Z.C("没有了！") + "");
            }

            string buffer = b1.ToString();

            Response.Write(buffer);
        }
    }
}
