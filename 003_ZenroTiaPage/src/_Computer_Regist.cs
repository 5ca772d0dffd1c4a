/*
 * Registers a new account from a posted form that is checked field by field. The shared Validater
 * is cleared and loaded with one entry per field. Each Execute(name) then makes that field the one
 * that the argument-less Title, Name, Value, Length and Echo calls use while its table row is
 * built. Each passed check adds to iValids. Only when iValids equals iChecks is the member
 * inserted, added to Users, logged in and redirected. Page_Error turns any unhandled exception
 * into a message written to the response.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;


namespace ZenroTia.Page {

public partial class _Computer_Regist : System.Web.UI.Page
{
    public string PageTitle = "";
    public string PageBuffer = "";

    protected void Page_Load(object sender, System.EventArgs e) {
        UserInfo Me = Users.Browse;
        if (Me.IsLogin) {
            Response.Redirect("/Computer/");
        }
        // When the site is limited to the local network and this visitor is outside it, only a
        // notice is shown and nothing is registered.
        if (XConfig.Info.iSameRouter == 1 && !Me.SameRouter) {
            StringBuilder _tipinfo = new StringBuilder();
            _tipinfo.AppendLine("<div style=\"color:#FF0001;padding:10px;padding-left:120px;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\">");
            if (XConfig.IsChinese) {
                _tipinfo.AppendLine("管理员设置本系统：仅限局域网用户访问；<br>");
                _tipinfo.AppendLine("所以实际上您无法注册！<br>");
                _tipinfo.AppendLine("请联系管理员或请联系联高软件 <a href=\"http://www.vendor.example/diss/\" target=\"_blank\">http://www.vendor.example</a><br>");
            }
            if (XConfig.IsEnglish) {
                _tipinfo.AppendLine("This system can only visit in intranet (Local networks).<br>");
                _tipinfo.AppendLine("So you cann't regist yet.<br>");
                _tipinfo.AppendLine("Please visit DISS homepage get more informations. <a href=\"http://www.vendor.example/diss/\" target=\"_blank\">http://www.vendor.example</a><br>");
            }
            _tipinfo.AppendLine("</div>");
            PageBuffer = _tipinfo.ToString();
            return;
        }

        if (XConfig.IsChinese) {
            PageTitle = "注册 @" + XConfig.Info.cCompanyName + "";
        }
        if (XConfig.IsEnglish) {
            PageTitle = "Regist @" + XConfig.Info.cCompanyName + "";
        }
        // The field list must be rebuilt per request before any Execute call. The language decides
        // the login name limit: 2..8 in Chinese, 2..16 in English.
        Validater.Clear();
        if (XConfig.IsChinese) {
            Validater.Append(new ValidateInfo("cLoginName", "登录名", "2..8个汉字,实名最好！", (int)ValidateStyle.Empty, 2, 8));
            Validater.Append(new ValidateInfo("cPassword", "密码", "长度为6-32", (int)ValidateStyle.Empty, 6, 32));
            Validater.Append(new ValidateInfo("cPassword2", "密码确认", "同上,长度为6-32", (int)ValidateStyle.Empty, 6, 32));
            Validater.Append(new ValidateInfo("cPasswordAdm", "注册口令", "请联系管理员获取口令", (int)ValidateStyle.Empty, 6, 32));
        }
        if (XConfig.IsEnglish) {
            Validater.Append(new ValidateInfo("cLoginName", "LoginName", "2..16 chars", (int)ValidateStyle.Empty, 2, 16));
            Validater.Append(new ValidateInfo("cPassword", "Password", "6-32 chars", (int)ValidateStyle.Empty, 6, 32));
            Validater.Append(new ValidateInfo("cPassword2", "PwdConfirm", "6-32 chars", (int)ValidateStyle.Empty, 6, 32));
            Validater.Append(new ValidateInfo("cPasswordAdm", "RegistPwd", "Contact admin to get it", (int)ValidateStyle.Empty, 6, 32));
        }
        StringBuilder buffer = new StringBuilder();
        buffer.AppendLine("<form id=\"form1\" name=\"form1\" action=\"Regist.aspx\" method=\"post\" autocomplete=\"off\">");
        buffer.AppendLine("<table id=\"common_table\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td colspan=\"2\">");
        // The free-edition notice appears when GetCopyright is at most 10. When GetRelease is
        // 2014, the styled div is still emitted but stays empty.
        if (XConfig.GetCopyright <= 10) {
            buffer.AppendLine("<div style=\"color:#666666;padding:10px;padding-left:120px;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\">");
            if (XConfig.GetRelease != 2014) {
                if (XConfig.IsChinese) {
                    buffer.AppendLine("欢迎使用" + XConfig.Info.cSoftwareName + "(免费版，注册用户数不得超过10)<br>");
                    buffer.AppendLine("了解与购买商业版本请联系联高软件 <a href=\"http://www.vendor.example/diss/\" target=\"_blank\" style=\"color:#666666;\">http://www.vendor.example</a><br>");
                }
                if (XConfig.IsEnglish) {
                    buffer.AppendLine("Beijing Elvitra Ltd. "+ XConfig.Info.cSoftware +" software support PC and mobile.<br>");
                    buffer.AppendLine("Now you are using FREE "+ XConfig.Info.cSoftware +", limited 10 regist users.<br>");
                    buffer.AppendLine("Can use windows IIS and SQL Server for business application.<br>");
                    buffer.AppendLine("Please visit DISS homepage get more informations. <a href=\"http://www.vendor.example/diss/\" target=\"_blank\" style=\"color:#666666;\">http://www.vendor.example</a><br>");
                }
            }
            buffer.AppendLine("</div>");
        }
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td nowrap></td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<a href=\"/Computer/Login.aspx\">"+ Z.C("已经注册了？请登录") +"...</a>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");

        // Login name and password confirmation always count. The registration password adds a
        // third check only in mode 1.
        int iChecks = 2; // checks item count, fixed
        int iValids = 0;
        if (XConfig.Info.iRegistMode == 1) {
            iChecks += 1;
            // An empty value skips the check and adds nothing to iValids. A wrong value shows an
            // error message; a correct one, compared ignoring case, counts as valid.
            Validater.Execute("cPasswordAdm");
            if (Validater.Value().Length > 0) {
                if (string.Compare(Validater.Value().ToLower(), XConfig.Info.cRegistPassword, true) != 0) {
                    if (XConfig.IsChinese) {
                        Validater.Echo("注册口令错误！请联系管理员。");
                    }
                    if (XConfig.IsEnglish) {
                        Validater.Echo("ERROR: Regist password error!");
                    }
                } else {
                    iValids++;
                }
            }

            buffer.AppendLine("<tr>");
            buffer.AppendLine("<td class=\"caption\">" + Validater.Title() + "&nbsp;:&nbsp;</td>");
            buffer.AppendLine("<td>");
            buffer.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"12\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
            buffer.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
            buffer.AppendLine("</td>");
            buffer.AppendLine("</tr>");
        }

        Validater.Execute("cLoginName");
        if (Validater.Value().Length > 0) {
            // FindByName returns an object whose id is above 0 when the name is already taken.
            // Only a free name that also passes Common.BadLoginname counts.
            UserInfo _info = Users.FindByName(Validater.Value());
            if (_info.id > 0) {
                if (XConfig.IsChinese) {
                    Validater.Echo("登录名“" + HttpUtility.HtmlEncode(Validater.Value()) + "”别人先用了！");
                }
                if (XConfig.IsEnglish) {
                    Validater.Echo("LoginName(" + HttpUtility.HtmlEncode(Validater.Value()) + ") has been registed before!");
                }
            } else {
                if (Common.BadLoginname(Validater.Value())) {
                    if (XConfig.IsChinese) {
                        Validater.Echo("登录名含有不允许的字或字母！");
                    }
                    if (XConfig.IsEnglish) {
                        Validater.Echo("ERROR:invalid loginname");
                    }
                } else {
                    iValids++;
                }
            }
        }
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<input type=\"text\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"12\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
        buffer.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");

        // The password itself adds nothing to iValids; it is checked only by comparing the
        // confirmation with it.
        Validater.Execute("cPassword");
        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"16\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
        buffer.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");

        Validater.Execute("cPassword2");
        if (Validater.Value().Length > 0) {
            // Compared case-sensitively. For example, "Abc123" against "abc123" gives the mismatch
            // message.
            if (string.Compare(Validater.Value(), Validater.Value("cPassword"), false) != 0) {
                if (XConfig.IsChinese) {
                    Validater.Echo("两次密码不同！请检查！");
                }
                if (XConfig.IsEnglish) {
                    Validater.Echo("ERROR: not same passwords");
                }
            } else {
                iValids++;
            }
        }

        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td class=\"caption\" nowrap>" + Validater.Title() + "&nbsp;:&nbsp;</td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<input type=\"password\" id=\"" + Validater.Name() + "\" name=\"" + Validater.Name() + "\" size=\"16\" maxlength=\"" + Validater.Length() + "\" value=\"" + HttpUtility.HtmlEncode(Validater.Value()) + "\">");
        buffer.AppendLine("<span class=\"check_echo\">" + Validater.Echo() + "</span>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");

        buffer.AppendLine("<tr>");
        buffer.AppendLine("<td></td>");
        buffer.AppendLine("<td>");
        buffer.AppendLine("<div id=\"submit_command\"><img src=\"/Images/submit.gif\" onclick=\"Finish();\"></div>");
        buffer.AppendLine("</td>");
        buffer.AppendLine("</tr>");
        buffer.AppendLine("</table>");
        buffer.AppendLine("</form>");
        PageBuffer = buffer.ToString();
        // A first GET posts nothing, so all values are empty and iValids stays 0, which never
        // equals iChecks. In mode 1, all three checks must pass for 3 == 3.
        if (iValids == iChecks) {
            MemberInfo _info = new MemberInfo();
            _info.cLoginName = Validater.Value("cLoginName");
            _info.cPassword = Validater.Value("cPassword");
            // Only the very first registered account gets idStyle 128.
            if (Users.Count == 0) {
                _info.idStyle = 128;
            }
            int idUser = 0;
            if (XMembers.Entity.Insert(_info, out idUser)) {
                if (Users.Append(idUser)) {
                    XMembers.Entity.Login(_info.cLoginName,_info.cPassword,true);
                    Response.Redirect("/Computer/");
                } else {
                    Response.Redirect("/Computer/Copyright.aspx");
                }
            }
        }
    }
    /// <summary>
    /// Writes the base exception's message through Common.Error, then Server.ClearError stops
    /// ASP.NET's normal error handling.
    /// </summary>
    protected void Page_Error(object sender, System.EventArgs e) {
        Exception _pageerror = Server.GetLastError().GetBaseException();
        Response.Write(Common.Error(_pageerror.Message));
        Server.ClearError();
    }
}

}
