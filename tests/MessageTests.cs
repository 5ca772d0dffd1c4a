/*
 * Exercises messages end to end as members and as visitors without cookies. Write posts what the
 * writer posts, Panel splits the own timeline at its numbered comment markers, and IdOf reads a
 * panel's blog_panel_ id. The tests read each message through timelines, subject and mobile pages,
 * comments, forwards, attachments and delete. They check the encoding of typed markup, the error
 * codes, delete checksums and the background refresh.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Elvitra.Base;
using Xunit;

namespace ZenroTia.Tests
{
    /// <summary>
    /// Messages in the started site: write (Utility/WritePrc, as the writer posts it), read in the
    /// timelines, comment, forward, delete.
    /// </summary>
    public class MessageTests
    {
        /// <summary>
        /// Ten hex letters from a new Guid keep each text unique, so Panel finds only this run's
        /// message.
        /// </summary>
        static string Unique(string kind) { return kind + Guid.NewGuid().ToString("N").Substring(0, 10); }

        // What the writer (jWrite.js) posts; the answer is " " or "ERROR:...".
        static string Write(SiteClient member, string content, int idstyle)
        {
            return member.Post("/Utility/WritePrc.aspx", "cContent=" + Uri.EscapeDataString(content) + "&idstyle=" + idstyle + "&from=0&predate=");
        }

        // The panel of the member's own timeline (Utility/BlogList cmd=1) that holds the text.
        static string Panel(SiteClient member, string text)
        {
            // Only the first page of cmd=1 is read; a text not found there gives "".
            foreach (string panel in Regex.Split(member.Get("/Utility/BlogList.aspx?cmd=1"), "<!--[0-9]+-->"))
            {
                // The first panel holding the text wins, which is why the forward test searches by
                // the blog_panel_ id instead.
                if (panel.Contains(text)) { return panel; }
            }
            return "";
        }

        static int IdOf(SiteClient member, string text)
        {
            // int.Parse throws when no panel holds the text.
            return int.Parse(Regex.Match(Panel(member, text), "blog_panel_([0-9]+)").Groups[1].Value);
        }

        /// <summary>
        /// Unlike Fetch in DocumentTests, this sends no referer, and an error status throws.
        /// </summary>
        static string Upload(SiteClient member, string name, byte[] data)
        {
            string boundary = "----j" + Guid.NewGuid().ToString("N");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteClient.Root + "/Utility/UploadPrc.aspx");
            request.CookieContainer = member.Cookies;
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            using (Stream s = request.GetRequestStream())
            {
                byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\"" + name + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                s.Write(head, 0, head.Length);
                s.Write(data, 0, data.Length);
                s.Write(tail, 0, tail.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream())) { return reader.ReadToEnd(); }
        }

        /// <summary>
        /// The status of a GET made by a fresh visitor without cookies.
        /// </summary>
        static int Status(string path)
        {
            SiteClient visitor = new SiteClient();
            visitor.Get(path);
            return visitor.Status;
        }

        [Fact]
        public void WrittenMessagesShowWithEmotionTopicAndWholeLongText()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            string plain = Unique("plain"), topic = Unique("topic"), end = Unique("end");
            // [EM]3[/EM] becomes the emotion image and #topic# becomes a topic link.
            Assert.Equal(" ", Write(alice, plain + " [EM]3[/EM] #" + topic + "# ok", 0));
            string panel = Panel(alice, plain);
            Assert.Contains("<img src=\"/Images/Emotion/3.gif\">", panel);
            Assert.Contains(">#" + topic + "#</a>", panel);
            Assert.Contains(topic, alice.Get("/Utility/HuaTi.aspx"));
            // The author's id is read from the panel's Detail link, so bob can open alice's list.
            string owner = Regex.Match(panel, "Detail.aspx\\?id=([0-9]+)").Groups[1].Value;
            Assert.Contains(plain, bob.Get("/Computer/BlogList.aspx?id=" + owner));

            // The link to the neighbouring message shows its first 60 letters as text: an emotion there is not cut in half.
            string near = Unique("near") + new string('x', 36);
            Assert.Equal(" ", Write(alice, near + " [EM]3[/EM] end", 0));
            // Asked from the id just after it, BlogNext links to the near message.
            Assert.Contains(">" + near + "  end</a>", bob.Get("/Utility/BlogNext.aspx?id=" + (IdOf(alice, near) + 1) + "&iduser=" + owner));

            // Longer than XContent.MAXLENGTH (500): kept in a file, read back whole.
            string text = Unique("long") + " " + new string('x', 600) + " " + end;
            Assert.Equal(" ", Write(alice, text, 0));
            // The first 14 letters, "long" plus its 10 hex letters, are enough to find the panel.
            int id = IdOf(alice, text.Substring(0, 14));
            // The whole text, end included, comes back on the message's own page.
            Assert.Contains(text, bob.Get("/Computer/Blog.aspx?id=" + id));
        }

        [Fact]
        public void TimelinesShowWhatTheirCodeSelects()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            string notice = Unique("notice"), secret = Unique("secret");
            // Judging by the checks below, idstyle 1 reaches bob's square (cmd=11) and timeline,
            // while idstyle 3 shows only in alice's cmd=13 list.
            Assert.Equal(" ", Write(alice, notice, 1));
            Assert.Equal(" ", Write(alice, secret, 3));

            Assert.Contains(notice, bob.Get("/Utility/BlogList.aspx?cmd=11"));
            Assert.DoesNotContain(secret, bob.Get("/Utility/BlogList.aspx?cmd=11"));
            Assert.Contains(secret, alice.Get("/Utility/BlogList.aspx?cmd=13"));
            Assert.DoesNotContain(secret, bob.Get("/Utility/BlogList.aspx?cmd=1"));
            Assert.Contains(notice, bob.Get("/Utility/BlogList.aspx?cmd=1"));

            // A phone user agent reads the mobile lists.
            SiteClient phone = SiteClient.Member("bob");
            phone.UserAgent = "Mozilla/5.0 (iPhone; CPU iPhone OS 6_0 like Mac OS X) Mobile/10A403";
            Assert.Contains(notice, phone.Get("/Mobile/Company.aspx"));
            Assert.Contains(notice, phone.Get("/Mobile/Default.aspx"));
            Assert.DoesNotContain(secret, phone.Get("/Mobile/Personal.aspx"));
        }

        [Fact]
        public void AnAnswerShowsOnTheSubjectPagesAtOnce()
        {
            SiteClient alice = SiteClient.Member("alice");
            string subject = Unique("subject"), answer = Unique("answer");
            Assert.Equal(" ", Write(alice, subject, 0));
            int id = IdOf(alice, subject);
            // from=id posts the answer to that subject.
            Assert.Equal(" ", alice.Post("/Utility/WritePrc.aspx", "cContent=" + answer + "&idstyle=0&from=" + id + "&predate="));
            Assert.Contains(answer, alice.Get("/Computer/Subject.aspx?id=" + id));
            alice.UserAgent = "Mozilla/5.0 (iPhone; CPU iPhone OS 6_0 like Mac OS X) Mobile/10A403";
            Assert.Contains(answer, alice.Get("/Mobile/Subject.aspx?id=" + id));
        }

        [Fact]
        public void ACommentWithMarkupCharactersShowsAsTyped()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            string text = Unique("marks");
            Assert.Equal(" ", Write(alice, text, 0));
            int id = IdOf(alice, text);
            // mode=1, with a comment holding <, >, &, quotes and an emotion.
            bob.Post("/Utility/DiscussCreate.aspx", "idBlog=" + id + "&mode=1&DiscussContent=" + Uri.EscapeDataString("x<1> & \"y\" [EM]3[/EM]"));
            string floating = alice.Get("/Utility/DiscussFloat.aspx?id=" + id);
            // Only < and > are encoded; & and the quotes show as typed, and the emotion still
            // becomes an image.
            Assert.Contains("x&lt;1&gt; & \"y\" <img src=\"/Images/Emotion/3.gif\">", floating);
            Assert.DoesNotContain("x<1>", floating);
        }

        [Fact]
        public void WriterRefusesWithItsErrorCodes()
        {
            // A client without cookies gets ERROR:80000, blank content gets 82001, and this phrase
            // gets 82002.
            Assert.Equal("ERROR:80000", new SiteClient().Post("/Utility/WritePrc.aspx", "cContent=x"));
            SiteClient alice = SiteClient.Member("alice");
            Assert.Equal("ERROR:82001", Write(alice, "   ", 0));
            Assert.Equal("ERROR:82002", Write(alice, "what the fuck", 0));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteClient.Root + "/Utility/WritePrc.aspx");
            request.CookieContainer = alice.Cookies;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // 10 is the byte length of "cContent=x".
            using (Stream s = request.GetRequestStream()) { s.Write(Encoding.ASCII.GetBytes("cContent=x"), 0, 10); }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal("ERROR:81001", reader.ReadToEnd()); // no referer
            }
        }

        [Fact]
        public void AttachmentsGoWithTheMessageAndLeaveWithIt()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            string text = Unique("files"), doc = Unique("doc") + ".txt";
            // Bytes uploaded under the name pic.gif.
            byte[] gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
            Upload(alice, "pic.gif", gif);
            Upload(alice, doc, Encoding.UTF8.GetBytes("words of the document"));
            // UploadEcho gives the number of files attached in the session: 2 before writing and 0
            // after, because WritePrc takes them.
            Assert.Equal("2", alice.Get("/Utility/UploadEcho.aspx"));
            Assert.Equal(" ", Write(alice, text, 0));
            Assert.Equal("0", alice.Get("/Utility/UploadEcho.aspx"));

            string panel = Panel(alice, text);
            // The thumbnail's URL ends in _thumbs.gif, and a visitor without cookies can fetch it.
            string thumb = Regex.Match(panel, "src=\"(/uploads/[^\"]+_thumbs\\.gif)\"").Groups[1].Value;
            Assert.NotEqual("", thumb);
            Assert.Contains(doc, panel);
            Assert.Equal(200, Status(thumb));
            Assert.Contains(thumb, bob.Get("/Mobile/Blog.aspx?id=" + IdOf(alice, text)));

            // Only its writer deletes it, with the checksum her list gives her: not bob with it, nor
            // she with the plain MD5 of its id.
            Match delete = Regex.Match(panel, "BlogDelete\\(([0-9]+),'([0-9a-f]+)'\\)");
            string url = "/Utility/BlogDelete.aspx?id=" + delete.Groups[1].Value + "&checksum=" + delete.Groups[2].Value;
            // Bob sending alice's checksum is refused, and so is alice sending a plain MD5 of the
            // id.
            Assert.Equal("ERROR CHECKSUM CODE(NOT EQ)", bob.Get(url));
            Assert.Equal("ERROR CHECKSUM CODE(NOT EQ)", alice.Get("/Utility/BlogDelete.aspx?id=" + delete.Groups[1].Value + "&checksum=" + XString.MD5(delete.Groups[1].Value)));
            Assert.Equal("OK", alice.Get(url));
            Assert.Equal("", Panel(alice, text));
            // After the delete, both the thumbnail and the full picture answer 404.
            Assert.Equal(404, Status(thumb));
            Assert.Equal(404, Status(thumb.Replace("_thumbs", "")));
            Assert.DoesNotContain(text, alice.Get("/Computer/Blog.aspx?id=" + delete.Groups[1].Value));
        }

        [Fact]
        public void CommentsShowAndCountAlsoAfterTheBackgroundRefresh()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient bob = SiteClient.Member("bob");
            string text = Unique("talk"), comment = Unique("comment");
            Assert.Equal(" ", Write(alice, text, 0));
            int id = IdOf(alice, text);
            Thread.Sleep(3500); // Settings runs XBlogs.Initialize every 3 seconds

            Assert.Contains("name=\"DiscussContent\"", bob.Get("/Utility/DiscussFloat.aspx?id=" + id));
            bob.Post("/Utility/DiscussCreate.aspx", "idBlog=" + id + "&mode=1&DiscussContent=" + comment);
            Assert.Contains(comment, alice.Get("/Utility/BlogDiscuss.aspx?id=" + id));
            Assert.Contains(comment, alice.Get("/Utility/DiscussFloat.aspx?id=" + id));
            // BlogInfo with cmd=0 answers the number of comments.
            Assert.Equal("1", alice.Get("/Utility/BlogInfo.aspx?id=" + id + "&cmd=0"));
            // The panel's comment counter shows 1 as well.
            Assert.Contains("dis_count_" + id + "\">1<", Panel(alice, text));

            // The writer's notice of a comment shows the comment as typed.
            bob.Post("/Utility/DiscussCreate.aspx", "idBlog=" + id + "&mode=1&DiscussContent=" + Uri.EscapeDataString(comment + " 1 < 2 & 3 > 2"));
            string notice = alice.Get("/Utility/Messages.aspx");
            // In the notice, < and > are encoded and & is kept.
            Assert.Contains(comment + " 1 &lt; 2 & 3 &gt; 2", notice);
            Assert.DoesNotContain("1 < 2", notice);
        }

        [Fact]
        public void AMessageReadFromTheDatabaseShowsOnceInTheTimeline()
        {
            SiteClient alice = SiteClient.Member("alice");
            if (ZenroTia.Entity.Users.FindByName("alice").id == 0) { ZenroTia.Entity.Users.Initialize(); }
            ZenroTia.Entity.BlogInfo blog = new ZenroTia.Entity.BlogInfo();
            blog.idUser = ZenroTia.Entity.Users.FindByName("alice").id;
            blog.cContent = Unique("stored");
            int id;
            // The message is inserted through the entity layer rather than the site, so the site
            // must read it from the database.
            Assert.True(ZenroTia.Entity.XBlogs.Entity.Insert(blog, out id));
            alice.Get("/Computer/Blog.aspx?id=" + id);
            // Opening it twice must still leave only one panel for it in the timeline.
            alice.Get("/Computer/Blog.aspx?id=" + id);
            Assert.Single(Regex.Matches(alice.Get("/Utility/BlogList.aspx?cmd=1"), "blog_panel_" + id + "\""));
        }

        [Fact]
        public void ForwardShowsWithTheOriginalAndCountsUntilItIsDeleted()
        {
            SiteClient alice = SiteClient.Member("alice");
            SiteClient carol = SiteClient.Member("carol");
            string text = Unique("origin"), forward = Unique("forward"), late = Unique("late");
            Assert.Equal(" ", Write(alice, text, 0));
            int id = IdOf(alice, text);

            Assert.Contains("action=\"/Utility/TransmitPrc.aspx\"", carol.Get("/Utility/Transmit.aspx?id=" + id));
            // %20 gives the forward a trailing space.
            carol.Post("/Utility/TransmitPrc.aspx", "from=" + id + "&idstyle=0&content=" + forward + "%20");
            string panel = Panel(carol, forward);
            // the forward's text ends in a space: read back from the database it is still whole
            Assert.Contains(forward, carol.Get("/Computer/Subject.aspx?id=" + IdOf(carol, forward)));
            Assert.Contains(text, panel);
            // The forward's panel holds the original text and shows alice's name as ALICE.
            Assert.Contains("ALICE", panel);
            // BlogInfo with cmd=1 answers the number of forwards.
            Assert.Equal("1", alice.Get("/Utility/BlogInfo.aspx?id=" + id + "&cmd=1"));
            string own = Panel(alice, "blog_panel_" + id + "\""); // not carol's forward, which holds the text too
            Assert.Contains("tran_count_" + id + "\">1<", own);

            Match delete = Regex.Match(own, "BlogDelete\\(([0-9]+),'([0-9a-f]+)'\\)");
            // The original's own checksum deletes it, and carol's forward then says the original
            // is gone.
            Assert.Equal("OK", alice.Get("/Utility/BlogDelete.aspx?id=" + id + "&checksum=" + delete.Groups[2].Value));
            Assert.Contains("原微博已经被删除！", Panel(carol, forward));
            // A forward of the deleted id is still posted and shows the same notice.
            carol.Post("/Utility/TransmitPrc.aspx", "from=" + id + "&idstyle=0&content=" + late);
            Assert.Contains("原微博已经被删除！", Panel(carol, late));
            // No panel with id 0 appears in carol's timeline.
            Assert.DoesNotContain("blog_panel_0\"", carol.Get("/Utility/BlogList.aspx?cmd=1"));
        }
    }
}
