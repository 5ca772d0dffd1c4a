using System;
using System.Text;
using System.Web;
using System.Web.UI;

namespace ZenroTia.Page
{
    public partial class _Mobile_Copyright : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError().GetBaseException();

            StringBuilder buffer = new StringBuilder();
            buffer.AppendLine("<center>");
            buffer.AppendLine("<div style=\"width:320px;height:570px;background-image:url(/images/help/copyright-mobile.jpg);cursor:pointer;\" onclick=\"window.location='http://www.vendor.example';\">");
            buffer.AppendLine("</div>");
            buffer.AppendLine("</center>");
            Response.Write(buffer.ToString());
        }

        /// <summary>
        /// Repeats the Page_Load markup, then clears the error so that only the banner reaches the
        /// client.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError().GetBaseException();

            StringBuilder buffer = new StringBuilder();
            buffer.AppendLine("<center>");
            buffer.AppendLine("<div style=\"width:320px;height:570px;background-image:url(/images/help/copyright-mobile.jpg);cursor:pointer;\" onclick=\"window.location='http://www.vendor.example';\">");
            buffer.AppendLine("</div>");
            buffer.AppendLine("</center>");
            Response.Write(buffer.ToString());
            Server.ClearError();
        }
    }
}
