/*
 * Replaces the signed-in member's avatar on postback and otherwise shows the current one. For an
 * uploaded gif, jpg, jpeg or png it deletes the previous avatar file unless it is the default
 * noname image. It then saves the upload under a name from XContent.Filename, resizes it to 90 by
 * 90 with Thumbs, and writes the new path into the member record. Finally it emits a script that
 * reloads the member's detail page in the parent window. PageEcho and PageBuffer are read by the
 * page markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ZenroTia.Entity;


namespace ZenroTia.Page
{
    public partial class _Computer_Include_MemberAvatar : System.Web.UI.Page
    {
        /// <summary>
        /// 页面显示
        /// </summary>
        public string PageEcho = "<img src=\"/images/noname.gif\">";
        /// <summary>
        /// Status text shown after a successful update; it stays empty otherwise.
        /// </summary>
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo MySelf = Users.Browse;
            // Visitors who are not logged in keep the default noname image in PageEcho.
            if (MySelf.IsLogin == false) { return;  }
            if (IsPostBack)
            {
                foreach (string file in Request.Files.AllKeys)
                {
                    HttpPostedFile file1 = Request.Files[file];
                    // The client-supplied name is lower-cased and cut to the part after its last
                    // slash or backslash, so "C:\Pics\Me.PNG" becomes "me.png".
                    string name = file1.FileName.ToLower();
                    name = name.Replace("\\", "/");
                    int n = name.LastIndexOf("/");
                    if (n >= 0) { name = name.Substring(n + 1, name.Length - n - 1); }
                    string[] split_exts = name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    // RemoveEmptyEntries drops the empty piece before a leading dot, so ".png" or
                    // "png" yields one part and the file is ignored.
                    if (split_exts.Length > 1)
                    {
                        string ext = split_exts[split_exts.Length - 1];
                        if (ext == "gif" || ext == "jpg" || ext == "jpeg" || ext == "png")
                        {
                            //删除
                            if ((MySelf.cAvatar.Contains("noname.gif") == false) && File.Exists(Me.HostPath + MySelf.cAvatar))
                            {
                                try
                                {
                                    System.IO.File.Delete(Me.HostPath + MySelf.cAvatar);
                                }
                                catch (Exception ex)
                                {
                                    // A failed delete is rethrown before the new file is saved, so
                                    // no new avatar is written.
                                    throw new Exception("ERROR " + ex.Message);
                                }
                            }
                            //重名
                            string filename = XContent.Filename(MySelf.id, DateTime.Now, ext);
                            //保存到本地
                            string phyFilePath = Server.MapPath("/") + "/" + filename;
                            // The generated relative name is joined to the mapped web root for
                            // saving, and the same relative name is stored as the avatar path.
                            file1.SaveAs(phyFilePath);
                            //生成缩略图
                            Thumbs make = new Thumbs();
                            // The same name is given as source and target, so the resized image
                            // takes the place of the saved upload.
                            make.ToUserThumb(filename, filename, 90, 90);
                            //更新数据集
                            XMembers.Entity.UpdateByCommand(MySelf.id, "CAVATAR='" + filename + "'");
                            PageBuffer = "您的头像已经修改! ";
                            if (XConfig.IsEnglish) { PageBuffer = "Yur avatar updated! "; }
                            // The current UserInfo object is updated so the rest of this request
                            // sees the new path.
                            MySelf.cAvatar = filename;
                            PageEcho = "<script language=\"javascript\">parent.window.location='/Computer/Detail.aspx?id=" + MySelf.id + "';</script>";
                            // Returning after the first accepted file skips any further uploads
                            // and the default image echo below.
                            return;
                        }
                    }
                }
            }
            // The random query value makes the browser fetch the image again instead of showing a
            // cached copy of an old avatar.
            PageEcho = "<img src=\"" + MySelf.cAvatar + "?rnd=" + XRandom.LongIndex() + "\" onload=\"ImageCheck(this)\">";
        }

    }
}
