/*
 * Lets a logged-in user send files to another user, identified by the listener query value. On a
 * first view it only fills UserName, UserId and PageHelp for the page template. On postback it
 * stores each uploaded file, records a chat entry through XWeiXin.Append and a notification for
 * the listener through XMessage.Append, then redirects to the conversation page. Files that
 * Common.FileStyle classes as 1 are saved directly under the site root and shown inline as an
 * image tag; others go through XContent.Save and appear as a Download link.
 */
using System;
using System.Text;


using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZenroTia.Entity;

using ThumbDBLib;

namespace ZenroTia.Page
{
    public class _Mobile_WeiXin_Upload : System.Web.UI.Page
    {
        public string UserName = "";
        public string UserId   = "";
        public string PageBuffer = "";
        public string PageHelp = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo myInfo = Users.Browse;
            if (!myInfo.IsLogin) return;

            int listener_id = 0;
            if (Request["listener"] != null) { listener_id = int.Parse(Request["listener"].ToString()); }
            // With a missing or non-positive listener the visitor goes to Friends.aspx, and
            // Response.Redirect(url) ends the request, so nothing below runs with id 0.
            if (listener_id <= 0) Response.Redirect("Friends.aspx");
            UserInfo listener = Users.Find(listener_id);
            UserName = listener.cLoginName;
            UserId = listener_id.ToString();

            #region HTML
            StringBuilder sb = new StringBuilder();
            if (XConfig.IsChinese)
            {
                sb.AppendLine("<a href=\"/Mobile/WeiXin/Default.aspx?listener=" + UserId + "\">返回</a><br>");
                sb.AppendLine("私信允许您与好友之间发送文本、图片或其他任何文件。<br>");
                sb.AppendLine("请选择文档或图片发送给对方&nbsp;:&nbsp;<br>");
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("<a href=\"/Mobile/WeiXin/Default.aspx?listener=" + UserId + "\">BACK</a><br>");
                sb.AppendLine("You can send file, images to friend.<br>");
                sb.AppendLine("Please select file, images&nbsp;:&nbsp;<br>");
            }
            // PageHelp holds the back link and instructions, with the listener id embedded in the
            // link, for the page template to output.
            PageHelp = sb.ToString();
            #endregion
            // Uploads are handled only on postback; a plain GET stops after building the help
            // text.
            if (IsPostBack)
            {
                // Every posted file key is handled on its own, producing one chat entry and one
                // notification per file.
                foreach (string key in Request.Files.AllKeys)
                {
                    HttpPostedFile file = Request.Files[key];

                    // The time is taken once per file, so the stored path from XContent.Filename
                    // and the timestamp in the download link come from the same instant.
                    DateTime now = DateTime.Now;
                    // The name is lowercased before both the file name and the extension are taken
                    // from it, so Common.FileStyle sees a lowercase extension.
                    string path_name = Common.GetFilename(file.FileName.ToLower());
                    string lowcaseExtension = Common.GetExtention(file.FileName.ToLower());
                    string path_file = XContent.Filename(listener_id, now, lowcaseExtension);
                    // The target path joins the mapped site root and the relative path from
                    // XContent.Filename, and that same relative path is what the image tag points
                    // to.
                    string path_to = Server.MapPath("/") + "/" + path_file;
                    int int_file_style = Common.FileStyle(lowcaseExtension);
                    if (int_file_style == 1)
                    {
                        // An exception from saving, recording or notifying is caught and ignored,
                        // so the loop moves on to the next file and the redirect still happens.
                        try
                        {
                            file.SaveAs(path_to);
                            XWeiXin.Append(new WeiXinInfo(myInfo.id, listener_id, "<img src=\"" + path_file + "\" onload=\"imgAutosize(this)\">"));

                            StringBuilder sbLetter = new StringBuilder();
                            if (XConfig.IsChinese)
                            {
                                sbLetter.Append(myInfo.cLoginName + "给您发了私信图片！");
                                sbLetter.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + myInfo.id + "')\">点击查看</font>");
                            }
                            if (XConfig.IsEnglish)
                            {
                                sbLetter.Append(myInfo.cLoginName + " send you images.");
                                sbLetter.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + myInfo.id + "')\">show...</font>");
                            }
                            // The notification's first argument is the code XMessage.CodeOfWeiXin
                            // builds from the sender and listener ids; the listener is passed
                            // next, then the sender.
                            XMessage.Append(new MessageInfo(XMessage.CodeOfWeiXin(myInfo.id, listener_id),
                                                            listener_id,
                                                            myInfo.id,
                                                            sbLetter.ToString()));
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        // Unlike the image branch, this branch has no try block, so an exception
                        // from XContent.Save stops the loop before the redirect.
                        XContent.Save(path_file, file, now);
                        //record in list
                        XWeiXin.Append(new WeiXinInfo(myInfo.id, listener_id, "<font class=\"a\" onclick=\"Download("
                                                       + listener_id + ","
                                                       + myInfo.id + ",'"
                                                       + now.ToString(Common.F16).Substring(2) + "','"
                                                       + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(path_name)) + "')\">点击下载&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(path_name) + "</font>")
                                                       );

                        StringBuilder sbLetter = new StringBuilder();
                        if (XConfig.IsChinese)
                        {
                            sbLetter.Append(myInfo.cLoginName + "给您发了私信文件！");
                            sbLetter.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + myInfo.id + "')\">点击查看</font>");
                        }
                        if (XConfig.IsEnglish)
                        {
                            sbLetter.Append(myInfo.cLoginName + " send you files. ");
                            sbLetter.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + myInfo.id + "')\">show...</font>");
                        }
                        XMessage.Append(new MessageInfo(XMessage.CodeOfWeiXin(myInfo.id, listener_id),
                                                        listener_id,
                                                        myInfo.id,
                                                        sbLetter.ToString()));
                    }
                }
                // The redirect follows all files and returns the sender to the conversation with
                // the same listener.
                Response.Redirect("/Mobile/WeiXin/Default.aspx?listener=" + listener_id);
            }
        }
    }
}
