/*
 * Builds the logged-in home page: a post writer, a weekly calendar of the user's own posts, and
 * placeholders plus a startup script that fill the post lists on the client. The calendar window
 * starts on Monday, or three days back on weekends, and XBlogs.QueryHomeCalendar fetches only that
 * seven-day window. What shows depends on XConfig.GetRelease and on whether the window holds any
 * posts: release 2012 with posts hides the writer and draws the calendar table. Markup goes to
 * PageNavigate and script to PageScript; any exception becomes one with the message 404A, which
 * Page_Error writes out through Common.Error.
 */
using System;
using System.Text;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Computer_Default : System.Web.UI.Page
    {
        /// <summary>
        /// Starts as an empty UserInfo and is replaced by Users.Browse at load.
        /// </summary>
        public UserInfo browse = new UserInfo();
        public string PageNavigate = "";
        public string PageScript = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            try {
                // 需要登录
                browse = Users.Browse;
                if(!browse.IsLogin) {
                    Response.Redirect("/Computer/Login.aspx");
                }

                // 载入附件
                BlogWriter writer = Attachments.My(browse.id);
                // Reset runs before files.Count is read for the echo_img_count badge, so the badge
                // shows the count after the reset.
                writer.Reset();

                // 每页条数
                int nTake = 20;
                int nPage = 1;
                if (Request["page"] != null) { 
                    // A non-numeric page makes int.Parse throw, which the catch turns into 404A;
                    // numbers outside 1..100 fall back to 1.
                    nPage = int.Parse(Request["page"].ToString());
                    if(nPage < 1 || nPage > 100)
                    {
                        nPage = 1;
                    }
                }

                // 控制每行的内容
                StringBuilder pagebuffer = new StringBuilder();

                // 日期
                DateTime week = DateTime.Now;
                // Moves to Monday: DayOfWeek counts Sunday as 0, so Wednesday (3) moves back 2
                // days, while Sunday moves forward 1 to the next Monday.
                week = week.AddDays(1 - Convert.ToInt16(week.DayOfWeek));

                // 这一周
                DateTime dat2 = DateTime.Parse((week.ToString("yyyy-MM-dd 00:00:00")));
                DateTime dat1B = DateTime.Now;
                DateTime dat1 = DateTime.Parse((dat1B.ToString("yyyy-MM-dd 00:00:00")));
                // The window is [dat2, dat3), seven whole days starting at midnight.
                DateTime dat3 = dat2.AddDays(7);
                // 周六、周日做显示下周提示
                bool bRestDay = false;
                // On Saturday and Sunday the window starts at midnight three days back, so a
                // Saturday gives Wednesday to the next Wednesday; bRestDay later shifts the
                // weekday images.
                if ((Convert.ToInt16(DateTime.Now.DayOfWeek) == 6) || (Convert.ToInt16(DateTime.Now.DayOfWeek) == 0))
                {
                    dat2 = DateTime.Now.AddDays(-3);
                    dat2 = DateTime.Parse((dat2.ToString("yyyy-MM-dd 00:00:00")));
                    dat3 = dat2.AddDays(7);
                    bRestDay = true;
                }

                // 只查询日历需要的信息
                List<BlogInfo> blogs = XBlogs.QueryHomeCalendar(browse.id, dat2, dat3);

                // 发布微博
                pagebuffer.AppendLine("<!--微博发布区-->");
                // The writer is visible unless the release is 2012 and the window has posts; in
                // that case it starts hidden.
                if (XConfig.GetRelease != 2012 || blogs.Count == 0)
                {
                    pagebuffer.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:;\">");
                }
                else
                {
                    pagebuffer.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:none;\">");
                }
                pagebuffer.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
                pagebuffer.Append("<tr>");
                pagebuffer.Append("<td style=\"padding-top:2px;padding-bottom:1px;\">");
                pagebuffer.Append("<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\"></textarea>");
                pagebuffer.Append("</td>");
                pagebuffer.AppendLine("</tr>");
                pagebuffer.AppendLine("<tr>");
                pagebuffer.AppendLine("   <td>");
                pagebuffer.AppendLine("      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
                pagebuffer.AppendLine("         <div id=\"writer_down_2\" class=\"say_out\" style=\"width:7px;\" title=\"添加听众\" onclick=\"DropAjax($('#icon_pad')[0],this,636,185,'/Utility/SayTo.aspx','ajax','middle')\"></div>");
                pagebuffer.AppendLine("         <div id=\"writer_down_3\" class=\"sub_out\" style=\"width:7px;\" title=\"添加或创建话题\" onclick=\"DropAjax($('#icon_pad')[0],this,636,185,'/Utility/HuaTi.aspx','ajax','middle')\"></div>");
                pagebuffer.AppendLine("         <div id=\"writer_down_5\" class=\"emt_out\" style=\"width:7px;\" title=\"添加表情\" onclick=\"DropAjax($('#icon_pad')[0],this,636,105,'/Utility/Emotion.aspx','ajax','middle')\"></div>");
                pagebuffer.AppendLine("         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" title=\"发布微博附件(文档图片等)\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
                pagebuffer.AppendLine("         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">" + writer.files.Count + "</span>");
                pagebuffer.AppendLine("         </div>");
                pagebuffer.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"0\">");
                pagebuffer.AppendLine("         <div id=\"predate\" name=\"predate\" style=\"float:left;color:#FF6701;padding-top:5px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\"></div>");
                // The post style sent with the form is BlogStyle.Weibo as an int.
                pagebuffer.AppendLine("         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Weibo + "\">");

                // 提示语
                pagebuffer.AppendLine("<div style=\"float:left;width:200px;color:#AAAAAA;padding-top:5px;padding-left:10px;\">");
                // Each language flag adds its own hint, so neither, one or both can appear.
                if (XConfig.IsChinese) pagebuffer.AppendLine("这里的微博显示于广场");
                if (XConfig.IsEnglish) pagebuffer.AppendLine("Here write public blogs.");
                pagebuffer.AppendLine("</div>");

                pagebuffer.AppendLine("      </div>");
                pagebuffer.AppendLine("      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, 'Default.aspx')\"><img src=\"/images/right.gif\"></div>");
                pagebuffer.AppendLine("   </td>");
                pagebuffer.AppendLine("</tr>");
                pagebuffer.AppendLine("</table>");
                pagebuffer.AppendLine("</div>");

                // 确定今天
                int nToday = 0;
                // nToday stays 0 when no posts were found.
                if (blogs.Count > 0)
                {
                    DateTime datWeek = dat2;
                    for (int i = 0; i < 7; i++)
                    {
                        // Comparing only the day of month is enough, because seven consecutive
                        // days never repeat a day of month and each window contains today.
                        if (datWeek.Day == DateTime.Now.Day)
                        {
                            nToday = i;
                            break;
                        }
                        datWeek = datWeek.AddDays(1);
                    }
                    // 日历
                    pagebuffer.AppendLine("<!--日历区-->");
                    pagebuffer.AppendLine("<div id=\"blog_st0\" class=\"blog_sy\" style=\"padding-left:30px;\">");
                    // The calendar table is drawn only for release 2012; other releases get just
                    // the empty blog_st0 wrapper.
                    if (XConfig.GetRelease == 2012)
                    {
                        // 年月日，农历
                        pagebuffer.AppendLine("<div id=\"\" style=\"padding-top:10px;padding-bottom:10px;\">现在是:" + DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss") + " 农历:" + ChinaDate.GetChinaDate(DateTime.Now) + "</div>");
                        // 本周微博列表
                        pagebuffer.AppendLine("<table id=\"wtable\" width=\"638\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;margin-bottom:1px;display:;\" "
                            + " onmouseover=\"HideToday(" + nToday + ")\" onmouseout=\"ShowToday(" + nToday + ")\""
                            + ">");
                        pagebuffer.AppendLine("<tr>");
                        datWeek = dat2;
                        for (int i = 0; i < 7; i++)
                        {
                            // Column 0 and past days hide the date writer, and later days open
                            // ShowDateWriter with their date; because each day starts at midnight,
                            // today itself counts as past.
                            if (i == 0)
                            {
                                pagebuffer.AppendLine("<td valign=\"top\" style=\"border-left:solid 1px #EEEEEE;padding-top:10px;\" onclick=\"HideDateWriter()\" title=\"" + datWeek.ToString("MM月dd日") + "\">");
                            }
                            else if (datWeek > DateTime.Now)
                            {
                                pagebuffer.AppendLine("<td valign=\"top\" style=\"padding-top:10px;\" onclick=\"ShowDateWriter('" + datWeek.ToString("yyyy-MM-dd") + "')\" title=\"点击:预约(" + datWeek.ToString("yyyy年MM月dd日") + ")的事情\">");
                            }
                            else
                            {
                                pagebuffer.AppendLine("<td valign=\"top\" style=\"padding-top:10px;\" onclick=\"HideDateWriter()\" title=\"" + datWeek.ToString("MM月dd日") + "\">");
                            }
                            string showclass = "w_day";
                            if (XConfig.IsEnglish) { showclass = "w_day_e"; }
                            int nDayIndexView = i;
                            if (bRestDay)
                            {
                                // On weekends column i uses weekday image (i+3)%7, so column 0
                                // draws image 3 at offset 3*85+29 = 284px.
                                nDayIndexView = (i + 10) % 7;
                            }
                            // Today's image comes from the row at -51px, and other days from the
                            // row at -9px.
                            if (datWeek.Day == DateTime.Now.Day)
                            {
                                pagebuffer.AppendLine("<center><div class=\"" + showclass + "\" style=\"background-position:-" + (nDayIndexView * 85 + 29) + "px -51px;\"></div></center>");
                            }
                            else
                            {
                                pagebuffer.AppendLine("<center><div class=\"" + showclass + "\" style=\"background-position:-" + (nDayIndexView * 85 + 29) + "px -9px;\"></div></center>");
                            }
                            // Columns are numbered cal_bar_0 to cal_bar_6 for ShowToday and
                            // HideToday, and all share the name cal_b_name that the startup script
                            // hooks.
                            pagebuffer.AppendLine("<div id=\"cal_bar_" + i + "\" class=\"w_cont1\" name=\"cal_b_name\">");
                            int nDayCount = 0;
                            // 每周日历
                            foreach (BlogInfo blog in blogs)
                            {
                                // Each day lists the posts whose dCreate falls in [datWeek,
                                // datWeek plus one day), as HH:mm followed by the content.
                                if (blog.dCreate >= datWeek && blog.dCreate < datWeek.AddDays(1))
                                {
                                    pagebuffer.AppendLine(blog.dCreate.ToString("HH:mm") + " " + blog.cContent + "<br>");
                                    nDayCount++;
                                }
                            }
                            if (nDayCount == 0)
                            {
                                // An empty today column gets LorriTro.QueryShort text cut by
                                // XString.TruncWidth at 150; empty past or future days stay blank.
                                if (datWeek.Day == DateTime.Now.Day)
                                {
                                    pagebuffer.AppendLine(XString.TruncWidth(LorriTro.QueryShort(), 150, 0));
                                }
                            }
                            pagebuffer.AppendLine("</div>");
                            pagebuffer.AppendLine("</td>");

                            datWeek = datWeek.AddDays(1);
                        }
                        pagebuffer.AppendLine("</tr>");
                        pagebuffer.AppendLine("</table>");
                    }
                    pagebuffer.AppendLine("</div>");
                }

                // 锚点
                pagebuffer.AppendLine("<a name=\"FIRST\"></a>");

                // 微博项目
                if (XConfig.GetRelease == 2012)
                {
                    // Project list placeholder, present only for release 2012 and filled by
                    // GetList("#blog_projects", 0) in the script.
                    pagebuffer.AppendLine("<span id=\"blog_projects\"><img src=\"/Images/ajax-loader2.gif\"></span>");
                }

                // 微博列表
                pagebuffer.AppendLine("<span id=\"blog_company\"><img src=\"/Images/ajax-loader2.gif\"></span>");

                // 微博区
                PageNavigate = pagebuffer.ToString();

                // 脚本区
                StringBuilder scriptbuffer = new StringBuilder();
                // page_size and page_index pass nTake and the validated page number to the client
                // script.
                scriptbuffer.AppendLine("var page_size = " + nTake + ";");
                scriptbuffer.AppendLine("var page_index = " + nPage + ";");
                if (XConfig.GetRelease == 2012)
                {
                    if (blogs.Count > 0)
                    {
                        // ShowToday runs only when the calendar exists, matching the two
                        // conditions that drew it.
                        scriptbuffer.AppendLine("ShowToday(" + nToday + ");");
                    }
                }
                scriptbuffer.AppendLine("ShowSummary();");
                scriptbuffer.AppendLine("setInterval(\"GetMessages()\", 5000);"); // 提取数据每隔5000ms 即5秒
                // Every calendar column scrolls with MoveAction on mouse move and snaps back to
                // the top on mouse out.
                scriptbuffer.AppendLine("$(\"div[name='cal_b_name']\").each(function(i,obj) { ");
                scriptbuffer.AppendLine("   obj.onmousemove = MoveAction; ");
                scriptbuffer.AppendLine("   obj.onmouseout = function() { this.scrollTop = 0; }");
                scriptbuffer.AppendLine("});");
                scriptbuffer.AppendLine("var command_number = 0;");
                // Loads the company list into its placeholder; the project list follows only for
                // release 2012.
                scriptbuffer.AppendLine("GetList(\"#blog_company\", 1);");
                if (XConfig.GetRelease == 2012)
                {
                    scriptbuffer.AppendLine("GetList(\"#blog_projects\", 0);");
                }
                PageScript = scriptbuffer.ToString();
            }
            catch (Exception ) {
                // Any failure, including a bad page parameter, is rethrown as 404A without the
                // original exception attached.
                throw new Exception("404A");
            }
        }
        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException returns the innermost exception; the rethrown 404A has no inner
            // one, so the message written is 404A.
            Exception err = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(err.Message));
            // ClearError stops ASP.NET from going on to its default error handling, so only the
            // Common.Error output is sent.
            Server.ClearError();
        }
    }
}
