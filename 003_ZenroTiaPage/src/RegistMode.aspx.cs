/*
 * Admin page that switches registration between mode 0, the normal mode, and mode 1, the password
 * mode. The choice is saved through XConfig. PageResult carries "OK", the config save error with a
 * write-permission hint, or a validation message. Whatever the outcome, PageBuffer is rebuilt from
 * XConfig.Info as two radio-style divs and a hidden registmode field, so it reflects the mode
 * actually in effect.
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
    public partial class _Admin_RegistMode : System.Web.UI.Page
    {
        /// <summary>
        /// 缓存页面
        /// </summary>
        public string PageBuffer = "";
        //错误信息
        public string PageResult = "";
        //重置
        public string PagePassword = "";
        /// <summary>
        /// 页面输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo me = Users.Browse;
            // Response.Redirect(string) ends the response, so non-admins never reach the form
            // handling.
            if (me.IsAdmin == false) { Response.Redirect("/"); }
            if (Request.Form.Count > 0)
            {
                //保存模式
                int mode = 0;
                if (Request.Form["registmode"] != null)
                {
                    // int.Parse throws on a non-numeric value. Mode 0 is saved at once, while mode
                    // 1 waits for the password check below.
                    mode = int.Parse(Request.Form["registmode"].ToString());
                    // 保存配置
                    if (mode == 0) { XConfig.Info.iRegistMode = mode; XConfig.Save(); }
                    PageResult = "OK";
                    // XConfig._err holds any error from the last save, and a non-empty value
                    // replaces "OK".
                    if (XConfig._err.Length > 0)
                    {
                        PageResult = XConfig._err + "<br>请为 config.xml 文件添加 Users 修改（写入）权限。";
                    }
                }
                if (mode == 1)
                {
                    if (Request.Form["RegistPassword"] != null)
                    {
                        // The minimum of 6 characters is measured on the raw input, before
                        // lower-casing and SqlSafe.
                        if (Request.Form["RegistPassword"].ToString().Length >= 6)
                        {
                            // Clearing _err first makes the check below reflect only this save.
                            XConfig._err = "";
                            XConfig.Info.iRegistMode = mode;
                            // The registration password is kept lower-cased after passing through
                            // XString.SqlSafe.
                            XConfig.Info.cRegistPassword = XString.SqlSafe(Request.Form["RegistPassword"].ToString().ToLower());
                            XConfig.Save();
                            XConfig.Info.cRegistPassword = XString.SqlSafe(Request.Form["RegistPassword"].ToString().ToLower());
                            PageResult = "OK";
                            if (XConfig._err.Length > 0)
                            {
                                PageResult = XConfig._err + "<br>请为 config.xml 文件添加 Users 修改（写入）权限。";
                            }
                        }
                        else
                        {
                            // A short or missing password leaves iRegistMode unchanged.
                            PageResult = "注册口令太短了";
                        }
                    }
                    else
                    {
                        PageResult = "必须输入注册口令";
                    }
                }
            }
            StringBuilder str = new StringBuilder();
            // The class radio1 marks the selected mode and radio2 the other one. For example, with
            // iRegistMode 1 the first div gets radio2 and the second gets radio1.
            str.AppendLine("<div class=\"radio" + (XConfig.Info.iRegistMode == 0 ? "1" : "2") + "\" id=\"registmode_radio\" name=\"registmode_radio\" value=\"0\">常规模式</div>");
            str.AppendLine("<div class=\"radio" + (XConfig.Info.iRegistMode == 1 ? "1" : "2") + "\" id=\"registmode_radio\" name=\"registmode_radio\" value=\"1\">口令模式</div>");
            // This hidden field is what posts back as registmode on the next submit.
            str.AppendLine("<input type=\"hidden\" id=\"registmode\" name=\"registmode\" value=\"" + XConfig.Info.iRegistMode + "\">");
            PageBuffer = str.ToString();
            
        }
    }
}
