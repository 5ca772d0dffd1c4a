/*
 * Builds the mobile home feed for one day: a seven-day strip of date links plus the blog posts
 * visible to the logged-in user that were created on the chosen day. The day comes from the "date"
 * query value, or defaults to today at midnight. PageDate holds the previous and next day for
 * client script, PageNavigate holds the strip, and PageBuffer holds the list from
 * XBlogs.ListForMobile or a notice when that list is empty.
 */
using System;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Default : System.Web.UI.Page
    {
        public UserInfo browse = new UserInfo();
        public string PageBuffer = "";
        public string PageNavigate = "";
        public string PageDate = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;

            if (!browse.IsLogin)
            {
                // Redirect ends the response, so anonymous visitors never reach the feed code.
                Response.Redirect("/Mobile/Login.aspx");
            }

            int range = 2000;
            int PageSize = 1;

            StringBuilder buf = new StringBuilder();
            DateTime dNow = DateTime.Now;
            // Formatting and reparsing drops the time of day, leaving midnight today.
            DateTime dBrowse = DateTime.Parse(dNow.ToString("yyyy-MM-dd 00:00:00"));
            DateTime dFrom = dBrowse;
            // DayOfWeek counts Sunday as 0, so dBegin is a Monday. A Wednesday (3) moves back 2
            // days, while a Sunday moves forward 1 day to the next Monday.
            DateTime dBegin = dBrowse.AddDays(1 - Convert.ToInt16(dBrowse.DayOfWeek));
            DateTime dEnd = dBrowse;
            if (Request["date"] != null)
            {
                // Appends " 00:00:00" to the query date; an unparsable date throws.
                dBrowse = DateTime.Parse(Request["date"].ToString() + " 00:00:00");
                dFrom = dBrowse;
                dBegin = dBrowse.AddDays(1 - Convert.ToInt16(dBrowse.DayOfWeek));
            }

            StringBuilder line = new StringBuilder();
            line.AppendLine("var plast = \"" + dFrom.AddDays(-1).ToString("yyyy-MM-dd") + "\";");
            line.AppendLine("var pnext = \"" + dFrom.AddDays(1).ToString("yyyy-MM-dd") + "\";");
            this.PageDate = line.ToString();

            // Tuesday to Friday make the strip start on that week's Monday. Monday, Saturday and
            // Sunday make it start three days earlier, so a Monday shows Friday through Thursday.
            if (dBrowse > dBegin && dBrowse < dBegin.AddDays(5))
            {
                dBrowse = dBegin;
            }
            else
            {
                dBrowse = dBrowse.AddDays(-3);
            }
            dEnd = dBrowse.AddDays(7);
            DateTime dDay = dBrowse;


            buf.AppendLine("<div class=\"div_day_spc\"></div>");
            for (int k = 0; k < 7; k++)
            {
                // Strips the "星期" prefix so the plain cells show only the weekday character.
                string week = XBlogs.WeekdayChinese(dDay).Replace("星期", "");
                // The seven days are consecutive, so their day-of-month values are distinct and
                // only the chosen day is highlighted with its full date.
                if (dDay.Day == dFrom.Day)
                {
                    buf.AppendLine("<div class=\"div_day_slt\" onclick=\"window.location='Default.aspx?date=" +
                        dDay.ToString(Common.F4) + "';\">" + dDay.ToString("MM月dd日") + "<br>星期" + week + "</div>");
                }
                else
                {
                    buf.AppendLine("<div class=\"div_day_nor\" onclick=\"window.location='Default.aspx?date=" +
                        dDay.ToString(Common.F4) + "';\">" + week + "</div>");
                }

                dDay = dDay.AddDays(1);
            }
            this.PageNavigate = buf.ToString();

            // After the strip is built, the query range is reset to the chosen day, from its
            // midnight to the next midnight.
            dBrowse = dFrom;
            dEnd = dFrom.AddDays(1);

            StringBuilder sbWhere = new StringBuilder();
            sbWhere.Append("WHERE ");
            // A post is visible if it is public, if it is the viewer's own, or if it is a
            // Weibo-style post by a user listed under the viewer in TBLATTENTION.
            sbWhere.Append("(" + "IDSTYLE=" + (int)BlogStyle.Public + " ");
            sbWhere.Append("OR ");
            sbWhere.Append("IDUSER=" + browse.id + " ");
            sbWhere.Append("OR ");
            sbWhere.Append("(IDUSER IN (SELECT IDINFO FROM TBLATTENTION WHERE IDUSER=" +
                            browse.id + ") AND IDSTYLE=" + (int)BlogStyle.Weibo + ") ");
            string preJoinedProject = XJoiners.ProjectsOf(browse.id);
            // The project clause is added only when XJoiners returns ids, so the IN list is never
            // empty.
            if (preJoinedProject.Length > 0)
            {
                sbWhere.Append("OR ");
                sbWhere.Append("(IDPROJECT IN (" + preJoinedProject + "))");
            }
            sbWhere.Append(") ");
            sbWhere.Append(" AND ");
            // BETWEEN is inclusive at both ends, so a post stamped exactly at the next midnight
            // also matches.
            sbWhere.Append("(DCREATE BETWEEN '" + dBrowse.ToString(Common.F1) + "' AND '" + dEnd.ToString(Common.F1) + "')");
            this.PageBuffer = XBlogs.ListForMobile(0, 0,
                browse.id, browse.id,
                PageSize, range,
                sbWhere.ToString(), "",
                "/Mobile/Default.aspx", "",
                "");
            // An empty list is replaced by a fixed-height notice with the date and
            // LorriTro.Query(). In English mode the English text overwrites the Chinese one.
            if (this.PageBuffer.Length < 1)
            {
                this.PageBuffer = "<div style=\"clear:both;height:600px;text-align:left;padding:10px;\">" +
                    "日期" + "&nbsp;:&nbsp;" + dBrowse.ToString(Common.F4) +
                    " 没有合适的微博信息...<br>" + LorriTro.Query() + "</div>";
                if (XConfig.IsEnglish)
                {
                    this.PageBuffer = "<div style=\"clear:both;height:600px;text-align:left;padding:10px;\">" +
                        "Date" + "&nbsp;:&nbsp;" + dBrowse.ToString(Common.F4) +
                        " no blogs...<br>" + LorriTro.Query() + "</div>";
                }
            }
        }
    }
}
