/*
 * Adds or removes the logged-in user's marks on an item and replies with the item's marks as star
 * HTML. A cmd below 0 removes marks: all of the user's marks on the id when type is negative,
 * otherwise only marks of that type. Otherwise a non-empty value is appended with the project, the
 * type and the current time. A missing login or a non-positive id gets a single space.
 */
using System;
using System.Text;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_MarksCreate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin) 
            {
                Response.Write(" ");
                return;
            }

            int id = 0;
            if (Request["id"] != null) 
            {
                id = int.Parse(Request["id"].ToString());
            }
            if (id <= 0) 
            {
                Response.Write(" ");
                return;
            }

            int idProject = 0;
            if (Request["prj"] != null) 
            {
                idProject = int.Parse(Request["prj"].ToString());
            }

            int type = 0;
            if (Request["type"] != null) 
            {
                type = int.Parse(Request["type"].ToString());
            }

            string value = "";
            if (Request["value"] != null) 
            {
                // The value is trimmed and passed through XString.SqlSafe; blank input therefore
                // adds nothing.
                value = XString.SqlSafe(Request["value"].ToString().Trim());
            }

            int cmd = 0;
            if (Request["cmd"] != null)
            {
                cmd = int.Parse(Request["cmd"].ToString());
            }
            if (cmd < 0) 
            {
                if (type < 0)
                {
                    XAttributes.Remove(id, browse.id);
                }
                else
                {
                    XAttributes.Remove(id, browse.id, type);
                }
            }
            else if (value.Length > 0)
            {
                XAttributes.Append(new AttributeInfo(id, idProject, browse.id, type, value, DateTime.Now));
            }


            StringBuilder buf = new StringBuilder();
            // Each entry returned for the id is rendered by Common.Stars in a div floated right.
            List<AttributeInfo> ls = XAttributes.Query("" + id);
            foreach (AttributeInfo att in ls)
            {
                buf.Append("<div class=\"marks\" style=\"float:right;\">" + Common.Stars(att.cAttValue) + "</div>");
            }

            // The trailing space means the body is never empty, even when there are no marks.
            Response.Write(buf.ToString() + " ");
        }
    }
}
