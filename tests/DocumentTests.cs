/*
 * Drives the running site over HTTP, both as members and as a visitor without cookies. Files are
 * posted through UploadPrc with the member's cookies, and the WritePrc call that follows takes
 * them into its message. They are then looked for in the computer and mobile galleries, the file
 * viewers, downloads and preview links that carry a checksum. Other cases seed documents through
 * the entity layer, share a temp folder with a built Thumbs.db through PathPrc and Browse, and
 * read the ThumbsDbViewer pages.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Elvitra.Base;
using Xunit;

namespace ZenroTia.Tests
{
    /// <summary>
    /// Documents, galleries, EasyShare folders and the Thumbs.db viewer, through the started site.
    /// </summary>
    public class DocumentTests
    {
        // GET (or a multipart POST of one file as "Filedata") with the client's cookies: the answer's bytes.
        static byte[] Fetch(SiteClient client, string url, string upload, byte[] data, out string type)
        {
            // A relative url is joined to SiteClient.Root, while an absolute one, such as the
            // uploader's own link, is used as given.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.StartsWith("http") ? url : SiteClient.Root + url);
            request.CookieContainer = client.Cookies;
            // Redirects are not followed, so the redirect answer itself comes back rather than the
            // page it points to.
            request.AllowAutoRedirect = false;
            // WritePrc answers ERROR:81001 without a referer, so every request here sends one.
            request.Referer = SiteClient.Root + "/Computer/Default.aspx";
            if (upload != null)
            {
                // A random boundary is unlikely to occur by chance inside the file's bytes.
                string boundary = "----j" + Guid.NewGuid().ToString("N");
                MemoryStream body = new MemoryStream();
                // The part header gives the field name Filedata and the file name exactly as
                // passed; the markup tests rely on the site keeping that name as typed.
                byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\""
                    + upload + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                body.Write(head, 0, head.Length); body.Write(data, 0, data.Length); body.Write(tail, 0, tail.Length);
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                using (Stream s = request.GetRequestStream()) { body.WriteTo(s); }
            }
            HttpWebResponse response;
            // An error status throws WebException, but its Response is still read, so the body of
            // an error answer is returned (the tests expect it empty for refused downloads). Only
            // a failure with no response at all, such as a refused connection, propagates.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (MemoryStream ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                type = response.ContentType;
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A plain GET whose content type is discarded.
        /// </summary>
        static byte[] Fetch(SiteClient client, string url)
        {
            string type;
            return Fetch(client, url, null, null, out type);
        }

        /// <summary>
        /// A blank 24 by 16 bitmap saved as JPEG, which serves as a small real picture.
        /// </summary>
        static byte[] Jpeg()
        {
            using (Bitmap b = new Bitmap(24, 16))
            using (MemoryStream ms = new MemoryStream())
            {
                b.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        // Attaches the files (Utility/UploadPrc) and writes the message they go with (Utility/WritePrc).
        static void Write(SiteClient member, string text, int style, params object[] files)
        {
            string type;
            // files alternates name and bytes: files[0] is a name, files[1] its data, files[2] the
            // next name, and so on.
            for (int i = 0; i < files.Length; i += 2)
                Fetch(member, "/Utility/UploadPrc.aspx", (string)files[i], (byte[])files[i + 1], out type);
            // WritePrc answers a single space when the message is written.
            Assert.Equal(" ", member.Post("/Utility/WritePrc.aspx", "cContent=" + Uri.EscapeDataString(text) + "&idstyle=" + style));
        }

        [Fact]
        public void GalleriesShowTheMembersPicturesAndDocuments()
        {
            SiteClient alice = SiteClient.Member("alice");
            // A name unique to this run keeps uploads from earlier runs from matching.
            string name = "g" + Guid.NewGuid().ToString("N");
            byte[] picture = Jpeg();
            Write(alice, "gallery " + name, 0, name + ".jpg", picture, name + ".txt", Encoding.UTF8.GetBytes("text of " + name));

            string computer = alice.Get("/Computer/Gallery.aspx");
            // The stored picture's URL ends in an underscore, then the first 8 hex letters of the
            // MD5 of the uploaded file name, then .jpg; the gallery carries it in a title
            // attribute.
            Match image = Regex.Match(computer, "title=\"(/uploads/[^\"]*_" + XString.MD5(name + ".jpg").Substring(0, 8) + "\\.jpg)\"");
            Assert.True(image.Success);
            // A text file's tile shows its name, closes the div, and then shows the file's text.
            Assert.Contains(name + ".txt</div>text of " + name, computer);
            // Fetching that URL gives back the exact uploaded bytes.
            Assert.Equal(picture, Fetch(alice, image.Groups[1].Value));

            string mobile = alice.Get("/Mobile/Gallery.aspx");
            Assert.Contains(image.Groups[1].Value, mobile);
            Assert.Contains(name + ".txt</div>text of " + name, mobile);

            // the search's "projects" for carol, in no project (none in the free edition)
            Assert.Contains("没有合适的图片、文档！", SiteClient.Member("carol").Get("/Computer/Gallery.aspx?d=0&p=2"));
        }

        [Fact]
        public void MobileGalleryShowsOnePageAtATime()
        {
            SiteClient alice = SiteClient.Member("alice");
            // If the cached Users list does not hold alice yet, it is loaded again before her id
            // is read.
            if (ZenroTia.Entity.Users.FindByName("alice").id == 0) { ZenroTia.Entity.Users.Initialize(); }
            int user = ZenroTia.Entity.Users.FindByName("alice").id, blog;
            ZenroTia.Entity.BlogInfo info = new ZenroTia.Entity.BlogInfo();
            info.idUser = user;
            info.cContent = "gallery pages";
            // A message inserted straight through the entity layer gives the documents a blog id
            // to belong to.
            Assert.True(ZenroTia.Entity.XBlogs.Entity.Insert(info, out blog));
            string tag = "pg" + Guid.NewGuid().ToString("N");
            var docs = new System.Collections.Generic.List<ZenroTia.Entity.DocumentInfo>();
            for (int i = 0; i < 61; i++) // the page holds 60; the newest (an hour ahead) come first
                docs.Add(new ZenroTia.Entity.DocumentInfo(blog, 0, user, 1, "txt", "/uploads/p" + i + ".txt", "p.txt", tag + " " + i, DateTime.Now.AddHours(1).AddSeconds(-i)) { idStyle = 2 });
            try
            {
                ZenroTia.Entity.XDocuments.Append(docs);
                // 60 of the 61 tags fill the first page, and page 2 of alice's gallery holds only
                // the oldest one, p60.
                Assert.Equal(60, Regex.Matches(alice.Get("/Mobile/Gallery.aspx"), tag).Count);
                Assert.Single(Regex.Matches(alice.Get("/Mobile/Gallery.aspx?id=" + user + "&page=2"), tag));
            }
            finally
            {
                // The helper message is deleted even when an assert fails.
                ZenroTia.Entity.XBlogs.Entity.Delete(blog, user);
            }
        }

        [Fact]
        public void FileIsShownAndFetchedByWhoMayReadIt()
        {
            SiteClient alice = SiteClient.Member("alice");
            string remote = "http://127.0.0.1/" + Guid.NewGuid().ToString("N") + ".pdf";
            // ImageUrl echoes the posted URL; ImageOne's opr=clear then removes it, so ImageUrl no
            // longer lists it.
            Assert.Contains(remote, alice.Post("/Computer/Include/ImageUrl.aspx", "cUrl=" + Uri.EscapeDataString(remote)));
            alice.Get("/Computer/Include/ImageOne.aspx?opr=clear");
            Assert.DoesNotContain(remote, alice.Get("/Computer/Include/ImageUrl.aspx"));

            // The uploader of ImageOne posts to its own link, without the member's cookies.
            string upload = Regex.Match(alice.Get("/Computer/Include/ImageOne.aspx"), "uploadURL=([^'\"]+)").Groups[1].Value;
            string name = "f" + Guid.NewGuid().ToString("N") + ".txt";
            byte[] data = Encoding.UTF8.GetBytes("private text " + name);
            string type;
            // its id is the member's and a checksum only the site can make: with the plain MD5 of "A" + id + "b" nothing attaches
            string member = Regex.Match(upload, "id=(\\d{9})").Groups[1].Value;
            Fetch(new SiteClient(), "/Utility/UploadPrc.aspx?id=" + member + XString.MD5("A" + member + "b"), "plain.txt", data, out type);
            // After a clear, ImageOne offers opr=clear only once something is attached, so its
            // absence shows the forged upload was not taken.
            Assert.DoesNotContain("opr=clear", alice.Get("/Computer/Include/ImageOne.aspx"));
            // The real uploader link works without cookies, and style 3 makes the message private,
            // as the check with bob at the end relies on.
            Fetch(new SiteClient(), upload, name, data, out type);
            Write(alice, "private " + name, 3);

            string gallery = alice.Get("/Computer/Gallery.aspx");
            // at is the position of this file's name in the gallery, and it must be found.
            int at = gallery.IndexOf(name + "</div>");
            Assert.True(at > 0);
            // The file's id is the first number in the nearest FileShow2( call before the name,
            // which is the call for this file's tile.
            string id = Regex.Match(gallery.Substring(gallery.LastIndexOf("FileShow2(", at)), "\\((\\d+)").Groups[1].Value;

            Assert.Contains("private text " + name, alice.Get("/Computer/Include/FileShow.aspx?id=" + id));
            Assert.Contains("private text " + name, alice.Get("/Mobile/Include/FileShow.aspx?id=" + id));
            // FileContent shows the text and also holds the link to the preview page.
            string content = alice.Get("/Utility/FileContent.aspx?id=" + id);
            Assert.Contains("private text " + name, content);
            // The owner's download gives back the exact uploaded bytes.
            Assert.Equal(data, Fetch(alice, "/Utility/FileDownload.aspx?id=" + id));

            // The preview's link carries the checksum that lets a viewer without cookies fetch it.
            string preview = Regex.Match(content, "/Preview/Default.aspx\\?[^']+").Value;
            // The preview page's FileDownload link is taken from its href.
            string link = Regex.Match(alice.Get(preview), "href=\"([^\"]*FileDownload[^\"]*)\"").Groups[1].Value;
            Assert.Equal(data, Fetch(new SiteClient(), link));
            // A link with a wrong md5 gives an empty body instead of the file.
            Assert.Empty(Fetch(new SiteClient(), Regex.Replace(link, "md5=\\w+", "md5=" + XString.MD5("wrong"))));
            // nor with the MD5 of the link's fields alone, made without the site's key
            string user = Regex.Match(link, "user=(\\d+)").Groups[1].Value;
            Assert.Empty(Fetch(new SiteClient(), Regex.Replace(link, "md5=\\w+", "md5=" + XString.MD5(id + "." + user + "!127.0.0.1"))));
            // The preview help page contains the site's root address.
            Assert.Contains(SiteClient.Root, alice.Get("/Preview/Help.aspx"));

            // A private message's file is not bob's to fetch.
            Assert.Empty(Fetch(SiteClient.Member("bob"), "/Utility/FileDownload.aspx?id=" + id));
        }

        [Fact]
        public void FileContentShowsTheNameAndTextAsTyped()
        {
            SiteClient alice = SiteClient.Member("alice");
            string tag = "c" + Guid.NewGuid().ToString("N");
            // The file name contains markup, and so does the file's text.
            Write(alice, "content " + tag, 0, tag + "<b>.txt", Encoding.UTF8.GetBytes("x <b>y</b> " + tag));
            string gallery = alice.Get("/Computer/Gallery.aspx");
            // The gallery shows the name HTML-encoded, so the search looks for &lt;b&gt;.
            int at = gallery.IndexOf(tag + "&lt;b&gt;.txt</div>");
            Assert.True(at > 0);
            string id = Regex.Match(gallery.Substring(gallery.LastIndexOf("FileShow2(", at)), "\\((\\d+)").Groups[1].Value;

            string content = alice.Get("/Utility/FileContent.aspx?id=" + id);
            // The name line of FileContent is encoded the same way, and the text below it is
            // encoded too, so no real b tag reaches the page.
            Assert.Contains("Filename&nbsp;:&nbsp;" + tag + "&lt;b&gt;.txt<br>", content);
            Assert.Contains("x &lt;b&gt;y&lt;/b&gt; " + tag, content);
            Assert.DoesNotContain("<b>", content);
        }

        [Fact]
        public void FileNamesAndTextsWithMarkupCharactersShowAsTyped()
        {
            SiteClient alice = SiteClient.Member("alice");
            string tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            // Two files have the same markup in their names: a .txt file and one with an extension
            // the site may not show as text.
            Write(alice, "files " + tag, 0, "a<b>" + tag + ".txt", Encoding.UTF8.GetBytes("x<b>y</b> " + tag),
                "a<b>" + tag + ".xyz", Encoding.UTF8.GetBytes("z<b>w</b> " + tag));
            foreach (string ext in new string[] { ".txt", ".xyz" })
            {
                // The row is found by CTHUMBURL, which for these files holds the file name as
                // uploaded.
                object id = ZenroTia.Entity.FirebirdHelper.ExecuteScalar("SELECT ID FROM TBLFILES WHERE CTHUMBURL=@p0", "a<b>" + tag + ext);
                string computer = alice.Get("/Computer/Include/FileShow.aspx?id=" + id);
                // The computer viewer shows each file's text encoded, whichever extension it has.
                Assert.Contains(ext == ".txt" ? "x&lt;b&gt;y&lt;/b&gt; " + tag : "z&lt;b&gt;w&lt;/b&gt; " + tag, computer);
                string mobile = alice.Get("/Mobile/Include/FileShow.aspx?id=" + id);
                foreach (string page in new string[] { computer, mobile })
                {
                    Assert.Contains("a&lt;b&gt;" + tag + ext, page);
                    // Neither viewer lets a raw b tag through, in the name or anywhere else.
                    Assert.DoesNotContain("<b>", page);
                }
                // On the mobile viewer, the text is checked only for the .txt file.
                if (ext == ".txt") Assert.Contains("x&lt;b&gt;y&lt;/b&gt; " + tag, mobile);
            }
        }

        [Fact]
        public void EasyShareListsASharedFolderWithItsThumbnails()
        {
            SiteClient admin = SiteClient.Member("admin");
            // dir ends in a slash, and the share list is compared with UrlEncrypt of that exact
            // string, so the slash must stay.
            string dir = Path.Combine(Path.GetTempPath(), "EasyShare-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir + "Sub");
            // ThumbDBTests.Write builds a Thumbs.db with these bytes passed twice.
            byte[] thumb = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            ThumbDBTests.Write(dir + "Thumbs.db", thumb, thumb);
            File.WriteAllBytes(dir + "a.jpg", Jpeg());
            File.WriteAllText(dir + "note.txt", "shared note");
            // PathPrc shares the folder for admin; every later link carries the path in its
            // UrlEncrypt form.
            admin.Get("/Utility/PathPrc.aspx?path=" + Uri.EscapeDataString(dir));
            try
            {
                Assert.Contains(XString.UrlEncrypt(dir), admin.Get("/Computer/Browse.aspx"));
                foreach (string page in new string[] { "/Computer/Browse.aspx", "/Mobile/Browse.aspx" })
                {
                    string folder = admin.Get(page + "?path=" + XString.UrlEncrypt(dir));
                    // The listing links the sub-folder, shows a.jpg behind "@" and note.txt behind
                    // "!", each followed by the encrypted path.
                    Assert.Contains(XString.UrlEncrypt(dir + "Sub"), folder);
                    Assert.Contains("\"@" + XString.UrlEncrypt(dir + "a.jpg") + "\"", folder);
                    Assert.Contains("\"!" + XString.UrlEncrypt(dir + "note.txt") + "\"", folder);
                    // the sub-folder's 上级目录 leads back to the folder (a path from the root "/")
                    Assert.Contains("?path=" + XString.UrlEncrypt(dir) + "'", admin.Get(page + "?path=" + XString.UrlEncrypt(dir + "Sub")));
                }
                string type;
                // Thumbs answers with the bytes stored in Thumbs.db for a.jpg, not with a.jpg
                // itself, and gives the type image/jpg.
                Assert.Equal(thumb, Fetch(admin, "/Utility/Thumbs.aspx?file=" + XString.UrlEncrypt(dir + "a.jpg"), null, null, out type));
                Assert.Equal("image/jpg", type);
                // FileShow serves the shared text file's contents as they are.
                Assert.Equal("shared note", Encoding.UTF8.GetString(Fetch(admin, "/Utility/FileShow.aspx?file=" + XString.UrlEncrypt(dir + "note.txt"))));

                // The share's parent folder is not shared, so Browse answers with a redirect to
                // /Computer/.
                admin.Get("/Computer/Browse.aspx?path=" + XString.UrlEncrypt(Path.GetDirectoryName(dir.TrimEnd('/')) + "/"));
                Assert.Equal("/Computer/", admin.Location);

                // a share inside another: removing the outer one leaves it whole, and the outer one can come back
                admin.Get("/Utility/PathPrc.aspx?path=" + Uri.EscapeDataString(dir + "Sub/"));
                // Removing the outer share by its encrypted path leaves only the inner one listed.
                admin.Get("/Utility/PathPrc.aspx?opr=del&path=" + XString.UrlEncrypt(dir));
                string shares = admin.Get("/Computer/Browse.aspx");
                Assert.DoesNotContain(XString.UrlEncrypt(dir), shares);
                Assert.Contains(XString.UrlEncrypt(dir + "Sub/"), shares);
                admin.Get("/Utility/PathPrc.aspx?path=" + Uri.EscapeDataString(dir));
                Assert.Contains(XString.UrlEncrypt(dir), admin.Get("/Computer/Browse.aspx"));
            }
            finally
            {
                // The finally block removes both shares, inner first, and then the folder; the
                // check after it runs only when everything passed.
                admin.Get("/Utility/PathPrc.aspx?opr=del&path=" + XString.UrlEncrypt(dir + "Sub/"));
                admin.Get("/Utility/PathPrc.aspx?opr=del&path=" + XString.UrlEncrypt(dir));
                Directory.Delete(dir, true);
            }
            // Once cleaned up, the outer share no longer appears in Browse.
            Assert.DoesNotContain(XString.UrlEncrypt(dir), admin.Get("/Computer/Browse.aspx"));
        }

        [Fact]
        public void ThumbsDbViewerListsAndServesItsThumbnails()
        {
            SiteClient visitor = new SiteClient();
            string page = visitor.Get("/ThumbsDbViewer/Thumbs.aspx");
            // A visitor without cookies sees the two named thumbnails on the viewer page.
            Assert.Contains("src=\"thumbs.aspx?thumb=sunrise.jpg\"", page);
            Assert.Contains("src=\"thumbs.aspx?thumb=sea.jpg\"", page);

            string type;
            byte[] image = Fetch(visitor, "/ThumbsDbViewer/Thumbs.aspx?thumb=sea.jpg", null, null, out type);
            Assert.Equal("image/jpg", type);
            // Only the first two bytes of the served thumbnail are compared with the expected
            // start.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { image[0], image[1] });
        }
    }
}
