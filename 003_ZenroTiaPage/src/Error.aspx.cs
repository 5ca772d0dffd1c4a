/*
 * Renders a fixed licence-limit notice, in Chinese and then in English, from the page's error
 * handler. Any exception raised while the page runs, including the one Page_Load causes when there
 * is no stored error, produces this notice instead of the default ASP.NET error page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;

namespace ZenroTia.Page
{
    public class _Computer_Copyright : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {  
            // As /Mobile/Copyright.aspx: with no error this throws, and Page_Error writes the licence message.
            Exception objErr = Server.GetLastError().GetBaseException();
        } 
        protected void Page_Error(object sender, EventArgs e)
        {
            // The base exception is read but not used in the output; the notice is the same for
            // every error.
            Exception objErr = Server.GetLastError().GetBaseException();
            StringBuilder sbout = new StringBuilder();
            sbout.AppendLine("<center>");
                // The whole framed box has a click handler that opens the same site as the link
                // inside it, so clicking anywhere on the background image works.
                sbout.AppendLine("<div style=\"width:910px;height:440px;padding:20px;font-size:16px;background-image:url(/images/help/copyright.jpg);cursor:pointer;border:dotted 1px #CCCCCC;\" onclick=\"window.location='http://www.vendor.example/';\">");
                    sbout.AppendLine("<div style=\"padding-left:90px;padding-top:120px;color:#666666;line-height:22px;font-size:14px;text-align:left;\">");
                    sbout.AppendLine("抱歉！您使用的软件达到了最大允许注册用户数！<br>");
                    sbout.AppendLine("请联系 示例厂商 以获得更多的使用权限。<br>");
                    sbout.AppendLine("实际上，这可能并不需要花费很多资金！<br>");
                    sbout.AppendLine("<br>");
                    sbout.AppendLine("<a href=\"http://www.vendor.example\" target=\"_blank\" style=\"font-size:20px;\">http://www.vendor.example</a><br>");
                    sbout.AppendLine("<br>");

                    // English version of the three Chinese lines above, shown in the same block so
                    // both languages appear together.
                    sbout.AppendLine("SORRY! THE COUNT OF REGIST USER HAS BEEN THE LIMIT OF THIS SOFTWARE'LICENSE.<br>");
                    sbout.AppendLine("PLEASE CONTACT EXAMPLE VENDOR TO GET MORE LICENSE<br>");
                    sbout.AppendLine("IT'S NOT EXPENSIVE.<br>");
                    sbout.AppendLine("</div>");
                sbout.AppendLine("</div>");
            sbout.AppendLine("</center>");

            // The notice is written first, and ClearError then stops ASP.NET from passing the
            // exception on to its own error page.
            Response.Write( sbout.ToString() );
            Server.ClearError();
        }
    }
}
