/*
 * Lets a project's owner upload a new avatar image, and shows the current one at 90 by 90.
 * Page_Load returns early for anonymous visitors and for anyone who does not own the project. On
 * postback it walks every uploaded file. For each file with an allowed image extension, it deletes
 * the old avatar file, saves the new one, builds a 90x90 thumbnail and stores the new path on the
 * project. Finally it reloads the project and sets PageEcho, falling back to the default project
 * image.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_Include_ProjectAvatar : System.Web.UI.Page
    {
        /// <summary>
        /// The project id as text for the page markup. It stays "0" when no id is posted.
        /// </summary>
        public String PageIndex = "0";
        /// <summary>
        /// Bordered default image that the page keeps when Page_Load returns early.
        /// </summary>
        public String PageEcho = "<img src=\"/images/project.png\" style=\"padding:1px;border:solid 3px #7E7E7E;\">";
        public String PageBuffer = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo Employee = Users.Browse;
            if(!Employee.IsLogin)
            {
                return;
            }

            int idProject = 0;
            if (Request["id"] != null)
            {
                idProject = int.Parse(Request["id"].ToString());
                PageIndex = idProject.ToString();
            }

            //项目主人
            if (XProjects.Load(idProject).idUser != Employee.id)
            {
                // Visitors who do not own the project keep the default PageEcho, and no upload is
                // processed.
                return;
            }

            if (IsPostBack)
            {
                foreach (string name in Request.Files.AllKeys)
                {
                    HttpPostedFile upfile = Request.Files[name];
                    //read file extension name
                    string oldfilename = upfile.FileName.ToLower();
                    // Backslashes become slashes so the last-slash cut below strips a client path
                    // of either style. For example, "C:\Pics\Logo.PNG" becomes "logo.png".
                    oldfilename = oldfilename.Replace("\\", "/");
                    int i = oldfilename.LastIndexOf("/");
                    if (i >= 0)
                    {
                        oldfilename = oldfilename.Substring(i + 1, oldfilename.Length - i - 1);
                    }
                    // At least two non-empty parts are needed, so "logo" and ".png" are skipped,
                    // while "a.b.jpg" yields the extension "jpg".
                    string[] words = oldfilename.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 1)
                    {
                        string extname = words[words.Length - 1];
                        string[] valids = { "gif", "jpg", "jpeg", "png" };
                        for (int c = 0; c < valids.Length; c++)
                        {
                            if (extname == valids[c])
                            {
                                //删除原有照片
                                ProjectInfo info = XProjects.Load(idProject);
                                // The old file is deleted only if the current path is not the
                                // default project.png and the file exists. A failed delete is
                                // rethrown with an ERROR prefix, which ends processing of the
                                // upload.
                                if ((!info.cAvatar.Contains("project.png")) && System.IO.File.Exists(Me.HostPath + info.cAvatar))
                                {
                                    try { System.IO.File.Delete(Me.HostPath + info.cAvatar); } catch (Exception ex) { throw new Exception("ERROR " + ex.Message); }
                                }

                                //存放新的照片文件
                                String filename = XContent.Filename(Employee.id, DateTime.Now, extname);
                                // The file is saved under the site root using the relative name
                                // from XContent.Filename. That same relative name is what gets
                                // stored on the project.
                                String SavedFile = Server.MapPath("/") + "/" + filename;
                                upfile.SaveAs(SavedFile);

                                //建立用户大小图缓存
                                Thumbs thumb = new Thumbs();
                                thumb.ToUserThumb(filename, filename, 90, 90);

                                //保存到Project
                                XProjects.UpdateByCommand(idProject, "CAVATAR='" + filename + "'", false);
                                ProjectInfo Project = XProjects.Load(idProject);
                                Project.cAvatar = filename;
                            }
                        }
                    }
                }
            }

            ProjectInfo Info = XProjects.Load(idProject);
            // An empty cAvatar falls back to the default image. Both branches size the image to 90
            // by 90, without the border used in the field initializer.
            if (Info.cAvatar.Length > 0)
            {
                PageEcho="<img src=\"" + Info.cAvatar + "\" width=\"90\" height=\"90\">";
            }
            else
            {
                PageEcho = "<img src=\"/images/project.png\" width=\"90\" height=\"90\">";
            }
        }
    }
}
