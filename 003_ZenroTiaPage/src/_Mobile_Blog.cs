/*
 * Renders one post for the mobile site as an HTML fragment and a script line. Page_Load runs a
 * chain of checks on the login, the id parameter and the post's author, time, style and project,
 * and each failed check throws. Page_Error catches these and writes the message in place of the
 * page. Once the checks pass, it clears the viewer's notifications for the post and sets
 * PageTitle. It then builds PageBuffer from the content, any forwarded post, attached documents
 * and an action bar, and PageCommands from a call to ShowDiscuss.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Mobile_Blog : System.Web.UI.Page
    {
        /// <summary>
        /// Both start as empty objects so the public fields are never null. Page_Load replaces
        /// browse with the current user and onwer with the post's author.
        /// </summary>
        public UserInfo browse = new UserInfo();
        public UserInfo onwer = new UserInfo();
        public String PageNavigate = "";
        public String PageTitle = "";
        public String PageBuffer = "";
        public String PageCommands = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;
            //check login
            if (!browse.IsLogin)
            {
                // Response.Redirect with only a URL ends the response, so none of the code below
                // runs for a visitor who isn't logged in.
                Response.Redirect("/Mobile/Login.aspx");
            }

            //read parameter
            int iBlogID = 0;

            // A missing id leaves iBlogID at 0 for IsBlog to judge. A non-numeric id makes
            // int.Parse throw FormatException, which ends up in Page_Error like the explicit
            // checks.
            if (Request["id"] != null)
            {
                iBlogID = int.Parse(Request["id"].ToString());
            }

            if (!IndexHelper.IsBlog(iBlogID))
            {
                // Each check throws instead of returning, so no partial page is built. The
                // messages carry a "<br>" between the two languages because Page_Error passes them
                // to Common.Error as they are.
                throw new Exception("错误的微博ID!<br>Error blog id!");
            }

            BlogInfo blog = XBlogs.Load(iBlogID);

            if (blog.idUser < 1)
            {
                throw new Exception("错误的微博USER ID!<br>Error user id!");
            }

            if (blog.dCreate > DateTime.Now)
            {
                throw new Exception("微博时间错误!<br>Error blog datetime!");
            }

            // A post of style Mine can be opened only by its author.
            if (blog.idStyle == (int)BlogStyle.Mine && blog.idUser != browse.id)
            {
                throw new Exception("微博权限错误!<br>Cann't access this blog!");
            }

            // A post tied to a project can be opened only by a viewer that XJoiners.Find reports
            // as a joiner of that project. This applies even to the author.
            if (blog.idProject > 0
                && !XJoiners.Find(blog.idProject, browse.id))
            {
                throw new Exception("项目权限错误!<br>Cann't access project!");
            }

            if (browse.id == blog.idUser)
            {
                // When the author opens their own post, the discussion notification for it is
                // removed. The forwarding ("Sayto") notification at the next step is removed for
                // every viewer.
                XMessage.Remove(blog.idUser, XMessage.CodeOfDiscuss(blog.id, blog.idUser));
            }

            XMessage.Remove(browse.id, XMessage.CodeOfSayto(blog.id, browse.id));

            onwer = Users.Find(blog.idUser);

            // A set title is HTML-escaped. Otherwise the content cut to 32 characters by
            // XString.Trunc is used. For example, title "Hello" by "amy" gives "#Hello# @amy".
            if (blog.cTitle.Length > 0)
            {
                PageTitle = "#" + Common.Html(blog.cTitle) + "# @" + onwer.cLoginName;
            }
            else
            {
                PageTitle = "#" + XString.Trunc(blog.cContent, 32) + "# @" + onwer.cLoginName;
            }

            //documents
            List<DocumentInfo> docList = XDocuments.Entity.Query("WHERE IDINFO=" + blog.id, "ORDER BY ID");
            // Attributes are looked up by the post id converted to a string.
            List<AttributeInfo> attList = XAttributes.Query(blog.id + "");

            StringBuilder Js = new StringBuilder();
            StringBuilder PageBuilder = new StringBuilder();

            PageBuilder.AppendLine("<div id=\"blog_st0\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");
            // The star marks from the attributes are shown only to the author.
            if (browse.id == onwer.id)
            {
                PageBuilder.AppendLine("<div style=\"float:right;width:350px;height:30px;\">");
                PageBuilder.AppendLine("<div id=\"blog_editable_0\" style=\"float:right;padding-top:6px;margin-right:3px;\">");

                foreach (AttributeInfo att in attList)
                {
                    PageBuilder.Append("<span class=\"marks\">" + Common.Stars(att.cAttValue) + "</span>");
                }


                PageBuilder.AppendLine("</div>");
                PageBuilder.AppendLine("</div>");
            }

            PageBuilder.AppendLine("<br>" + blog.dCreate.ToString("yyyy-MM-dd HH:mm:ss") + " ");

            if (blog.idProject > 0
                || blog.idHref > 0)
            {
                PageBuilder.AppendLine("<div id=\"blog_m_title2\">");
                if (blog.idProject > 0)
                {
                    ProjectInfo project = XProjects.Load(blog.idProject);
                    PageBuilder.Append("" + Z.C("项目") + "&nbsp;:&nbsp;" + UrlHelper.ProjectUrl(project.id, project.cTitle) + " ");
                }

                if (blog.idHref > 0)
                {
                    PageBuilder.Append("<a href=\"" + UrlHelper.SubjectUrl(blog.idHref) + "\">[" + Z.C("专题") + "]</a>");
                }
                PageBuilder.AppendLine("</div>");
            }

            PageBuilder.AppendLine("<div style=\"clear:both;font-size:14px;padding-top:10px;padding-bottom:10px;line-height:25px;text-align:left;word-wrap:break-word;word-break:break-all;\">");
            // For a formatted post, the viewer's own discussion entries are searched. The submit
            // button that calls CreateDiscuss is added only if none exist. The hidden idBlog input
            // gives that script the post id.
            if (FormatedWeibo.IsFormatedWeibo(blog.cContent))
            {
                bool bOpine = false;
                List<DiscussInfo> discussList = XDiscuss.Entity.Query("WHERE IDINFO=" + iBlogID, "ORDER BY ID DESC");
                foreach (DiscussInfo d in discussList)
                {
                    if (d.idUser == browse.id)
                    {
                        bOpine = true;
                        break;
                    }
                }

                PageBuilder.AppendLine("<input type=\"hidden\" id=\"idBlog\" name=\"idBlog\" value=\"" + iBlogID + "\">");
                PageBuilder.AppendLine(FormatedWeibo.WeiboToHtml(blog.cContent));

                if (!bOpine)
                {
                    PageBuilder.AppendLine("<div style=\"clear:both;height:20px;\"></div>");
                    PageBuilder.AppendLine("<div class=\"sbt\" onclick='CreateDiscuss(this);' style=\"clear:both;\"><img src=\"/images/right.gif\"></div>");
                }
            }
            else
            {
                // Other content goes through XBlogs.WeiboMagic with the viewer's id, login name
                // and interests.
                PageBuilder.AppendLine(XBlogs.WeiboMagic(blog.id, blog.cContent, browse.id, browse.cLoginName, browse.cInterests, "", false, false) + "<br>");
            }

            // For a forwarded post, the original is loaded. Its author (upper-cased and encoded),
            // a link to it, a forward action and its HTML-encoded content are shown.
            if (blog.idTransmit > 0)
            {
                BlogInfo tran = XBlogs.Load(blog.idTransmit);

                PageBuilder.AppendLine("<div style=\"float:right;width:500px;padding-top:10px;padding-bottom:10px;font-size:12px;color:#6666AA;border-top:dotted 1px #AAAAFF;\">");

                //原帖子作者
                PageBuilder.AppendLine("<a href=\"" + UrlHelper.MemberUrl(tran.idUser) + "\">" + HttpUtility.HtmlEncode(Users.NameOf(tran.idUser).ToUpper()) + "</a>&nbsp;:&nbsp;");
                PageBuilder.AppendLine("<a href=\"" + UrlHelper.BlogUrl(tran.id) + "\">" + Z.C("原文") + "</a>&nbsp;:&nbsp;");

                PageBuilder.Append("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/Transmit.aspx?id=" + tran.id + "','','middle')\">" + Z.C("转发") + "</font>&nbsp;:&nbsp;");
                PageBuilder.AppendLine("" + HttpUtility.HtmlEncode(tran.cContent) + " ");

                PageBuilder.AppendLine("</div>");
            }

            //documents
            foreach (DocumentInfo d in docList)
            {
                // Only documents whose idInfo matches the post are rendered. Style codes 1, 3 and
                // 4 pick the image, audio and video frames. Every other code, 2 included, falls to
                // OfficeFrame with the document id and thumbnail.
                if (d.idInfo == blog.id)
                {
                    int iStyle = Common.FileStyle(d.cExtention);
                    switch (iStyle)
                    {
                        ///图片
                        case 1:
                            {
                                PageBuilder.Append(FileIcons.ImageFrame(d.cImageUrl));
                                break;
                            }
                        ///音频
                        case 3:
                            {
                                PageBuilder.Append(FileIcons.AudioFrame(d.cImageUrl));
                                break;
                            }
                        ///视频
                        case 4:
                            {
                                PageBuilder.Append(FileIcons.VideoFrame(d.cImageUrl));
                                break;
                            }
                        default:
                            {
                                PageBuilder.Append(FileIcons.OfficeFrame(d.id, d.cExtention, d.cThumbUrl));
                                break;
                            }
                    }
                }
            }

            PageBuilder.AppendLine("<div style=\"clear:both;height:10px;\"></div>");
            
            PageBuilder.AppendLine("<div style=\"clear:both;height:1px;border-top:dotted 1px #EEEEEE;\"></div>");

            //right
            PageBuilder.AppendLine("<div id=\"blog_info_right\">");

            // The discussion count shown comes from the post record, not from a count of
            // discussions made here.
            PageBuilder.AppendLine("" + Z.C("评论") + "(" + blog.iDiscuss + ") | ");

            // The span id "tran_count_" plus the post id gives client script a handle on the
            // forward count.
            PageBuilder.Append("<font class=\"a\" onclick=\"FixFloat(140, '/Utility/Transmit.aspx?id=" + blog.id + "')\">" + Z.C("转发") + "</font>(<span id=\"tran_count_" + blog.id + "\">" + blog.iTransmit + "</span>) | ");

            if (browse.id == blog.idUser)
            {
                // The delete action is offered only to the author. It passes Common.Sign of the
                // post id, "!delete." and the viewer id, so post 15 viewed by user 7 signs
                // "15!delete.7".
                PageBuilder.AppendLine("<font class=\"a\" onclick=\"BlogDelete_Mobile(" + blog.id + ",'" + Common.Sign(blog.id + "!delete." + browse.id) + "');\">" + Z.C("删除") + "</font> | ");
                PageBuilder.AppendLine("<font class=\"a\" onclick=\"FixFloat(320, '/Utility/MarksDefine.aspx?id=" + blog.id + "');\">" + Z.C("标记") + "</font>");
            }
            PageBuilder.AppendLine("</div>");

            PageBuilder.AppendLine("</div>");

            PageBuilder.AppendLine("<div style=\"clear:both;height:1px;font-size:1px;line-height:1px;\"></div>");

            PageBuilder.AppendLine("</div>");

            PageBuilder.AppendLine("<div id=\"floatDiv\"></div>");

            PageBuffer = PageBuilder.ToString();

            // Discussions aren't added to PageBuffer. Only a ShowDiscuss call with the post id
            // goes into PageCommands.
            Js.AppendLine("ShowDiscuss(" + iBlogID + ");");

            PageCommands = Js.ToString();


        }

        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException reaches the innermost exception, so the message thrown in Page_Load
            // is shown even when ASP.NET wraps it. ClearError stops the default error page from
            // replacing this output.
            Exception ex = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(ex.Message));
            Server.ClearError();
        }
    }
}
