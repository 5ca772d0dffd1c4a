/*
 * Builds the mobile login form and, when the posted name and password both pass validation, tries
 * to log the user in. The shared Validater is cleared and given one rule per field. Execute is
 * then called for each field in turn, and the Title, Name, Length, Value and Echo calls right
 * after it build that field's row. The finished markup is left in PageBuffer for the page
 * template. Visitors who are already logged in, or who log in successfully, are redirected into
 * the mobile area.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Login : System.Web.UI.Page
    {
        /// <summary>
        /// Form markup for the .aspx template to write out. It stays empty if a redirect ends the
        /// request first.
        /// </summary>
        public String PageBuffer = "";
 
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Users.Count >= XConfig.GetCopyright)
            {
                Response.Redirect("/Mobile/Copyright.aspx");
            }

            UserInfo Employee = Users.Browse;
            if(Employee.IsLogin)
            {
                Response.Redirect("/Mobile/Default.aspx");
            }

            // Rules are rebuilt on every request, in whichever language the config flags select.
            Validater.Clear();
            if (XConfig.IsChinese)
            {
                // Each rule gives the field name, caption, hint, JustBetween style and lower and
                // upper bounds: 2..32 for the name and 6..32 for the password.
                Validater.Append(new ValidateInfo("cLoginName", "登录名", "2..16个汉字,实名最好！", (int)ValidateStyle.JustBetween, 2, 32));
                Validater.Append(new ValidateInfo("cPassword", "密码", "长度为6-32", (int)ValidateStyle.JustBetween, 6, 32));
            }
            if (XConfig.IsEnglish)
            {
                Validater.Append(new ValidateInfo("cLoginName", "LoginName", "2..16 chars", (int)ValidateStyle.JustBetween, 2, 32));
                Validater.Append(new ValidateInfo("cPassword", "Password", "6-32 chars", (int)ValidateStyle.JustBetween, 6, 32));
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<form id=\"form1\" name=\"form1\" action=\"Login.aspx\" method=\"post\" autocomplete=\"off\">");
            sb.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td nowrap></td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<a href=\"/Mobile/Regist.aspx\">" + Z.C("还没注册？") + "...</a>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            // Groups is how many fields must pass, and FlagAll counts those that did.
            Int32 Groups = 2;
            Int32 FlagAll = 0;

            // A field counts only if it passes its rule and is non-empty. A first visit with no
            // posted values therefore never attempts a login.
            if (Validater.Execute("cLoginName") && Validater.Value().Length > 0) { FlagAll++; }
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<input type=\"text\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"8\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            if (Validater.Execute("cPassword") && Validater.Value().Length > 0) { FlagAll++; }
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"10\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            // Both fields passed, so the credentials are tried. A non-null Members.Default after
            // Login counts as success, and the redirect ends the request. Otherwise the error text
            // is stored as the echo.
            if (FlagAll == Groups)
            {
                String LoginName = Validater.Value("cLoginName");
                String Password = Validater.Value("cPassword");
                Members Members = new Members();
                Members.Login(LoginName, Password, true);
                if (Members.Default != null)
                {
                    Response.Redirect("/Mobile/");
                }
                
                if (XConfig.IsChinese)
                {
                    Validater.Echo("登录名、密码错误");
                }
                if (XConfig.IsEnglish)
                {
                    Validater.Echo("ERROR:login name or password");
                }
            }
            else
            {
                // Without a full set of valid fields the summary echo is set to an empty string.
                Validater.Echo("");
            }

            sb.AppendLine("<tr>");
            sb.AppendLine("<td></td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<div id=\"submit_command\"><img src=\"/Images/submit.gif\" onclick=\"Finish();\"></div>");
            // Shows the echo chosen above: the error after a failed login, or an empty string.
            sb.AppendLine("<div id=\"submit_echo\">" + Validater.Echo() + "</div>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</form>");
            PageBuffer = sb.ToString();
        }
    }
}
