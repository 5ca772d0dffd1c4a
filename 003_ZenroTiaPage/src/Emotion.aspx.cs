/*
 * Writes a panel of clickable emotion icons for logged-in visitors. Each icon calls the
 * client-side `AddEmotion` with its own number, and anonymous visitors get nothing.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_Emotion : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo Employee = Users.Browse;
            if(!Employee.IsLogin)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div style=\"clear:both;padding:8px;font-size:12px;background-color:#FDFDEF;\">");
            sb.AppendLine("<table style=\"width:600px;\"><tr><td>");
            // The upper bound is inclusive, so 26 icons numbered 0 to 25 are emitted. The break
            // after icon 12 splits them into two rows of 13.
            for (int i = 0; i <= 25; i++)
            {
                sb.AppendLine("<img src=\"/Images/Emotion/" + i + ".gif\" style=\"margin:5px;\" onclick=\"AddEmotion("+i+")\"> ");
                if (i == 12) { sb.AppendLine("<br>"); }
            }
            sb.AppendLine("</td></tr></table>");
            sb.AppendLine("</div>");
            Response.Write(sb.ToString());
        }
    }
}
