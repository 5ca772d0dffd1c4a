/*
 * Builds the top navigation bar HTML into PageBuffer for desktop browsers, while mobile browsers
 * get only a thin spacer. The menu depends on the language flags and on XConfig.GetRelease: 2012,
 * 2013 and 2014 each add a different set of links after Home. An EasyShare link is appended when
 * iEasyShare is above zero. On the home page, release 2012 also gets a write icon that calls
 * ShowWriter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

namespace ZenroTia.Page
{
    public partial class Components_Header : System.Web.UI.UserControl
    {
        /// <summary>
        /// Header HTML read by the control's markup after Page_Load.
        /// </summary>
        public string PageBuffer = "";
        //
        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder iBuilder = new StringBuilder();            
            // Me.IsMobileBrower picks between the full desktop bar and the small spacer at the
            // end.
            if (!Me.IsMobileBrower())
            {
                iBuilder.AppendLine("<div id=\"gotop\" class=\"header-top\">");
                iBuilder.AppendLine("<center>");
                iBuilder.AppendLine("<div style=\"width:952px;height:60px;\">");
                iBuilder.AppendLine("<div style=\"float:left;width:200px;text-align:left;\">");
                iBuilder.AppendLine("<img src=\"/images/logo/logo.jpg\" height=\"60\" onclick=\"window.location='/';\">");
                iBuilder.AppendLine("</div>");
                iBuilder.AppendLine("<div style=\"float:left;width:750px;text-align:left;line-height:32px;padding-top:13px;\">");

                // 当前栏目
                string iScriptName = Me.ScriptName.ToLower();
                string iHttpFrom = Me.HttpFrom;

                // The Chinese and English blocks are independent ifs. If both flags are true, both
                // menus are written one after the other.
                if (XConfig.IsChinese)
                {
                    iBuilder.AppendLine("<li onclick=\"window.location='/Default.aspx';\">首页</li>");
                    // A release value other than 2012, 2013 or 2014 leaves only Home plus the
                    // optional EasyShare item. For example, Chinese with release 2014 and
                    // iEasyShare 1 yields Home, 媒体库, 私事, 搜索 and 易享.
                    if (XConfig.GetRelease == 2012)
                    {
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/ProjectList.aspx';\">项目</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/DepartmentList.aspx';\">部门</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Company.aspx';\">公告</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Personal.aspx';\">私事</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Gallery.aspx';\">文档</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Search.aspx';\">搜索</li>");
                    }

                    if (XConfig.GetRelease == 2013)
                    {
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Company.aspx';\">公告</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Personal.aspx';\">私事</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Gallery.aspx';\">文档</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Search.aspx';\">搜索</li>");
                    }

                    if (XConfig.GetRelease == 2014)
                    {
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Gallery.aspx';\">媒体库</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Personal.aspx';\">私事</li>");
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Search.aspx';\">搜索</li>");
                    }

                    if (XConfig.Info.iEasyShare > 0)
                    {
                        iBuilder.AppendLine("<li onclick=\"window.location='/Computer/Browse.aspx';\">易享&trade;</li>");
                    }
                }

                // English items set font-size:14px inline, and release 2012 orders them
                // differently from the Chinese menu, with Company and Personal last.
                if (XConfig.IsEnglish)
                {
                    iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/';\">Home</li>");
                    if (XConfig.GetRelease == 2012)
                    {
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/ProjectList.aspx';\">Project</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/DepartmentList.aspx';\">Department</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Gallery.aspx';\">Document</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Search.aspx';\">Search</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Company.aspx';\">Company</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Personal.aspx';\">Personal</li>");
                    }
                    if (XConfig.GetRelease == 2013)
                    {
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Company.aspx';\">Company</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Personal.aspx';\">Personal</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Gallery.aspx';\">Document</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Search.aspx';\">Search</li>");
                    }
                    if (XConfig.GetRelease == 2014)
                    {
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Gallery.aspx';\">MediaCenter</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Personal.aspx';\">Personal</li>");
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Search.aspx';\">Search</li>");
                    }

                    if (XConfig.Info.iEasyShare > 0)
                    {
                        iBuilder.AppendLine("<li style=\"font-size:14px;\" onclick=\"window.location='/Computer/Browse.aspx';\">EasyShare&trade;</li>");
                    }
                }

                // The script name was lowercased, so "/Computer/Default.aspx" matches
                // "/default.aspx". A bare folder path such as "/" matches through EndsWith.
                if (iScriptName.Contains("/default.aspx") || iScriptName.EndsWith("/"))
                {
                    if (XConfig.GetRelease == 2012)
                    {
                        // The write icon appears only on the home page and only for release 2012.
                        iBuilder.AppendLine("<li><img src=\"/Images/Logo/4.gif\" onclick=\"ShowWriter()\" title=\"点击发布微博\"></li>");
                    }
                }

                iBuilder.AppendLine("</div>");
                iBuilder.AppendLine("</div>");
                iBuilder.AppendLine("</center>");
                iBuilder.AppendLine("</div>");
                // A clear:both spacer the same 952 by 60 size as the header follows it, holding
                // room for the bar in the page flow.
                iBuilder.Append("<div style=\"clear:both;width:952px;height:60px;\"></div>");
            }
            else
            {
                // Mobile browsers get only a 3px clearing spacer and no menu.
                iBuilder.Append("<div style=\"clear:both;height:3px;line-height:0px;font-size:1px;\"></div>");
            }

            PageBuffer = iBuilder.ToString();
        }
    }
}
