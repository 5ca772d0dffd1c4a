/*
 * Exercises following, @ mentions and search as several logged-in members through SiteClient,
 * reading ids and counts out of the returned HTML with regexes. The helpers build the follow
 * checksum, look up member ids by name, and post messages whose id they then find by searching a
 * word unique to that message. The follow test first brings alice's follow of bob to a known state
 * and notes bob's follow of alice, so its counts compare against a baseline and it can undo only
 * what it added.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenroTia.Tests
{
    // Follow, private messages (@ notices) and search, through the started site.
    public class SocialTests
    {
        /// <summary>
        /// Lowercase hex MD5 of the id's decimal text in UTF-8, the checksum Follow sends; for id 7
        /// it hashes the string "7".
        /// </summary>
        static string Md5(int id)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(id.ToString()))).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// Takes the first Detail.aspx id in the member search for that name; with no match the
        /// group is empty and int.Parse throws FormatException.
        /// </summary>
        static int IdOf(SiteClient c, string name)
        {
            return int.Parse(Regex.Match(c.Get("/Utility/UserFind.aspx?words=" + name), @"Detail\.aspx\?id=(\d+)").Groups[1].Value);
        }

        /// <summary>
        /// Counts as followed only when c's follow list shows a FocusAction button for that id.
        /// </summary>
        static bool Follows(SiteClient c, int id)
        {
            return c.Get("/Computer/Focus.aspx").Contains("FocusAction(this," + id + ",");
        }

        /// <summary>
        /// Turns the follow on or off with the matching checksum and returns the page body, which
        /// the tests expect to be "OK" or "ERROR".
        /// </summary>
        static string Follow(SiteClient c, int id, bool on)
        {
            return c.Get("/Utility/" + (on ? "FocusCreate" : "FocusErase") + ".aspx?id=" + id + "&checksum=" + Md5(id));
        }

        static int Count(SiteClient c, int id, string page)
        {
            // Reads the number shown beside the Focus or Fans link on the member summary; for page
            // "Fans" and id 5 the pattern needs Fans.aspx?id=5" style="font-size:20px;"> right
            // before the digits, so any change to that markup breaks every count.
            return int.Parse(Regex.Match(c.Get("/Utility/UserSummery.aspx?iduser=" + id), page + @"\.aspx\?id=" + id + @""" style=""font-size:20px;"">(\d+)").Groups[1].Value);
        }

        // Posts a message and finds its id through the writer's own search for a word of it
        // (a search lists messages made before the current second only).
        static int Write(SiteClient c, string content, string word, int style)
        {
            // A successful post answers a single space.
            Assert.Equal(" ", c.Post("/Utility/WritePrc.aspx", "cContent=" + Uri.EscapeDataString(content) + "&idstyle=" + style));
            // 1100 ms leaves a margin over the one-second boundary the search needs.
            System.Threading.Thread.Sleep(1100);
            // The first result is taken, so the word must be unique to this message.
            return int.Parse(Regex.Match(c.Get("/Computer/Search.aspx?words=" + Uri.EscapeDataString(word)), @"blog_panel_(\d+)").Groups[1].Value);
        }

        /// <summary>
        /// Makes a string of CJK characters from a new Guid's 16 bytes, two bytes per character, so
        /// length must be at most 8 or the index runs past the array.
        /// </summary>
        static string Unique(int length)
        {
            byte[] b = Guid.NewGuid().ToByteArray();
            StringBuilder s = new StringBuilder();
            // Bytes 0x12 and 0x34 give 0x1234 = 4660, below 20000, so the character is U+4E00 +
            // 0x1234 = U+6034; all results fall between U+4E00 and U+9C1F.
            for (int i = 0; i < length; i++) { s.Append((char)(0x4E00 + (b[2 * i] << 8 | b[2 * i + 1]) % 20000)); }
            return s.ToString();
        }

        [Fact]
        public void FollowAndUnfollowChangeCountsListsAndMutual()
        {
            SiteClient alice = SiteClient.Member("alice"), bob = SiteClient.Member("bob");
            // Both ids are looked up through alice's session.
            int a = IdOf(alice, "alice"), b = IdOf(alice, "bob");
            // Starting with alice not following bob makes each later count move by exactly one.
            if (Follows(alice, b)) { Follow(alice, b, false); }
            // Remembered so the test only undoes a follow of alice by bob that it added itself.
            bool bobFollowed = Follows(bob, a);
            // The checksum of b + 1 does not match id b and is refused.
            Assert.Equal("ERROR", alice.Get("/Utility/FocusCreate.aspx?id=" + b + "&checksum=" + Md5(b + 1)));
            // Following oneself is refused.
            Assert.Equal("ERROR", Follow(alice, a, true));
            // Unfollowing without a checksum is refused.
            Assert.StartsWith("ERROR", alice.Get("/Utility/FocusErase.aspx?id=" + b));
            // Baselines: alice's follow count and bob's fan count.
            int focus = Count(alice, a, "Focus"), fans = Count(alice, b, "Fans");

            Assert.Equal("OK", Follow(alice, b, true));
            // A second follow of the same member is refused.
            Assert.Equal("ERROR", Follow(alice, b, true));
            // The counts are read through bob's session to show the change is stored, not kept per
            // viewer.
            Assert.Equal(focus + 1, Count(bob, a, "Focus"));
            Assert.Equal(fans + 1, Count(bob, b, "Fans"));
            // alice's follow button as it appears on bob's fans lists.
            string mark = "FocusAction(this," + a + ",";
            Assert.Contains(mark, bob.Get("/Computer/Fans.aspx"));
            Assert.Contains(mark, bob.Get("/Mobile/Fans.aspx"));
            Assert.Contains("FocusAction(this," + b + ",", alice.Get("/Mobile/Focus.aspx"));
            // bob follows alice so that alice's follow of bob is mutual for the check below.
            if (!bobFollowed) { Assert.Equal("OK", Follow(bob, a, true)); }
            // on bob's fans lists carol is offered her own follow of alice, not bob's
            SiteClient carol = SiteClient.Member("carol");
            if (Follows(carol, a)) { Follow(carol, a, false); }
            // carol views bob's fans list (id=b) and alice's button there is a create button,
            // reflecting carol's own follow state.
            Assert.Contains("title=\"create\" onclick=\"FocusAction(this," + a + ",", carol.Get("/Computer/Fans.aspx?id=" + b));
            Assert.Contains("title=\"create\" onclick=\"FocusAction(this," + a + ",", carol.Get("/Mobile/Fans.aspx?id=" + b));
            // Because bob now follows alice, alice's follow list labels bob with the mutual
            // unfollow text and his checksum.
            Assert.Contains("FocusAction(this," + b + ",'" + Md5(b) + "')\">取消关注(互粉)", alice.Get("/Computer/Focus.aspx"));

            // Unfollowing restores both counts to their baselines.
            Assert.Equal("OK", Follow(alice, b, false));
            if (!bobFollowed) { Follow(bob, a, false); }
            Assert.Equal(focus, Count(bob, a, "Focus"));
            Assert.Equal(fans, Count(bob, b, "Fans"));
            Assert.DoesNotContain(mark, bob.Get("/Computer/Fans.aspx"));
            Assert.DoesNotContain(mark, bob.Get("/Mobile/Fans.aspx"));

            // carol, once she follows nobody: the gallery search of followed members finds nothing, and an
            // id that is no member is not followed (still no "public documents" choice)
            foreach (Match f in Regex.Matches(carol.Get("/Computer/Focus.aspx"), @"FocusAction\(this,(\d+),'(\w+)'\)"))
                carol.Get("/Utility/FocusErase.aspx?id=" + f.Groups[1].Value + "&checksum=" + f.Groups[2].Value);
            Assert.DoesNotContain("公共文档", carol.Get("/Computer/Gallery.aspx"));
            Assert.Contains("没有合适的图片、文档！", carol.Get("/Computer/Gallery.aspx?d=0&p=1"));
            // Following id 1 is refused.
            Assert.Equal("ERROR", Follow(carol, 1, true));
            Assert.DoesNotContain("公共文档", carol.Get("/Computer/Gallery.aspx"));
        }

        [Fact]
        public void MentionReachesOnlyThatMemberUntilRead()
        {
            SiteClient alice = SiteClient.Member("alice"), bob = SiteClient.Member("bob"), carol = SiteClient.Member("carol");
            int b = IdOf(alice, "bob");
            // The SayTo list offers only followed members, so bob is followed for this check if he
            // was not already.
            bool followed = Follows(alice, b);
            if (!followed) { Follow(alice, b, true); }
            Assert.Contains("SayTo(this," + b + ",'bob')", alice.Get("/Utility/SayTo.aspx"));
            if (!followed) { Follow(alice, b, false); }

            // A prefix and 12 hex characters make a search word found in no other message.
            string word = "pm" + Guid.NewGuid().ToString("N").Substring(0, 12);
            int blog = Write(alice, "@bob 私信 " + word, word, 0);
            // The closing quote keeps id 12 from also matching 123.
            string notice = "Blog.aspx?id=" + blog + "\"";
            Assert.Contains(notice, bob.Get("/Utility/Messages.aspx"));
            // carol, not mentioned, gets no notice.
            Assert.DoesNotContain(notice, carol.Get("/Utility/Messages.aspx"));
            // Opening the message counts as reading it and removes bob's notice.
            bob.Get("/Computer/Blog.aspx?id=" + blog);
            Assert.DoesNotContain(notice, bob.Get("/Utility/Messages.aspx"));
        }

        [Fact]
        public void SearchFindsMessagesFilesAndMembers()
        {
            SiteClient alice = SiteClient.Member("alice"), bob = SiteClient.Member("bob");
            // chinese and hidden are random CJK words; english is ASCII hex, so it needs no
            // escaping in the URLs.
            string chinese = Unique(4), english = "sx" + Guid.NewGuid().ToString("N").Substring(0, 12), hidden = Unique(4);
            // Style 0 is a message bob can find on both the desktop and mobile search.
            int blog = Write(alice, "搜索 " + chinese + " message", chinese, 0);
            Assert.Contains("blog_panel_" + blog + "\"", bob.Get("/Computer/Search.aspx?words=" + Uri.EscapeDataString(chinese)));
            Assert.Contains("blog_panel_" + blog + "\"", bob.Get("/Mobile/Search.aspx?words=" + Uri.EscapeDataString(chinese)));
            // Write finds a style 3 message through alice's own search, but bob's search of its
            // word reports no results.
            int secret = Write(alice, "私人 " + hidden, hidden, 3);
            Assert.Contains("没有搜索到结果", bob.Get("/Computer/Search.aspx?words=" + Uri.EscapeDataString(hidden)));

            // a file's text: upload, then post; its words find the message that holds it
            HttpWebRequest up = (HttpWebRequest)WebRequest.Create(SiteClient.Root + "/Utility/UploadPrc.aspx");
            up.CookieContainer = alice.Cookies;
            up.Method = "POST";
            up.ContentType = "multipart/form-data; boundary=XB";
            byte[] body = Encoding.UTF8.GetBytes("--XB\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\"" + english + ".txt\"\r\n"
                + "Content-Type: text/plain\r\n\r\n季度报告 " + english + " revenue\r\n--XB--\r\n");
            using (Stream s = up.GetRequestStream()) { s.Write(body, 0, body.Length); }
            up.GetResponse().Close();
            // The message text lacks the english word, which is only in the file, so Write can
            // only find this message through the file's text.
            int withFile = Write(alice, "附件 " + chinese, english, 0);
            string found = bob.Get("/Computer/Search.aspx?words=" + english);
            Assert.Contains("blog_panel_" + withFile + "\"", found);
            // Results show the file's name as well as the message.
            Assert.Contains(english + ".txt", found);
            Assert.NotEqual(blog, withFile);
            Assert.NotEqual(blog, secret);

            // a quoted phrase that holds a hyphen finds its message
            string left = "hl" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int phrase = Write(alice, "短语 " + left + "-right", left, 0);
            // The quoted phrase is sent as typed, hyphen included.
            Assert.Contains("blog_panel_" + phrase + "\"", bob.Get("/Computer/Search.aspx?words=" + Uri.EscapeDataString("\"" + left + "-right\"")));

            // With no words the page still shows the full-text search form.
            Assert.Contains("全文搜索", bob.Get("/Computer/Search.aspx"));
            // The words are echoed HTML-encoded between # marks.
            Assert.Contains("#x&lt;1&gt; &amp; y#", bob.Get("/Computer/Search.aspx?words=" + Uri.EscapeDataString("x<1> & y")));
            // A partial, upper-case name finds alice and links to her mobile message list.
            Assert.Contains("/Mobile/BlogList.aspx?id=" + IdOf(bob, "alice"), bob.Get("/Utility/UserFind.aspx?mobile=1&words=ALIC"));
            Assert.Contains("id=\"words\"", bob.Get("/Mobile/SearchMember.aspx"));
        }
    }
}
