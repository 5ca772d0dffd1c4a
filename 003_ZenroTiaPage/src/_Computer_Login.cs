/*
 * Desktop login page. Logged-in visitors, and sites that have reached their user limit, are
 * redirected away. Everyone else gets the login form built into PageBuffer, and the credentials
 * are tried once both posted fields pass the Validater rules. When the limit from `GetCopyright`
 * is 10 or below, a notice about the free edition is added above the form, unless `GetRelease`
 * matches the value tested. Page_Error turns any unhandled exception into an error message written
 * to the response.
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
    public partial class _Computer_Login : System.Web.UI.Page
    {
        /// <summary>
        /// Localized title for the template. It stays empty when neither language flag is set.
        /// </summary>
        public String PageTitle = "";
        public String PageBuffer = "";
 
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo Employee = Users.Browse;
            if(Employee.IsLogin)
            {
                // The login check runs before the user-limit check here, so a logged-in visitor
                // reaches /Computer/ even when the limit is reached. Redirect ends the request.
                Response.Redirect("/Computer/");
            }

            if (Users.Count >= XConfig.GetCopyright)
            {
                Response.Redirect("/Computer/Copyright.aspx");
            }

            if (XConfig.IsChinese)
            {
                PageTitle = "登录 @" + XConfig.Info.cCompanyName;
            }
            if (XConfig.IsEnglish)
            {
                PageTitle = "Login @" + XConfig.Info.cCompanyName;
            }

            // Rules are rebuilt on each request. JustBetween bounds are 2..32 for the name and
            // 6..32 for the password, and Validater.Length() supplies each input's maxlength.
            Validater.Clear();
            if (XConfig.IsChinese)
            {
                Validater.Append(new ValidateInfo("cLoginName", "登录名", "2..16个汉字,实名最好！", (int)ValidateStyle.JustBetween, 2, 32));
                Validater.Append(new ValidateInfo("cPassword", "密码", "长度为6-32", (int)ValidateStyle.JustBetween, 6, 32));
            }
            if (XConfig.IsEnglish)
            {
                Validater.Append(new ValidateInfo("cLoginName", "LoginName", "2..16 chars", (int)ValidateStyle.JustBetween, 2, 32));
                Validater.Append(new ValidateInfo("cPassword", "Password", "6-32 chars", (int)ValidateStyle.JustBetween, 6, 32));
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<form id=\"form1\" name=\"form1\" action=\"Login.aspx\" method=\"post\">");
            sb.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td colspan=\"2\">");
            // The notice div is written only when the user limit is 10 or less. Its text appears
            // only when GetRelease differs from the tested value; otherwise, or with both language
            // flags off, the div is empty.
            if (XConfig.GetCopyright <= 10)
            {
                sb.AppendLine("<div style=\"color:#666666;padding:10px;padding-left:120px;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\">");
                if (XConfig.GetRelease != 2014)
                {
                    if (XConfig.IsChinese)
                    {
                        sb.AppendLine("欢迎使用" + XConfig.Info.cSoftwareName + "(免费版，注册用户数不得超过10) <br>");
                        sb.AppendLine("了解与购买商业版本请联系示例公司 <a href=\"http://www.vendor.example/diss/\" target=\"_blank\" style=\"color:#666666;\">http://www.vendor.example</a><br>");
                    }
                    if (XConfig.IsEnglish)
                    {
                        sb.AppendLine("Example Corp. " + XConfig.Info.cSoftware + " software support PC and mobile.<br>");
                        sb.AppendLine("Now you are using FREE " + XConfig.Info.cSoftware + ", limited 10 regist users.<br>");
                        sb.AppendLine("Can use windows IIS and SQL Server for business application.<br>");
                        sb.AppendLine("Please visit DISS homepage get more informations. <a href=\"http://www.vendor.example/diss/\" target=\"_blank\">http://www.vendor.example</a><br>");
                    }
                }
                sb.AppendLine("</div>");
            }
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td nowrap></td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<a href=\"/Computer/Regist.aspx\">" + Z.C("还没注册？") + "...</a>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
           
            Int32 Groups = 2;
            Int32 FlagAll = 0;

            // A field adds to FlagAll only if it passes its rule and is non-empty. A first request
            // with no posted values therefore renders the form without a login attempt.
            if (Validater.Execute("cLoginName") && Validater.Value().Length > 0) { FlagAll++; }
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            // The posted name is HTML-encoded when echoed back into the value attribute.
            sb.AppendLine("<input type=\"text\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"12\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            if (Validater.Execute("cPassword") && Validater.Value().Length > 0) { FlagAll++; }
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            // The password input is also refilled with the posted value, encoded the same way.
            sb.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"16\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            // With both fields valid the credentials are checked. A non-null Members.Default after
            // Login counts as success, and the redirect ends the request, so the error text below
            // is set only when login fails.
            if (FlagAll == Groups)
            {
                String LoginName = Validater.Value("cLoginName");
                String Password = Validater.Value("cPassword");
                Members Members = new Members();
                Members.Login(LoginName, Password, true);
                if (Members.Default != null)
                {
                    Response.Redirect("/Computer/");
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
                // Otherwise the summary echo is empty, and the row under the button shows nothing.
                Validater.Echo("");
            }

            sb.AppendLine("<tr>");
            sb.AppendLine("<td></td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<div id=\"submit_command\"><img src=\"/Images/submit.gif\" onclick=\"Finish();\"></div>");
            // Shows the summary echo decided above: the login error, or an empty string.
            sb.AppendLine("<div id=\"submit_echo\">" + Validater.Echo() + "</div>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</form>");
            PageBuffer = sb.ToString();
        }

        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException gives the innermost exception, so the message reflects the root
            // cause. ClearError then keeps ASP.NET from showing its own error page over this
            // output.
            Exception ex = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(ex.Message));
            Server.ClearError();
        }
    }
}
