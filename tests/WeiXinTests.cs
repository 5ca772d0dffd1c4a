/*
 * xUnit tests that drive the site's messaging pages over HTTP as logged-in members, using
 * SiteClient for ordinary gets and posts. Id reads a member's id from the ZENROTIA_MEMBER cookie,
 * and every page is addressed to the other member through listener= that id. Send covers what
 * SiteClient is not used for: it posts a multipart upload carrying the page's scraped __VIEWSTATE,
 * or fetches raw bytes without following redirects. DownloadOf rebuilds a download URL from a
 * rendered page. The tests check message order, who may fetch a file, how markup in text and file
 * names is encoded, and that following shows in both friends lists.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenroTia.Tests
{
    public class WeiXinTests
    {
        static string Id(SiteClient member)
        {
            // The cookie container is queried for the site root. A missing ZENROTIA_MEMBER cookie
            // makes the indexer give null, so .Value throws.
            string cookie = member.Cookies.GetCookies(new Uri(SiteClient.Root))["ZENROTIA_MEMBER"].Value;
            // The id is the part before the first dot, e.g. "42.abc" gives "42". A cookie with no
            // dot makes IndexOf answer -1, and Substring then throws.
            return cookie.Substring(0, cookie.IndexOf('.'));
        }

        // Sends the upload form of the page (its __VIEWSTATE and one file) as a browser does; or, with
        // no file, gets the page. Answers the bytes.
        static byte[] Send(SiteClient member, string path, string fileName, byte[] file)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteClient.Root + path);
            // Sharing the member's cookie container sends the request as that logged-in member.
            request.CookieContainer = member.Cookies;
            // The answered bytes are those of the first response itself, which the tests expect to
            // be empty for a member the file is not meant for.
            request.AllowAutoRedirect = false;
            request.Referer = SiteClient.Root + path;
            if (file != null)
            {
                // The page is fetched first so its current __VIEWSTATE can go back with the form.
                // If the field is absent, the group value is empty.
                string state = Regex.Match(member.Get(path), "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
                // A fresh GUID makes the boundary unlikely to occur inside the file bytes.
                string b = "----weixin" + Guid.NewGuid().ToString("N");
                MemoryStream body = new MemoryStream();
                // The file name is inserted unescaped, so markup characters reach the server as a
                // browser would send them.
                byte[] head = Encoding.UTF8.GetBytes("--" + b + "\r\nContent-Disposition: form-data; name=\"__VIEWSTATE\"\r\n\r\n" + state +
                    "\r\n--" + b + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                // The closing delimiter ends in "--" after the boundary.
                byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + b + "--\r\n");
                body.Write(head, 0, head.Length);
                body.Write(file, 0, file.Length);
                body.Write(tail, 0, tail.Length);
                // Method and ContentType must be set before GetRequestStream, since HttpWebRequest
                // rejects changes once the request has started.
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + b;
                using (Stream s = request.GetRequestStream()) { body.WriteTo(s); }
            }
            // GetResponse throws WebException on an error status, so such an answer fails the test
            // rather than returning bytes.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (MemoryStream read = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(read);
                return read.ToArray();
            }
        }

        [Fact]
        public void MembersWriteToEachOtherAndBothSeeTheConversation()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            // A random suffix keeps messages from earlier runs from satisfying the assertions.
            string hello = "hello bob " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string reply = "你好 alice " + Guid.NewGuid().ToString("N").Substring(0, 8);

            // The panel DropMobile opens, in the spelling the notices use.
            string sent = alice.Post("/Computer/Weixin/Default.aspx?listener=" + Id(bob), "content=" + Uri.EscapeDataString(hello));
            // The post's own answer already shows the new message.
            Assert.Contains(hello, sent);
            Assert.Contains(hello, bob.Get("/Mobile/WeiXin/Default.aspx?listener=" + Id(alice)));
            bob.Post("/Mobile/WeiXin/Default.aspx?listener=" + Id(alice), "content=" + Uri.EscapeDataString(reply));

            string page = alice.Get("/Computer/WeiXin/Default.aspx?listener=" + Id(bob));
            // If the reply is missing, its IndexOf is -1, which no index of hello is below, so the
            // assert fails.
            Assert.True(page.IndexOf(hello) < page.IndexOf(reply));
            // Query answers the last message's id of the conversation, the page's last_index.
            Assert.Contains("var last_index=" + alice.Get("/Computer/WeiXin/Query.aspx?listener=" + Id(bob)) + ";", page);
        }

        [Fact]
        public void FileSentOnEitherUploadReachesTheOtherMemberOnly()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            SiteClient carol = SiteClient.Member("carol");
            // Sixteen random bytes serve as file contents, so a match proves the very upload was
            // fetched.
            byte[] report = Guid.NewGuid().ToByteArray();
            byte[] notes = Guid.NewGuid().ToByteArray();

            Send(alice, "/Computer/WeiXin/Upload.aspx?listener=" + Id(bob), "report.txt", report);
            Send(bob, "/Mobile/WeiXin/Upload.aspx?listener=" + Id(alice), "notes.doc", notes);

            // Bob on the computer panel, alice on the mobile page: each fetches what the other sent.
            Assert.Equal(report, Send(bob, DownloadOf(bob.Get("/Computer/WeiXin/Default.aspx?listener=" + Id(alice)), "report.txt"), null, null));
            string url = DownloadOf(alice.Get("/Mobile/WeiXin/Default.aspx?listener=" + Id(bob)), "notes.doc");
            Assert.Equal(notes, Send(alice, url, null, null));
            // Carol, a third member, gets an empty body for the same URL.
            Assert.Empty(Send(carol, url, null, null));
            // nor by naming herself its sender; bob, who sent it, fetches it again
            Assert.Empty(Send(carol, Regex.Replace(url, "v=\\d+", "v=" + Id(carol)), null, null));
            Assert.Equal(notes, Send(bob, url, null, null));
        }

        [Fact]
        public void TextAndFileNamesWithMarkupCharactersShowAsTyped()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            // The text holds <, >, &, and double quotes to see which of them the pages encode.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), text = "x<1> & \"y\" " + tag;

            // typed on either page's form
            alice.Post("/Computer/Weixin/Default.aspx?listener=" + Id(bob), "content=" + Uri.EscapeDataString(text + "C"));
            alice.Post("/Mobile/WeiXin/Default.aspx?listener=" + Id(bob), "content=" + Uri.EscapeDataString(text + "M"));
            string page = bob.Get("/Mobile/WeiXin/Default.aspx?listener=" + Id(alice));
            foreach (string end in new string[] { "C", "M" })
            {
                // Only < and > are expected as entities, while & and the quotes stay literal.
                Assert.Contains("x&lt;1&gt; & \"y\" " + tag + end, page);
                Assert.DoesNotContain(text + end, page);
            }

            // file names as the sender's browser gives them: shown as text, whole in the link's script
            Send(alice, "/Computer/WeiXin/Upload.aspx?listener=" + Id(bob), "a<b>c'" + tag + ".txt", new byte[] { 1 });
            Send(bob, "/Mobile/WeiXin/Upload.aspx?listener=" + Id(alice), "d<i>e'" + tag + ".doc", new byte[] { 2 });
            page = bob.Get("/Computer/WeiXin/Default.aspx?listener=" + Id(alice));
            Assert.Contains("'a\\u003cb\\u003ec\\u0027" + tag + ".txt')\">点击下载&nbsp;:&nbsp;a&lt;b&gt;c&#39;" + tag + ".txt</font>", page);
            Assert.Contains("'d\\u003ci\\u003ee\\u0027" + tag + ".doc')\">点击下载&nbsp;:&nbsp;d&lt;i&gt;e&#39;" + tag + ".doc</font>", page);
        }

        // The URL the page's Download(u, v, 'w', 'x') link of the last file of that name opens.
        static string DownloadOf(string page, string name)
        {
            // The link takes two numbers, a 14-digit string and the name. The name is
            // regex-escaped so its dots match literally.
            MatchCollection links = Regex.Matches(page, @"Download\((\d+),(\d+),'(\d{14})','" + Regex.Escape(name) + @"'\)");
            // With no match, Count - 1 is -1 and the indexer throws.
            Match link = links[links.Count - 1];
            // The Computer download path is built even for links taken from the mobile page, and
            // the name is appended unescaped.
            return "/Computer/WeiXin/Download.aspx?u=" + link.Groups[1].Value + "&v=" + link.Groups[2].Value + "&w=" + link.Groups[3].Value + "&x=" + name;
        }

        [Fact]
        public void FriendsListsShowFollowsAndFans()
        {
            SiteClient carol = SiteClient.Member("carol");
            SiteClient admin = SiteClient.Member("admin");
            // The checksum is the lowercase hex MD5 of the UTF-8 id string, 32 characters.
            string checksum = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Id(admin)))).Replace("-", "").ToLower();
            carol.Get("/Utility/FocusCreate.aspx?id=" + Id(admin) + "&checksum=" + checksum);

            // Carol's list must link admin, whom she followed, and admin's mobile list must link
            // carol.
            Assert.Contains("listener=" + Id(admin) + "\"", carol.Get("/Computer/WeiXin/Friends.aspx"));
            Assert.Contains("listener=" + Id(carol) + "\"", admin.Get("/Mobile/WeiXin/Friends.aspx"));
        }
    }
}
