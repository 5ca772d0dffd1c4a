/*
 * Prepares the desktop page for posting public company notes. Page_Load sets a title for the
 * configured language, requires login and resets the visitor's pending attachment writer. It then
 * builds the post form, whose attachment counter shows writer.files.Count, and stores it in
 * PageNavigate. The post list itself is not built here; only the page size and page index are
 * emitted as script variables in PageScript. Page_Error writes any unhandled exception's message
 * through Common.Error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
   public class _Computer_Company : System.Web.UI.Page
      {
      /// <summary>
      /// Visitor from Users.Browse; its id selects the attachment writer.
      /// </summary>
      public UserInfo browse = new UserInfo();
      public string PageBuffer = "";	   // 主体记录列表
      public string PageNavigate = "";	// 分页导航
      public string PageScript = "";
      public string PageTitle = "";

      //===================================================
      // 加载处理
      //===================================================
      protected void Page_Load(object sender,EventArgs e)
         {
         // The Chinese title is the default and is replaced when the site runs in English.
         this.PageTitle = "#公共事务 @" + XConfig.Info.cCompanyName;
         if (XConfig.IsEnglish)
            {
            this.PageTitle = "#Notes @" + XConfig.Info.cCompanyName;
            }

         //...............................................
         // 检查登录
         browse = Users.Browse;
         // Redirect ends the request, so only logged-in users reach the attachment and form steps.
         if (!browse.IsLogin)
            {
            Response.Redirect("/Computer/Login.aspx");
            }

         //...............................................
         //当前会员附件：当前会员的未发出微博附件
         BlogWriter writer = Attachments.My(browse.id);
         // Reset runs before the form is built, so the counter below shows the file count after
         // the reset.
         writer.Reset();

         //...............................................
         // 发送微博表单
         StringBuilder sbBlog = new StringBuilder();

         sbBlog.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");

         sbBlog.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
         sbBlog.AppendLine("<tr>");
         sbBlog.Append("<td style=\"padding-top:2px;padding-bottom:1px;\">");
         {
            sbBlog.Append("<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\"></textarea>");
         } 
         sbBlog.Append("</td>");
         sbBlog.AppendLine("</tr>");

         sbBlog.AppendLine("<tr>");
         sbBlog.AppendLine("   <td>");

         sbBlog.AppendLine("      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
         // The attachment button opens ImageOne.aspx in a 636 by 355 floating panel; the
         // echo_img_count span shows the current file count.
         sbBlog.AppendLine("         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" title=\"发布微博附件(文档图片等)\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
         sbBlog.AppendLine("         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">" + writer.files.Count + "</span>");
         sbBlog.AppendLine("         </div>");
         // Hidden fields sent with the post: from is fixed at 0 and idstyle holds the numeric
         // value of BlogStyle.Public.
         sbBlog.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"0\">");
         sbBlog.AppendLine("         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Public + "\">");
         sbBlog.AppendLine("<div style=\"float:left;width:300px;color:#AAAAAA;padding-top:5px;padding-left:10px;\">");
         // The hint text is chosen by language; each check is separate, so both lines are added
         // only if both flags are set.
         if (XConfig.IsChinese)
         {
            sbBlog.AppendLine("这里的微博用于发布企业公告。<a href=\"http://www.melnovan.com/diss/ideal.aspx\" target=\"_blank\">问卷？</a>");
         }
         if (XConfig.IsEnglish)
         {
            sbBlog.AppendLine("Here write blogs as notes.");
         }
         sbBlog.AppendLine("</div>");
         sbBlog.AppendLine("      </div>");

         // The submit button posts the form to Company.aspx through MagicSubmit.
         sbBlog.AppendLine("      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, 'Company.aspx')\"><img src=\"/images/right.gif\"></div>");
         sbBlog.AppendLine("   </td>");
         sbBlog.AppendLine("</tr>");
         sbBlog.AppendLine("</table>");

         sbBlog.AppendLine("</div>");

         this.PageNavigate = sbBlog.ToString();

         //...............................................
         //分页显示微博
         int pageSize = 20;
         int pageIndex = 1;
         if (Request["page"] != null)
            {
            pageIndex = int.Parse(Request["page"].ToString());
            if (pageIndex < 1 || pageIndex > 100)
               {
               pageIndex = 1;
               }
            }

         // 微博列表
         StringBuilder sbScript = new StringBuilder();
         // Emits plain script assignments, e.g. "var page_size = 20;" and "var page_index = 3;"
         // for page=3.
         sbScript.AppendLine("var page_size = " + pageSize + ";");
         sbScript.AppendLine("var page_index = " + pageIndex + ";");

         this.PageScript = sbScript.ToString();
         }
      //===================================================
      // 错误处理
      //===================================================
      protected void Page_Error(object sender,EventArgs e)
         {
         // GetBaseException gives the innermost exception, whose message is written to the
         // response.
         Exception error=Server.GetLastError().GetBaseException();
         Response.Write(Common.Error(error.Message));
         // Clearing the error keeps the written message in place of the default error page.
         Server.ClearError();//清除错误消息
         }
      } // class
   } // ns
