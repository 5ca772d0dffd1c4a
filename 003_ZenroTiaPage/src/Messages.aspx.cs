/*
 * Writes straight to the response an HTML box of the current user's recent notices from
 * XMessage.Query. It shows at most one notice per sender and only notices created in the last two
 * minutes. When nothing qualifies, or the visitor is not logged in, the body is a single space.
 * For mobile browsers the paths in the output are switched to their mobile form.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_Messages : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";

            #region 判断是否已登录

            UserInfo user = Users.Browse;
            if (user.IsLogin == false)
            {
                Response.Write(" ");
                return;
            }

            #endregion

            #region 取得私信

            StringBuilder builder = new StringBuilder();

            List<MessageInfo> list = XMessage.Query(user.id);
            int count = 0;
            if (list.Count > 0)
            {
                builder.AppendLine("<div style=\"width:220px;background-color:#FFFFFF;padding:10px;padding-bottom:5px;cursor:pointer;border:dotted 1px #FF6701;\">");

                StringBuilder cache = new StringBuilder();

                // cache holds the sender ids already shown, such as "12,7,". Adding a leading
                // comma makes the test match whole ids only, so ",7," does not match 17. Only the
                // first qualifying notice per sender, in list order, is shown.
                foreach (MessageInfo item in list)
                {
                    if (("," + cache.ToString()).Contains("," + item.idSayer + ",") == false)
                    {
                        // A notice older than two minutes does not mark its sender. A newer notice
                        // from the same sender further down the list can still appear.
                        if (item.dCreate > DateTime.Now.AddMinutes(-2))
                        {
                            builder.AppendLine("" + item.cContent + "<br>");
                            cache.Append(item.idSayer + ",");
                            count++;
                        }
                        // The check comes after the increment, so the loop stops once the sixth
                        // notice is added. The box therefore holds at most six lines.
                        if (count > 5)
                        {
                            break;
                        }
                    }
                }

                builder.AppendLine("</div>");
                builder.AppendLine("<div style=\"clear:both;height:0px;line-height:0px;font-size:1px;\"></div>");
            }
            #endregion

            // count is 0 both for an empty list and when no notice is recent enough. In either
            // case the opened box is discarded.
            if (count == 0)
            {
                Response.Write(" ");
                return;
            }

            string buffer = builder.ToString();

            // On mobile, "/Computer/" paths become "/Mobile/" and every "_blank" is removed, which
            // drops new-window targets.
            if (Me.IsMobileBrower())
            {
                buffer = buffer.Replace("/Computer/", "/Mobile/");
                buffer = buffer.Replace("_blank", "");
            }

            Response.Write(buffer + " ");
        }
    }
}
