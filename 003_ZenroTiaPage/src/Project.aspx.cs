/*
 * Builds a project's desktop page for a logged-in member as three strings for the template.
 * PageNavigate holds the header, sub-project links, the blog writer and milestone forms, the date
 * sliders and the graph area. PageBuffer holds a paged blog list for the joined child projects,
 * and PageScript holds JavaScript that positions the sliders and the bar. The time range is either
 * the project's dates widened to whole months or a custom range from t1 and t2. The start and the
 * pixels-per-day scale are stored in fields, and XB reads them, so both must be set before any XB
 * call. Non-members only receive an alert that sends them to the project list.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web;
    using System.Web.UI;

    public class _Computer_Project : Page
    {
        public UserInfo browse = new UserInfo();
        public string PageBuffer = "";
        public string PageIndex = "";
        public string PageNavigate = "";
        public string PageScript = "";
        public string PageTitle = "";
        public ProjectInfo prj = new ProjectInfo();
        /// <summary>
        /// Range start used by XB. It is assigned from the local start_time once the range is
        /// settled; before that it holds the page creation time.
        /// </summary>
        private DateTime start_time = DateTime.Now;
        private DateTime end_time = DateTime.Now;
        /// <summary>
        /// Pixels per day for the chart. It stays 1.0 until Page_Load computes it from the range.
        /// </summary>
        private double scale = 1.0;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.browse = Entity.Users.Browse;
            if (!this.browse.IsLogin)
            {
                base.Response.Redirect("/Computer/Login.aspx");
            }
            int id = 0;
            if (base.Request["id"] != null)
            {
                // A non-numeric id throws. An absent id leaves 0, and the membership check below
                // then runs with 0.
                id = int.Parse(base.Request["id"].ToString());
                this.PageIndex = id.ToString();
            }
            if (!XJoiners.Find(id, this.browse.id))
            {
                // Non-members get only this script. None of the page strings except the defaults
                // are filled.
                base.Response.Write("<script language=\"javascript\">alert(\"您已经不是该项目的成员(虽然您可能是项目创建者)！\");window.location.href='/Computer/ProjectList.aspx';</script>");
            }
            else
            {
                this.prj = XProjects.Load(id);
                this.PageTitle = "项目:" + Common.Html(this.prj.cTitle) + " @" + XConfig.Info.cCompanyName;
                if (XConfig.IsEnglish)
                {
                    // The English title replaces the Chinese one built just above.
                    this.PageTitle =
                        "PROJECT:" + Common.Html(this.prj.cTitle) + " @" + XConfig.Info.cCompanyName;
                }
                DateTime start_time = this.prj.dStart;
                bool custom_step = false;
                // t1 and t2 are taken as calendar days: t1 becomes the start of that day and t2
                // the last second of its day. Giving either one switches to a custom range, and
                // then no month snapping is done.
                if (base.Request["t1"] != null)
                {
                    start_time =
                        DateTime.Parse(base.Request["t1"].ToString() + " 00:00:00");
                    custom_step = true;
                }
                DateTime end_time = this.prj.dEnd;
                if (base.Request["t2"] != null)
                {
                    end_time =
                        DateTime.Parse(base.Request["t2"].ToString() + " 23:59:59");
                    custom_step = true;
                }
                List<ProjectInfo> dataSource = new List<ProjectInfo> { this.prj };
                int width = 698;
                if (!custom_step)
                {
                    // Default ranges are widened to whole months. A start on day 17 moves back 16
                    // days to day 1. An end on day 20 moves back to day 1 and then forward one
                    // month, so the range ends on the first of the next month. An end already on
                    // day 1 is left as it is, and times of day are kept.
                    if (start_time.Day != 1)
                    {
                        start_time = start_time.AddDays(1 - start_time.Day);
                    }
                    if (end_time.Day != 1)
                    {
                        end_time =
                            end_time.AddDays(1 - end_time.Day).AddMonths(1);
                    }
                }
                // These copies feed XB. Every slider and bar position below is measured from this
                // start.
                this.start_time = start_time;
                this.end_time = end_time;
                // The bar chart is 698 px wide and the visible range fills 90% of it, so with a
                // 31-day range the scale is 0.9*698/31 ≈ 20.26 px per day. DaysOffset returns 0
                // when the range is under a day or end is not after start: such a range counts
                // as one day, so the scale stays finite.
                this.scale = 0.9 * width / Math.Max(1, DaysOffset(start_time, end_time));
                BlogWriter writer =
                    Attachments.My(this.browse.id);
                // writer.files.Count, which is shown next to the attachment icon, is read after
                // this Reset.
                writer.Reset();
                XProjects.Parents(this.prj.idRoot);
                List<ProjectInfo> sons = XProjects.Sons(this.prj.id);
                List<ProjectInfo> childrens = XProjects.Childrens(this.prj.id);
                StringBuilder builder = new StringBuilder();
                // Collects the ids of the child projects the viewer has joined as a comma-ended
                // list, for example 12,15,. It is later passed through XString.UnTail and used as
                // the IN list of the blog query.
                foreach (ProjectInfo info in childrens)
                {
                    if (XJoiners.Find(info.id, this.browse.id))
                    {
                        builder.Append(info.id + ",");
                    }
                }
                StringBuilder builder2 = new StringBuilder();
                builder2.AppendLine(
                    "<div id=\"blog_st0\" class=\"blog_sz\" style=\"height:160px;border-top:solid 0px #FFFFFF;padding-top:10px;\">");
                builder2.AppendLine(
                    "<div style=\"float:left;\">" + Z.C("项目") +
                    "&nbsp;:&nbsp;<a href=\"/Computer/Project.aspx?id=" + id +
                    "\" style=\"font-size:14px;\">" + HttpUtility.HtmlEncode(this.prj.cTitle) +
                    "</a>&nbsp;&nbsp;</div>");
                builder2.AppendLine(
                    "<div class=\"prj_rcd\" onclick=\"ShowPad(1);\" title=\"" +
                    Z.C("记录进展") + "\"></div>");
                builder2.AppendLine(
                    "<div class=\"prj_mst\" onclick=\"ShowPad(0);\" title=\"" +
                    Z.C("创建里程碑") + "\"></div>");
                builder2.AppendLine(
                    "<div style=\"clear:both;width:1px;height:0px;font-size:0px;line-height:0px;\"></div>");
                if (sons.Count > 0)
                {
                    builder2.AppendLine("<div style=\"clear:both;\">");
                    builder2.AppendLine("下级&nbsp;:&nbsp;");
                    // Sub-projects the viewer has joined are linked; the others appear as plain
                    // text with a not-joined note.
                    foreach (ProjectInfo info2 in sons)
                    {
                        if (XJoiners.Find(info2.id, this.browse.id))
                        {
                            builder2.Append(
                                "&bull;<a href=\"" + UrlHelper.ProjectUrl(info2.id) +
                                "\">" + HttpUtility.HtmlEncode(info2.cTitle) + "</a>&nbsp;&nbsp;");
                        }
                        else
                        {
                            builder2.Append(
                                "&bull;" + HttpUtility.HtmlEncode(info2.cTitle) + "(" + Z.C("尚未加入") +
                                ")&nbsp;&nbsp;");
                        }
                    }
                    builder2.AppendLine("</div>");
                }
                builder2.AppendLine(
                    "<div id=\"blog_writer\" style=\"clear:both;height:1px;\">");
                builder2.AppendLine(
                    "<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"display:;border-collapse:collapse;text-align:left;\">");
                builder2.AppendLine("<tr>");
                builder2.Append("<td style=\"padding-top:2px;padding-bottom:1px;\">");
                builder2.Append(
                    "<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\"></textarea>");
                builder2.Append("</td>");
                builder2.AppendLine("</tr>");
                builder2.AppendLine("<tr>");
                builder2.AppendLine("   <td>");
                builder2.AppendLine(
                    "      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
                builder2.AppendLine(
                    "         <div id=\"writer_down_1\" class=\"tim_out\" style=\"width:7px;\" title=\"设置预约时间\" onclick=\"LoopDown();\"></div>");
                builder2.AppendLine(
                    "         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" title=\"发布微博附件(文档图片等)\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
                builder2.AppendLine(
                    "         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">" +
                    writer.files.Count + "</span>");
                builder2.AppendLine("         </div>");
                // These hidden fields carry the project id and the numeric BlogStyle.Project value
                // with the blog form.
                builder2.AppendLine(
                    "         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"" +
                    id + "\">");
                builder2.AppendLine(
                    "         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" +
                    (int)BlogStyle.Project + "\">");
                builder2.AppendLine(
                    "<div style=\"float:left;width:200px;color:#AAAAAA;padding-top:5px;padding-left:10px;\">");
                if (XConfig.IsChinese)
                {
                    builder2.AppendLine("这里的微博记录项目进展");
                }
                if (XConfig.IsEnglish)
                {
                    builder2.AppendLine("Here write project blogs...");
                }
                builder2.AppendLine("</div>");
                builder2.AppendLine("      </div>");
                // The submit URL carries the project id, so the form posts back to this same page.
                builder2.AppendLine(
                    "      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, '/Computer/Project.aspx?id=" +
                    id + "&rnd=" + XRandom.LongIndex() +
                    "')\"><img src=\"/images/right.gif\"></div>");
                builder2.AppendLine("   </td>");
                builder2.AppendLine("</tr>");
                builder2.AppendLine("</table>");
                builder2.AppendLine(
                    "<style>#tab3 td { padding:5px; } </style>");
                // The milestone form starts hidden while the blog writer table is shown. The
                // hidden cStoneStyle starts at 2001, the same value as the first type option.
                builder2.AppendLine(
                    "<table id=\"tab3\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"display:none;border-collapse:collapse;text-align:left;\">");
                builder2.AppendLine("<tr>");
                DateTime now = DateTime.Now;
                builder2.AppendLine(
                    "   <td style=\"text-align:right;\">" + Z.C("里程碑类型") +
                    "&nbsp;:&nbsp;</td>");
                builder2.AppendLine("   <td>");
                builder2.AppendLine(
                    "      <div class=\"radio1\" id=\"cStoneStyle_radio\" name=\"cStoneStyle_radio\" value=\"2001\">" +
                    Z.C("计划目标") + "</div>");
                builder2.AppendLine(
                    "      <div class=\"radio2\" id=\"cStoneStyle_radio\" name=\"cStoneStyle_radio\" value=\"2002\">" +
                    Z.C("实际结果") + "</div>");
                builder2.AppendLine(
                    "      <input type=\"hidden\" id=\"cStoneStyle\" name=\"cStoneStyle\" value=\"2001\">");
                builder2.AppendLine("   </td>");
                builder2.AppendLine("</tr>");
                builder2.AppendLine("<tr>");
                builder2.AppendLine(
                    "   <td style=\"text-align:right;\">" + Z.C("里程碑名称") +
                    "&nbsp;:&nbsp;</td>");
                builder2.AppendLine("   <td>");
                builder2.AppendLine(
                    "      <input type=\"text\" id=\"cStone\" name=\"cStone\" size=\"10\" maxlength=\"32\" " +
                    "style=\"font-size:12px;padding:2px;width:193px;border:solid 1px #FFAAAA;\" value=\"\"> 限32个字");
                builder2.AppendLine("   </td>");
                builder2.AppendLine("</tr>");
                builder2.AppendLine("<tr>");
                builder2.AppendLine(
                    "   <td style=\"text-align:right;\">" + Z.C("时间") +
                    "&nbsp;:&nbsp;</td>");
                builder2.AppendLine("   <td>");
                // Year choices run from this year to five years ahead, and month and day choices
                // run from 1–12 and 1–31. Each starts at today's value; the day list does not
                // depend on the month.
                builder2.AppendLine(
                    "      " + Common.HMS("mark_year", now.Year, now.Year + 5, now.Year) +
                    "年");
                builder2.AppendLine(
                    "      " + Common.HMS("mark_month", 1, 12, now.Month) + "月");
                builder2.AppendLine(
                    "      " + Common.HMS("mark_day", 1, 31, now.Day) + "日");
                builder2.AppendLine("   </td>");
                builder2.AppendLine("</tr>");
                builder2.AppendLine("<tr>");
                builder2.AppendLine("   <td></td>");
                builder2.AppendLine("   <td>");
                builder2.AppendLine(
                    "   <div class=\"sbt\" onclick=\"MarksSubmit(this, '/Computer/Project.aspx?id=" +
                    id + "&rnd=" + XRandom.LongIndex() +
                    "')\"><img src=\"/images/right.gif\"></div>");
                builder2.AppendLine("   </td>");
                builder2.AppendLine("</tr>");
                builder2.AppendLine("</table>");
                builder2.AppendLine("</div>");
                builder2.AppendLine("</div>");
                builder2.AppendLine(
                    "<div id=\"slider_panel\" style=\"\">");
                // Both branches give slider_middle a width of 698 − 92 − XB(start_time).
                // XB(start_time) is 0 because DaysOffset returns 0 for equal times, so the width
                // is 606 px. The default branch labels the sliders with the project's own dates.
                // The custom branch labels them with the chosen range and also passes t1 and t2 to
                // the graph image.
                if (!custom_step)
                {
                    builder2.AppendLine(
                        "<div id=\"slider_left\" style=\"\">" +
                        this.prj.dStart.ToString(Common.F4) + "</div>");
                    builder2.AppendLine(
                        "<div id=\"slider_middle\" style=\"width:" +
                        ((width - 92) - this.XB(start_time)) + "px;\">" +
                        Z.C("左右两个标尺可拖动！") + "</div>");
                    builder2.AppendLine(
                        "<div id=\"slider_right\" style=\"\">" +
                        this.prj.dEnd.ToString(Common.F4) + "</div>");
                    builder2.AppendLine("</div>");
                    builder2.AppendLine(
                        "<div id=\"imgList\" style=\"margin-bottom:1px;width:698px;height:340px;border-left:dotted 1px #AAAAAA;border-right:dotted 1px #AAAAAA;-moz-user-select:none;background-image:url(/Computer/Include/ProjectGraph.aspx?id=" +
                        this.prj.id + ");background-repeat:no-repeat;\">");
                }
                else
                {
                    builder2.AppendLine(
                        "<div id=\"slider_left\" style=\"\">" +
                        start_time.ToString(Common.F4) + "</div>");
                    builder2.AppendLine(
                        "<div id=\"slider_middle\" style=\"width:" +
                        ((width - 92) - this.XB(start_time)) + "px;\">" + Z.C("点击刷新") +
                        "</div>");
                    builder2.AppendLine(
                        "<div id=\"slider_right\" style=\"\">" +
                        end_time.ToString(Common.F4) + "</div>");
                    builder2.AppendLine("</div>");
                    builder2.AppendLine(
                        "<div id=\"imgList\" style=\"margin-bottom:1px;width:698px;height:340px;border-left:dotted 1px #AAAAAA;border-right:dotted 1px #AAAAAA;-moz-user-select:none;background-image:url(/Computer/Include/ProjectGraph.aspx?id=" +
                        this.prj.id + "&t1=" + start_time.ToString(Common.F4) + "&t2=" +
                        end_time.ToString(Common.F4) +
                        ");background-repeat:no-repeat;\">");
                }
                builder2.AppendLine("</div>");
                this.PageNavigate = builder2.ToString();
                int pagesize = 20;
                int page = 1;
                if (base.Request["page"] != null)
                {
                    // A page number outside 1..100 falls back to 1; a non-numeric value throws.
                    page = int.Parse(base.Request["page"].ToString());
                    if ((page < 1) || (page > 100))
                    {
                        page = 1;
                    }
                }
                // By default the list holds blogs created before now in the joined child projects.
                // A custom range limits creation time to between start_time and end_time instead.
                string condition = "WHERE IDPROJECT IN(" + XString.UnTail(builder.ToString()) +
                                   ") AND (DCREATE<'" + DateTime.Now.ToString(Common.F1) + "')";
                if (custom_step)
                {
                    condition = "WHERE IDPROJECT IN(" +
                                XString.UnTail(builder.ToString()) +
                                ") AND (DCREATE BETWEEN '" + start_time.ToString(Common.F1) +
                                "' AND '" + end_time.ToString(Common.F1) + "')";
                }
                int rawcount = 0;
                // rawcount is required by the call but is not read here.
                this.PageBuffer = XBlogs.List(id, 0, 0, this.browse.id, page, pagesize,
                    condition, "", "/Computer/Project.aspx?id=" + id, "", "", out rawcount);
                StringBuilder builder3 = new StringBuilder();
                // An empty first page shows a placeholder and adds ShowWriter() to the script. An
                // empty later page is left empty.
                if ((this.PageBuffer.Length < 1) && (page <= 1))
                {
                    this.PageBuffer =
                        Common.SpaceBlog("<br>" + Z.C("本项目尚无任何记载！") +
                                         "<br><br>");
                    builder3.AppendLine("ShowWriter();");
                }
                builder3.AppendLine("var page_size = " + pagesize + ";");
                builder3.AppendLine("var page_index = " + page + ";");
                // Slider and bar positions are pixel offsets from the range start. With a scale of
                // 20.26, a project starting on day 5 of the snapped month gives DaysOffset 4, and
                // XB = (int)81.04 = 81.
                if (!custom_step)
                {
                    builder3.AppendLine(
                        "SliderFix(\"left\", " + this.XB(this.prj.dStart) + ");");
                    builder3.AppendLine(
                        "SliderFix(\"right\", " + this.XB(this.prj.dEnd) + ");");
                    builder3.AppendLine("var bar_index = " + this.prj.id + ";");
                    // The month is written as Month−1 because JavaScript Date months start at 0.
                    builder3.AppendLine(
                        "var bar_start = new Date(" + this.prj.dStart.ToString("yyyy,") +
                        (this.prj.dStart.Month - 1) +
                        this.prj.dStart.ToString(",dd,HH,mm,ss") + ");");
                    builder3.AppendLine(
                        "var bar_left = " + this.XB(this.prj.dStart) + ";");
                    builder3.AppendLine("var bar_scale = " + this.scale + ";");
                }
                else
                {
                    builder3.AppendLine("SliderFix(\"left\", " + this.XB(start_time) + ");");
                    builder3.AppendLine("SliderFix(\"right\", " + this.XB(end_time) + ");");
                    builder3.AppendLine("var bar_index = " + this.prj.id + ";");
                    builder3.AppendLine(
                        "var bar_start = new Date(" + start_time.ToString("yyyy,") +
                        (start_time.Month - 1) + start_time.ToString(",dd,HH,mm,ss") +
                        ");");
                    builder3.AppendLine("var bar_left = " + this.XB(start_time) + ";");
                    builder3.AppendLine("var bar_scale = " + this.scale + ";");
                }
                this.PageScript = builder3.ToString();
                // Runs only for members who got this far, and removes the message whose code is
                // built from this project and this viewer.
                XMessage.Remove(this.browse.id,
                    XMessage.CodeOfJoin(this.prj.id, this.browse.id));
            }
        }

        /// <summary>
        /// Returns the whole days from t1 to t2, truncated toward zero. For example, 36 hours gives
        /// 1 and 23 hours gives 0. The value is 0 whenever t2 is not after t1, so dates before the
        /// range start never give a negative offset.
        /// </summary>
        private static int DaysOffset(DateTime t1, DateTime t2)
        {
            if (t2 <= t1)
            {
                return 0;
            }
            TimeSpan span = new TimeSpan(t1.Ticks);
            TimeSpan span2 = new TimeSpan(t2.Ticks);
            return span2.Subtract(span).Duration().Days;
        }

        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException gives the innermost exception, so the message shown is the root
            // cause rather than a wrapper's.
            Exception baseException =
                base.Server.GetLastError().GetBaseException();
            base.Response.Write(Common.Error(baseException.Message));
            // Clearing the error stops ASP.NET from replacing the output with its own error page,
            // so the text written above is what the client receives.
            base.Server.ClearError();
        }

        private int XB(DateTime t)
        {
            // Converts a date to a pixel offset from the stored range start, with the fraction
            // dropped. It depends on the start_time and scale fields being set first.
            return (int)(this.scale * DaysOffset(this.start_time, t));
        }
    }
}
