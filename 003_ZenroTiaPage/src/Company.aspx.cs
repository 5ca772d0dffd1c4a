/*
 * Builds the mobile company feed for one day, for signed-in users only; the day comes from the
 * date query value or defaults to today. It fills three public strings for the page markup:
 * PageDate holds JavaScript variables for the previous and next day, PageNavigate a seven-day
 * strip of clickable day cells, and PageBuffer the public posts created on the selected day. The
 * strip's start is worked out from the selected day before the post query is built, and dtNow is
 * reused for both steps.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Mobile_Company : System.Web.UI.Page
    {
        #region --- 参数 ---

        /// <summary>
        /// 浏览者信息
        /// </summary>
        public UserInfo browse = new UserInfo();

        /// <summary>
        /// 页面列表缓冲区
        /// </summary>
        public string PageBuffer = "";
        public string PageNavigate = "";
        public string PageDate = "";

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // Redirect(string) ends the request, so nothing below runs for anonymous visitors.
                Response.Redirect("/Mobile/Login.aspx");
            }

            int pageSize = 2000;
            int pageIndex = 1;

            StringBuilder sb = new StringBuilder();

            DateTime dtToday = DateTime.Now;
            // Midnight of today: formatting and parsing again drops the time of day.
            DateTime dtNow = DateTime.Parse(dtToday.ToString("yyyy-MM-dd 00:00:00"));
            DateTime dtLeft = dtNow;
            // Monday of the week: DayOfWeek counts Sunday as 0, so a Wednesday moves back 2 days,
            // while a Sunday moves forward 1 to the following Monday.
            DateTime dtMonday = dtNow.AddDays(1 - System.Convert.ToInt16(dtNow.DayOfWeek));
            DateTime dtSunday = dtNow;
            if (Request["date"] != null)
            {
                dtNow = DateTime.Parse(Request["date"].ToString() + " 00:00:00");
                dtLeft = dtNow;
                dtMonday = dtNow.AddDays(1 - System.Convert.ToInt16(dtNow.DayOfWeek));
            }

            //前一天 与 后一天
            StringBuilder sb9 = new StringBuilder();
            sb9.AppendLine("var plast = \"" + dtLeft.AddDays(-1).ToString("yyyy-MM-dd") + "\";");
            sb9.AppendLine("var pnext = \"" + dtLeft.AddDays(1).ToString("yyyy-MM-dd") + "\";");
            PageDate = sb9.ToString(); 

            // Tuesday to Friday start the strip at that week's Monday. Other days start three days
            // earlier: a Saturday starts on Wednesday and a Monday on the Friday before, so the
            // selected day stays inside the seven cells.
            if (dtNow > dtMonday && dtNow < dtMonday.AddDays(5))
            {
                dtNow = dtMonday;
            }
            else
            {
                dtNow = dtNow.AddDays(-3);
            }
            dtSunday = dtNow.AddDays(7);

            //星期
            DateTime dtDay = dtNow;
            sb.AppendLine("<div class=\"div_day_spc\"></div>");
            for (int i = 0; i < 7; i++)
            {
                string wdc = XBlogs.WeekdayChinese(dtDay).Replace("星期", "");
                // Only the day of month is compared, which is enough because seven consecutive
                // days never repeat a day number.
                if (dtDay.Day == dtLeft.Day)
                {
                    sb.AppendLine("<div class=\"div_day_slt\" onclick=\"window.location='Company.aspx?date=" + dtDay.ToString(Common.F4) + "';\">" + dtDay.ToString("MM月dd日") + "<br>星期" + wdc + "</div>");
                }
                else
                {
                    sb.AppendLine("<div class=\"div_day_nor\" onclick=\"window.location='Company.aspx?date=" + dtDay.ToString(Common.F4) + "';\">" + wdc + "</div>");
                }
                dtDay = dtDay.AddDays(1);    
            }
            
            PageNavigate = sb.ToString();

            //---读取日志消息
            dtNow = dtLeft;
            // The window runs from midnight of the selected day to the next midnight, and BETWEEN
            // includes both ends.
            dtSunday = dtLeft.AddDays(1);
            StringBuilder sw = new StringBuilder();
            sw.Append("WHERE IDSTYLE=" + (int)BlogStyle.Public + " ");
            sw.Append(" AND ");
            sw.Append("(DCREATE BETWEEN '" + dtNow.ToString(Common.F1) + "' AND '" + dtSunday.ToString(Common.F1) + "')");
            PageBuffer = XBlogs.ListForMobile(0, 0, browse.id, browse.id, pageIndex, pageSize, sw.ToString(), "", "/Mobile/Company.aspx", "", "");
            // When no posts are found, a tall placeholder with the date replaces the empty list.
            if (PageBuffer.Length < 1)
            {
                PageBuffer = "<div style=\"clear:both;height:600px;text-align:left;padding:10px;\">" + dtNow.ToString(Common.F4) + " " + Z.C("没有合适的微博信息...")+"</div>";
            }
        }
    }
}
