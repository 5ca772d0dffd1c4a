/*
 * Prepares the Personal page for a logged-in user. It sets a localized title, builds a writer
 * panel for posting private blogs, and emits a short script holding the paging values. Page_Load
 * fills the public string fields, which the page markup reads. No blog entries are loaded here;
 * only `page_size` and `page_index` are handed to the client script. Page_Error catches any
 * unhandled exception raised during the request and writes an error message in place of the page.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_Personal : System.Web.UI.Page
    {
        /// <summary>
        /// Set from Users.Browse in Page_Load and left public for the page markup.
        /// </summary>
        public UserInfo browse = new UserInfo();

        /// <summary>
        /// 页面标题
        /// </summary>
        public String PageTitle = "";

        /// <summary>
        /// 页面主体Echo
        /// </summary>
        public String PageBuffer = "";

        /// <summary>
        /// 写微博界面
        /// </summary>
        public string PageNavigate = "";

        /// <summary>
        /// 页面脚本
        /// </summary>
        public string PageScript = "";

        /// <summary>
        /// 输出页面
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The Chinese title is the default and is replaced only when the English flag is set,
            // so a config with neither flag still gets a title.
            PageTitle = "#我的私事 @" + XConfig.Info.cCompanyName;
            if (XConfig.IsEnglish)
            {
                PageTitle = "#Private @" + XConfig.Info.cCompanyName;
            }

            browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // Redirect ends the request, so the writer and paging code below run only for
                // logged-in users.
                Response.Redirect("/Computer/Login.aspx");
            }

            //写微博界面
            BlogWriter writer = Attachments.My(browse.id);
            // The attachment icon further down shows writer.files.Count as it stands after this
            // Reset call.
            writer.Reset();
            StringBuilder writerbuilder = new StringBuilder();
            writerbuilder.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");
            writerbuilder.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
            writerbuilder.AppendLine("<tr>");
            writerbuilder.Append("<td style=\"padding-top:2px;padding-bottom:1px;\">");
            writerbuilder.Append("<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\"></textarea>");
            writerbuilder.Append("</td>");
            writerbuilder.AppendLine("</tr>");
            writerbuilder.AppendLine("<tr>");
            writerbuilder.AppendLine("   <td>");
            writerbuilder.AppendLine("      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
            writerbuilder.AppendLine("         <div id=\"writer_down_1\" class=\"tim_out\" style=\"width:7px;\" title=\"设置预约时间\" onclick=\"LoopDown();\"></div>");
            writerbuilder.AppendLine("         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" title=\"发布微博附件(文档图片等)\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
            writerbuilder.AppendLine("         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">" + writer.files.Count + "</span>");
            writerbuilder.AppendLine("         </div>");
            writerbuilder.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"0\">");
            // The hidden idstyle carries BlogStyle.Private as an int, so posts from this writer go
            // out with the private style. The hidden from field is sent as 0.
            writerbuilder.AppendLine("         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Private + "\">");
            writerbuilder.AppendLine("<div style=\"float:left;width:220px;color:#AAAAAA;padding-top:5px;padding-left:10px;\">");
            if (XConfig.IsChinese)
            {
                writerbuilder.AppendLine("这里的微博记录您的私事、约会、心得");
            }
            if (XConfig.IsEnglish)
            {
                writerbuilder.AppendLine("Here write private blogs...");
            }
            writerbuilder.AppendLine("</div>");
            writerbuilder.AppendLine("      </div>");
            writerbuilder.AppendLine("      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, 'Personal.aspx')\"><img src=\"/images/right.gif\"></div>");
            writerbuilder.AppendLine("   </td>");
            writerbuilder.AppendLine("</tr>");
            writerbuilder.AppendLine("</table>");
            writerbuilder.AppendLine("</div>");
            PageNavigate = writerbuilder.ToString();

            //从Request取得Page页码,默认为1
            int PageSize = 20;
            // PageSize is fixed at 20. PageIndex defaults to 1 when no page parameter is sent.
            int PageIndex = 1;
            if (Request["page"] != null)
            {
                // A page outside 1..100 falls back to 1: page=0 and page=150 both become 1, while
                // page=7 stays 7. A non-numeric value makes int.Parse throw, and Page_Error then
                // writes the error message.
                PageIndex = int.Parse(Request["page"].ToString());
                if (PageIndex < 1 || PageIndex > 100) { PageIndex = 1; }
            }

            //组PageScript
            StringBuilder scriptbuilder = new StringBuilder();
            // These become global variables in the page script: page_size = 20, and page_index as
            // clamped above.
            scriptbuilder.AppendLine("var page_size = " + PageSize + ";");
            scriptbuilder.AppendLine("var page_index = " + PageIndex + ";");
            PageScript = scriptbuilder.ToString();
        }

        /// <summary>
        /// 错误处理
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException unwraps to the innermost exception, so the message shown is the
            // root cause. ClearError stops ASP.NET's default error handling from replacing this
            // output.
            Exception ex = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(ex.Message));
            Server.ClearError();
        }
    }
}
