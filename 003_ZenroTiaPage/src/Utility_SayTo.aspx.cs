/*
 * Builds the "@" picker for the logged-in user. It is a panel that lists everyone the user
 * follows; clicking an entry calls the client-side SayTo with that user's id and login name.
 * Visitors who are not logged in get an empty body.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;
using System.Text;
using System.Collections.Generic;

namespace ZenroTia.Page
{
    public class _Utility_SayTo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo login = Users.Browse;
            if (!login.IsLogin)
            {
                return;
            }

            // Each FocusInfo's idInfo is used as a user id in the loop below.
            List<FocusInfo> list = XFocus.Query(login.id, 0);

            StringBuilder s = new StringBuilder();
            s.AppendLine("<div style=\"padding:8px;font-size:12px;background-color:#FDFDEF;\">");
            s.AppendLine("<div style=\"clear:both;width:597px;height:28px;\">");
            s.AppendLine("<div style=\"padding-top:5px;padding-left:5px;font-size:12px;color:#666666;\">");
            if (XConfig.IsChinese)
            {
                s.AppendLine("期望你关注的人立即看到本文？@TA");
            }
            if (XConfig.IsEnglish)
            {
                s.AppendLine("@him, who will immediately see your blog!");
            }
            s.AppendLine("</div>");
            s.AppendLine("</div>");
            s.AppendLine("<div style=\"clear:both;width:600px;padding-left:5px;\">");
            foreach (FocusInfo info in list)
            {
                UserInfo p = Users.Find(info.idInfo);
                // Entries whose lookup gives an id of 0 or below are skipped.
                if (p.id > 0)
                {
                    // The name is first JavaScript-string encoded for the quoted argument, then
                    // HTML-attribute encoded because the call sits inside the onclick attribute.
                    // The visible text uses plain HTML encoding.
                    s.Append("<div class=\"sel_out\" style=\"width:70px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\" onclick=\"SayTo(this,"+p.id+",'"+HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(p.cLoginName))+"')\">");
                    s.Append(HttpUtility.HtmlEncode(p.cLoginName));
                    s.AppendLine("</div>");
                }
            }
            s.AppendLine("</div>");
            s.AppendLine("</div>");
            Response.Write(s.ToString());
        }
    }
}
