/*
 * Handles sending files in a private conversation with the user given by the listener query value.
 * Page_Load checks the login and the listener, then fills UserName, UserId and the help text in
 * PageHelp. On postback it stores each uploaded file and records a conversation entry through
 * XWeiXin.Append. It also records a notice for the receiver through XMessage.Append, and finally
 * redirects back to the conversation page. Images are saved directly under the site root and
 * embedded inline, while other files go through XContent.Save and appear as a download action.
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
    public partial class _Computer_WeiXin_Upload : System.Web.UI.Page
    {
        public string UserName = "";
        public string UserId = "";
        public string PageBuffer = "";
        public string PageHelp = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 判断与提示...

            UserInfo user = Users.Browse;
            if (user.IsLogin == false)
            {
                // Anonymous visitors get the page with empty fields, and nothing is saved.
                return;
            }

            // listener is the receiver's user id. A missing value stays 0 and, like any
            // non-positive id, sends the visitor to Friends.aspx. Non-numeric text makes int.Parse
            // throw, and Page_Error then reports it.
            int listener = 0;
            if (Request["listener"] != null)
            {
                listener = int.Parse(Request["listener"].ToString());
            }
            if (listener <= 0)
            {
                Response.Redirect("Friends.aspx");
            }

            // The receiver's cLoginName is exposed through UserName, and the id through UserId.
            UserInfo use = Users.Find(listener);
            this.UserName = use.cLoginName;

            this.UserId = listener.ToString();

            StringBuilder builder = new StringBuilder();

            if (XConfig.IsChinese)
            {
                builder.AppendLine("<a href=\"/Computer/WeiXin/Default.aspx?listener=" + this.UserId + "\">返回</a><br>");
                builder.AppendLine("私信允许您与好友之间发送文本、图片或其他任何文件。<br>");
                builder.AppendLine("请选择文档或图片发送给对方&nbsp;:&nbsp;<br>");
            }
            if (XConfig.IsEnglish)
            {
                builder.AppendLine("<a href=\"/Computer/WeiXin/Default.aspx?listener=" + this.UserId + "\">BACK</a><br>");
                builder.AppendLine("You can send file, images to friend.<br>");
                builder.AppendLine("Please select file, images&nbsp;:&nbsp;<br>");
            }

            PageHelp = builder.ToString();

            #endregion

            StringBuilder buffer = new StringBuilder();

            #region 文件项收集整理
            #region 文件集合上传

            // Files are processed only on postback. A plain request just shows the help text.
            if (IsPostBack == true)
            {
                foreach (string eachkey in Request.Files.AllKeys)
                {
                    HttpPostedFile file = Request.Files[eachkey];

                    #region 计算...
                    // One timestamp per file is shared by the generated filename, XContent.Save
                    // and the download call, so all three refer to the same stored item.
                    DateTime time = DateTime.Now;

                    // The posted name is lowercased before its base name and extension are taken.
                    // The extension decides both the stored filename and the file style.
                    string sname = Common.GetFilename(file.FileName.ToLower());
                    string extention = Common.GetExtention(file.FileName.ToLower());
                    string filename = XContent.Filename(listener, time, extention);
                    string systematic = Server.MapPath("/") + "/" + filename;

                    int filestyle = Common.FileStyle(extention);

                    #endregion

                    // FileStyle 1 is the image case: the file is saved straight to the mapped path
                    // and embedded as an img tag. For other files, the download entry's name is
                    // JavaScript-string-encoded and then HTML-attribute-encoded, because it sits
                    // inside a JavaScript string within an onclick attribute.
                    if (filestyle == 1)
                    {
                        #region 保存为图片
                        // Any exception while saving or recording an image is discarded. That file
                        // then produces no entry and no notice, and the loop moves on to the next
                        // file.
                        try
                        {
                            file.SaveAs(systematic);

                            string subject = "<img src=\"" + filename + "\" onload=\"imgAutosize(this)\">";

                            XWeiXin.Append(new WeiXinInfo(user.id, listener, subject));

                            // 系统通知
                            StringBuilder notify = new StringBuilder();

                            if (XConfig.IsChinese)
                            {
                                // The notice link opens the conversation with the sender, so
                                // listener there is user.id. Each notice is addressed to the
                                // receiver under XMessage.CodeOfWeiXin(sender, receiver).
                                notify.Append("" + user.cLoginName + "给您发了私信图片！");
                                notify.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + user.id + "')\">点击查看</font>");
                            }
                            if (XConfig.IsEnglish)
                            {
                                notify.Append("" + user.cLoginName + " send images to you.");
                                notify.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + user.id + "')\">Show...</font>");
                            }
                                

                            XMessage.Append(new MessageInfo(XMessage.CodeOfWeiXin(user.id,listener),listener, user.id, notify.ToString()));
                        }
                        catch (Exception)
                        { }
                        #endregion
                    }
                    else
                    {
                        #region 保存为文件

                        // 保存文件到资源
                        XContent.Save(filename, file, time);

                        // 保存分发
                        XWeiXin.Append(new WeiXinInfo(user.id, listener, "<font class=\"a\" onclick=\"Download(" + listener + "," + user.id + ",'" + time.ToString(Common.F16).Substring(2) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(sname)) + "')\">点击下载&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(sname) + "</font>"));

                        // 系统通知
                        StringBuilder notify = new StringBuilder();

                        // Same notice shape as for images, with the file wording instead.
                        if (XConfig.IsChinese)
                        {
                            notify.Append("" + user.cLoginName + "给您发了私信文件！");
                            notify.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + user.id + "')\">点击查看</font>");
                        }
                        if (XConfig.IsEnglish)
                        {
                            notify.Append("" + user.cLoginName + " send files to you. ");
                            notify.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + user.id + "')\">show...</font>");
                        }
                            

                        XMessage.Append(new MessageInfo(XMessage.CodeOfWeiXin(user.id,listener),listener, user.id, notify.ToString()));

                        #endregion
                    }
                }

                // The redirect runs after the loop, even when no files were posted. It returns the
                // sender to the conversation with this receiver.
                Response.Redirect("/Computer/WeiXin/Default.aspx?listener=" + listener);
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// GetBaseException reports the root cause, and ClearError suppresses the default error
        /// page.
        /// </summary>
        protected void Page_Error(object sender, EventArgs e)
        {
            Exception objErr = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(objErr.Message));
            Server.ClearError();
        }
    }
}
