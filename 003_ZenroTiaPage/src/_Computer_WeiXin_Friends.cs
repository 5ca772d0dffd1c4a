/*
 * Lists the signed-in user's contacts from their focus relations, newest conversation first. It
 * reads every chat the user has sent or received, newest first, and keeps the latest time for each
 * partner. That time replaces the focus record's dCreate in memory, and the list is sorted on it.
 * Each contact is then rendered once as a card with an avatar link to the chat, a link to their
 * blog and any contact fields that are filled in. Page_Error turns any uncaught exception into an
 * inline error message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
	public class _Computer_WeiXin_Friends : System.Web.UI.Page
	{
		public string PageBuffer = "";

		protected void Page_Load(object sender, EventArgs e)
		{
			UserInfo theUser = Users.Browse;
			if ( !theUser.IsLogin )
			{
				// An anonymous visitor gets an empty PageBuffer.
				return;
			}

			//获得帐户全部WeiXin
			List<WeiXinInfo> theWeiXins = XWeiXin.Entity.Query("WHERE IDLISTENER=" + theUser.id + " OR IDSAYER=" + theUser.id,"ORDER BY DCREATE DESC");

			//帐户好友按聊天时间排序
			Hashtable theDCreate = new Hashtable();
			// Messages arrive newest first, so the first one seen for a partner is their latest.
			// The null check keeps that time and skips older ones: with messages from A at 10:05
			// and 09:00, A keeps 10:05.
			foreach (WeiXinInfo info in theWeiXins)
			{
				int id_you = info.idSayer == theUser.id ? info.idListener : info.idSayer;
				if ( theDCreate[id_you] == null)
				{
					theDCreate.Add(id_you,info.dCreate);
				}
			}

			// id_you is whichever side of the relation is not the current user.
			List<FocusInfo> theFocus = XFocus.Query(theUser.id,theUser.id);
			foreach (FocusInfo item in theFocus)
			{
				int id_you = item.idUser == theUser.id ? item.idInfo : item.idUser;
				if ( theDCreate[id_you] != null )
				{
					// Contacts who have never chatted keep their own focus dCreate, so they sort
					// by when the relation was made.
					item.dCreate = (DateTime)theDCreate[id_you];
				}
			}

			// b is compared with a, so the order is descending and the newest time comes first.
			theFocus.Sort( delegate (FocusInfo a,FocusInfo b) { return Comparer<DateTime>.Default.Compare(b.dCreate,a.dCreate); } );

			StringBuilder html = new StringBuilder();

			//---------------------------------------------------------------
			//点击头像---可以打开资料页---朋友圈
			Hashtable theTmp = new Hashtable();
			html.AppendLine("<style>");
			html.AppendLine("#user_info1 { height:83px;padding:10px;border:dotted 1px #CCCCCC;margin-bottom:10px;background-image:url(/images/weixin/weixin-07.jpg);background-position:-0px -125px; }");
			html.AppendLine("#user_info2 { height:83px;padding:10px;border:dotted 1px #CCCCCC;margin-bottom:10px;background-image:url(/images/weixin/weixin-07.jpg); }");
			html.AppendLine("#user_icon { margin-right:5px;border-left:solid 1px #FFFFFF;border-top:solid 1px #FFFFFF;border-right:solid 1px #C4C4C4;border-bottom:solid 1px #C4C4C4;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-bottom:8px; }");
			html.AppendLine("#user_img { float:left;width:60px;height:80px;margin-right:5px;text-align:center; }");
			html.AppendLine("</style>");
			foreach (FocusInfo item in theFocus)
			{
				// The other party is idInfo unless idInfo is the current user, in which case it is
				// idUser.
				UserInfo ui = Users.Find(item.idInfo);
				if ( item.idInfo == theUser.id )
				{
					ui = Users.Find(item.idUser);
				}
				if ( ui != null && theTmp[ui.id] == null )
				{
					// user_info1 marks relations in which the other user focuses on the current
					// user. It uses a different background offset from user_info2.
					if ( item.idInfo == theUser.id )
					{
						html.AppendLine("<div id=\"user_info1\">");
					}
					else
					{
						html.AppendLine("<div id=\"user_info2\">");
					}

					html.AppendLine("<div id=\"user_img\">");
					html.AppendLine("<a href=\"/Computer/WeiXin/Default.aspx?listener=" + ui.id + "\"><img id=\"user_icon\" tips=\"" + ui.id + "\" src=\"" + ui.cAvatar + "\" width=\"58\" height=\"58\"></a><br>");
					html.AppendLine("<font class=\"a\" onclick=\"window.parent.location='/Computer/BlogList.aspx?id=" + ui.id + "';\">" + ui.cLoginName + "</font>");
					html.AppendLine("</div>");

					html.AppendLine("<div style=\"float:left;width:200px;height:60px;\">");
					if ( ui.cName.Length > 0 )
					{
						html.AppendLine("" + Z.C("姓名") + "&nbsp;:&nbsp;" + Common.Html(ui.cName) + " <br>");
					}
					if ( ui.cPhone.Length > 0 )
					{
						html.AppendLine("" + Z.C("电话") + "&nbsp;:&nbsp;" + Common.Html(ui.cPhone) + " <br>");
					}
					if ( ui.cMobile.Length > 0 )
					{
						html.AppendLine("" + Z.C("手机") + "&nbsp;:&nbsp;" + Common.Html(ui.cMobile) + " <br>");
					}
					if ( ui.cMail.Length > 0 )
					{
						html.AppendLine("" + Z.C("邮箱") + "&nbsp;:&nbsp;<a href=\"mailto:" + Common.Html(ui.cMail)  + "\">" + Common.Html(ui.cMail) + "</a> <br>");
					}
					if ( ui.cQQ.Length > 0 )
					{
						html.AppendLine("ＱＱ&nbsp;:&nbsp;" + Common.Html(ui.cQQ) + " ");
					}
					html.AppendLine("</div>");

					html.AppendLine("</div>");

					theTmp.Add(ui.id,"1");
				}
			}
			PageBuffer = html.ToString();
			//---------------------------------------------------------------
		}

		/// <summary>
		/// Writes the innermost exception's message into the response. ClearError stops ASP.NET
		/// from replacing the page with its default error page.
		/// </summary>
		protected void Page_Error(object sender, EventArgs e)
		{
			Exception error = Server.GetLastError().GetBaseException();
			Response.Write( Common.Error(error.Message) );
			Server.ClearError();
		}
	}
}
