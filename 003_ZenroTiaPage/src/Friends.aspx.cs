/*
 * Builds a mobile contact list of the users linked to the logged-in user through XFocus records,
 * ordered by most recent conversation. It first scans that user's XWeiXin messages, newest first,
 * and records the latest message time with each other user. Each focus record's dCreate is then
 * overwritten with that time where one exists, and the records are sorted by dCreate descending.
 * Each other user is written once into PageBuffer as an HTML card with avatar, login name,
 * department and contact fields. A visitor who is not logged in gets an empty buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Mobile_WeiXin_Friends : System.Web.UI.Page
    {
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;

            if (!browse.IsLogin) { return; }

            List<WeiXinInfo> talks = XWeiXin.Entity.Query("WHERE IDLISTENER=" + browse.id + " OR IDSAYER=" + browse.id, "ORDER BY DCREATE DESC");

            Hashtable lastTalk = new Hashtable();

            foreach (WeiXinInfo wx in talks)
            {
                // The other party is whichever side of the message is not the current user.
                int id = (wx.idSayer == browse.id) ? wx.idListener : wx.idSayer;

                // Talks arrive by DCREATE descending, so the first time seen for a user is the
                // latest one and later, older entries are skipped.
                if (lastTalk[id] == null)
                {
                    lastTalk.Add(id, wx.dCreate);
                }
            }
            
            List<FocusInfo> focuses = XFocus.Query(browse.id, browse.id);

            foreach (FocusInfo focus in focuses)
            {
                int id = (focus.idUser == browse.id) ? focus.idInfo : focus.idUser;

                if (lastTalk[id] != null)
                {
                    // dCreate is replaced in memory so the sort orders by last message time.
                    // Records with no messages keep their own dCreate.
                    focus.dCreate = (DateTime)lastTalk[id];
                }
            }

            focuses.Sort(delegate(FocusInfo a, FocusInfo b)
            {
                // b is compared before a so the newest time comes first.
                return Comparer<DateTime>.Default.Compare(b.dCreate, a.dCreate);
            }
            );
            
            // Holds the ids already written, so a user appearing in several focus records gets one
            // card, at the position of the newest record.
            Hashtable exist = new Hashtable();

            StringBuilder buffer = new StringBuilder();

            if (XConfig.IsChinese) { buffer.AppendLine("点击头像与TA私信，点击登录名访问TA的首页<br>"); }
            if (XConfig.IsEnglish) { buffer.AppendLine("Click photo send msg.<br>"); }

            foreach (FocusInfo focus in focuses)
            {
                UserInfo info = Users.Find(focus.idInfo);

                // The other user is idInfo unless idInfo is the current user, in which case it is
                // idUser.
                if (focus.idInfo == browse.id)
                {
                    info = Users.Find(focus.idUser);
                }

                // A null result from Users.Find skips the record.
                if (info != null && exist[info.id] == null)
                {
                    buffer.AppendLine("<div style=\"clear:both;height:110px;padding-top:5px;border-top:dotted 1px #CCCCCC;margin-bottom:10px;\">");
                    buffer.AppendLine("<div style=\"float:left;width:100px;height:100px;text-align:center;\">");
                    buffer.AppendLine("<a href=\"/Mobile/WeiXin/Default.aspx?listener=" + info.id + "\"><img id=\"user_icon\" tips=\"" + info.id + "\" src=\"" + info.cAvatar + "\" width=\"90\"></a>");
                    buffer.AppendLine("</div>");
                    buffer.AppendLine("<div style=\"float:left;width:200px;height:110px;overflow:hidden;\">");
                    buffer.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + info.id + "\" style=\"font-size:16px;\">" + info.cLoginName + "</a> ");
                    if (info.idDepartment > 0)
                    {
                        buffer.AppendLine(" <a href=\"/Mobile/Department.aspx\">" + Common.Html(info.cDepartment) + "</a><br>");
                    }
                    else
                    {
                        buffer.AppendLine(" <a href=\"/Mobile/Department.aspx?mode=1\">" + (""+Z.C("未知部门")) + "</a><br>");
                    }
                    buffer.AppendLine("" + (""+Z.C("姓名")) + "&nbsp;:&nbsp;" + Common.Html(info.cName) + "<br>");
                    buffer.AppendLine("" + (""+Z.C("电话")) + "&nbsp;:&nbsp;" + Common.Html(info.cPhone) + " <br>");
                    buffer.AppendLine("" + (""+Z.C("手机")) + "&nbsp;:&nbsp;" + Common.Html(info.cMobile) + " <br>");
                    buffer.AppendLine("" + (""+Z.C("邮箱")) + "&nbsp;:&nbsp;<a href=\"mailto:" + Common.Html(info.cMail) + "\">" + Common.Html(info.cMail) + "</a> <br>");
                    buffer.AppendLine("ＱＱ&nbsp;:&nbsp;" + Common.Html(info.cQQ) + " ");
                    buffer.AppendLine("</div>");
                    buffer.AppendLine("</div>");

                    exist.Add(info.id, "1");
                }
            }


            PageBuffer = buffer.ToString();
        }
    }
}
