/*
 * Answers a title search with an HTML fragment listing each project in XProjects.TreeNodes whose
 * title contains the "words" value. String.Contains is ordinal and case-sensitive. Each match
 * shows its highlighted title, its start and end dates and a status word, and it is a link only
 * when XJoiners.Find reports the user for that project.
 */
using System;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_ProjectSearch : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            // Anonymous visitors and empty search words get no output at all, not even the wrapper
            // div.
            if (!browse.IsLogin) return;


            Response.ContentType = "text/html;charset=UTF-8";
            string search = "";
            if (Request["words"] != null)
            {
                search = Request["words"].ToString();
            }
            if (search.Length < 1) return;

            StringBuilder buf = new StringBuilder();
            buf.AppendLine("<div style=\"clear:both;font-size:14px;line-height:25px;border:solid 1px #EEEEEE;border-top:solid 0px #EEEEEE;padding:20px;margin-bottom:20px;\">");
            foreach (var prj in XProjects.TreeNodes)
            {
                if (prj.cTitle.Contains(search))
                {
                    // Both title and search text are encoded with Common.Html before the
                    // replacement, so the highlight matches the encoded title.
                    string dispTitle = Common.Html(prj.cTitle).Replace(Common.Html(search), "<font class=\"r12\">" + Common.Html(search) + "</font>");

                    if (XJoiners.Find(prj.id, browse.id))
                    {
                        buf.Append("&bull; <a href=\"" + UrlHelper.ProjectUrl(prj.id) + "\" style=\"font-size:16px;\">" + dispTitle + "</a>");
                    }
                    else
                    {
                        buf.Append("&bull; " + dispTitle + "");
                    }
                    buf.Append(" (" + prj.dStart.ToString(Common.F4) + " ~ " + prj.dEnd.ToString(Common.F4) + ") ");

                    // Start and end are checked separately against the current time. When both
                    // languages are enabled, both status words are appended.
                    if (XConfig.IsChinese)
                    {
                        if (prj.dStart > DateTime.Now) buf.Append("未开始");
                        if (prj.dEnd < DateTime.Now) buf.Append("已结束");
                    }
                    if (XConfig.IsEnglish)
                    {
                        if(prj.dStart > DateTime.Now) buf.Append("Not start");
                        if (prj.dEnd < DateTime.Now) buf.Append("Finished");
                    }

                    buf.Append("<br>");
                }
            }
            buf.AppendLine("</div>");

            Response.Write(buf.ToString());
        }
    }
}
