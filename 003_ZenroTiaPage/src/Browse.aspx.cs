/*
 * Builds a mobile file-browser page for a logged-in user, listing the subfolders and non-hidden
 * files of one directory. That directory defaults to the EasyShare folder under the site root and
 * can be chosen by an encrypted path query value. NavigateOfDir checks that the path lies under
 * that folder or under one of the newline-separated paths in XConfig.Info.cSharePath, and builds
 * the breadcrumb; otherwise the visitor is redirected. Folders, the parent link and configured
 * shares are written as HTML panels. Files go to client script as the fileNames and fileArray
 * arrays, ending with a call to PageShow. Page_Load sets path_root, path_string and PathArray,
 * which the helper methods read, so it must run first.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;
using ThumbDBLib;

namespace ZenroTia.Page
{
    public class _Mobile_Browse : System.Web.UI.Page
    {
        /// <summary>
        /// Replaced by Users.Browse in Page_Load; the initial instance only keeps the field
        /// non-null before then.
        /// </summary>
        public UserInfo browse = new UserInfo();
        /// <summary>
        /// Receives the finished HTML and script at the end of Page_Load.
        /// </summary>
        public string PageBuffer = "";
        /// <summary>
        /// Directory being shown, always ending in '/'; NavigateOfDir tests it against the allowed
        /// roots.
        /// </summary>
        private string path_string = "";
        /// <summary>
        /// Physical EasyShare folder with forward slashes and a trailing '/'. IsRoot, RootOf and
        /// NavigateOfDir treat it as one allowed root alongside the cSharePath lines.
        /// </summary>
        private string path_root = "";
        public string PageTitle = "";
        /// <summary>
        /// Segments of path_string without the trailing slash. For example, "D:/Share/Docs/" gives
        /// ["D:", "Share", "Docs"], which feed the breadcrumb and the parent link.
        /// </summary>
        private string[] PathArray;

        protected void Page_Load(object sender, EventArgs e)
        {
            PageTitle = "#易享# @" + XConfig.Info.cCompanyName;
            if (XConfig.IsEnglish) { PageTitle = "#EasyShare @" + XConfig.Info.cCompanyName; }

            browse = Users.Browse;

            // Response.Redirect with a single argument ends the request, so nothing below runs for
            // a visitor who is not logged in.
            if (!browse.IsLogin) { Response.Redirect("/Mobile/Login.aspx");}

            // Backslashes become forward slashes, so every later comparison, split and Substring
            // works on '/'-separated paths.
            string root = (Server.MapPath("/EasyShare")).Replace("\\", "/");
            
            string path = root + "/";

            path_root = path;

            if (Request["path"] != null)
            {
                // The query value is decoded with XString.UrlDecrypt, and every link on this page
                // is built with XString.UrlEncrypt, so paths round-trip through this pair.
                root = XString.UrlDecrypt(Request["path"].ToString());
            }

            // A trailing slash is enforced so that the root == path test and the
            // Substring(root.Length) used for folder names both line up.
            if (!root.EndsWith("/"))
            {
                root += "/";
            }

            path_string = root;

            PathArray = root.TrimEnd('/').Split(new char[] { '/' });
            
            StringBuilder buffer = new StringBuilder();
            StringBuilder script = new StringBuilder();

            script.AppendLine("current_path = \"" + XString.UrlEncrypt(path_string) + "\";");

            script.AppendLine("var fileArray = new Array();");
            script.AppendLine("var fileNames = new Array();");

            int count = 0;

            int prefix = 0;

            // NavigateOfDir reads path_string, path_root and PathArray, so it has to run after
            // they are set above.
            string navbar = NavigateOfDir();

            if (navbar.StartsWith("Invalid"))
            {
                Response.Redirect("/Mobile/");
            }

            buffer.AppendLine("<div style=\"border-bottom:solid 1px #EEEEEE;padding-top:0px;padding-bottom:10px;margin-bottom:20px;\">");
            buffer.AppendLine("<div style=\"clear:both;margin-right:10px;border-left:dotted 1px #EE0000;padding-left:10px;\"><a href=\"/Mobile/Browse.aspx\">"+Z.C("易享")+"&trade;</a></div>" );
            buffer.AppendLine("<div style=\"clear:both;margin-right:10px;border-left:dotted 1px #EE0000;padding-left:10px;\">" + navbar + "</div>");
            buffer.AppendLine("<div style=\"clear:both;line-height:0px;font-size:1px;\"></div>");
            buffer.AppendLine("</div>");

            // The parent link appears only when the directory is not itself an allowed root and is
            // deeper than the root it starts with. For example, with root "D:/Share/" (level 2),
            // "D:/Share/Docs/" (level 3) gets a link to "D:/Share/".
            if (!IsRoot(root) && (LevelOf(root) > LevelOf(RootOf(root))))
            {
                buffer.AppendLine("<div id=\"panel\" onclick=\"window.location='/Mobile/Browse.aspx?path=" + XString.UrlEncrypt(VirtualLast()) + "';\" title=\"" + VirtualLast() + "\">");
                buffer.AppendLine("<img src=\"/images/folders/file_last.gif\">");
                buffer.AppendLine("<div id=\"filename\">" + Z.C("上级目录") + "</div>");
                buffer.AppendLine("</div>");
                // prefix counts every panel written ahead of the files and is passed to the script
                // as file_pre.
                prefix++;
            }

            // Only at the EasyShare folder itself, each configured share path is also listed as a
            // panel.
            if (root == path)
            {
                string[] paths = XConfig.Info.cSharePath.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string f in paths)
                {
                    if (f.Length > 0)
                    {
                        buffer.AppendLine("<div id=\"panel\" onclick=\"window.location='/Mobile/Browse.aspx?path=" + XString.UrlEncrypt(f) + "';\" title=\"" + f + "\">");
                        buffer.AppendLine("<img src=\"/images/folders/file_user.gif\">");
                        buffer.AppendLine("<div id=\"filename\">" + f + "</div>");
                        buffer.AppendLine("</div>");
                        prefix++;
                    }
                }
            }


            // When a Thumbs.db is present, it lists image names. Only names whose file still
            // exists go into thumbables, which later decides the '@' marker.
            string thumbDB = root + "/" + "Thumbs.db";

            Hashtable thumbables = new Hashtable();

            if (System.IO.File.Exists(thumbDB))
            {
                ThumbDB thumb = new ThumbDB(thumbDB);

                foreach (string file in thumb.GetThumbfiles())
                {
                    string f = root + "/" + file;

                    if (System.IO.File.Exists(f))
                    {
                        // Hashtable.Add throws an exception if GetThumbfiles yields the same name
                        // twice.
                        thumbables.Add(file,file);
                    }
                }
            }

            

            try
            {
                // Folders are written in a first pass and files in a second, so folders come first
                // whatever order GetFileSystemEntries returns.
                string[] paths = System.IO.Directory.GetFileSystemEntries(root);

                if (paths != null)
                {
                    for (int i = 0; i < paths.Length; i++)
                    {
                        if (System.IO.Directory.Exists(paths[i]))
                        {
                            string path_item = paths[i].Replace("\\", "/");

                            string path_encrypt = XString.UrlEncrypt(path_item);

                            buffer.AppendLine("<div id=\"panel\" onclick=\"window.location='/Mobile/Browse.aspx?path=" + path_encrypt + "';\">");
                            buffer.AppendLine("<img src=\"/images/folders/file_folder.gif\" title=\"" + path_item + "\">");
                            // Substring(root.Length) leaves only the folder's own name, because
                            // the entry path starts with root after the slash replacement.
                            buffer.AppendLine("<div id=\"filename\">" + path_item.Substring(root.Length) + "</div>");
                            buffer.AppendLine("</div>");
                            prefix++;
                        }
                    }

                    for (int i = 0; i < paths.Length; i++)
                    {
                        if (System.IO.File.Exists(paths[i]))
                        {
                            System.IO.FileInfo file = new System.IO.FileInfo(paths[i]);

                            // Hidden files are skipped and do not advance count, so the script
                            // indexes stay contiguous.
                            if ((file.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                            {
                                string path_item = paths[i].Replace("\\", "/");

                                string icon = FileIcon(path_item);

                                string name_item = path_item.Substring(path_item.LastIndexOf("/") + 1);

                                // Each fileNames entry is "name|icon". FileIcon looks only at the
                                // extension, so the raw path gives the same icon as path_item.
                                script.AppendLine("fileNames[" + count + "]=\"" + name_item + "|" + FileIcon(paths[i]) + "\";");

                                // The first character of each fileArray entry marks its kind: '@'
                                // is an image named in Thumbs.db, '*' is any other image, and '!'
                                // is every other file. The rest of the entry is the encrypted
                                // path.
                                if (icon == "file_img.gif")
                                {
                                    if (thumbables[name_item] != null)
                                    {
                                        script.AppendLine("fileArray[" + count + "]=\"@" + XString.UrlEncrypt(path_item) + "\";");
                                    }
                                    else { script.AppendLine("fileArray[" + count + "]=\"*" + XString.UrlEncrypt(path_item) + "\";"); }
                                }
                                else { script.AppendLine("fileArray[" + count + "]=\"!" + XString.UrlEncrypt(path_item) + "\";"); }

                                count++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while listing, such as a missing or unreadable directory, puts the
                // exception text into the page instead of aborting it.
                buffer.AppendLine(ex.Message);
            }
            buffer.AppendLine("<span id=\"show_panel\"></span>");

            // The counts are written before the PageShow call, so the script sees the final
            // values.
            script.AppendLine("file_count=" + count + ";");
            script.AppendLine("file_pre=" + prefix + ";");

            script.AppendLine("PageShow();");

            buffer.AppendLine("<script language=\"javascript\">");
            buffer.AppendLine(script.ToString());
            buffer.AppendLine("</script>");

            PageBuffer = buffer.ToString();
        }

        /// <summary>
        /// Returns breadcrumb HTML for path_string, or text starting with "Invalid" when no allowed
        /// root matches. A root matches when path_string starts with it as text and the
        /// GetFullPath-resolved path starts with the root's resolved path, both ignoring case. For
        /// example, "D:/Share/../Other/" starts with "D:/Share/" but resolves to "D:/Other/" and
        /// fails.
        /// </summary>
        private string NavigateOfDir()
        {
            string root = "";
            string alias = path_root + "\n" + XConfig.Info.cSharePath;

            string[] paths = alias.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            bool found = false;

            string full = FullDirectory(path_string);

            foreach (string p in paths)
            {
                string base_full = FullDirectory(p);

                if (full != null && base_full != null && path_string.StartsWith(p, StringComparison.OrdinalIgnoreCase) && full.StartsWith(base_full, StringComparison.OrdinalIgnoreCase))
                {
                    // The matched root is lower-cased, but below only its segment count matters.
                    root = p.ToLower();
                    found = true; break;
                }
            }

            if (!found) { return "Invalid directory!"; }

            StringBuilder buf_v1 = new StringBuilder();
            StringBuilder buf_v2 = new StringBuilder();

            // Segments up to the root's last index stay plain text and later ones become links.
            // For example, root "D:/Share/" splits to ["D:", "Share", ""], giving last 2, so for
            // ["D:", "Share", "Docs"] only "Docs" is a link.
            string[] args = root.Split(new char[] { '/' });

            int last = args.Length - 1;
            int index = 0;

            foreach (string n in PathArray)
            {
                // buf_v1 accumulates the path through the current segment, so each link points at
                // that prefix.
                buf_v1.Append(n + "/");
                if (index >= last)
                {
                    buf_v2.Append("<a href=\"/Mobile/Browse.aspx?path=" + XString.UrlEncrypt(buf_v1.ToString()) + "\">" + n + "</a>/");
                }
                else { buf_v2.Append("" + n + "/"); }
                index++;
            }
            return buf_v2.ToString();
        }

        /// <summary>
        /// Resolves a path to an absolute '/'-separated form ending in '/'. It returns null when
        /// GetFullPath throws, and NavigateOfDir treats null as no match.
        /// </summary>
        private static string FullDirectory(string path)
        {
            try
            {
                string full = System.IO.Path.GetFullPath(path.Trim()).Replace("\\", "/");
                if (!full.EndsWith("/")) { full += "/"; }
                return full;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string VirtualRoot()
        {
            if (PathArray.Length > 0) { return "/" + PathArray[0] + "/"; }
            return "/";
        }

        /// <summary>
        /// Joins every PathArray segment except the last, plus a trailing '/', giving the parent
        /// directory. For example, ["D:", "Share", "Docs"] gives "D:/Share/". With a single segment
        /// it returns that segment, because the break test runs after appending.
        /// </summary>
        private string VirtualLast()
        {
            int i = 0;
            StringBuilder x = new StringBuilder();
            foreach (string n in PathArray)
            {
                x.Append(n + "/");
                i++;
                if (i >= (PathArray.Length - 1)) { break; }
            }
            return x.ToString();
        }

        /// <summary>
        /// Maps the lower-cased extension to an icon name by the first matching test, falling back
        /// to file_txt.gif. Order matters: .asp and .aspx stop at file_asp.gif. Page_Load compares
        /// the result with "file_img.gif" to pick image handling.
        /// </summary>
        private string FileIcon(string filename)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);

            string ext = (fi.Extension).ToLower();

            if (ext == ".asp" || ext == ".aspx")
                return "file_asp.gif";
            if (ext == ".rar" || ext == ".zip")
                return "file_zip.gif";
            if (ext == ".doc" || ext == ".docx")
                return "file_doc.gif";
            if (ext == ".xls" || ext == ".xlsx")
                return "file_xls.gif";
            if (ext == ".ppt" || ext == ".pptx")
                return "file_ppt.gif";
            if (ext == ".pdf")
                return "file_pdf.gif";
            if (ext == ".c")
                return "file_c.gif";
            if (ext == ".cpp")
                return "file_cpp.gif";
            if (ext == ".h" || ext == ".hpp")
                return "file_h.gif";
            if (ext == ".cs")
                return "file_cs.gif";
            if (ext == ".js")
                return "file_js.gif";
            if (ext == ".css" || ext == ".ini")
                return "file_sys.gif";
            if (ext == ".dll")
                return "file_sys.gif";
            if (ext == ".exe")
                return "file_exe.gif";
            if (ext == ".html" || ext == ".htm" || ext == ".asp" || ext == ".aspx")
                return "file_html.gif";
            if (ext == ".chm")
                return "file_chm.gif";
            if (ext == ".xml")
                return "file_xml.gif";
            if (ext == ".dwg")
                return "file_cad.gif";
            if (ext == ".wps")
                return "file_wps.gif";
            if (ext == ".jpg" || ext == ".gif" || ext == ".jpeg" || ext == ".png" || ext == ".bmp" || ext == ".tiff")
                return "file_img.gif";
            return "file_txt.gif";
        }

        /// <summary>
        /// Exact, case-sensitive match against path_root and each cSharePath line, so slashes and
        /// casing must agree.
        /// </summary>
        private bool IsRoot(string path)
        {
            string alias = path_root + "\n" + XConfig.Info.cSharePath;

            string[] paths = alias.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string p in paths) { if (path == p) { return true; } }

            return false;
        }

        /// <summary>
        /// Returns the first allowed root that path starts with, checking path_root first and
        /// matching case-sensitively. It returns an empty string when none match, and LevelOf of
        /// that is 0.
        /// </summary>
        private string RootOf(string path)
        {
            string alias = path_root + "\n" + XConfig.Info.cSharePath;

            string[] paths = alias.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string p in paths) { if (path.StartsWith(p)) { return p; } }

            return "";
        }

        /// <summary>
        /// Counts non-empty '/' segments, so "D:/Share/Docs/" gives 3, and trailing or doubled
        /// slashes do not change the level.
        /// </summary>
        private int LevelOf(string path)
        {
            string[] args = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            return args.Length;
        }

        protected void Page_Error(object sender, EventArgs e)
        {
        }
    }
}
