/*
 * Returns an HTML fragment of clickable topic chips for logged-in users, ordered by ICOUNT from
 * highest down. An intro line is chosen by the configured language. Anonymous requests get an
 * empty body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZenroTia.Entity;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace ZenroTia.Page {
	public class _Utility_HuaTi : System.Web.UI.Page {
		protected void Page_Load(object sender, EventArgs e)
		{
			Response.ContentType = "text/html;charset=UTF-8";
			UserInfo browse = Users.Browse;
			if (!browse.IsLogin) { return; }

			List<TopicInfo> topics = XTopics.Entity.Query("", "ORDER BY ICOUNT DESC");

			StringBuilder buffer = new StringBuilder();
			buffer.AppendLine("<div style=\"padding:8px;font-size:12px;background-color:#FDFDEF;\">");

			buffer.AppendLine("<div style=\"clear:both;width:597px;height:28px;\">");
			buffer.AppendLine("<div style=\"padding-top:5px;padding-left:5px;font-size:12px;color:#666666;\">");
            if (XConfig.IsChinese) {
                buffer.AppendLine("话题是您或TA都关心的事。#您发起的话题#，大家都参与。");
            }
            if (XConfig.IsEnglish) {
                buffer.AppendLine("welcome to discuss for #subject#.");
            }
			buffer.AppendLine("</div>");
			buffer.AppendLine("</div>");

			buffer.AppendLine("<div style=\"clear:both;width:600px;padding-left:5px;\">");
			int x = 0;
			foreach (TopicInfo item in topics) {
				// For onclick the title is first JavaScript-encoded, for the quoted string, then
				// attribute-encoded, for the HTML attribute. The tooltip and visible text get only
				// HTML encoding.
				buffer.Append("<div class=\"sel_out\" style=\"width:70px;overflow:hidden;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\" onclick=\"Huati(this,'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(item.cTitle)) + "')\" title=\"" + HttpUtility.HtmlAttributeEncode(item.cTitle) + "\">");
				buffer.Append("" + HttpUtility.HtmlEncode(item.cTitle) + "");
				buffer.AppendLine("</div>");
				// The count is checked after appending, so up to 51 topics are written: x reaches
				// 51 on the 51st and the loop breaks.
				x++;
				if (x > 50) {
					break;
				}
			}

			Response.Write(buffer.ToString());
		}
    }
}
