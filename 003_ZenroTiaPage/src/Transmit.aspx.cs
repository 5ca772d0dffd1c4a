/*
 * Renders a standalone HTML form for a logged-in user that posts an audience style, text content
 * and the requested entry id to /Utility/TransmitPrc.aspx. The id query value is passed to
 * XBlogs.Load and echoed back in a hidden from field. The project markup from XProjects.UserJoined
 * decides whether a project audience option appears, and the user's focus list fills a picker that
 * adds @mentions to the textarea. All markup, including three inline script functions that toggle
 * hidden rows and append mentions, is built in one StringBuilder and written straight to the
 * response.
 */
using System;
using System.Text;

using System.Collections.Generic;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_Transmit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The content type is set before anything is written, so the UTF-8 labels further down
            // are decoded as UTF-8 by the browser.
            Response.ContentType = "text/html;charset=UTF-8";

            UserInfo myInfo = Users.Browse;
            // A visitor who is not logged in gets an empty body, because nothing has been written
            // to the response yet.
            if (!myInfo.IsLogin) return;

            int idFrom = 0;
            // Without an id query value, idFrom stays 0, and that 0 is still passed to XBlogs.Load
            // and into the hidden from field.
            if (Request["id"] != null) { idFrom = int.Parse(Request["id"].ToString()); }
            XBlogs.Load(idFrom);

            // This markup is used twice: its length decides whether the project radio is offered,
            // and it fills the ext_title row.
            string htmlUserProject = XProjects.UserJoined(myInfo.id,"project");

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"x-ua-compatible\" content=\"IE=edge\">");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<style>");
            // Only mobile browsers get a zero body margin, which lets the fixed-width table sit
            // flush against the edges.
            if (Me.IsMobileBrower())
            { sb.AppendLine("body { margin:0px;padding:0px; }"); }
            sb.AppendLine("#tab2 td { padding:1px;color:#888888;font-size:12px; }");
            sb.AppendLine(".sbt       { float:left;width:60px;height:18px;padding-top:7px;background-color:#EEEEEE;border:solid 1px #CCCCCC;font-size:12px;text-align:center;cursor:pointer;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-right:3px; }");
            sb.AppendLine(".sbt:hover { float:left;width:60px;height:18px;padding-top:7px;background-color:#DADADA;border:solid 1px #CCCCCC;font-size:12px;text-align:center;cursor:pointer;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-right:3px; }");
            sb.AppendLine(".sbx       { float:left;width:40px;height:21px;padding-top:4px;background-color:#EEEEEE;border:solid 1px #CCCCCC;font-size:12px;text-align:center;cursor:pointer;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-right:3px; }");
            sb.AppendLine(".sbx:hover { float:left;width:40px;height:21px;padding-top:4px;background-color:#DADADA;border:solid 1px #CCCCCC;font-size:12px;text-align:center;cursor:pointer;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;margin-right:3px; }");
            sb.AppendLine("</style>");
            sb.AppendLine("<form id=\"formTransmit\" name=\"formTransmit\" action=\"/Utility/TransmitPrc.aspx\" method=\"post\">");
            sb.AppendLine("<table id=\"tab2\" width=\"300\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;text-align:left;\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("   <td>");
            #region 选项
            // The Chinese and English blocks are separate ifs, not an else-if, so both radio sets
            // render when both flags are true and none render when neither is, in which case no
            // idstyle value is posted.
            if (XConfig.IsChinese)
            {
                sb.AppendLine("      TO&nbsp;:&nbsp;");
                // Every radio shares the name idstyle, so exactly one value posts, and it is the
                // integer cast of a BlogStyle member; Weibo is checked by default.
                sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" checked value=\"" + (int)BlogStyle.Weibo + "\" onclick=\"ShowProject(false)\">广场 ");
                sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Public + "\" onclick=\"ShowProject(false)\">公共 ");
                sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Private + "\" onclick=\"ShowProject(false)\">私人 ");
                // The project option appears only when the markup has more than one character; a
                // one-character string hides it just as an empty one does.
                if (htmlUserProject.Length > 1)
                {
                    sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Project + "\" onclick=\"ShowProject(true)\">项目相关 ");
                }
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("      TO&nbsp;:&nbsp;");
                sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" checked value=\"" + (int)BlogStyle.Weibo + "\" onclick=\"ShowProject(false)\">Plaza ");
                sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Public + "\" onclick=\"ShowProject(false)\">Public ");
                sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Private + "\" onclick=\"ShowProject(false)\">Personal ");
                if (htmlUserProject.Length > 1)
                {
                    sb.AppendLine("      <input type=\"radio\" id=\"idstyle\" name=\"idstyle\" value=\"" + (int)BlogStyle.Project + "\" onclick=\"ShowProject(true)\">Projects ");
                }
            }
            #endregion
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            // This row starts hidden; the project radio calls ShowProject(true) to show it, and
            // every other radio calls ShowProject(false) to hide it again.
            sb.AppendLine("<tr id=\"ext_title\" style=\"display:none;\">");
            sb.AppendLine("   <td>");
            sb.AppendLine(htmlUserProject);
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            // The mention picker row also starts hidden and is toggled by the @ button through
            // ShowSay.
            sb.AppendLine("<tr id=\"ext_users\" style=\"display:none;\">");
            sb.AppendLine("   <td>");
            #region 关注的成员
            sb.AppendLine("<select onchange=\"AddSay(this)\">");
            // The first option is a placeholder with value *; AddSay ignores index 0, so choosing
            // it appends nothing.
            sb.AppendLine("<option value=\"*\">选择好友</option>");
            List<FocusInfo> listFoucs = XFocus.Query(myInfo.id, myInfo.id);
            foreach (FocusInfo info in listFoucs)
            {
                // Only entries whose idInfo IndexHelper.IsUser accepts are listed, and of those
                // only entries whose idUser is the current user and whose target Users.Find still
                // returns.
                if (IndexHelper.IsUser(info.idInfo))
                {
                    if (info.idUser != myInfo.id) continue;
                    UserInfo user = Users.Find(info.idInfo);
                    if (user == null) continue;
                    // The option value wraps the login name as " @name ", with spaces on both
                    // sides, so several picks appended in a row stay separated in the textarea.
                    sb.AppendLine("<option value=\" @" + user.cLoginName + " \">" + user.cLoginName + "</option>");
                }
            }
            sb.AppendLine("</select>");
            #endregion
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("   <td>");
            sb.AppendLine("      <textarea id=\"content\" name=\"content\" cols=\"20\" rows=\"3\" style=\"width:315px;height:80px;padding:10px;border:solid 1px #CCCCCC;\"></textarea>");
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("   <td>");
            // The hidden from field carries idFrom to the processing page alongside idstyle and
            // content.
            sb.AppendLine("         <input type=\"hidden\" id=\"from\" name=\"from\" value=\"" + idFrom + "\">");
            // There is no submit button; clicking this div calls submit() on the form by its name
            // formTransmit.
            sb.AppendLine("         <div class=\"sbt\" style=\"float:right;margin-right:0px;\" onclick=\"document.formTransmit.submit();return true;\"><img src=\"/images/right.gif\"></div>");
            sb.AppendLine("         <div class=\"sbx\" style=\"float:right;margin-right:2px;\" onclick=\"ShowSay()\">@</div>");
            sb.AppendLine("   </td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</form>");
            sb.AppendLine("<script language\"javascript\">");
            sb.AppendLine("function ShowProject(opt)");
            sb.AppendLine("{");
            sb.AppendLine("   var obj = document.getElementById('ext_title');");
            sb.AppendLine("   if(opt) obj.style.display = \"\";");
            sb.AppendLine("   else obj.style.display = \"none\";");
            sb.AppendLine("}");
            // ShowSay compares against the inline display value, which works because both rows set
            // display:none inline.
            sb.AppendLine("function ShowSay()");
            sb.AppendLine("{");
            sb.AppendLine("   var obj = document.getElementById('ext_users');");
            sb.AppendLine("   if(obj.style.display == \"none\") obj.style.display = \"\";");
            sb.AppendLine("   else obj.style.display = \"none\";");
            sb.AppendLine("}");
            // The selected option value is appended to the end of the textarea, not inserted at
            // the cursor.
            sb.AppendLine("function AddSay(obj)");
            sb.AppendLine("{");
            sb.AppendLine("   if(obj.selectedIndex>0) {");
            sb.AppendLine("      var v = obj.options[obj.selectedIndex].value;");
            sb.AppendLine("      var t = document.getElementById(\"content\");");
            sb.AppendLine("      t.value += v;");
            sb.AppendLine("   }");
            sb.AppendLine("}");
            sb.AppendLine("</script>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            // The complete document is written in a single call once every part has been
            // assembled.
            Response.Write(sb.ToString());
        }
    }
}
