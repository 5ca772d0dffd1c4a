/*
 * Updates the scheduled time of the logged-in user's BlogWriter from one form control and writes a
 * status message. The control name picks which part of CreateTime is replaced by value (year,
 * month, day, hour or minute), keeping the other parts. Control "schadule" sets Schadule directly.
 * A resulting time before now is reset to now, with Schadule set to -1 and an error message.
 */
using System;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_Time : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";

            UserInfo browse = Users.Browse;

            if (!browse.IsLogin) { return; }

            BlogWriter writer = Attachments.My(browse.id);

            string control = "";

            if (Request["control"] != null) { control = Request["control"].ToString().ToLower().Trim(); }

            string value = "";

            if (Request["value"] != null) { value = Request["value"].ToString().ToLower().Trim(); }
            
            DateTime t;

            t = DateTime.MinValue;

            // Each part is replaced by formatting the rest of CreateTime around value and
            // reparsing. For example, slt_create_hour with value 14 on a time of 08:30:00 parses
            // the same day at 14:30:00. When TryParse fails, CreateTime is left unchanged.
            if (control == "slt_create_year" && DateTime.TryParse(value + writer.CreateTime.ToString("-MM-dd HH:mm:ss"), out t))
            {
                writer.CreateTime = t;
                // A successful time change lifts a negative Schadule to 0.
                if (writer.Schadule < 0) { writer.Schadule = 0; }
            }

            if (control == "slt_create_month" && DateTime.TryParse(writer.CreateTime.ToString("yyyy-") + value + writer.CreateTime.ToString("-dd HH:mm:ss"), out t))
            {
                writer.CreateTime = t;
                if (writer.Schadule < 0) { writer.Schadule = 0; }
            }

            if (control == "slt_create_day" && DateTime.TryParse(writer.CreateTime.ToString("yyyy-MM-") + value + writer.CreateTime.ToString(" HH:mm:ss"), out t))
            {
                writer.CreateTime = t;
                if (writer.Schadule < 0) { writer.Schadule = 0; }
            }

            if (control == "slt_create_hour" && DateTime.TryParse(writer.CreateTime.ToString("yyyy-MM-dd ") + value + writer.CreateTime.ToString(":mm:ss"), out t))
            {
                writer.CreateTime = t;
                if (writer.Schadule < 0) { writer.Schadule = 0; }
            }

            if (control == "slt_create_minute" && DateTime.TryParse(writer.CreateTime.ToString("yyyy-MM-dd HH:") + value + writer.CreateTime.ToString(":ss"), out t))
            {
                writer.CreateTime = t;
                if (writer.Schadule < 0) { writer.Schadule = 0; }
            }

            if (control == "schadule")
            {
                // int.Parse throws on a non-numeric value.
                writer.Schadule = int.Parse(value);
            }

            // This check runs after any control, including an unrecognised one. A past CreateTime
            // is therefore always reset to now with Schadule -1, and no confirmation is written.
            if (writer.CreateTime < DateTime.Now)
            {
                writer.CreateTime = DateTime.Now;
                writer.Schadule = -1;
                Response.Write("预约时间错误，重新选择！");
                return;
            }

            Response.Write("已经预约为: " + writer.CreateTime.ToString("yyyy-MM-dd") + " " + writer.SchaduleName(writer.Schadule));
        }
    }
}
