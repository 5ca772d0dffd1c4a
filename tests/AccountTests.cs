/*
 * Drives the running site over HTTP through SiteClient, one client per browser with its own cookie
 * container, posting forms and then checking the page text, the redirect Location and the status
 * code each request leaves behind. The tests cover registration, login, profile and avatar pages,
 * and the admin's registration mode. Checks look for the site's Chinese messages and for
 * HTML-encoded echoes of typed values. Tests that change shared state, such as the registration
 * mode saved in Config.xml or the test process's list of members, put it back in finally blocks so
 * that later tests find the defaults. Avatar uploads are multipart posts built by hand around
 * generated PNGs and the view state the page served.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using ZenroTia.Entity;
using Xunit;

namespace ZenroTia.Tests
{
    // Registration, login, profile, avatar and the admin's settings against the started site.
    public class AccountTests
    {
        // the connection string is read before the stand-in request of the licence test (see ValidaterTests)
        static AccountTests() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(FirebirdHelper).TypeHandle); }

        [Fact]
        public void RegistPagesRefuseTakenBadNamesShortAndDifferentPasswords()
        {
            // Member("admin") is called only for its effect, so that the name admin is already in
            // use when the visitor posts it.
            SiteClient.Member("admin");
            foreach (string page in new[] { "/Computer/Regist.aspx", "/Mobile/Regist.aspx" })
            {
                // A fresh client for each page, so no cookie from the computer page carries over
                // to the mobile one.
                SiteClient visitor = new SiteClient();
                // two faults in each post, so that no member is made when one check fails
                string html = visitor.Post(page, "cLoginName=admin&cPassword=abc&cPassword2=abc");
                Assert.Contains("登录名“admin”别人先用了！", html);
                // "abc" has 3 characters, below 6, so the reply shows Validater's "太短了！" prefix
                // followed by the field's tips, which name the 6-32 range.
                Assert.Contains("太短了！长度为6-32", html);
                // a%23b decodes to "a#b", whose '#' the name check refuses; abcdefg and abcdefh
                // both pass the length check but differ in their last letter.
                html = visitor.Post(page, "cLoginName=a%23b&cPassword=abcdefg&cPassword2=abcdefh");
                Assert.Contains("登录名含有不允许的字或字母！", html);
                Assert.Contains("两次密码不同！请检查！", html);
                // The refusals come back as the page itself with status 200, not as a redirect or
                // an error.
                Assert.Equal(200, visitor.Status);
            }
        }

        [Fact]
        public void RegistPasswordModeAsksForTheAdminsPasswordKeptEncrypted()
        {
            SiteClient admin = SiteClient.Member("admin"), alice = SiteClient.Member("alice"), visitor = new SiteClient();
            // Alice is not an admin: her post to RegistMode is sent to "/" and the admin home
            // sends her to /Computer/, while the admin gets the welcome page.
            alice.Post("/Admin/RegistMode.aspx", "registmode=1&RegistPassword=alicemode");
            Assert.Equal("/", alice.Location);
            alice.Get("/Admin/Default.aspx");
            Assert.Equal("/Computer/", alice.Location);
            Assert.Contains("欢迎来到管理程序", admin.Get("/Admin/Default.aspx"));

            // A new random password on each run, so the search of Config.xml cannot match a value
            // left there by an earlier run; "Reg" plus 8 hex digits gives 11 characters, past the
            // length that "abc" fails in the next test.
            string password = "Reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                Assert.Contains("OK", admin.Post("/Admin/RegistMode.aspx", "registmode=1&RegistPassword=" + password));
                // The path climbs four folders from the test output folder to the repository, then
                // reads the site's Uploads/Config.xml.
                string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../003_ZenroTiaPage/site/Uploads/Config.xml"));
                Assert.Contains("<iRegistMode>1</iRegistMode>", config);
                // Both sides are lowercased, so the password is not found in any letter case.
                Assert.DoesNotContain(password.ToLower(), config.ToLower());
                // a later save of the settings (a shared folder added) keeps it encrypted
                string dir = Path.Combine(Path.GetTempPath(), "Share-" + Guid.NewGuid().ToString("N")) + "/";
                // The temporary folder ends in "/"; the add request sends it plainly escaped,
                // while the delete request sends it through XString.UrlEncrypt.
                Directory.CreateDirectory(dir);
                admin.Get("/Utility/PathPrc.aspx?path=" + Uri.EscapeDataString(dir));
                admin.Get("/Utility/PathPrc.aspx?opr=del&path=" + Elvitra.Base.XString.UrlEncrypt(dir));
                Directory.Delete(dir);
                // Read again after that settings save, the file must still not hold the password.
                Assert.DoesNotContain(password.ToLower(), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../003_ZenroTiaPage/site/Uploads/Config.xml")).ToLower());
                foreach (string page in new[] { "/Computer/Regist.aspx", "/Mobile/Regist.aspx" })
                {
                    // In password mode, both registration pages show the extra cPasswordAdm field.
                    Assert.Contains("name=\"cPasswordAdm\"", visitor.Get(page));
                    // "wrong" put before the real password makes a value that can never match it.
                    Assert.Contains("注册口令错误！请联系管理员。", visitor.Post(page, "cPasswordAdm=wrong" + password + "&cLoginName=a%23b&cPassword=abcdefg&cPassword2=abcdefg"));
                }
            }
            finally
            {
                // Mode 0 is restored even when an assertion fails; the check after the finally
                // block confirms the field has gone.
                admin.Post("/Admin/RegistMode.aspx", "registmode=0");
            }
            Assert.DoesNotContain("cPasswordAdm", visitor.Get("/Computer/Regist.aspx"));
        }

        [Fact]
        public void ATooShortRegistPasswordLeavesTheModeAsItWas()
        {
            SiteClient admin = SiteClient.Member("admin");
            // "abc" is refused as too short, and the computer registration page still has no
            // cPasswordAdm field, so the mode stayed 0.
            Assert.Contains("注册口令太短了", admin.Post("/Admin/RegistMode.aspx", "registmode=1&RegistPassword=abc"));
            Assert.DoesNotContain("cPasswordAdm", new SiteClient().Get("/Computer/Regist.aspx"));
        }

        [Fact]
        public void LoginRefusesAWrongPasswordRemembersTheMemberAndLogsOut()
        {
            SiteClient.Member("alice");
            SiteClient browser = new SiteClient();
            // The same client is refused on both login pages with the same message.
            Assert.Contains("登录名、密码错误", browser.Post("/Computer/Login.aspx", "cLoginName=alice&cPassword=wrongpwd"));
            Assert.Contains("登录名、密码错误", browser.Post("/Mobile/Login.aspx", "cLoginName=alice&cPassword=wrongpwd"));
            // the refused password comes back in its box as typed, quotes and all
            foreach (string page in new string[] { "/Computer/Login.aspx", "/Mobile/Login.aspx" })
            {
                // %22 decodes to a double quote, which the page writes back as &quot; inside the
                // value attribute.
                Assert.Contains("value=\"say&quot;hi&quot;x\"", browser.Post(page, "cLoginName=alice&cPassword=say%22hi%22x"));
            }
            browser.Post("/Mobile/Login.aspx", "cLoginName=alice&cPassword=alicepwd");
            // A correct login on the mobile page redirects to /Mobile/.
            Assert.Equal("/Mobile/", browser.Location);

            // next time: a new session with only the member's cookie is still logged in
            SiteClient later = new SiteClient();
            // Only the ZENROTIA_MEMBER cookie is copied, with no session cookie, so the redirect
            // from "/" to /Computer/ rather than to the login page shows that this cookie alone
            // lets the member in.
            foreach (Cookie cookie in browser.Cookies.GetCookies(new Uri(SiteClient.Root)))
            {
                if (cookie.Name == "ZENROTIA_MEMBER") later.Cookies.Add(cookie);
            }
            later.Get("/");
            Assert.Equal("/Computer/", later.Location);
            later.Get("/Mobile/Logout.aspx");
            // After logout from the mobile page, "/" leads to the computer login page, so the
            // cookie no longer lets the member in.
            Assert.Equal("/Mobile/Login.aspx", later.Location);
            later.Get("/");
            Assert.Equal("/Computer/Login.aspx", later.Location);

            // The cookies are copied before logout, so that they can be sent again afterwards.
            CookieCollection cookies = browser.Cookies.GetCookies(new Uri(SiteClient.Root));
            browser.Get("/Computer/Logout.aspx");
            Assert.Equal("/Computer/Login.aspx", browser.Location);
            // a request still under way at logout, with the old cookies, does not log the member in again
            SiteClient late = new SiteClient();
            late.Cookies.Add(cookies);
            // The old cookies are sent once more after logout; the browser must still land on the
            // login page.
            late.Get("/Utility/UserSummery.aspx");
            browser.Get("/");
            Assert.Equal("/Computer/Login.aspx", browser.Location);
        }

        [Fact]
        public void TheFreeLicenceTakesNoEleventhMember()
        {
            // the rule Regist rests on (Users.Append), on the test process's own list of members
            List<UserInfo> items = (List<UserInfo>)typeof(Users).GetField("Items", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            List<UserInfo> before = new List<UserInfo>(items);
            // Gives Users.Append a current request to run under; it is cleared again in finally.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Computer/Regist.aspx", ""), new HttpResponse(new StringWriter()));
            try
            {
                while (items.Count < 10) items.Add(new UserInfo());
                Assert.False(Users.Append(100000011));
                Assert.Equal(10, Users.Count);
            }
            finally
            {
                HttpContext.Current = null;
                // The list is refilled with its old members in their old order.
                items.Clear();
                items.AddRange(before);
            }
        }

        [Fact]
        public void ModifiedProfileIsStoredAndShownEverywhere()
        {
            SiteClient bob = SiteClient.Member("bob");
            // The member's own id is read from the Detail.aspx?id= link on the summary page.
            int id = int.Parse(Regex.Match(bob.Get("/Utility/UserSummery.aspx"), @"Detail\.aspx\?id=(\d+)").Groups[1].Value);
            // The last eight digits of the clock's ticks, with no padding: ticks ending in
            // 12345678 give 010-12345678, while 00005678 gives 010-5678.
            string phone = "010-" + DateTime.Now.Ticks % 100000000;
            // cName is the URL-encoded UTF-8 of 鲍勃, and %40 is the "@" in the mail address.
            bob.Post("/Mobile/Detail_Modify.aspx", "cName=%E9%B2%8D%E5%8B%83&idGender=1&cPhone=" + phone + "&cMobile=13800000000&cMail=bob%40example.com&cQQ=12345");
            Assert.Equal("/Mobile/Detail.aspx", bob.Location);

            // Read straight from the database, not through a page.
            ZenroTia.Entity.MemberInfo stored = XMembers.Entity.Load(id);
            Assert.Equal(new[] { "鲍勃", phone, "13800000000", "bob@example.com", "12345" }, new[] { stored.cName, stored.cPhone, stored.cMobile, stored.cMail, stored.cQQ });
            Assert.Equal(1, stored.idGender);
            Assert.Contains(phone, bob.Get("/Mobile/Detail.aspx"));
            Assert.Contains("value=\"" + phone + "\"", bob.Get("/Computer/Detail.aspx"));
            // A second member, carol, must see the same data on the detail, info, summary and
            // search pages.
            SiteClient carol = SiteClient.Member("carol");
            Assert.Contains(phone, carol.Get("/Computer/Detail.aspx?id=" + id));
            Assert.Contains("姓名&nbsp;:&nbsp;鲍勃", carol.Get("/Utility/UserInfo.aspx?id=" + id));
            Assert.Contains(">bob</font>", carol.Get("/Utility/UserSummery.aspx?iduser=" + id));
            Assert.Contains("Detail.aspx?id=" + id, carol.Get("/Utility/UserFind.aspx?words=" + phone));
        }

        [Fact]
        public void TypedNamesWithMarkupCharactersShowAsTyped()
        {
            // a login name and profile fields holding <, >, " and &, as request validation lets them through
            string typed = "x<1> & \"y\"", shown = "x&lt;1&gt; &amp; &quot;y&quot;", field = Uri.EscapeDataString(typed);
            // The typed login name comes back HTML-encoded in the value attribute of both login
            // pages.
            Assert.Contains("value=\"" + shown + "\"", new SiteClient().Post("/Computer/Login.aspx", "cLoginName=" + field + "&cPassword=wrongpwd"));
            Assert.Contains("value=\"" + shown + "\"", new SiteClient().Post("/Mobile/Login.aspx", "cLoginName=" + field + "&cPassword=wrongpwd"));

            SiteClient bob = SiteClient.Member("bob");
            int id = int.Parse(Regex.Match(bob.Get("/Utility/UserSummery.aspx"), @"Detail\.aspx\?id=(\d+)").Groups[1].Value);
            // The same markup-laden text goes into name, phone, mail and interests, while cMobile
            // and cQQ get "1".
            bob.Post("/Computer/Detail.aspx", "cName=" + field + "&idGender=0&cPhone=" + field + "&cMobile=1&cMail=" + field + "&cQQ=1&cInterests=" + field);
            Assert.Contains("name=\"cName\" size=\"8\" value=\"" + shown + "\"", bob.Get("/Computer/Detail.aspx"));
            SiteClient carol = SiteClient.Member("carol");
            // Carol sees it encoded in a table cell and on the info page.
            Assert.Contains("<td>" + shown + "</td>", carol.Get("/Computer/Detail.aspx?id=" + id));
            string info = carol.Get("/Utility/UserInfo.aspx?id=" + id);
            Assert.Contains("&nbsp;:&nbsp;" + shown + "</div>", info);
            // carol follows bob, with the checksum the page gives: her friends lists show his fields
            carol.Get("/Utility/FocusCreate.aspx?id=" + id + "&checksum=" + Regex.Match(info, @"FocusAction\(this," + id + ",'(\\w+)'").Groups[1].Value);
            foreach (string friends in new[] { carol.Get("/Computer/WeiXin/Friends.aspx"), carol.Get("/Mobile/WeiXin/Friends.aspx") })
            {
                Assert.Contains("&nbsp;:&nbsp;" + shown, friends);
                Assert.Contains("href=\"mailto:" + shown + "\"", friends);
                // The raw string must not appear anywhere on the friends pages, not in the text
                // and not in the mailto link.
                Assert.DoesNotContain(typed, friends);
            }
        }

        [Fact]
        public void UploadedAvatarIsTheMiddleSquareShrunkAndCanBeCropped()
        {
            SiteClient carol = SiteClient.Member("carol");
            // red at the sides, blue in the middle square: the avatar is all blue
            Upload(carol, "/Mobile/Detail_Avatar.aspx", Picture(300, 200, 50, 200));
            Assert.Equal("/Mobile/Detail.aspx", carol.Location);
            using (Bitmap avatar = Avatar(carol))
            {
                Assert.Equal(new Size(90, 90), avatar.Size);
                Assert.Equal(Color.Blue.ToArgb(), avatar.GetPixel(2, 45).ToArgb());
            }

            // red left half, blue right half; the crop zoomed to 180 wide at 0,0 is all red
            Assert.Contains("您的头像已经修改!", Upload(carol, "/Computer/Include/MemberAvatar.aspx", Picture(200, 200, 100, 100)));
            using (Bitmap avatar = Avatar(carol))
            {
                Assert.Equal(Color.Blue.ToArgb(), avatar.GetPixel(80, 45).ToArgb());
            }
            System.Threading.Thread.Sleep(1100); // avatar file names go by the second
            // At 180 wide the red half covers x 0 to 89, the same as the 90-pixel square at 0,0,
            // so pixel (60, 45) must be red.
            carol.Get("/Computer/Include/AvatarShow.aspx?r=0&m=0&s=180&x=0&y=0&f=1");
            Assert.Equal(200, carol.Status);
            using (Bitmap avatar = Avatar(carol))
            {
                Assert.Equal(Color.Red.ToArgb(), avatar.GetPixel(60, 45).ToArgb());
            }
        }

        // a red picture with a blue band w wide from x
        static byte[] Picture(int width, int height, int x, int w)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.Red);
                // The band runs the full height of the picture; PNG is lossless, so the exact
                // colours reach the site.
                g.FillRectangle(Brushes.Blue, x, 0, w, height);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        // the member's avatar as AvatarFix shows it
        static Bitmap Avatar(SiteClient member)
        {
            // The picture is found through the src of the img with id imgAvatar, and it must lie
            // under /uploads/.
            string src = Regex.Match(member.Get("/Computer/Include/AvatarFix.aspx"), "id=\"imgAvatar\" src=\"([^\"]+)\"").Groups[1].Value;
            Assert.StartsWith("/uploads/", src);
            using (WebClient web = new WebClient())
            {
                // Downloaded by a plain WebClient that sends none of the member's cookies.
                return new Bitmap(new MemoryStream(web.DownloadData(SiteClient.Root + src)));
            }
        }

        // the page's own form: its __VIEWSTATE and a picture in the field "file"
        static string Upload(SiteClient member, string path, byte[] picture)
        {
            // The page's own __VIEWSTATE is read first and sent back in the post.
            string viewstate = Regex.Match(member.Get(path), "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            string boundary = Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            // The body has two parts, the view state and then the picture in the field "file", and
            // the closing boundary ends in "--".
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"__VIEWSTATE\"\r\n\r\n" + viewstate + "\r\n--" + boundary
                + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"me.png\"\r\nContent-Type: image/png\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(head, 0, head.Length);
            body.Write(picture, 0, picture.Length);
            body.Write(tail, 0, tail.Length);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteClient.Root + path);
            request.CookieContainer = member.Cookies;
            // With redirects not followed, the Location header stays readable, and it is then
            // stored on the member like a SiteClient post would store it.
            request.AllowAutoRedirect = false;
            request.UserAgent = member.UserAgent;
            request.Referer = SiteClient.Root + path;
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            using (Stream s = request.GetRequestStream()) { body.WriteTo(s); }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                member.Location = response.Headers["Location"];
                return reader.ReadToEnd();
            }
        }
    }
}
