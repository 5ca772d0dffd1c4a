/*
 * Returns an HTML fragment of a project's members, from id in the query. Each joiner of the
 * project becomes a card with the user's avatar and a link from UrlHelper.MemberUrl; a short
 * notice appears when the project has none. Visitors who are not signed in or have not joined the
 * project get an empty response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Text;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_ProjectMembers : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            int idProject = 0;
            // A missing id leaves the project at 0; a non-numeric one fails to parse.
            if (Request["id"] != null) { idProject = int.Parse(Request["id"].ToString()); }
            if (!Users.Browse.IsLogin || !XJoiners.Find(idProject, Users.Browse.id)) return;   // only the project's members see its members, as on its page

            StringBuilder sb = new StringBuilder();
            List<JoinerInfo> joins = XJoiners.MembersOf(idProject);
            if (joins.Count > 0)
            {
                foreach (JoinerInfo join in joins)
                {
                    // Each member is looked up by id to get the avatar and login name for the
                    // card.
                    UserInfo user = Users.Find(join.idUser);
                    sb.Append("<div style=\"float:left;width:80px;height:78px;text-align:center;padding-top:5px;background-color:#FFFFFF;margin-right:10px;margin-bottom:10px;border:solid 1px #EEEEEE;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\">");
                    sb.Append("<div style=\"clear:both;padding-left:15px;\"><div class=\"icon_pad\"><img id=\"user_icon\" tips=\"" + user.id + "\" src=\"" + user.cAvatar + "\" width=\"50\" height=\"50\"></div></div>");
                    sb.Append("<div style=\"clear:both;padding-top:3px;\">" + UrlHelper.MemberUrl(user.id, user.cLoginName) + "</div>");
                    sb.AppendLine("</div>");
                }
            }
            else
            {
                // The notice text depends on the site's language setting.
                if (XConfig.IsChinese) { sb.AppendLine("本项目尚无成员...<br>"); }
                if (XConfig.IsEnglish) { sb.AppendLine("No members..."); }
            }

            Response.Write(sb.ToString());

        }
    }
}
