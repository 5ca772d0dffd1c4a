/*
 * Builds the desktop documents gallery into three public strings read by the page markup:
 * PageTitle, PageSelection (the filter pad) and PageBuffer (the results). The query parameters d
 * (time range), p (category) and q (search text) set the filter state. A q value redirects
 * straight to the search page. When d, p and q are all absent, the first page of the gallery is
 * listed in pages; otherwise a search runs over the computed date range and category. Unhandled
 * exceptions are turned into an error message by Page_Error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using ZenroTia.Entity;
using ThumbDBLib;

namespace ZenroTia.Page
{
    public class _Computer_Gallery : System.Web.UI.Page
    {
        public string PageBuffer = "";
        public string PageSelection = "";
        public string PageTitle = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            // Response.Redirect ends the response by default, so nothing below runs for anonymous
            // users.
            if (!browse.IsLogin)
                Response.Redirect("/Computer/Login.aspx");

            PageTitle = "@" + browse.cLoginName + " #文档# @" + XConfig.Info.cCompanyName;
            if( XConfig.IsEnglish )
                PageTitle = "@" + browse.cLoginName + " #Documents# @" + XConfig.Info.cCompanyName;

            string sDate = "0";
            if (Request["d"] != null)
                sDate = Request["d"].ToString();

            string sCate = "0";
            if (Request["p"] != null)
                sCate = Request["p"].ToString();

            string sQueryKey = "";
            if (Request["q"] != null)
            {
                sQueryKey = Request["q"].ToString();
                // Any q value leaves this page at once, so sQueryKey stays empty everywhere below.
                Response.Redirect("/Computer/Search.aspx?q=" + XString.UrlEncrypt ( sQueryKey) );
            }

            DateTime dtStart = DateTime.Now;
            DateTime dtEnd = DateTime.Now;
            // The default end of the range is one minute before now.
            DateTime dtEnd2 = dtEnd.AddMinutes(-1);
            // "1" starts at today's midnight, "7" seven days back, and "30" one calendar month
            // back. Any value longer than three characters is parsed as a date, and the range
            // becomes that day's midnight to the next midnight. Other values leave dtStart at the
            // current time.
            if (sDate == "1")
                dtStart = System.DateTime.Parse(dtStart.ToString("yyyy-MM-dd 00:00:00"));
            if (sDate == "7")
                dtStart = dtStart.AddDays(-7);
            if (sDate == "30")
                dtStart = dtStart.AddMonths(-1);
            if (sDate.Length > 3)
            {
                // DateTime.Parse throws on a value that is not a date, and Page_Error then reports
                // it.
                dtStart = DateTime.Parse(sDate + " 00:00:00");
                dtEnd2 = dtStart.AddDays(1);
            }

            StringBuilder sbSelect = new StringBuilder();
            sbSelect.AppendLine("<div id=\"file_search_pad\" style=\"display:;\">");

            sbSelect.AppendLine("<div style=\"float:left;width:60px;height:22px;border-right:solid 1px #AAAAAA;margin-right:20px;\">" + Z.C("时间") + "&nbsp;:&nbsp;</div>");
            sbSelect.AppendLine("<div class=\"radio" + (sDate == "0" ? "1" : "2") + "\" id=\"m1_radio\" name=\"m1_radio\" value=\"0\">" + Z.C("不限") + "</div>  ");
            sbSelect.AppendLine("<div class=\"radio" + (sDate == "1" ? "1" : "2") + "\" id=\"m1_radio\" name=\"m1_radio\" value=\"1\">" + Z.C("今天") + "</div>  ");
            sbSelect.AppendLine("<div class=\"radio" + (sDate == "7" ? "1" : "2") + "\" id=\"m1_radio\" name=\"m1_radio\" value=\"7\">" + Z.C("本周") + "</div>  ");
            sbSelect.AppendLine("<div class=\"radio" + (sDate == "30" ? "1" : "2") + "\" id=\"m1_radio\" name=\"m1_radio\" value=\"30\">" + Z.C("本月") + "</div>  ");
            sbSelect.AppendLine("<div style=\"float:left;width:280px;height:22px;\">");
            // A custom date is shown back as typed (HTML-encoded); otherwise the field shows
            // today's date in Common.F4 format.
            if (sDate.Length > 3)
                sbSelect.AppendLine("" + Z.C("或指定日期") + "&nbsp;:&nbsp;<input type=\"text\" id=\"m3\" name=\"m3\" size=\"14\" readonly class=\"normal_text\" style=\"font-size:12px;padding:1px;\" value=\"" + HttpUtility.HtmlEncode(sDate) + "\" onclick=\"GDate(this);\">");
            else
                sbSelect.AppendLine("" + Z.C("或指定日期") + "&nbsp;:&nbsp;<input type=\"text\" id=\"m3\" name=\"m3\" size=\"14\" readonly class=\"normal_text\" style=\"font-size:12px;padding:1px;\" value=\"" + DateTime.Now.ToString(Common.F4) + "\" onclick=\"GDate(this);\">");
            sbSelect.AppendLine("</div>");
            // The hidden m1 holds the current time filter, and the matching radio div is marked
            // radio1; the radios share one id and are told apart by value.
            sbSelect.AppendLine("<input type=\"hidden\" id=\"m1\" name=\"m1\" value=\"" + HttpUtility.HtmlEncode(sDate) + "\">");

            sbSelect.AppendLine("<div style=\"clear:both;height:10px;font-size:1px;line-height:0px;\"></div>");
            sbSelect.AppendLine("<div style=\"float:left;width:60px;height:22px;border-right:solid 1px #AAAAAA;margin-right:20px;\">" + Z.C("用途") + "&nbsp;:&nbsp;</div>");
            sbSelect.AppendLine("<div class=\"radio" + (sCate == "0" ? "1" : "2") + "\" id=\"m2_radio\" name=\"m2_radio\" value=\"0\">" + Z.C("不限") + "</div>  ");

            // The public-documents option appears only when XFocus.MyFocus returns a non-empty
            // string for the user.
            string sFocus = XFocus.MyFocus(browse.id);
            if (sFocus.Length > 0)
                sbSelect.AppendLine("<div class=\"radio" + (sCate == "1" ? "1" : "2") + "\" id=\"m2_radio\" name=\"m2_radio\" value=\"1\">" + Z.C ( "公共文档") + "</div>  ");

            // The project-documents option is offered only for release 2012 and only when the user
            // belongs to at least one project.
            if (XConfig.GetRelease == 2012)
            {
                string sProject = XJoiners.ProjectsOf(browse.id);
                if (sProject.Length > 0)
                    sbSelect.AppendLine("<div class=\"radio" + (sCate == "2" ? "1" : "2") + "\" id=\"m2_radio\" name=\"m2_radio\" value=\"2\">" + Z.C ( "项目文档") + "</div>  ");
            }

            sbSelect.AppendLine("<div class=\"radio" + (sCate == "3" ? "1" : "2") + "\" id=\"m2_radio\" name=\"m2_radio\" value=\"3\">" + Z.C ( "个人文档") + "</div>  ");
            // As with m1, hidden m2 carries the category, encoded because it comes straight from
            // the query string.
            sbSelect.AppendLine("<input type=\"hidden\" id=\"m2\" name=\"m2\" value=\"" + HttpUtility.HtmlEncode(sCate) + "\">");

            sbSelect.AppendLine("<div style=\"clear:both;height:10px;font-size:1px;line-height:0px;\"></div>"); 
            sbSelect.Append("<div style=\"float:left;width:60px;height:22px;border-right:solid 1px #AAAAAA;margin-right:20px;\">" + Z.C ( "搜索") + "&nbsp;:&nbsp;</div>");
            sbSelect.Append("<div style=\"float:left;width:215px;height:22px;\">");
            sbSelect.Append("<input type=\"text\" id=\"m4\" name=\"m4\" class=\"normal_text\" style=\"width:205px;padding-top:2px;padding-bottom:2px;\" value=\"" + HttpUtility.HtmlEncode(sQueryKey) + "\">");
            sbSelect.Append("</div>");
            sbSelect.Append("<div class=\"sbt\" onclick=\"Finish()\"><img src=\"/images/right.gif\"></div>");
            sbSelect.Append("</div>");
            PageSelection = sbSelect.ToString();

            int page = 1;
            if (Request["page"] != null)  
            {
                // Pages outside 1 to 100 fall back to 1; a non-numeric page makes int.Parse throw.
                page = int.Parse(Request["page"].ToString());
                if (page < 1 || page > 100)
                    page = 1;
            }

            int page_size = 30; 
            int PageItems = 0;
            // Paging applies only to the unfiltered gallery, and PageItems is filled by reference
            // from that call.
            if (Request["d"] == null && Request["p"] == null && Request["q"] == null)
            {
                PageBuffer = XDocuments.Gallery(browse.id , browse.id , 
                    page_size , page , ref  PageItems );
            }
            else
            {
                // The search ignores the page number. int.Parse(sCate) throws when p is not
                // numeric.
                PageBuffer = XDocuments.GallerySearch(browse.id ,  browse.id , 
                     dtStart, dtEnd2, int.Parse(sCate), sQueryKey);
            }
            // An empty result is replaced by a language-specific message inside a fixed-size box,
            // so the layout keeps its size.
            if (PageBuffer.Length < 1)
            {
                PageBuffer = "尚无任何图片或文档可浏览...";
                if (XConfig.IsEnglish)
                    PageBuffer = "There no any documents or images for you...";

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<div class=\"blog_sz\" style=\"width:950px;height:486px;padding:0px;margin-bottom:1px;\">");
                sb.AppendLine("<div style=\"width:506px;height:260px;padding-left:172px;padding-top:40px;line-height:22px;\">");
                sb.AppendLine( PageBuffer );
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");

                PageBuffer = sb.ToString();
            }
        } 

        /// <summary>
        /// Any unhandled page exception is rendered as Common.Error of its message, and the error
        /// is cleared so the default error page does not appear.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception objErr = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(objErr.Message));
            Server.ClearError();
        }
    }
}
