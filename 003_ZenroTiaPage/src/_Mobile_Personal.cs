/*
 * Renders the mobile personal timeline for one day, taken from the date parameter or today by
 * default. It builds a strip of seven clickable day buttons around that day and publishes
 * yesterday and tomorrow as script variables. It then lists the user's Personal-style blogs
 * created within that day. Output goes to PageDate, PageNavigate and PageBuffer, and DateRun
 * carries the chosen date with the current time of day.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Personal : System.Web.UI.Page
    {
        public UserInfo   browse     = new UserInfo();
        public string     PageBuffer = "";
        public string     PageNavigate = "";
        public string     PageDate = "";
        public string     PageSelect = "";
        /// <summary>
        /// Defaults to now. With a date parameter it becomes that date plus the current clock time.
        /// </summary>
        public DateTime   DateRun    = DateTime.Now;

        protected void Page_Load(object sender, EventArgs e)
        {
            // 检测微博登录状态
            // 检测是否登录
            browse = Users.Browse;
            if (!browse.IsLogin) {
                Response.Redirect("/Mobile/Login.aspx");
            }
            // 处理分页
            int pagesize = 2000;
            // The page index stays 1 and the page size is 2000, so a day's posts come back as one
            // page.
            int pageindex = 1;
            // 获取日期
            DateTime date = DateTime.Now;
            // 准备日期 默认取当日
            DateTime now = DateTime.Parse(date.ToString("yyyy-MM-dd 00:00:00"));
            // init keeps the selected day at midnight while now is moved to the start of the
            // strip.
            DateTime init = now;
            // head is the Monday of that week, since DayOfWeek counts Sunday as 0. A Wednesday
            // gives now minus 2 days, but a Sunday gives now plus 1, the following Monday.
            DateTime head = now.AddDays(1 - Convert.ToInt16(now.DayOfWeek));
            DateTime tail = now;
            if (Request["date"] != null)
            {
                // The parameter must be a date only, because " 00:00:00" is appended before
                // parsing, and a value that fails to parse throws.
                now = DateTime.Parse(Request["date"].ToString() + " 00:00:00");
                DateRun = DateTime.Parse(Request["date"].ToString() + DateTime.Now.ToString(" HH:mm:ss"));
                init = now;
                head = now.AddDays(1 - Convert.ToInt16(now.DayOfWeek));
            }

            // 日期脚本
            StringBuilder builder_select = new StringBuilder();
            // plast and pnext are one day before and after the selected day, in yyyy-MM-dd form.
            builder_select.AppendLine("var plast = \"" + init.AddDays(-1).ToString("yyyy-MM-dd") + "\";");
            builder_select.AppendLine("var pnext = \"" + init.AddDays( 1).ToString("yyyy-MM-dd") + "\";");
            
            PageDate = builder_select.ToString();
            // Tuesday through Friday (strictly after head and before head+5) start the strip at
            // Monday. Monday, Saturday and Sunday start it three days earlier, so a Saturday gives
            // Wednesday through Tuesday.
            if (now > head && now < head.AddDays(5))
            {
                now = head;
            }
            else
            {
                now = now.AddDays(-3);
            }
            tail = now.AddDays(7);

            // 处理日期选择按钮
            DateTime loop = now;
            StringBuilder builder_date = new StringBuilder();
            builder_date.AppendLine("<div class=\"div_day_spc\"></div>");
            for (int i = 0; i < 7; i++)
            {
                string yy = XBlogs.WeekdayChinese(loop);
                yy = yy.Replace("星期", "");
                // Matching on day of month alone is enough, because seven consecutive days never
                // repeat a day number.
                if (loop.Day == init.Day)
                {
                    // The selected day shows month, day and weekday; the other days show only the
                    // weekday with its prefix stripped.
                    builder_date.AppendLine("<div class=\"div_day_slt\" onclick=\"window.location='Personal.aspx?date=" + loop.ToString(Common.F4) + "';\">" + loop.ToString("MM月dd日") + "<br>星期" + yy + "</div>");
                }
                else
                {
                    builder_date.AppendLine("<div class=\"div_day_nor\" onclick=\"window.location='Personal.aspx?date=" + loop.ToString(Common.F4) + "';\">" + yy + "</div>");
                }
                loop = loop.AddDays(1);
            }

            PageNavigate = builder_date.ToString();

            // 构造p线数据访问
            now = init;
            tail = init.AddDays(1.0);
            StringBuilder p = new StringBuilder();
            p.Append("WHERE IDSTYLE=" + (int)BlogStyle.Personal + "");
            p.Append(" AND ");
            p.Append("(IDUSER=" + browse.id + ")");
            p.Append(" AND ");
            // BETWEEN is inclusive at both ends, so a post stamped exactly at the next midnight is
            // also listed.
            p.Append("(DCREATE BETWEEN '" + now.ToString(Common.F1) + "' AND '" + tail.ToString(Common.F1) + "')");


            // 当前用户浏览个人
            PageBuffer = XBlogs.ListForMobile(0, 0, browse.id, browse.id, pageindex, pagesize, p.ToString(), "", "/Mobile/Personal.aspx", "", "");

            // An empty result shows a localized "no blogs" notice with the date.
            if (PageBuffer.Length < 1)
            {
                PageBuffer = "<div style=\"clear:both;height:600px;text-align:left;padding:10px;\">日期&nbsp;:&nbsp;" + now.ToString(Common.F4) + " 没有合适的微博信息...</div>";
                if (XConfig.IsEnglish)
                {
                    PageBuffer = "<div style=\"clear:both;height:600px;text-align:left;padding:10px;\">" + now.ToString(Common.F4) + " no blogs...</div>";
                }
            }
        }
    }
}
