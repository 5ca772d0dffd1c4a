/*
 * Mobile registration page that checks its own posted form and creates the account once every
 * counted check passes. Signed-in visitors go to the mobile home, and when same-router mode is on,
 * visitors not on the same router go to the login page. Validation rules are registered on
 * Validater first. Each field is then executed in turn, and its title, name, length, value and
 * message fill a table row. i counts passed checks and n the checks required. The form posts back
 * here, so one pass both redraws the form with messages and, when i reaches n, inserts the member,
 * signs them in and redirects.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ZenroTia.Entity;
using System.Text;

namespace ZenroTia.Page
{
    public class _Mobile_Regist : System.Web.UI.Page
    {
        #region --- 参数 ---

        /// <summary>
        /// 页面列表缓冲区
        /// </summary>
        public string PageBuffer = "";

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            // Redirect(string) ends the request, so a signed-in visitor never reaches the form.
            if (browse.IsLogin)
            {
                Response.Redirect("/Mobile/Default.aspx");
            }
            if (XConfig.Info.iSameRouter == 1 && !Me.SameRouter)
            {
                Response.Redirect("/Mobile/Login.aspx");
            }

            //有效性检验登记
            Validater.Clear();
            if (XConfig.IsChinese)
            {
                // Chinese sites allow 2 to 8 characters for the login name and English sites 2 to
                // 16; passwords are 6 to 32 either way.
                Validater.Append(new ValidateInfo("cLoginName", "登录名", "2..8个汉字,实名最好！", (int)ValidateStyle.Empty, 2, 8));
                Validater.Append(new ValidateInfo("cPassword", "密码", "长度为6-32", (int)ValidateStyle.Empty, 6, 32));
                Validater.Append(new ValidateInfo("cPassword2", "密码确认", "同上,长度为6-32", (int)ValidateStyle.Empty, 6, 32));
                Validater.Append(new ValidateInfo("cPasswordAdm", "注册口令", "请联系管理员获取口令", (int)ValidateStyle.Empty, 6, 32));
            }
            if (XConfig.IsEnglish)
            {
                Validater.Append(new ValidateInfo("cLoginName", "LoginName", "2..16 chars", (int)ValidateStyle.Empty, 2, 16));
                Validater.Append(new ValidateInfo("cPassword", "Password", "6-32 chars", (int)ValidateStyle.Empty, 6, 32));
                Validater.Append(new ValidateInfo("cPassword2", "PwdConfirm", "6-32 chars", (int)ValidateStyle.Empty, 6, 32));
                Validater.Append(new ValidateInfo("cPasswordAdm", "RegistPwd", "Contact admin to get it", (int)ValidateStyle.Empty, 6, 32));
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<form id=\"form1\" name=\"form1\" action=\"Regist.aspx\" method=\"post\" autocomplete=\"off\">");
            sb.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td nowrap></td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<a href=\"/Mobile/Login.aspx\">" + Z.C("已经注册了？请登录") + "...</a>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            #region ---有效性检验---

            //---有效性检验规则计数
            int n = 2; int i = 0;

            //---注册权限
            if (XConfig.Info.iRegistMode == 1)
            {
                // n starts at 2 for the login name and password-confirmation checks, and the
                // registration password adds a third only in this mode. The password field itself
                // adds no count.
                n++;

                // The parameterless Value, Title, Name, Length and Echo calls that follow are read
                // right after Execute for this field.
                Validater.Execute("cPasswordAdm");
                #region
                if (Validater.Value().Length > 0)
                {
                    // The comparison ignores case, so any capitalisation of the configured
                    // password passes. An empty value counts as neither a pass nor an error.
                    if (string.Compare(Validater.Value().ToLower(), XConfig.Info.cRegistPassword, true) != 0)
                    {
                        if (XConfig.IsChinese) { Validater.Echo("注册口令错误！请联系管理员。"); }
                        if (XConfig.IsEnglish) { Validater.Echo("ERROR: Regist password error!"); }
                    }
                    else { i++; }
                }
                #endregion

                sb.AppendLine("<tr>");
                sb.AppendLine("<td class=\"caption\">" + Validater.Title() + "&nbsp;:&nbsp;</td>");
                sb.AppendLine("<td>");
                // Posted values are HTML-encoded before being echoed back into the value
                // attribute.
                sb.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"12\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
                sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");

            }   //---有权限注册

            Validater.Execute("cLoginName");
            #region
            // Empty names skip the checks, so a first, unposted load shows no message and counts
            // nothing.
            if (Validater.Value().Length > 0)
            {
                UserInfo robber = Users.FindByName(Validater.Value());
                // A name already held by a user, found with an id above 0, is rejected before the
                // bad-name check runs.
                if (robber.id > 0)
                {
                    if (XConfig.IsChinese) { Validater.Echo("登录名“" + HttpUtility.HtmlEncode(Validater.Value()) + "”别人先用了！"); }
                    if (XConfig.IsEnglish) { Validater.Echo("LoginName(" + HttpUtility.HtmlEncode(Validater.Value()) + ") has been registed before!"); }
                }
                else if (Common.BadLoginname(Validater.Value()))
                {
                    if (XConfig.IsChinese) { Validater.Echo("登录名含有不允许的字或字母！"); }
                    if (XConfig.IsEnglish) { Validater.Echo("ERROR:invalid loginname"); }
                }
                else { i++; }
            }
            #endregion

            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<input type=\"text\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"8\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            Validater.Execute("cPassword");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"8\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            Validater.Execute("cPassword2");
            #region
            if (Validater.Value().Length > 0)
            {
                // Case-sensitive comparison with the first password, so Abc123 and abc123 fail.
                if (string.Compare(Validater.Value(), Validater.Value("cPassword"), false) != 0)
                {
                    if (XConfig.IsChinese) { Validater.Echo("两次密码不同！请检查！"); }
                    if (XConfig.IsEnglish) { Validater.Echo("ERROR: not same passwords"); }
                }
                else { i++; }
            }
            #endregion
            sb.AppendLine("<tr>");
            sb.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"8\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            sb.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            #endregion

            #region ---提交按钮---
            sb.AppendLine("<tr>");
            sb.AppendLine("<td></td>");
            sb.AppendLine("<td>");
            sb.AppendLine("<div id=\"submit_command\"><img src=\"/Images/submit.gif\" onclick=\"Finish();\"></div>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</form>");
            PageBuffer = sb.ToString();

            #endregion

            #region ---执行注册---
            // Registration runs only when every counted check passed: three passes are needed when
            // the registration password mode is on, otherwise two. On an unposted load i is 0, so
            // only the form is shown.
            if (i == n)
            {
                MemberInfo member = new MemberInfo();
                member.cLoginName = Validater.Value("cLoginName");
                member.cPassword = Validater.Value("cPassword");
                if (Users.Count == 0) { member.idStyle = 128; }  //为第一个用户授权管理员权限

                int MyId = 0;
                // Insert reports the new member's id through MyId; if the insert fails, nothing
                // else happens and the form in PageBuffer is shown.
                if (XMembers.Entity.Insert(member, out MyId))
                {
                    if (Users.Append(MyId))
                    {
                        XMembers.Entity.Login(member.cLoginName, member.cPassword, true);
                        Response.Redirect("/Mobile/");
                        return;
                    }
                    Response.Redirect("/Mobile/Copyright.aspx");
                }
            }

            #endregion
        }
    }
}
