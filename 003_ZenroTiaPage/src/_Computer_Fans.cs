/*
 * Lists the fans of a user (the viewer by default, or the "id" query value) as HTML panels in
 * PageBuffer. Page_Load checks login and the owner id, sets PageTitle, then reads two sets of
 * focus records. The first set is filtered to entries that point at the owner, giving the fans.
 * The second is turned into a lookup of the ids the viewer follows, and that lookup decides which
 * action button each fan's panel gets. Page_Error writes any escaping exception as a message.
 */
using System;
using System.Collections;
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
    /// Code-behind page; the markup reads its public fields after Page_Load runs.
    /// </summary>
    public class _Computer_Fans : System.Web.UI.Page
    {
        /// <summary>
        /// The logged-in viewer; replaced by Users.Browse in Page_Load.
        /// </summary>
        public UserInfo browse = new UserInfo();

        /// <summary>
        /// The user whose fans are listed: the "id" user, or the viewer when no id is given.
        /// </summary>
        public UserInfo onwer  = new UserInfo();

        public string PageNavigate = "";

        public string PageBuffer = "";

        public string PageTitle = "";

        #region 检查验证::Page_Load(object sender, EventArgs e)
        protected void Page_Load(object sender, EventArgs e)
        {
            int idOwner;
            browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // The one-argument Redirect ends the response, so anonymous visitors never reach
                // the queries below.
                Response.Redirect("/Computer/Login.aspx");
            }
            if (Request["id"] != null)
            {
                // A non-numeric id makes int.Parse throw, which Page_Error reports.
                idOwner = int.Parse(Request["id"].ToString());
                onwer = Users.Find(idOwner);
            }
            else
            {
                onwer = browse;
            }
            // The owner must pass IndexHelper.IsUser, or the page stops with an error.
            if (IndexHelper.IsUser(onwer.id) == false)
            {
                throw (new Exception("错误的用户ID!<br>Error user id!"));
            }
            //标题。。。。。。。。。。。................
            PageTitle = "@" + onwer.cLoginName + "的粉丝 @" + XConfig.Info.cCompanyName;
            if (XConfig.IsEnglish)
            {
                PageTitle = "@" + onwer.cLoginName + "'s fans @" + XConfig.Info.cCompanyName;
            }
            //返回。。。。。。。。..
            StringBuilder r = new StringBuilder();
            // No navigation content is built here, so PageNavigate is always empty.
            PageNavigate = r.ToString();
            //取出粉丝。。。。。。............
            List<FocusInfo> list = XFocus.Query(onwer.id, onwer.id);
            // Maps each id the viewer follows (idInfo of the viewer's own records) to a value;
            // only whether a key is present matters, and the null check keeps duplicate ids from
            // making Hashtable.Add throw.
            Hashtable focus = new Hashtable();
            foreach (FocusInfo info in XFocus.Query(browse.id, 0))
            {
                if (info.idUser == browse.id && focus[info.idInfo] == null)
                {
                    focus.Add(info.idInfo, onwer.id);
                }
            }
            //粉丝列表。。。。。。。。。。。。..........
            {
                StringBuilder b = new StringBuilder();
                b.AppendLine("<div id=\"blog_st0\" class=\"blog_sz\" style=\"border-top:solid 0px #FFFFFF;\">");
                // When there are no records, only the empty outer div is written.
                if (list.Count > 0)
                {
                    foreach (FocusInfo info in list)
                    {
                        // A record counts as a fan entry when its target (idInfo) is the owner;
                        // its idUser is the fan.
                        if (info.idInfo == onwer.id)
                        {
                            UserInfo one = Users.Find(info.idUser);
                            // Fans whose user record Users.Find does not return are skipped.
                            if (one != null)
                            {
                                b.AppendLine("<div class=\"user_panel\">");
                                b.AppendLine("<div class=\"avatar\">");
                                // User-supplied fields are HTML- or attribute-encoded before being
                                // inserted into the markup.
                                b.AppendLine("<img src=\"" + HttpUtility.HtmlAttributeEncode(one.cAvatar) + "\" onerror=\"ShowDefaultImage(this);\">");
                                b.AppendLine("</div>");
                                b.AppendLine("<div class=\"user_panel_left\">");
                                b.AppendLine("<div style=\"float:left;margin-right:5px;\">");
                                b.AppendLine("<a class=\"a16\" href=\"" + UrlHelper.MemberUrl(one.id) + "\">" + HttpUtility.HtmlEncode(one.cLoginName) + "</a><br>");
                                b.AppendLine("</div>");
                                b.AppendLine("<div class=\"rank\">" + Users.RankOf(one.id) + "</div>");
                                b.AppendLine("<div class=\"rank_score\">" + one.iRank + "</div>");
                                b.AppendLine("<div style=\"clear:both;\">");
                                b.AppendLine("" + Z.C("关注") + "&nbsp;:&nbsp;<a href=\"/Computer/Focus.aspx?id=" + one.id + "\">" + one.iFocus + "</a>  ");
                                b.AppendLine("" + Z.C("粉丝") + "&nbsp;:&nbsp;<a href=\"/Computer/Fans.aspx?id=" + one.id + "\">" + one.iFans + "</a>  ");
                                b.AppendLine("" + Z.C("微博") + "&nbsp;:&nbsp;<a href=\"/Computer/BlogList.aspx?id=" + one.id + "\">" + one.iBlogs + "</a> <br>");
                                b.AppendLine("" + Z.C("电话") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(one.cPhone) + " ");
                                b.AppendLine("" + Z.C("手机") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(one.cMobile) + "<br>");
                                b.AppendLine("" + Z.C("邮箱") + "&nbsp;:&nbsp;<a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(one.cMail) + "\">" + HttpUtility.HtmlEncode(one.cMail) + "</a> ");
                                b.AppendLine("ＱＱ&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(one.cQQ) + " ");
                                b.AppendLine("</div>");
                                b.AppendLine("</div>");
                                b.AppendLine("<div class=\"user_panel_right\">");
                                // If the viewer already follows this fan, the button has title
                                // "delete" and is 95px wide; otherwise it has title "create" and
                                // is 65px wide.
                                if (focus[info.idUser] != null)
                                {
                                    // FocusAction receives the fan id together with XString.MD5 of
                                    // that id as a string.
                                    b.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:95px;\" title=\"delete\" onclick=\"FocusAction(this," + one.id + ",'" + XString.MD5("" + one.id) + "')\">" + Z.C("取消关注(互粉)") + "</div>");
                                }
                                else
                                {
                                    b.AppendLine("<div name=\"over_obj\" class=\"fcs_out\" style=\"width:65px;\" title=\"create\" onclick=\"FocusAction(this," + one.id + ",'" + XString.MD5("" + one.id) + "')\">" + Z.C("关注") + "</div>");
                                }
                                // The message button opens the Weixin page in a 320x570 drop-down,
                                // with the fan id as listener.
                                b.AppendLine("<div name=\"over_obj\" class=\"msg_out\" style=\"width:65px;\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + one.id + "')\">" + Z.C("私信") + "</div>");
                                b.AppendLine("</div>");
                                b.AppendLine("</div>");
                            }
                        }
                    }
                }
                b.AppendLine("</div>");
                PageBuffer = b.ToString();
            }
        }
        #endregion //

        #region Page_Error(object sender, EventArgs e)
        /// <summary>
        /// Turns any unhandled exception into a Common.Error message in the response and clears it.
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
