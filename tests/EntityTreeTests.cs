/*
 * Writes rows to the Firebird tables named below and reads them back. Five departments whose
 * titles start with "~t" form a small tree, and joiner pairs are appended, removed and reloaded.
 * Both tests delete their rows in finally blocks.
 */
using System.Collections.Generic;
using ZenroTia.Entity;
using Xunit;

namespace ZenroTia.Tests
{
    // Against the Firebird database of tests/App.config (TBLDEPARTMENTS, TBLJOINERS).
    public class EntityTreeTests
    {
        [Fact]
        public void DepartmentsLoadAsATree()
        {
            XDepartments.Initialize();
            // a and b are roots, a1 and a2 sit under a, and a1x sits under a1.
            int a = Add("tA", 0), b = Add("tB", 0), a1 = Add("tA1", a), a2 = Add("tA2", a), a1x = Add("tA1x", a1);
            try
            {
                List<string> order = new List<string>();
                foreach (DepartmentInfo d in XDepartments.TreeNodes)
                {
                    if (d.cTitle.StartsWith("~t")) order.Add(d.cTitle + d.iLevel);
                }
                // TreeNodes lists each node followed by its subtree, with the level appended to
                // each title: ~tA at level 0, then ~tA1, ~tA1x, ~tA2, and finally ~tB.
                Assert.Equal(new[] { "~tA0", "~tA11", "~tA1x2", "~tA21", "~tB0" }, order);
                // a1x's parent is a1, and Parents of a1 gives the chain from the root down: a,
                // then a1.
                Assert.Equal(new[] { a, a1 }, XDepartments.Parents(XDepartments.Load(a1x).idRoot).ConvertAll(d => d.id));
                Assert.Equal(new[] { a1, a2 }, XDepartments.Sons(a).ConvertAll(d => d.id));
                Assert.False(XDepartments.HasChildren(b));
            }
            finally
            {
                // The departments are deleted deepest first.
                foreach (int id in new[] { a1x, a2, a1, b, a }) XDepartments.Delete(id, 7);
            }
            Assert.Equal(0, XDepartments.Load(a).id);
        }

        static int Add(string title, int root)
        {
            DepartmentInfo d = new DepartmentInfo();
            d.idUser = 7;
            d.idRoot = root;
            // A department's level is one more than its parent's, and a root's level is 0.
            d.iLevel = root > 0 ? XDepartments.Load(root).iLevel + 1 : 0;
            d.cTitle = "~" + title;
            XDepartments.Insert(d);
            // The new id is read back from TreeNodes by its unique title.
            return XDepartments.TreeNodes.Find(n => n.cTitle == d.cTitle).id;
        }

        [Fact]
        public void JoinersAreWrittenThrough()
        {
            XJoiners.Initialize();
            XJoiners.Append(66273823, new JoinerInfo(-71, -81));
            // The same pair is appended twice, and MembersOf(-71) still holds one entry.
            XJoiners.Append(66273823, new JoinerInfo(-71, -81));
            XJoiners.Append(66273823, new JoinerInfo(-71, -82));
            XJoiners.Append(66273823, new JoinerInfo(-72, -81));
            XJoiners.Append(1, new JoinerInfo(-73, -81));
            XJoiners.Remove(-71, -82);
            // Initialize reloads from the database, so the checks below see what was written and
            // not only the cache.
            XJoiners.Initialize();
            try
            {
                Assert.True(XJoiners.Find(-71, -81));
                Assert.False(XJoiners.Find(-71, -82));
                Assert.Single(XJoiners.MembersOf(-71));
                // -81 belongs to -71 and -72, listed with commas; -82 is gone after the Remove.
                Assert.Equal("-71,-72", XJoiners.ProjectsOf(-81));
            }
            finally
            {
                XJoiners.Remove(-71, -81);
                XJoiners.Remove(-72, -81);
            }
        }
    }
}
