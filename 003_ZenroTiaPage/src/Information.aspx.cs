/*
 * Writes an HTML fragment for setting a schedule on the current user's blog writer. The fragment
 * has a status line, selectors for the first display date and time, and five repeat options, and
 * it goes straight into the response. The current schedule type and time come from the user's
 * BlogWriter. They choose which repeat option is marked, and they set the starting values of the
 * selectors. The Chinese and English blocks are built from separate, independent config checks.
 * The radio divs call the client-side functions SchaduleAction and RadioOne, and the hidden
 * loop_style input holds the chosen type for submission.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using ThumbDBLib;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_Information : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8"; 
            
            UserInfo browse = Users.Browse;
            // An anonymous request gets an empty body rather than a redirect, since this output is
            // a fragment inserted into another page.
            if( ! browse.IsLogin )
                return;

            BlogWriter blog_writer = Attachments.My(browse.id   ); 
            // A negative type means no schedule is set; 0 to 4 match the five repeat options
            // below. A value of 5 or more shows the "already scheduled" line but marks no option.
            int schadule_type = blog_writer.Schadule;
            // CreateTime supplies every default field value below, whether or not a schedule
            // exists.
            DateTime dt_scheduler = blog_writer.CreateTime;
            StringBuilder sb = new StringBuilder();

            // All styles are scoped under #popupspk, so the fragment's colours and font size do
            // not leak into the host page.
            sb.AppendLine("<style>");
            sb.AppendLine("#popupspk { line-height:20px; } ");
            sb.AppendLine("#popupspk * { font-size:12px;color:#666666; } ");
            sb.AppendLine("#information_echo { font-size:12px;color:#006699; } ");
            sb.AppendLine("#predating { font-size:12px;color:#FF6701; } ");
            sb.AppendLine("</style>");

            sb.AppendLine("<div id=\"popupspk\">"); 

            // IsChinese and IsEnglish are tested separately: if both are true both blocks are
            // written, and if neither is true only the empty wrapper div is sent.
            if( XConfig.IsChinese)
            {  
                sb.AppendLine("<div style=\"clear:both;padding:20px;\">");
                    sb.AppendLine("<div style=\"clear:both;height:28px;font-size:12px;color:#666666;\">");
                        // predated info
                        if (schadule_type < 0)
                            sb.AppendLine("<span id=\"predating\">预约功能用于创建：日程安排；事务提醒；项目里程碑；定时通知等等；</span>");
                        else 
                            sb.AppendLine("<span id=\"predating\">已经预约为：" + 
                                dt_scheduler.ToString("yyyy-MM-dd") + 
                                " [" + blog_writer.SchaduleName(schadule_type) + "]</span>");
                    // The selectors below float left, so this status line keeps a fixed height to
                    // stop them rising beside it.
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"float:left;font-size:12px;margin-right:5px;\">");
                    sb.AppendLine("一、设置微博初次显示于&nbsp;:&nbsp;");
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"float:left;margin-right:3px;font-size:12px;height:40px;padding-top:2px;\">");
                        // The year selector is given the scheduled year and that year plus five. A
                        // writer whose CreateTime falls in year N can choose from N to N+5, never
                        // a year before N.
                        sb.AppendLine("" + Common.HMS2("create_year",  dt_scheduler.Year,  dt_scheduler.Year + 5, dt_scheduler.Year ) + "年");
                        sb.AppendLine("" + Common.HMS2("create_month", 1, 12, dt_scheduler.Month) + "月");
                        // The day selector always gets 1 to 31, whatever the month, so the choices
                        // do not depend on month length.
                        sb.AppendLine("" + Common.HMS2("create_day",   1, 31, dt_scheduler.Day) + "日");
                        sb.AppendLine("" + Common.HMS2("create_hour",  0, 23, dt_scheduler.Hour) + "点");
                        sb.AppendLine("" + Common.HMS2("create_minute", 0, 59, dt_scheduler.Minute) + "分");
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"clear:both;height:28px;\">");
                    sb.AppendLine("   <div style=\"float:left;font-size:12px;margin-right:5px;\">");
                    sb.AppendLine("   二、重复&nbsp;:&nbsp;");
                    sb.AppendLine("   </div>");
                    // Each option gets class radio1 when its value equals schadule_type and radio2
                    // otherwise; with type 2, only the "weekly" div is marked. All five share one
                    // id and name, so client code tells them apart by the value attribute.
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 0 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"0\" onclick=\"SchaduleAction(0);RadioOne(this);\">仅1次</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 1 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"1\" onclick=\"SchaduleAction(1);RadioOne(this);\">1次/天(7天)</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 2 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"2\" onclick=\"SchaduleAction(2);RadioOne(this);\">1次/周(4周)</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 3 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"3\" onclick=\"SchaduleAction(3);RadioOne(this);\">1次/月(6月)</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 4 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"4\" onclick=\"SchaduleAction(4);RadioOne(this);\">1次/年(5年)</div>");

                    // The hidden field starts at the stored type, including a negative value when
                    // nothing is scheduled, and is presumably updated by SchaduleAction.
                    sb.AppendLine("   <input type=\"hidden\" id=\"loop_style\" name=\"loop_style\" value=\"" + schadule_type + "\">");
                    sb.AppendLine("</div>");
                sb.AppendLine("</div>");
            }

            if (XConfig.IsEnglish)
            {
                sb.AppendLine("<div style=\"clear:both;padding:20px;\">");
                    sb.AppendLine("<div style=\"clear:both;height:28px;font-size:12px;color:#666666;\">");
                    // Unlike the Chinese block, this line is fixed text and does not show the
                    // existing schedule date or name.
                    sb.AppendLine("Define programme to take arrangement or appointments...");
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"float:left;font-size:12px;margin-right:5px;\">");
                    sb.AppendLine("1 First show at&nbsp;:&nbsp;");
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"float:left;margin-right:3px;font-size:12px;height:40px;padding-top:5px;\">");
                    // Same field names and bounds as the Chinese selectors, so the same client
                    // script reads either language.
                    sb.AppendLine("" + Common.HMS2("create_year",   dt_scheduler.Year, dt_scheduler.Year + 5, dt_scheduler.Year) + "Year");
                    sb.AppendLine("" + Common.HMS2("create_month",  1, 12, dt_scheduler.Month) + "Month");
                    sb.AppendLine("" + Common.HMS2("create_day",    1, 31, dt_scheduler.Day) + "Dat");
                    sb.AppendLine("" + Common.HMS2("create_hour", 0, 23, dt_scheduler.Hour) + "Hour");
                    sb.AppendLine("" + Common.HMS2("create_minute", 0, 59, dt_scheduler.Minute) + "Minute");
                    sb.AppendLine("</div>");
                    sb.AppendLine("<div style=\"clear:both;height:28px;\">");
                    sb.AppendLine("   <div style=\"float:left;font-size:12px;margin-right:5px;\">");
                    sb.AppendLine("   2 Repeat as&nbsp;:&nbsp;");
                    sb.AppendLine("   </div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 0 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"0\" onclick=\"SchaduleAction(0);RadioOne(this);\">Onetime</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 1 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"1\" onclick=\"SchaduleAction(1);RadioOne(this);\">every day(7days)</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 2 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"2\" onclick=\"SchaduleAction(2);RadioOne(this);\">every week(4 weeks)</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 3 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"3\" onclick=\"SchaduleAction(3);RadioOne(this);\">every month(6 months)</div>");
                    sb.AppendLine("   <div class=\"radio" + (schadule_type == 4 ? "1" : "2") + "\" id=\"loop_style_radio\" name=\"loop_style_radio\" value=\"4\" onclick=\"SchaduleAction(4);RadioOne(this);\">every year(5 years)</div>");
                    // Same hidden loop_style field as in the Chinese block; if both blocks are
                    // written, the page has two inputs with this name.
                    sb.AppendLine("   <input type=\"hidden\" id=\"loop_style\" name=\"loop_style\" value=\"" + schadule_type + "\">");
                    sb.AppendLine("</div>"); 
                sb.AppendLine("</div>"); 
            }

            // Closes the popupspk wrapper that was opened before the language blocks.
            sb.AppendLine("</div>"); 
            Response.Write(sb.ToString());
        }
    }
}
