/*
 * Works against the running site as member accounts. Messages are written through WritePrc and
 * found by their panel ids in BlogList, then marked, scheduled or deleted. Counts of
 * TBLBLOG_ATTRIBUTES rows are read straight from Firebird. IdsOf and Checksum scrape the list's
 * HTML, so each test puts DateTime.Now.Ticks in its text to keep it unique.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using ZenroTia.Entity;

namespace ZenroTia.Tests
{
    // Marks (the mark panel MarksDefine, MarkAction's MarksCreate, MarksPrc's milestones) and schedules
    // (the writer's Time panel, then WritePrc) on messages, through the started site.
    public class MarkTests
    {
        // The ids of the panels of a timeline that show the text.
        static List<int> IdsOf(string list, string text)
        {
            List<int> ids = new List<int>();
            // The match starts at a panel's id and may not pass another blog_panel_ before
            // reaching the text, so it stays inside one panel; Singleline lets the dot cross
            // lines.
            foreach (Match m in Regex.Matches(list, "blog_panel_(\\d+)\"(?:(?!blog_panel_).)*?" + text, RegexOptions.Singleline))
            {
                ids.Add(int.Parse(m.Groups[1].Value));
            }
            return ids;
        }

        // The checksum of the message's delete link in a list its writer sees.
        static string Checksum(string list, int id)
        {
            // The result is empty when the list has no delete link for the id.
            return Regex.Match(list, "BlogDelete\\(" + id + ",'([0-9a-f]+)'\\)").Groups[1].Value;
        }

        static int Write(SiteClient member, string text)
        {
            // text is sent unescaped, so it must be URL-safe, as the letter-and-digit texts here
            // are.
            member.Post("/Utility/WritePrc.aspx", "cContent=" + text + "&idstyle=0&from=0");
            // Only page 1 of the own timeline is searched, and [0] throws if the message is not
            // there.
            return IdsOf(member.Get("/Utility/BlogList.aspx?cmd=1&page=1"), text)[0];
        }

        static string Mark(SiteClient member, int id, int type, string value, int cmd)
        {
            // prj=0 is used throughout; as the tests below use it, cmd 0 adds a mark and cmd -1
            // removes one.
            return member.Post("/Utility/MarksCreate.aspx", "id=" + id + "&prj=0&type=" + type + "&cmd=" + cmd + "&value=" + Uri.EscapeDataString(value));
        }

        static int Kept(int id)
        {
            return Convert.ToInt32(FirebirdHelper.ExecuteScalar("SELECT COUNT(*) FROM TBLBLOG_ATTRIBUTES WHERE IDBLOG=@p0", id));
        }

        [Fact]
        public void MarkAndMilestoneShowOnTheMessageAndInMarksFind()
        {
            SiteClient alice = SiteClient.Member("alice");
            string text = "marked" + DateTime.Now.Ticks;
            int id = Write(alice, text);
            // Before marking, MarksDefine offers 五星 under type 1003 with an empty current value.
            Assert.Contains("MarkAction(" + id + ",0,1003,'五星','')", alice.Get("/Utility/MarksDefine.aspx?id=" + id));

            Assert.Contains("★★★★★", Mark(alice, id, 1003, "五星", 0));
            Assert.Contains("★★★★★", alice.Get("/Utility/MarksFind.aspx?id=" + id));
            // After marking, the entry is shown with class mk1b and its current value is 五星, so
            // clicking it again sends the removal.
            Assert.Contains("class=\"mk1b\" title=\"点击删除\" onclick=\"MarkAction(" + id + ",0,1003,'五星','五星')", alice.Get("/Utility/MarksDefine.aspx?id=" + id));
            string list = alice.Get("/Utility/BlogList.aspx?cmd=1&page=1");
            // The stars must appear within 200 characters after the message's marks_of_ element.
            Assert.Contains("★★★★★", list.Substring(list.IndexOf("marks_of_" + id), 200));

            // a milestone of today: a message of its own, marked with the milestone's name (shown as typed)
            string stone = "stone" + DateTime.Now.Ticks;
            // Style 2001 with today's date; the name ends in " 1 < 2", escaped here and expected
            // HTML-encoded in the list inside the milestone's quotes.
            alice.Post("/Utility/MarksPrc.aspx", "style=2001&project=0&create=" + DateTime.Now.ToString("yyyy-MM-dd") + "&stone=" + stone + Uri.EscapeDataString(" 1 < 2"));
            int milestone = IdsOf(alice.Get("/Utility/BlogList.aspx?cmd=1&page=1"), "里程碑“" + stone + " 1 &lt; 2”")[0];
            Assert.Contains(stone, alice.Get("/Utility/MarksFind.aspx?id=" + milestone));
        }

        [Fact]
        public void ScheduledMessageIsRepeatedDailyAndShowsWhenDue()
        {
            SiteClient alice = SiteClient.Member("alice"), bob = SiteClient.Member("bob");
            alice.Get("/Computer/Default.aspx");   // the home page starts the writer with no schedule
            // An empty day value is refused with 预约时间错误.
            Assert.Contains("预约时间错误", alice.Get("/Utility/Time.aspx?control=slt_create_day&value="));

            // The selects of the schedule panel, set to a minute from now (Time keeps the seconds).
            DateTime first = DateTime.Now.AddSeconds(70);
            string answer = "";
            string[] parts = { "year", "month", "day", "hour", "minute" };
            int[] values = { first.Year, first.Month, first.Day, first.Hour, first.Minute };
            for (int i = 0; i < parts.Length; i++)
            {
                // Each select is sent in turn, and only the answer to the last one, the minute, is
                // checked.
                answer = alice.Get("/Utility/Time.aspx?control=slt_create_" + parts[i] + "&value=" + values[i]);
            }
            Assert.Contains("已经预约为", answer);
            // schadule value 1 gives one message a day for seven days.
            Assert.Contains("1次/每天(共7天)", alice.Get("/Utility/Time.aspx?control=schadule&value=1"));

            string text = "scheduled" + DateTime.Now.Ticks;
            alice.Post("/Utility/WritePrc.aspx", "cContent=" + text + "&idstyle=1&from=0");
            // the public square shows the seven days ahead; the timeline only what is due
            List<int> ids = IdsOf(bob.Get("/Utility/BlogList.aspx?cmd=11&page=1"), text);
            // Bob's square lists all seven copies ahead of time.
            Assert.Equal(7, ids.Count);
            string home = bob.Get("/Utility/BlogList.aspx?cmd=1&page=1");
            Assert.DoesNotContain(text, home);
            // The timeline is polled every 3 seconds for up to 60 tries, about three minutes,
            // until the first copy falls due.
            for (int i = 0; i < 60 && !home.Contains(text); i++)
            {
                Thread.Sleep(3000);
                home = bob.Get("/Utility/BlogList.aspx?cmd=1&page=1");
            }
            Assert.Single(IdsOf(home, text));

            // Cleanup deletes all seven copies with the checksums from alice's own square list.
            string square = alice.Get("/Utility/BlogList.aspx?cmd=11&page=1");
            foreach (int id in ids)
            {
                Assert.Equal("OK", alice.Get("/Utility/BlogDelete.aspx?id=" + id + "&checksum=" + Checksum(square, id)));
            }
        }

        [Fact]
        public void RemovingMarksAndDeletingTheMessageClearThem()
        {
            SiteClient alice = SiteClient.Member("alice");
            int id = Write(alice, "unmarked" + DateTime.Now.Ticks);
            Mark(alice, id, 1007, "会议", 0);
            Mark(alice, id, 1003, "三星", 0);
            // Sending 三星 again with cmd -1 removes it and leaves the 1007 mark.
            string left = Mark(alice, id, 1003, "三星", -1);   // the chosen word clicked again
            Assert.Contains("会议", left);
            Assert.DoesNotContain("★★★", left);
            // Type -1 with the value all and cmd -1 removes every mark; the answer is a single
            // space.
            Assert.Equal(" ", Mark(alice, id, -1, "all", -1));  // 删除所有
            Assert.Equal(0, Kept(id));

            // An unlisted type, 9999, with a free word still stores one row.
            Mark(alice, id, 9999, "客户甲", 0);
            Assert.Equal(1, Kept(id));
            Assert.Equal("OK", alice.Get("/Utility/BlogDelete.aspx?id=" + id + "&checksum=" + Checksum(alice.Get("/Utility/BlogList.aspx?cmd=1&page=1"), id)));
            // After the message is deleted, MarksFind answers a single space and no rows are left.
            Assert.Equal(" ", alice.Get("/Utility/MarksFind.aspx?id=" + id));
            Assert.Equal(0, Kept(id));
        }
    }
}
