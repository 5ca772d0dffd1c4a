/*
 * Lets a logged-in user replace their avatar. On postback it scans the posted files and takes the
 * first one whose extension is gif, jpg, jpeg or png. It deletes the previous avatar file unless
 * that path names the default image, saves the upload, makes a 90x90 thumbnail, stores the new
 * name and redirects. Anonymous requests stop at once. A plain load, or a postback with no
 * accepted file, leaves PageBuffer holding an img tag for the current avatar.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;
namespace ZenroTia.Page {
    public class _Mobile_Detail_Avatar : System.Web.UI.Page {
        public ZenroTia.Entity.UserInfo browse = new ZenroTia.Entity.UserInfo();
        public ZenroTia.Entity.UserInfo onwer = new ZenroTia.Entity.UserInfo();
        public ZenroTia.Entity.MemberInfo record;

		public string PageNavigate = "";
		public string PageEcho="<img src=\"/images/noname.gif\" style=\"border:solid 3px #7E7E7E;\">";
		public string PageBuffer = "";
		protected void Page_Load(object sender, EventArgs e)
		{
            // This local shadows the browse field, so the field keeps its freshly constructed
            // UserInfo.
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin) { return; }
            if (IsPostBack) {
                foreach (string str in Request.Files.AllKeys) {
                    HttpPostedFile f = Request.Files[str];
                    // Lowercasing and turning backslashes into slashes lets a full client path
                    // such as "C:\Pics\Me.PNG" reduce to "me.png" once everything up to the last
                    // slash is cut.
                    string filename = f.FileName.ToLower();
                    filename = filename.Replace("\\", "/");
                    int i = filename.LastIndexOf("/");
                    if (i >= 0) { filename = filename.Substring(i + 1, filename.Length - i - 1); }
                    // Empty pieces are dropped, so "photo." and ".png" each give a single piece
                    // and are skipped, while "a.b.jpg" yields "jpg".
                    string[] parts = filename.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 1) {
                        string ext = parts[parts.Length - 1];
                        if (ext == "gif" || ext == "jpg" || ext == "jpeg" || ext == "png") {
                            // If the old file cannot be deleted, the upload is aborted with a
                            // wrapped exception before the new file is written.
                            if (!browse.cAvatar.Contains("noname.gif")) {
                                if (File.Exists(Me.HostPath + browse.cAvatar)) {
                                    try {
                                        File.Delete(Me.HostPath + browse.cAvatar);
                                    } catch (Exception ex) {
                                        throw new Exception("ERROR " + ex.Message);
                                    }
                                }
                            }
                            string new_filename = XContent.Filename(browse.id, DateTime.Now, ext);
                            string savepath = Server.MapPath("/") + "/" + new_filename;
                            f.SaveAs(savepath);

                            //缩微图
                            Thumbs thumbs = new Thumbs();
                            // Source and target are the same name, so the thumbnail is made from
                            // the saved file under that one name.
                            thumbs.ToUserThumb(new_filename, new_filename, 90, 90);

                            // 提交到数据库
                            XMembers.Entity.UpdateByCommand(browse.id, "CAVATAR='" + new_filename + "'");
                            this.PageBuffer = "您的头像已经修改! ";
                            if (XConfig.IsEnglish) {
                                this.PageBuffer = "Yur avatar updated! ";
                            }

                            browse.cAvatar = new_filename;
                            // The redirect ends the request here, so the message just placed in
                            // PageBuffer is never rendered.
                            Response.Redirect("/Mobile/Detail.aspx");
                            return;
                        }
                    }
                }
            }

            this.PageBuffer = "<img src=\""+browse.cAvatar+"\" width=\"90\" height=\"90\" onerror=\"ShowDefaultImage(this);\" style=\"padding:1px;border:solid 3px #FFFBD6;\">";
		}
    }
}
