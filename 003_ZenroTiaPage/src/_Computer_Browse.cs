/*
 * Renders a file browser for the EasyShare folder and the share roots listed one per line in
 * XConfig.Info.cSharePath. Page_Load decrypts the path parameter into path_string and PathArray.
 * The helpers NavigateOfDir, VirtualLast, IsRoot, RootOf and LevelOf then read those fields to
 * build the breadcrumb, the up-one-level tile and the root tiles. Folders are written as HTML
 * tiles, while visible files go into JavaScript arrays that a client-side PageShow function draws,
 * and all of it ends up in PageBuffer. Any exception during the request is turned by Page_Error
 * into an error block in the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Collections;
using System.Net.Mail;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ZenroTia.Entity;
using ThumbDBLib;


namespace ZenroTia.Page
{
    public partial class _Computer_Browse : System.Web.UI.Page
    {
        /// <summary>
        /// 缓存页面
        /// </summary>
        public string PageBuffer = "";

        /// <summary>
        /// The current path split on '/' after trailing slashes are trimmed. It is set in Page_Load
        /// before any helper reads it.
        /// </summary>
        private string[] PathArray;
        /// <summary>
        /// The current directory, always ending in '/'.
        /// </summary>
        private string path_string = "";
        /// <summary>
        /// The mapped EasyShare folder with forward slashes and a trailing '/'. It is checked as
        /// the first allowed root.
        /// </summary>
        private string path_root = "";

        public string PageTitle = "";
        /// <summary>
        /// 页面输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        protected void Page_Load(object sender, EventArgs e)
        {
            PageTitle = "#易享# @" + XConfig.Info.cCompanyName;
            if (XConfig.IsEnglish)
            {
                PageTitle = "#EasyShare @" + XConfig.Info.cCompanyName;
            }

            UserInfo me = Users.Browse;
            // Response.Redirect(string) ends the response, so anonymous visitors get no listing.
            if (me.IsLogin == false) { Response.Redirect("/Computer/Login.aspx"); }
            string path_inc = Server.MapPath("/").ToLower().Replace("\\", "/");
            string app_path = Server.MapPath("/EasyShare").Replace("\\", "/");
            path_root = app_path + "/";
            string path = app_path;
            if (Request["path"] != null)
            {
                // The path arrives encrypted by XString.UrlEncrypt, which every link on this page
                // uses.
                path = XString.UrlDecrypt(Request["path"].ToString());
            }
            // The trailing slash lets the path be compared with path_root and joined with entry
            // names.
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            this.path_string = path;
            // For example, "D:/web/EasyShare/docs/" becomes ["D:", "web", "EasyShare", "docs"].
            this.PathArray = path.TrimEnd('/').Split(new char[] { '/' });
            StringBuilder sb = new StringBuilder();
            StringBuilder script = new StringBuilder();
            // current_path hands the client script the current directory in encrypted form.
            script.AppendLine("current_path = \"" + XString.UrlEncrypt(path_string) + "\";");
            script.AppendLine("var fileArray = new Array();");
            script.AppendLine("var fileNames = new Array();");
            int count = 0;
            int file_pre = 0;

            // NavigateOfDir both validates the path and builds the breadcrumb. Its "Invalid"
            // result redirects before anything is listed.
            string navbar = this.NavigateOfDir();
            if (navbar.StartsWith("Invalid"))
            {
                Response.Redirect("/Computer/");
            }
            sb.AppendLine("<div style=\"border-bottom:solid 1px #EEEEEE;padding-top:10px;padding-bottom:10px;margin-bottom:20px;\">");
            sb.AppendLine("<div style=\"float:left;margin-right:10px;\">" + "<a href=\"/Computer/Browse.aspx\">" + Z.C("易享") + "&trade;</a></div>");
            sb.AppendLine("<div style=\"float:left;margin-right:10px;border-left:dotted 1px #EE0000;padding-left:10px;\">" + navbar + "</div>");
            // The add-folder link appears for admins or when Me.Hostname equals Me.remoteIP.
            if (me.IsAdmin || Me.Hostname == Me.remoteIP)
            {
                sb.AppendLine("<div id='new_path' style=\"float:left;margin-right:10px;border-left:dotted 1px #EE0000;padding-left:10px;\"><a href=\"javascript:void(0);\" onclick=\"ShowAdd();return false;\">" + Z.C("添加文件夹") + "</a></div>");
                // The remove link appears only for a requested path that is a configured root
                // other than the EasyShare folder. It forwards the encrypted path as it was
                // received.
                if (Request["path"] != null && IsRoot(path) && path != path_root)
                {
                    sb.AppendLine("<div style=\"float:left;margin-right:10px;border-left:dotted 1px #EE0000;padding-left:10px;\"><a href=\"/Utility/PathPrc.aspx?opr=del&path=" + Request["path"].ToString() + "\">" + Z.C("取消") + "(" + path + ")</a></div>");
                }
            }
            sb.AppendLine("<div style=\"float:left;margin-right:10px;border-left:dotted 1px #EE0000;padding-left:10px;\"><a href=\"http://help.example/diss/easyshare.aspx\" target=\"_blank\">#" + Z.C("帮助") + "#</a></div>");
            sb.AppendLine("<div style=\"clear:both;line-height:0px;font-size:1px;\"></div>");
            sb.AppendLine("</div>");
            // The up tile needs more segments than the root the path falls under. For example,
            // under root "D:/share/" (2 segments), "D:/share/a/" (3 segments) gets a tile linking
            // to VirtualLast, which is "D:/share/".
            if (!IsRoot(path) && LevelOf(path) > LevelOf(RootOf(path)))
            {
                sb.AppendLine("<div id=\"panel\" onclick=\"window.location='/Computer/Browse.aspx?path=" + XString.UrlEncrypt(this.VirtualLast()) + "';\" title=\"" + VirtualLast() + "\">");
                sb.AppendLine("<img src=\"/images/folders/file_last.gif\">");
                sb.AppendLine("<div id=\"filename\">" + Z.C("上级目录") + "</div>");
                sb.AppendLine("</div>");
                // file_pre counts the tiles placed before the file list and is passed to the
                // client.
                file_pre += 1;
            }

            // At the EasyShare root, each non-empty line of cSharePath becomes a tile linking to
            // that share.
            if (path == path_root)
            {
                string[] dirs = XConfig.Info.cSharePath.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string dir in dirs)
                {
                    if (dir.Length > 0)
                    {
                        sb.AppendLine("<div id=\"panel\" onclick=\"window.location='/Computer/Browse.aspx?path=" + XString.UrlEncrypt(dir) + "';\" title=\"" + dir + "\">");
                        sb.AppendLine("<img src=\"/images/folders/file_user.gif\">");
                        sb.AppendLine("<div id=\"filename\">" + dir + "</div>");
                        sb.AppendLine("</div>");
                        file_pre += 1;
                    }
                }
            }

            string thumb_db = path + "/Thumbs.db";
            Hashtable ht_thumbnail = new Hashtable();
            // Only names listed in Thumbs.db that also exist in this folder go into ht_thumbnail.
            if (File.Exists(thumb_db))
            {
                ThumbDB thumb = new ThumbDB(thumb_db);
                foreach (string f in thumb.GetThumbfiles())
                {
                    if (File.Exists(path + "/" + f))
                    {
                        // Hashtable.Add throws ArgumentException if the same name is listed twice.
                        ht_thumbnail.Add(f, f);
                    }
                }
            }
            try
            {
                // The entries are walked twice so that all folders come before all files.
                string[] filelist = Directory.GetFileSystemEntries(path);
                if (filelist != null)
                {
                    for (int i = 0; i < filelist.Length; i++)
                    {
                        if (Directory.Exists(filelist[i]))
                        {
                            string f_name = filelist[i].Replace("\\", "/");
                            string url = XString.UrlEncrypt(f_name);
                            sb.AppendLine("<div id=\"panel\" onclick=\"window.location='/Computer/Browse.aspx?path=" + url + "';\">");
                            sb.AppendLine("<img src=\"/images/folders/file_folder.gif\" title=\"" + f_name + "\">");
                            // Substring(path.Length) strips the current directory, leaving only
                            // the folder's own name.
                            sb.AppendLine("<div id=\"filename\">" + f_name.Substring(path.Length) + "</div>");
                            sb.AppendLine("</div>");
                            file_pre += 1;
                        }
                    }
                    for (int i = 0; i < filelist.Length; i++)
                    {
                        if (File.Exists(filelist[i]))
                        {
                            FileInfo file = new FileInfo(filelist[i]);
                            // Hidden files are skipped and do not advance count.
                            if ((file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                            {
                                string f_name = filelist[i].Replace("\\", "/");
                                string img_name = FileIcon(f_name);
                                string w_name = f_name.Substring(f_name.LastIndexOf("/") + 1);
                                // Each fileNames entry is "name|icon".
                                script.AppendLine("fileNames[" + count + "]=\"" + w_name + "|" + FileIcon(filelist[i]) + "\";");
                                // The fileArray prefix is '@' for an image listed in Thumbs.db,
                                // '*' for any other image and '!' for a non-image file. The
                                // encrypted full path follows the prefix.
                                if (img_name == "file_img.gif")
                                {
                                    if (ht_thumbnail[w_name] != null)
                                    {
                                        script.AppendLine("fileArray[" + count + "]=\"@" + XString.UrlEncrypt(f_name) + "\";");
                                    }
                                    else
                                    {
                                        script.AppendLine("fileArray[" + count + "]=\"*" + XString.UrlEncrypt(f_name) + "\";");
                                    }
                                }
                                else
                                {
                                    script.AppendLine("fileArray[" + count + "]=\"!" + XString.UrlEncrypt(f_name) + "\";");
                                }
                                // count indexes fileNames and fileArray in step, so both arrays
                                // hold the same visible files.
                                count++;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The wrapped exception reaches Page_Error, which shows its message.
                throw new Exception("易享文档操作错误" + ex.Message);
            }

            sb.AppendLine("<span id=\"show_panel\"></span>");
            // file_count and file_pre must be set before PageShow() runs.
            script.AppendLine("file_count=" + count + ";");
            script.AppendLine("file_pre=" + file_pre + ";");
            script.AppendLine("PageShow();");

            sb.AppendLine("<script language=\"javascript\">");
            sb.AppendLine(script.ToString());
            sb.AppendLine("</script>");
            this.PageBuffer = sb.ToString();
        }
        //当前目录路径
        private string NavigateOfDir()
        {
            // Returns breadcrumb HTML, or a string starting with "Invalid" when the path is
            // rejected.
            string root = "";
            string app_path = this.path_root.Replace("\\", "/");
            string[] user_paths = (app_path + "\n" + XConfig.Info.cSharePath).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string segment in this.path_string.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // A segment that is empty after trimming trailing dots and spaces, such as ".",
                // ".." or "a. ", rejects the path.
                if (segment.TrimEnd('.', ' ').Length == 0)
                {
                    return "Invalid directory!";
                }
            }
            bool valid = false;
            foreach (string user_path in user_paths)
            {
                // The first root that matches as a case-insensitive prefix wins, with the
                // EasyShare folder tried first.
                if (this.path_string.StartsWith(user_path, StringComparison.OrdinalIgnoreCase))
                {
                    root = user_path.ToLower();
                    valid = true;
                    break;
                }
            }
            if (!valid)
            {
                return "Invalid directory!";
            }
            StringBuilder full_path = new StringBuilder();
            StringBuilder return_path = new StringBuilder();
            // pos_max is the index where links begin. For root "D:/share" the pieces are ["D:",
            // "share"], so "share" and deeper segments are links. For "D:/share/" the trailing
            // empty piece makes pos_max 2, so only segments below "share" are links.
            string[] paths = root.Split(new char[] { '/' });
            int pos_max = paths.Length - 1;
            int pos = 0;
            foreach (string path in PathArray)
            {
                full_path.Append(path + "/");
                if (pos >= pos_max)
                {
                    // Each link carries the encrypted path accumulated up to that segment.
                    return_path.Append("<a href=\"" + "/Computer/Browse.aspx?path=" + XString.UrlEncrypt(full_path.ToString()) + "\">" + path + "</a>/");
                }
                else
                {
                    return_path.Append("" + path + "/");
                }
                pos += 1;
            }
            return return_path.ToString();
        }
        private string VirtualRoot()
        {
            // Returns the first path segment between slashes, or "/" when PathArray is empty.
            if (this.PathArray.Length > 0)
            {
                return "/" + this.PathArray[0] + "/";
            }
            return "/";
        }
        private string VirtualLast()
        {
            // Joins every segment except the last, each followed by '/', so ["D:", "share", "a"]
            // gives "D:/share/". A single segment such as ["D:"] still gives "D:/".
            int cnt = 0;
            StringBuilder path = new StringBuilder();
            foreach (string str in PathArray)
            {
                path.Append(str + "/");
                cnt += 1;
                if (cnt >= PathArray.Length - 1)
                {
                    break;
                }
            }
            return path.ToString();
        }
        /// <summary>
        /// 文件图标位置
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string FileIcon(string filename)
        {
            // Extensions are compared lower-cased, and the checks run in order so the first match
            // wins. Unknown or missing extensions fall back to file_txt.gif.
            FileInfo fi = new FileInfo(filename);
            string ext = fi.Extension.ToLower();
            if (ext == ".asp" || ext == ".aspx") { return "file_asp.gif"; }
            if (ext == ".rar" || ext == ".zip") { return "file_zip.gif"; }
            if (ext == ".doc" || ext == ".docx") { return "file_doc.gif"; }
            if (ext == ".xls" || ext == ".xlsx") { return "file_xls.gif"; }
            if (ext == ".ppt" || ext == ".pptx") { return "file_ppt.gif"; }
            if (ext == ".pdf") { return "file_pdf.gif"; }
            if (ext == ".c") { return "file_c.gif"; }
            if (ext == ".cpp") { return "file_cpp.gif"; }
            if (ext == ".h" || ext == ".hpp") { return "file_h.gif"; }
            if (ext == ".cs") { return "file_cs.gif"; }
            if (ext == ".js") { return "file_js.gif"; }
            if (ext == ".css" || ext == ".ini") { return "file_sys.gif"; }
            if (ext == ".dll") { return "file_sys.gif"; }
            if (ext == ".exe") { return "file_exe.gif"; }
            if (ext == ".html" || ext == ".htm" || ext == ".asp" || ext == ".aspx") { return "file_html.gif"; }
            if (ext == ".chm") { return "file_chm.gif"; }
            if (ext == ".xml") { return "file_xml.gif"; }
            if (ext == ".dwg") { return "file_cad.gif"; }
            if (ext == ".wps") { return "file_wps.gif"; }
            // file_img.gif is the value Page_Load tests to choose between the '@' and '*'
            // thumbnail prefixes.
            if (ext == ".jpg" || ext == ".gif" || ext == ".jpeg" || ext == ".png" || ext == ".bmp" || ext == ".tiff") { return "file_img.gif"; }
            return "file_txt.gif";
        }
        private bool IsRoot(string path)
        {
            string app_path = this.path_root.Replace("\\", "/");
            foreach (string root in (app_path + "\n" + XConfig.Info.cSharePath).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // This is an exact, case-sensitive match against the EasyShare folder and each
                // configured share line.
                if (path == root)
                {
                    return true;
                }
            }
            return false;
        }
        private string RootOf(string path)
        {
            string app_path = this.path_root.Replace("\\", "/");
            foreach (string root in (app_path + "\n" + XConfig.Info.cSharePath).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // This is a case-sensitive prefix match. It returns "" when no root matches, and
                // LevelOf("") is 0.
                if (path.StartsWith(root))
                {
                    return root;
                }
            }
            return "";
        }
        private int LevelOf(string path)
        {
            // Counts non-empty segments, so "D:/share/a/" gives 3.
            string[] depths = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return depths.Length;
        }


        protected void Page_Error(object sender, EventArgs e)
        {
            // The base exception's message is written through Common.Error. ClearError stops
            // ASP.NET from showing its own error page instead.
            Exception exc = HttpContext.Current.Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(exc.Message));
            HttpContext.Current.Server.ClearError();
        }


    }
}
