/*
 * Calls the Entity classes in the test process directly, not through pages: a public message by
 * alice, bob's comment on it, a follow between them, a private message, and a query that must
 * fail. Members come from the site, so the in-process list of users may need reloading first.
 */
using System;
using ZenroTia.Entity;
using Xunit;

namespace ZenroTia.Tests
{
    // The Entity's own classes against the Firebird database of tests/App.config, on members that
    // registered through the started site.
    public class DatabaseTests
    {
        [Fact]
        public void MessageCommentFollowAndPrivateMessageAreStoredAndReadBack()
        {
            SiteClient.Member("alice");
            SiteClient.Member("bob");
            // An id of 0 means the in-process list does not yet know alice, so Initialize reloads
            // it.
            if (Users.FindByName("alice").id == 0) { Users.Initialize(); }
            int alice = Users.FindByName("alice").id, bob = Users.FindByName("bob").id;
            Assert.True(IndexHelper.IsUser(alice));

            string text = "数据库里的消息 stored " + Guid.NewGuid();
            BlogInfo blog = new BlogInfo();
            blog.idUser = alice;
            blog.idStyle = (int)BlogStyle.Public;
            blog.cContent = text;
            int id;
            Assert.True(XBlogs.Entity.Insert(blog, out id));
            Assert.Equal(text, XBlogs.Load(id).cContent);

            Assert.True(new Discuss().Insert(new DiscussInfo(id, bob, "评论 comment")));
            Assert.Equal("评论 comment", new Discuss().Query("WHERE IDINFO=" + id, "")[0].cContent);
            // Any follow left from an earlier run is deleted first, so that the first Insert can
            // succeed.
            new Focus().Delete(alice, bob);
            Assert.True(new Focus().Insert(new FocusInfo(alice, bob)));
            // A second identical follow is refused, and only one row exists.
            Assert.False(new Focus().Insert(new FocusInfo(alice, bob)));
            Assert.Single(new Focus().Query("WHERE IDINFO=" + alice + " AND IDUSER=" + bob, ""));
            new Focus().Delete(alice, bob);
            int before = new Messages().Query("WHERE IDUSER=" + bob, "").Count;
            Assert.True(new Messages().Insert(new MessageInfo(0, bob, alice, "私信 " + id)));
            Assert.Equal(before + 1, new Messages().Query("WHERE IDUSER=" + bob, "").Count);

            // A query on an unknown column throws WeiboException, whose message names that column.
            WeiboException error = Assert.Throws<WeiboException>(() => XBlogs.Entity.Query("WHERE NOSUCHCOLUMN=1", ""));
            Assert.Contains("NOSUCHCOLUMN", error.Message);
        }
    }
}
