/*
 * Lists the users that one member follows, as an HTML fragment in PageBuffer for the mobile site.
 * Visitors who aren't logged in go to the login page. The id parameter picks the member; without
 * it, the viewer's own list is shown. An owner id below 1 redirects to the mobile home page. Each
 * follow record that points at a user owned by that member adds one block with the avatar, an
 * unfollow action, counts and contact details. With no records, PageBuffer stays empty.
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
    public class _Mobile_Focus : System.Web.UI.Page
    {
        public UserInfo browse = new UserInfo();
        public UserInfo onwer = new UserInfo();
        public String PageNavigate = "";
        public String PageBuffer = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // Response.Redirect with only a URL ends the response, so execution stops here.
                Response.Redirect("/Mobile/Login.aspx");
            }

            int iUserID = 0;

            if (Request["id"] != null)
            {
                // A non-numeric id makes int.Parse throw. No Page_Error handler is defined in this
                // class.
                iUserID = (int.Parse(Request["id"].ToString()));
                onwer = Users.Find(iUserID);
            }
            else 
            {
                onwer = browse;
            }

            // Covers a user id that Users.Find resolves to an entry with id below 1.
            if (onwer.id < 1)
            {
                Response.Redirect("/Mobile/Default.aspx");
            }

            // The owner's id is passed as both arguments.
            List<FocusInfo> focusList = XFocus.Query(onwer.id, onwer.id);
            if (focusList.Count > 0)
            {
                StringBuilder PageBuilder = new StringBuilder();

                // The two language flags are checked separately, so either line, both or neither
                // may appear.
                if (XConfig.IsChinese)
                {
                    PageBuilder.AppendLine("点击头像与TA私信，点击登录名访问TA的首页<br>");
                }

                if (XConfig.IsEnglish)
                {
                    PageBuilder.AppendLine("Click photo msg him.<br>");
                }

                foreach (FocusInfo c in focusList)
                {
                    // Keeps only records whose idInfo is a user id and whose idUser is the owner.
                    // A null result from Users.Find is skipped.
                    if (IndexHelper.IsUser(c.idInfo) && c.idUser == onwer.id)
                    {
                        UserInfo focusUser = Users.Find(c.idInfo);
                        if (focusUser != null)
                        {
                            PageBuilder.AppendLine("<div style=\"clear:both;height:120px;padding-top:5px;border-top:dotted 1px #CCCCCC;margin-bottom:10px;\">");

                            PageBuilder.AppendLine("<div style=\"float:left;width:100px;height:100px;padding-left:5px;padding-top:2px;\">");
                            // The avatar links to the messaging page with the followed user as
                            // listener. The avatar URL is attribute-encoded.
                            PageBuilder.AppendLine("<a href=\"/Mobile/WeiXin/Default.aspx?listener=" + focusUser.id + "\"><img id=\"user_icon\" tips=\"" + focusUser.id + "\" src=\"" + HttpUtility.HtmlAttributeEncode(focusUser.cAvatar) + "\" width=\"90\"></a>");
                            // FocusAction gets the followed user's id together with XString.MD5 of
                            // that id as a string.
                            PageBuilder.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:66px;\" title=\"delete\" onclick=\"FocusAction(this," + focusUser.id + ",'" + XString.MD5(focusUser.id.ToString()) + "')\">" + Z.C("取消关注") + "</div>");
                            PageBuilder.AppendLine("</div>");
                            
                            PageBuilder.AppendLine("<div style=\"float:left;width:200px;height:110px;overflow:hidden;\">");
                            PageBuilder.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + focusUser.id + "\" style=\"font-size:16px;\">" + HttpUtility.HtmlEncode(focusUser.cLoginName) + "</a> ");
                            PageBuilder.AppendLine("<a href=\"/Mobile/Focus.aspx?id=" + focusUser.id + "\">" + Z.C("关注") + "</a> " + focusUser.iFocus + " ");
                            PageBuilder.AppendLine("<a href=\"/Mobile/Fans.aspx?id=" + focusUser.id + "\">" + Z.C("粉丝") + "</a> " + focusUser.iFans + " ");
                            PageBuilder.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + focusUser.id + "\">" + Z.C("微博") + "</a> " + focusUser.iBlogs + "<br>");
                            // Each user-supplied text field is HTML-encoded before output. The
                            // mailto target is attribute-encoded.
                            PageBuilder.AppendLine("" + Z.C("姓名") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(focusUser.cName) + "<br>");
                            PageBuilder.AppendLine("" + Z.C("电话") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(focusUser.cPhone) + " <br>");
                            PageBuilder.AppendLine("" + Z.C("手机") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(focusUser.cMobile) + " <br>");
                            PageBuilder.AppendLine("" + Z.C("邮箱") + "&nbsp;:&nbsp;<a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(focusUser.cMail) + "\">" + HttpUtility.HtmlEncode(focusUser.cMail) + "</a> <br>");
                            PageBuilder.AppendLine("ＱＱ&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(focusUser.cQQ) + " ");
                            PageBuilder.AppendLine("</div>");

                            PageBuilder.AppendLine("</div>");
                        }
                    }
                }
                PageBuffer = PageBuilder.ToString();
            }
        }
    }
}
