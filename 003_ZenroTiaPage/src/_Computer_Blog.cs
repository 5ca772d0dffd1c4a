/*
 * Renders one blog post for a logged-in reader. Page_Load runs the checks first: login, post id,
 * author, creation time, private access and project membership. It then fills three public
 * strings: PageTitle, PageBuffer with the post's HTML, and PageCommands with script calls that
 * load discussion, next posts and a summary. After that it clears this post's pending messages for
 * the reader. Any exception thrown along the way reaches Page_Error, which writes its message in
 * place of the page.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;
namespace ZenroTia.Page
{
	public class _Computer_Blog : System.Web.UI.Page
	{
		/// <summary>
		/// 页面标题
		/// </summary>
		public String PageTitle = "";
		/// <summary>
		/// 页面数据
		/// </summary>
		public String PageBuffer = "";
		/// <summary>
		/// 页面方法
		/// </summary>
		public String PageCommands = "";
		/// <summary>
		/// 页面加载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e)
		{
			UserInfo authuser = Users.Browse;
			// Response.Redirect with only a URL ends the response, so an anonymous visitor never
			// reaches the checks below.
			if (authuser.IsLogin == false)
			{
				Response.Redirect("/Computer/Login.aspx");
			}
			// A missing id leaves 0, which IndexHelper.IsBlog must reject. A non-numeric id makes
			// int.Parse throw, and that message reaches Page_Error.
			int idBlog = 0;
			if (Request["id"] != null)
			{
				idBlog = int.Parse(Request["id"].ToString());
			}
			if (!IndexHelper.IsBlog(idBlog))
			{
				throw new Exception("错误的微博ID!<br>Error blog id!");
			}
			BlogInfo blog = XBlogs.Load(idBlog);
			if (blog.idUser < 1)
			{
				throw new Exception("错误的微博USER ID!<br>Error user id!");
			}
			// One minute of clock skew is tolerated. With the server at 10:00, a post stamped
			// 10:00:30 passes and one stamped 10:02 is rejected.
			if (blog.dCreate > DateTime.Now.AddMinutes(1))
			{
				throw new Exception("微博时间" + blog.dCreate.ToString(Common.F1) + "错误!<br>Error blog datetime!");
			}
			// A private post is readable only by its author, even if the project check below would
			// pass.
			if (blog.idStyle == (int)BlogStyle.Private)
			{
				if (blog.idUser != authuser.id)
				{
					throw new Exception("微博权限错误!<br>Cann't access this blog!");
				}
			}
			// A post tied to a project needs the reader to be a joiner of that project, and this
			// applies to the author as well.
			if (blog.idProject > 0)
			{
				if (!XJoiners.Find(blog.idProject, authuser.id))
				{
					throw new Exception("项目权限错误!<br>Cann't access project!");
				}
			}
			UserInfo user = Users.Find(blog.idUser);
			// Any '#' is stripped from the chosen text so it cannot break the "#...# @login"
			// wrapping. Posts without a title fall back to the first 32 characters of the content.
			if (blog.cTitle.Length > 0)
			{
				PageTitle = "#" + Common.Html(blog.cTitle.Replace("#", "")) + "# @" + user.cLoginName;
			}
			else
			{
				PageTitle = "#" + XString.Trunc(blog.cContent, 32).Replace("#", "") + "# @" + user.cLoginName;
			}
			List<DocumentInfo> _docs = XDocuments.Entity.Query("WHERE IDINFO=" + blog.id, "ORDER BY ID");
			List<AttributeInfo> atts = XAttributes.Query(blog.id + "");
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<div id=\"blog_st0\" class=\"blog_sz\" style=\"display:;border-top:solid 0px #FFFFFF;\">");
			// The star marks from the attributes are shown only when the reader wrote the post.
			if (authuser.id == user.id)
			{
				sb.AppendLine("<div style=\"float:right;width:350px;height:30px;\">");
				sb.AppendLine("<div id=\"blog_editable_0\" style=\"float:right;padding-top:6px;margin-right:3px;\">");
				foreach (AttributeInfo aa in atts)
				{
					sb.Append("<span class=\"marks\">" + Common.Stars(aa.cAttValue) + "</span>");
				}
				sb.AppendLine("</div>");
				sb.AppendLine("</div>");
			}
			sb.AppendLine("<a href=\"javascript:history.back(-1);\">&lt;&lt;返回</a> ");
			sb.AppendLine("<font style=\"font-size:12px;color:#CCCCCD;\">" + blog.dCreate.ToString("yyyy-MM-dd HH:mm:ss") + "</font><br>");
			if (blog.idProject > 0 || blog.idHref > 0)
			{
				sb.AppendLine("<div id=\"blog_m_title2\">");
				if (blog.idProject > 0)
				{
					ProjectInfo project = XProjects.Load(blog.idProject);
					sb.Append("" + Z.C("项目") + "&nbsp;:&nbsp;" + UrlHelper.ProjectUrl(project.id, project.cTitle) + " ");
				}
				if (blog.idHref > 0)
				{
					sb.Append("<a href=\"" + UrlHelper.SubjectUrl(blog.idHref) + "\">[" + Z.C("专题") + "]</a>");
				}
				sb.AppendLine("</div>");
			}

			sb.AppendLine("<div style=\"clear:both;\">");
			sb.AppendLine("<div id=\"blog_m_memo\" style=\"clear:both;padding-top:10px;line-height:25px;\">");
			// For formatted content, the reader gets a create-discussion button only if none of
			// the post's discussions is theirs. The loop stops at the first match.
			if (FormatedWeibo.IsFormatedWeibo(blog.cContent))
			{
				bool hasDiscuss = false;
				List<DiscussInfo> discusses = XDiscuss.Entity.Query("WHERE IDINFO=" + idBlog, "ORDER BY ID DESC");
				foreach (DiscussInfo dd in discusses)
				{
					if (dd.idUser == authuser.id)
					{
						hasDiscuss = true;
						break;
					}
				}
				// The hidden idBlog field gives client script the post id next to the formatted
				// content.
				sb.AppendLine("<input type=\"hidden\" id=\"idBlog\" name=\"idBlog\" value=\"" + idBlog + "\">");
				sb.AppendLine(FormatedWeibo.WeiboToHtml(blog.cContent));
				if (!hasDiscuss)
				{
					sb.AppendLine("<div style=\"clear:both;height:20px;\"></div>");
					sb.AppendLine("<div class=\"sbt\" onclick=\"CreateDiscuss(this);\" style=\"clear:both;\"><img src=\"/images/right.gif\"></div>");
				}
			}
			else
			{
				sb.AppendLine(XBlogs.WeiboMagic(blog.id, blog.cContent, authuser.id, authuser.cLoginName, authuser.cInterests, "", false, false) + "<br>");
			}


			sb.AppendLine("</div>");
			// A repost also shows the original's author, links, counts actions and content. The
			// delete link appears only when the reader wrote the original.
			if (blog.idTransmit > 0)
			{
				BlogInfo origin = XBlogs.Load(blog.idTransmit);
				sb.AppendLine("<div id=\"blog_transmit\">");
				sb.AppendLine("<a href=\"" + UrlHelper.MemberUrl(origin.idUser) + "\">" + HttpUtility.HtmlEncode(Users.NameOf(origin.idUser).ToUpper()) + "</a>&nbsp;:&nbsp;");
				sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(origin.id) + "\">" + Z.C("原文") + "</a>&nbsp;:&nbsp;");
				sb.Append("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/Transmit.aspx?id=" + origin.id + "','','middle')\">" + Z.C("转发") + "</font>&nbsp;:&nbsp;");
				string transmit = XBlogs.WeiboMagic(origin.id, origin.cContent, authuser.id, authuser.cLoginName, authuser.cInterests, "", false, true);
				sb.Append(transmit + " ");
				sb.AppendLine("<br>");
				sb.Append("<a href=\"javascript:void(0)\">" + origin.dCreate.ToString("yyyy-MM-dd HH:mm") + "</a> ");
				sb.AppendLine(" " + Z.C("来自") + " " + HttpUtility.HtmlEncode(origin.cClient) + "");


				sb.AppendLine("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/DiscussFloat.aspx?id=" + origin.id + "','','right')\">" + Z.C("评论") + "</font> | ");
				sb.AppendLine("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/Transmit.aspx?id=" + origin.id + "','','right')\">" + Z.C("转发") + "</font> ");
				if (origin.idUser == authuser.id)
				{
					// The signature covers the post id, the literal "!delete." and the reader id,
					// so post 42 and reader 7 sign "42!delete.7".
					sb.AppendLine(" | <font class=\"a\" onclick=\"BlogDelete(" + origin.id + ",'" + Common.Sign(origin.id + "!delete." + authuser.id) + "');\">" + Z.C("删除") + "</font>");
				}
				sb.AppendLine("</div>");
			}
			if (_docs.Count > 0)
			{
				sb.AppendLine("<div style=\"clear:both;\">");
				foreach (DocumentInfo dd in _docs)
				{
					// Style codes 1, 3 and 4 get image, audio and video frames. Every other code,
					// including 2, gets an office frame built from the document id, extension and
					// thumbnail.
					int z = Common.FileStyle(dd.cExtention);
					switch (z)
					{
						case 1:
							sb.Append(FileIcons.ImageFrame(dd.cImageUrl));
							break;
						case 3:
							sb.Append(FileIcons.AudioFrame(dd.cImageUrl));
							break;
						case 4:
							sb.Append(FileIcons.VideoFrame(dd.cImageUrl));
							break;
						default:
							sb.Append(FileIcons.OfficeFrame(dd.id, dd.cExtention, dd.cThumbUrl));
							break;
					}
				}
				sb.AppendLine("</div>");
			}
			sb.AppendLine("<div style=\"clear:both;height:10px;\"></div>");
			sb.AppendLine("<div style=\"clear:both;height:1px;border-top:dotted 1px #EEEEEE;\"></div>");
			// The topic-discussion link is offered only for posts that are neither reposts nor
			// attached to a topic.
			if (blog.idTransmit == 0 && blog.idHref == 0)
			{
				sb.AppendLine("<a href=\"" + UrlHelper.SubjectUrl(idBlog) + "\">" + Z.C("展开专题讨论") + "</a>");
			}
			sb.AppendLine("<div id=\"blog_info_right\">");
			sb.AppendLine("" + Z.C("评论") + "(" + blog.iDiscuss + ") | ");
			sb.Append("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/Transmit.aspx?id=" + blog.id + "','','right')\">" + Z.C("转发") + "</font>(<span id=\"tran_count_" + blog.id + "\">" + blog.iTransmit + "</span>) | ");
			// Delete and mark actions are built only for the post's author.
			if (authuser.id == blog.idUser)
			{
				sb.AppendLine("<font class=\"a\" onclick=\"BlogDelete(" + blog.id + ",'" + Common.Sign(blog.id + "!delete." + authuser.id) + "');\">" + Z.C("删除") + "</font> | ");
				// The two language branches differ only in popup width, 260 or 320. The rnd value
				// makes each generated URL distinct.
				if (XConfig.IsChinese)
				{
					sb.AppendLine("<font class=\"a\" onclick=\"DropAjax(this,this,260,335,'/Utility/MarksDefine.aspx?id=" + blog.id + "&rnd=" + XRandom.LongIndex() + "','ajax','right');\">" + Z.C("标记") + "</font>");
				}
				if (XConfig.IsEnglish)
				{
					sb.AppendLine("<font class=\"a\" onclick=\"DropAjax(this,this,320,335,'/Utility/MarksDefine.aspx?id=" + blog.id + "&rnd=" + XRandom.LongIndex() + "','ajax','right');\">" + Z.C("标记") + "</font>");
				}
			}
			sb.AppendLine("</div>");
			sb.AppendLine("</div>");
			sb.AppendLine("<div style=\"clear:both;height:1px;font-size:1px;line-height:1px;\"></div>");
			sb.AppendLine("</div>");
			PageBuffer = sb.ToString();
			// A fresh builder is used so the script calls stay separate from the HTML already
			// stored in PageBuffer.
			sb = new StringBuilder();
			sb.AppendLine("ShowDiscuss(" + idBlog + ");");
			sb.AppendLine("ShowNext(" + idBlog + "," + user.id + ");");
			sb.AppendLine("ShowSummary2(" + blog.idUser + ");");
			PageCommands = sb.ToString();
			// Discussion notices are cleared only when the author views the post. Say-to notices
			// addressed to the reader are cleared on every successful view.
			if (authuser.id == blog.idUser)
			{
				XMessage.Remove(blog.idUser, XMessage.CodeOfDiscuss(blog.id, blog.idUser));
			}
			XMessage.Remove(authuser.id, XMessage.CodeOfSayto(blog.id, authuser.id));
		}
		
		/// <summary>
		/// 出错页响应.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Error(object sender, System.EventArgs e)
		{
			// GetBaseException unwraps to the innermost exception, so the message written is the
			// one thrown in Page_Load rather than a wrapper's.
			System.Exception ex = Server.GetLastError().GetBaseException();
			Response.Write(Common.Error(ex.Message));
			// Clearing the error lets the written message stand as the response instead of the
			// default error page.
			Server.ClearError();
		}
	}
}
