/*
 * Returns the marks of one post as HTML, given its id in the query; each attribute value is passed
 * through Common.Stars and wrapped in a right-floated div.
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
    public class _Utility_MarksFind : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";

            int id = 0;
            if (Request["id"] != null)
            {
                id = int.Parse(Request["id"].ToString());
                StringBuilder sb = new StringBuilder();
                List<AttributeInfo> attributes = XAttributes.Query("" + id);
                foreach (AttributeInfo att in attributes)
                {
                    sb.Append("<div class=\"marks\" style=\"float:right;\">" + Common.Stars(att.cAttValue) + "</div>");
                }
                // A trailing space follows the marks, and a lone space is written when no id is
                // given, so the response is not empty.
                Response.Write(sb.ToString() + " ");
            }
            else
            {
                Response.Write(" ");
            }
        }
    }
}
