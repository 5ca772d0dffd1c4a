/*
 * Handles a request by the signed-in user to follow another member. The id parameter must match
 * its checksum and must not be the caller's own id. The follow is then stored through
 * XFocus.Append, the follower and following counters are raised on both UserInfo objects, and a
 * notification message is posted to the followed member. The response body is the plain text "OK"
 * or "ERROR", and a visitor who is not logged in gets an empty body.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_FocusCreate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            UserInfo me = Users.Browse;
            if (me.IsLogin == false)
            {
                return;
            }
            int owner = 0;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric id, and a missing id leaves owner at 0.
                owner = int.Parse(Request["id"].ToString());
            }
            string checksum = "";
            if (Request["checksum"] != null)
            {
                checksum = XString.SqlSafe(Request["checksum"].ToString().ToLower());
            }
            else
            {
                Response.Write("ERROR");
                return;
            }

            // The checksum is compared, ignoring case, with XString.MD5 of the id as a decimal
            // string. UserInfo.aspx embeds that same value in its FocusAction call.
            if (string.Compare(checksum, XString.MD5(owner.ToString()), true) != 0)
            {
                Response.Write("ERROR");
                return;
            }

            if (owner == me.id)
            {
                Response.Write("ERROR");
                return;
            }
            // A false return from Append ends with ERROR before any counter or message changes.
            if (XFocus.Append(new FocusInfo(owner, me.id)) == false)
            {
                Response.Write("ERROR");
                return;
            }
            UserInfo him = Users.Find(owner);
            if (him.id == 0)
            {
                Response.Write("ERROR");
                return;
            }
            him.iFans += 1;
            me.iFocus += 1;
            StringBuilder sb = new StringBuilder();
            // The two language checks are independent: if neither flag is set the message body is
            // empty, and if both are set it holds both texts.
            if (XConfig.IsChinese)
            {
                sb.Append("哇！你好有魅力啊！“" + me.cLoginName + "”成为你的粉丝了耶...");
                sb.Append("<a href=\"" + UrlHelper.MemberUrl(me.id) + "\">点击查看TA的微博...</a>");
            }
            if (XConfig.IsEnglish)
            {
                sb.Append("YEH! " + me.cLoginName + " have been your fans...");
                sb.Append("<a href=\"" + UrlHelper.MemberUrl(me.id) + "\">Visit his blogs...</a>");
            }
            // XMessage.CodeOfWeiXin gets the recipient id first and the sender id second, the same
            // order as the MessageInfo arguments that follow.
            XMessage.Append(new MessageInfo(XMessage.CodeOfWeiXin(him.id, me.id), him.id, me.id, sb.ToString()));
            Response.Write("OK");
        }
    }
}
