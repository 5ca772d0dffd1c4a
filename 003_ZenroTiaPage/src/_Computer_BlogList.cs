/*
 * Builds the blog-list page for a logged-in viewer, showing either their own posts or another
 * user's. Page_Load first works out the viewer (browse) and the list owner (the "id" query value,
 * or the viewer). It then fills four public strings in order: PageTitle; PageNavigate, which holds
 * a post-writing panel only on the viewer's own list; PageBuffer, filled by XBlogs.List with a
 * WHERE clause that depends on who is looking; and PageScript, which holds paging variables.
 * Page_Error writes any exception that escapes as an error message instead of the default error
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    /// <summary>
    /// Code-behind page whose public string fields are filled by Page_Load and read by the page
    /// markup.
    /// </summary>
    public class _Computer_BlogList : System.Web.UI.Page
    {
        /// <summary>
        /// Blog list HTML from XBlogs.List, or the "no blogs" placeholder when page 1 comes back
        /// empty.
        /// </summary>
        public string PageBuffer  = "";

        /// <summary>
        /// Writer panel HTML; stays empty when the viewer is looking at another user's list.
        /// </summary>
        public string PageNavigate = "";

        /// <summary>
        /// Client script that passes page size, page index and the owner id to the browser.
        /// </summary>
        public string PageScript = "";

        public string PageTitle = "";

        #region 检查验证::Page_Load(object sender, EventArgs e)
        /// <summary>
        /// Resolves viewer and owner, then builds title, writer panel, blog list and script in that
        /// order, because later steps depend on both ids.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo _Browse = Users.Browse;
            if (!_Browse.IsLogin)
            {
                // The one-argument Response.Redirect ends the response, so the rest of this method
                // does not run for anonymous visitors.
                Response.Redirect("/Computer/Login.aspx");
            }
            UserInfo _Onwer = _Browse;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric id, and that exception reaches Page_Error.
                int _idOwner = int.Parse(Request["id"].ToString());
                _Onwer = Users.Find(_idOwner);
            }
            else
            {
                _Onwer = _Browse;
            }
            // Rejects ids that IndexHelper does not accept as users; the message, including its
            // <br>, is what Page_Error writes out.
            if (IndexHelper.IsUser(_Onwer.id) == false)
            {
                throw (new Exception("错误的用户ID!<br>Error user id!"));
            }
            //标题。。。。。。。。。。。................
            PageTitle = "@" + _Onwer.cLoginName + "的博客列表 @" + XConfig.Info.cCompanyName;
            // The English title replaces the Chinese one, so the Chinese text only remains when
            // IsEnglish is false.
            if (XConfig.IsEnglish)
            {
                PageTitle = "@" + _Onwer.cLoginName + "'s blogs @" + XConfig.Info.cCompanyName;
            }
            //菜单。。。。。。。。。。。。。............
            StringBuilder r = new StringBuilder();
            //写微博相关。。。。。。。。。。。。。
            BlogWriter _BlogTemp = Attachments.My(_Browse.id);
            // The viewer's attachment writer is reset before files.Count is read for the image
            // counter below.
            _BlogTemp.Reset();
            // The writer panel is built only when the viewer owns the list; otherwise r stays
            // empty.
            if (_Browse.id == _Onwer.id)
            {
                r.AppendLine("<div id=\"blog_writer\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");
                r.AppendLine("<table id=\"tab2\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
                r.Append("<tr>");
                r.Append("<td style=\"padding-top:2px;padding-bottom:1px;\">");
                if (_Browse.id == _Onwer.id)
                {
                    r.Append("<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\" autocomplete=\"off\"></textarea>");
                }
                else
                {
                    r.Append("<textarea id=\"cContent\" name=\"cContent\" cols=\"78\" rows=\"3\" class=\"say_text\" autocomplete=\"off\">@" + HttpUtility.HtmlEncode(_Onwer.cLoginName) + " </textarea>");
                }
                r.Append("</td>");
                r.AppendLine("</tr>");
                r.AppendLine("<tr>");
                r.AppendLine("   <td>");
                r.AppendLine("      <div id=\"icon_pad\" style=\"float:left;width:500px;height:22px;\">");
                if (_Browse.id == _Onwer.id)
                {
                    r.AppendLine("         <div id=\"writer_down_2\" class=\"say_out\" style=\"width:7px;\" onclick=\"DropAjax($('#icon_pad')[0],this,636,185,'/Utility/SayTo.aspx','ajax','middle')\"></div>");
                }
                r.AppendLine("         <div id=\"writer_down_3\" class=\"sub_out\" style=\"width:7px;\" onclick=\"DropAjax($('#icon_pad')[0],this,636,185,'/Utility/HuaTi.aspx','ajax','middle')\"></div>");
                r.AppendLine("         <div id=\"writer_down_4\" class=\"atc_out\" style=\"width:22px;\" onclick=\"DropFloat($('#icon_pad')[0],this,636,355,'/Computer/Include/ImageOne.aspx','','middle')\"> ");
                // Shows how many files the viewer's BlogWriter holds after the Reset above.
                r.AppendLine("         <span id=\"echo_img_count\" style=\"font-size:8px;color:#0000FF;\">" + _BlogTemp.files.Count + "</span>");
                r.AppendLine("         </div>");
                r.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"0\">");
                // Posts from this panel are sent with the Weibo style, written as its integer
                // value.
                r.AppendLine("         <input type=\"hidden\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Weibo + "\">");
                r.AppendLine("<div style=\"float:left;width:200px;color:#AAAAAA;padding-top:5px;padding-left:10px;\">");
                if (XConfig.IsChinese)
                {
                    r.AppendLine("这里发布显示于广场的微博。");
                }
                if (XConfig.IsEnglish)
                {
                    r.AppendLine("Here write public blogs.");
                }
                r.AppendLine("</div>");
                r.AppendLine("      </div>");
                // MagicSubmit posts the form fields cContent, from and idstyle back to
                // BlogList.aspx.
                r.AppendLine("      <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"MagicSubmit(this, 'BlogList.aspx')\"><img src=\"/images/right.gif\"></div>");
                r.AppendLine("   </td>");
                r.AppendLine("</tr>");
                r.AppendLine("</table>");
                r.AppendLine("</div>");
            }
            PageNavigate = r.ToString();

            //微博。。。。。。。。。。。。..........
            int _NumberPerPage = 20;
            int _PageNumber = 1;
            if (Request["page"] != null)
            {
                _PageNumber = int.Parse(Request["page"].ToString());
                // Any page outside 1..100 falls back to 1, so page=0 and page=101 both show the
                // first page.
                if (_PageNumber < 1 || _PageNumber > 100)
                {
                    _PageNumber = 1;
                }
            }
            // Example: owner 9 viewed by 7 gives "WHERE IDUSER=9 AND (IDSTYLE=w OR IDSTYLE=p OR
            // (IDSTYLE=pr AND (IDPROJECT IN (list))))  AND  (DCREATE<'...') ", while the owner
            // viewing their own list gets only "IDUSER=9" plus the date bound.
            StringBuilder _SQLText = new StringBuilder();
            _SQLText.Append("WHERE ");
            if (_Onwer.id == _Browse.id)
            {
                _SQLText.Append("IDUSER=" + _Browse.id + " ");
            }
            else
            {
                string _idProects = "";
                // The project clause is added only when GetRelease is 2012; otherwise _idProects
                // stays empty and the Length check below skips it.
                if (XConfig.GetRelease == 2012)
                {
                    _idProects = XJoiners.ProjectsOf(_Browse.id);
                }
                _SQLText.Append("IDUSER=" + _Onwer.id + " AND ");
                _SQLText.Append("(");
                _SQLText.Append("IDSTYLE=" + (int)BlogStyle.Weibo + " OR " + "IDSTYLE=" + (int)BlogStyle.Public + " ");
                
                if (_idProects.Length > 0)
                {
                    _SQLText.Append("OR ");
                    _SQLText.Append("(IDSTYLE=" + (int)BlogStyle.Project + " AND ");
                    _SQLText.Append("(IDPROJECT IN (" + _idProects + "))");
                    _SQLText.Append(")");
                }
                _SQLText.Append(") ");
            }
            _SQLText.Append(" AND ");
            // Only posts created before now plus five seconds, formatted with Common.F1, are
            // listed.
            _SQLText.Append(" (DCREATE<'" + (DateTime.Now.AddSeconds(5)).ToString(Common.F1) + "') ");

            int _RecordCount = 0;
            string _OtherUrl = "/Computer/BlogList.aspx";
            // Paging links for another user's list carry ?id=owner so that moving to another page
            // keeps the same owner.
            if (_Onwer.id != _Browse.id)
            {
                _OtherUrl = _OtherUrl + "?id=" + _Onwer.id;
            }
            // The list is filtered by the WHERE clause above and limited to 20 rows per page; the
            // total record count comes back in _RecordCount.
            PageBuffer = XBlogs.List(
                0,                      //int pIndex,
                0,                      //int pProject,
                _Onwer.id,              //int pOwner,
                _Browse.id,             //int pBrowse,
                _PageNumber,            //int pPageIndex,
                _NumberPerPage,         //int pPageSize,
                _SQLText.ToString(),    //string pWhereString,
                "",                     //string pSearchName,
                _OtherUrl,              //string pOtherUrl,
                "",                     //string pHrefStyle,
                "",                     //string pTagStyle,
                out _RecordCount);      //out int pRecordCount
            //当获取微博为空时显示。。。。。。................................
            if (PageBuffer.Length < 1 && _PageNumber <= 1)
            {
                // The placeholder is used only on page 1, so an empty later page leaves PageBuffer
                // empty.
                StringBuilder _String = new StringBuilder();
                _String.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                _String.AppendLine("<div style=\"width:306px;height:260px;padding-left:172px;padding-top:40px;\">");
                if (XConfig.IsChinese)
                {
                    if (_Onwer.id == _Browse.id)
                    {
                        _String.AppendLine("&bull; 您还没有发布任何微博哦，加油！<br>");
                        _String.AppendLine("&bull; 发布与浏览微博信息（公开）；<br>");
                        _String.AppendLine("&bull; 浏览到您发布的最新微博；<br>");
                    }
                    else
                    {
                        _String.AppendLine("&bull; TA还没有发布任何微博哦；<br>");
                        _String.AppendLine("&bull; 发布与浏览微博信息（公开）；<br>");
                        _String.AppendLine("&bull; 浏览到TA发布的最新微博；<br>");
                    }
                }
                if (XConfig.IsEnglish)
                {
                    _String.AppendLine("There are no any blogs...<br>");
                }
                _String.AppendLine("</div>");
                _String.AppendLine("</div>");
                PageBuffer = _String.ToString();
            }
            //脚本。。。。。。。。。。。。..........
            StringBuilder _PageScriptX = new StringBuilder();
            // page_size and page_index repeat the server-side paging values so the browser script
            // uses the same numbers.
            _PageScriptX.AppendLine("var page_size = " + _NumberPerPage + ";");
            _PageScriptX.AppendLine("var page_index = " + _PageNumber + ";");
            _PageScriptX.AppendLine("ShowSummary2(" + _Onwer.id + ");");
            PageScript = _PageScriptX.ToString();
            if (_Onwer.id != _Browse.id)
            {
                // When viewing someone else's list, XMessage.Remove is called for the owner with a
                // code built from the viewer and owner ids.
                XMessage.Remove(_Onwer.id, XMessage.CodeOfWeiXin(_Browse.id, _Onwer.id));
            }
        }
        #endregion //

        #region Page_Error(object sender, EventArgs e)
        /// <summary>
        /// Error handler: takes the innermost exception, writes its message through Common.Error,
        /// then clears the error so that output becomes the response.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(error.Message));
            Server.ClearError();
        }
        #endregion //
    }
}
