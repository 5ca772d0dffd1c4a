/*
 * Runs a full-text search over posts and their attachments for the desktop site and builds the
 * search form, page title and results. Search words come from "words", or from the encrypted "q"
 * value used in paging links, which wins when both are present; the style comes from "searchStyle"
 * or "t". The form HTML is stored in PageForm, then the same builder is cleared and reused for the
 * result list that XBlogs.List builds from the IDs XLucene.Search returns. When there are no
 * words, or the list is empty, a help text fills PageBuffer instead. Page_Error writes any
 * unhandled exception's message and clears it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.IO.Compression;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
   public class _Computer_Search : System.Web.UI.Page
      {
      public string PageTitle = "";	      // 页面标题
      public string PageForm = "";	      // 表单区域
      public string PageBuffer = "";	   // 记录列表

      //===================================================
      // 加载处理
      //===================================================
      protected void Page_Load(object sender, EventArgs e)
         {
         //...............................................
         // 检查登录
         UserInfo browse = Users.Browse;
         // Redirect ends the request, so searching runs only for logged-in users.
         if (!browse.IsLogin)
            {
            Response.Redirect("/Computer/Login.aspx");
            }

         //...............................................
         // 获取接收参数
         string searchWords = "";
         
                        // Read before "q", so a "q" value replaces it; "q" holds the words in the
                        // encrypted form that paging links carry.
                        if (Request["words"]!=null) {searchWords=Request["words"].ToString().Trim();}
         if (Request["q"]!=null) { searchWords = XString.UrlDecrypt(Request["q"].ToString().Trim()); }

         int searchStyle = 0;
         // The "t" value is read second and wins; a non-numeric value in either makes int.Parse
         // throw.
         if (Request["searchStyle"]!=null) {searchStyle=int.Parse(Request["searchStyle"].ToString().Trim());}
         if (Request["t"] != null) { searchStyle = int.Parse(Request["t"].ToString().Trim()); }
         
         string s = "";
         // Lowercased, so both "d" and "D" select date order below.
         if (Request["s"]!=null) { s = Request["s"].ToString().ToLower(); }

         //...............................................
         //Lucene搜索：搜索表单
         StringBuilder sbForm=new StringBuilder();

         sbForm.AppendLine("<form id=\"frmSearch\" name=\"frmSearch\" action=\"Search.aspx\" method=\"post\">");
         sbForm.AppendLine("<table>");

         sbForm.AppendLine("<tr>");
         sbForm.AppendLine("<td></td>");
         sbForm.AppendLine("<td colspan=\"2\"><a href=\"javascript:void(0)\" onclick=\"ShowPad(0)\">" + Z.C("点击搜索同事") + "...</a></td>");
         sbForm.AppendLine("</tr>");

         sbForm.AppendLine("<tr>");
         sbForm.AppendLine("<td align=\"right\" style=\"width:100px;\">" + Z.C("搜索信息.文档") + "&nbsp;:&nbsp;</td>");
         // maxlength limits only what is typed; double and single quotes become entities so the
         // words stay inside the value attribute.
         sbForm.AppendLine("<td><input type=\"text\" class=\"normal_text\" id=\"words\" name=\"words\" size=\"50\" maxlength=\"32\" value=\"" + searchWords.Replace("\"", "&#34;").Replace("'", "&#39;") + "\"></td>");
         sbForm.AppendLine("<td><div class=\"sbt\" onclick=\"document.frmSearch.submit();return true;\"><img src=\"/images/right.gif\"></div></td>");
         sbForm.AppendLine("</tr>");

         sbForm.AppendLine("<tr>");
         sbForm.AppendLine("<td></td>");
         sbForm.AppendLine("<td colspan=\"2\" style=\"padding-left:5px;\">");
         // The selected choice gets class radio1 and the others radio2; the hidden searchStyle
         // field carries the value that is actually posted (0 all, 1 posts only, 2 attachments
         // only).
         sbForm.AppendLine("<div class=\"radio" + ((searchStyle == 0) ? "1" : "2") + "\" id=\"searchStyle_radio\" name=\"searchStyle_radio\" value=\"0\">全部</div>");
         sbForm.AppendLine("<div class=\"radio" + ((searchStyle == 1) ? "1" : "2") + "\" id=\"searchStyle_radio\" name=\"searchStyle_radio\" value=\"1\">仅微博</div>");
         sbForm.AppendLine("<div class=\"radio" + ((searchStyle == 2) ? "1" : "2") + "\" id=\"searchStyle_radio\" name=\"searchStyle_radio\" value=\"2\">仅附件</div>");
         sbForm.AppendLine("<input type=\"hidden\" id=\"searchStyle\" name=\"searchStyle\" checked value=\"" + searchStyle + "\">");
         sbForm.AppendLine("</td>");
         sbForm.AppendLine("</tr>");

         sbForm.AppendLine("</table>");
         sbForm.AppendLine("</form>");

         this.PageForm = sbForm.ToString();
         // The builder is emptied so it can be reused for the result list.
         sbForm.Remove(0, sbForm.Length);
         
         //...............................................
         string sDiskSearchWords=searchWords;
         // Words are HTML-encoded and wrapped for the title, e.g. report becomes #report#; empty
         // words leave the title part empty.
         if (sDiskSearchWords.Length>0) { sDiskSearchWords="#" + HttpUtility.HtmlEncode(sDiskSearchWords) + "#"; }

         if (XConfig.IsChinese)
            {
            this.PageTitle = "#搜索# " + sDiskSearchWords + " @" + XConfig.Info.cCompanyName;
            }
         if (XConfig.IsEnglish)
            {
            this.PageTitle = "#Search# " + sDiskSearchWords + " @" + XConfig.Info.cCompanyName;
            }

         //...............................................
         // Lucene搜索：显示搜索结果
         if (searchWords.Length > 0)
            {
            // 执行搜索
            List<ResultInfo> rSearch = XLucene.Search(browse.id, searchWords.ToLower(), searchStyle);

            // 按日期降序排序
            if (s == "d") { rSearch.Sort((a, b) => Comparer<DateTime>.Default.Compare(b.Create, a.Create)); }

            // 没搜索到结果
            if (rSearch.Count == 0)
               {
               // No hits: a Chinese message by default, replaced in English mode, then passed
               // through Common.SpaceBlog; the early return also skips the help text below.
               this.PageBuffer = "没有搜索到结果！请修改搜索词...";
               if (XConfig.IsEnglish)
                  {
                  this.PageBuffer = "There no search result. Please check your words...";
                  }
               
               this.PageBuffer = Common.SpaceBlog(this.PageBuffer);
               return;
               }

            // 检查分页参数
            int pageSize = 60;
            // Out-of-range pages fall back to 1, e.g. page=150 gives 1; a non-numeric page throws.
            int pageIndex = 1;
            if (Request["page"] != null)
               {
               pageIndex = int.Parse(Request["page"].ToString());
               if (pageIndex < 1 || pageIndex > 100)
                  {
                  pageIndex = 1;
                  }
               }

            // 有搜索结果，提取ＩＤ，参考：微博列表（关注的微博列表）
            int recordCount = 0;

            // Result indexes are joined with commas, and non-zero file numbers are bracketed and
            // concatenated, e.g. files 5 and 9 give "[5][9]".
            StringBuilder sbIndex=new StringBuilder();
            StringBuilder sbFile = new StringBuilder();
            foreach (ResultInfo result in rSearch)
               {
               sbIndex.Append(result.Index + ",");
               if (result.File != 0) { sbFile.Append("[" + result.File + "]"); }
               recordCount++;
               }
                  

            // 读取微博
            if (recordCount > 0)
               {
               //--------------main query ------------------
               StringBuilder sbQuery = new StringBuilder();
               // Limits the list to the matched IDs and to posts created before the current time
               // formatted with Common.F1.
               sbQuery.Append("WHERE ID IN(" + XString.UnTail(sbIndex.ToString()) + ") AND (DCREATE<'" + DateTime.Now.ToString(Common.F1) + "')");

               //--------------main list -------------------
               {
               int recCount = 0;
               // The paging link base carries the encrypted words as "q", which is why "q" is read
               // at the top; the words and file list are passed along with the query.
               sbForm.Append(
                  XBlogs.List(0//退回：仅微博发帖人可以退回到草稿
                  , 0//删除：退回后的微博，自动进入删除区，
                  , 0//是否置顶微博
                  , browse.id//登录用户的编号，如果大于１，表示查询该用户编号的微博
                  , pageIndex//当前页面索引编号
                  , pageSize//每页记录数，如果没有该值，则用登录用户预定的微博质量参数计算
                  , sbQuery.ToString()
                  , ""
                  , "/Computer/Search.aspx?q=" + XString.UrlEncrypt(searchWords)
                  , searchWords
                  , sbFile.ToString()
                  , out recCount)
                  );
               }
               }

            //--------------
            this.PageBuffer=sbForm.ToString();
            }

         //...............................................
         // 搜索引导
         if (this.PageBuffer.Length < 1)
            {
            // Reached when no words were given or the result list produced no HTML.
            StringBuilder sbLine=new StringBuilder();
            sbLine.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:1px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
            sbLine.AppendLine("<div style=\"width:640px;height:260px;padding-left:30px;padding-top:30px;line-height:25px;\">");
            if (XConfig.IsChinese)
               {
               sbLine.AppendLine("这里实现您有权阅读的“微博”及其“附件”(OFFICE文档)内容的智能化、高速的全文搜索。<br>");
               sbLine.AppendLine("<br>");
               sbLine.AppendLine("★学习GOOGLE/BAIDU搜索语法可帮助您极大地提高搜索效率★<br>");
               sbLine.AppendLine("<b>* 从简单的字词入手</b>：无论您要查找什么，我们的宗旨都是“尽量简单”，即从输入基本的名称或字词开始。<br>");
               sbLine.AppendLine("<b>* 包括或忽略您搜索查询中的字词和字符</b>：如果某个词对您的搜索十分重要，那么您可以在其前后分别加上双引号，即“???”。您还可以使用减号 (-) 来指定不希望结果中包含的特定字词，例如食谱中的某些原料。比如:火锅食谱 - 香菜<br>");
               sbLine.AppendLine("<b>* 使用适合微博搜索的字词</b>：搜索引擎的工作原理是将您输入的字词与网络上的网页内容进行匹配。因此，为了获得最佳结果，请使用最有可能出现在网页上的字词。<br>");
               sbLine.AppendLine("<b>* 字词越少，结果越多</b>：一两个简单的搜索字词通常可让您获得最全面的搜索结果。请先用简短的字词开始搜索，然后添加其他字词来优化搜索结果。<br>");
               sbLine.AppendLine("<b>* 使用描述性字词</b>：字词越独特，您越有可能获得相关程度较高的结果。因此，[名人铃声] 的搜索效果可能要优于 [名人声音]。不过请注意，如果您输入的搜索字词并不常用，那么即使它的意思正确，也可能与您所需的网页不匹配。<br>");
               }
            if (XConfig.IsEnglish)
               {
               sbLine.AppendLine("&bull; Here you can search blogs and their attachments(files...)<br>");
               sbLine.AppendLine("&bull; You can also search colleagues(family).<br>");
               }
            sbLine.AppendLine("</div>");
            sbLine.AppendLine("</div>");

            this.PageBuffer=sbLine.ToString();
            }
         } // end void
      //===================================================
      // 错误处理
      //===================================================
      protected void Page_Error(object sender,EventArgs e)
         {
         // GetBaseException gives the innermost exception, so its message rather than a wrapper's
         // is shown.
         Exception error=Server.GetLastError().GetBaseException();
         Response.Write(Common.Error(error.Message));
         // Clearing the error keeps the written message in place of the default error page.
         Server.ClearError();//清除错误消息
         }
      } // class _Computer_Search.aspx end
   } // ns
