/*
 * Sets XAttributes' private static Items by reflection to three entries, with no database
 * involved. Query and QueryFuture are then checked against that list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZenroTia.Entity;
using Xunit;

namespace ZenroTia.Tests
{
    public class EntityMarksTests
    {
        [Fact]
        public void QueryMatchesWholeIdsAndQueryFutureIsSoonestFirst()
        {
            DateTime now = DateTime.Now;
            List<AttributeInfo> items = new List<AttributeInfo>
            {
                new AttributeInfo(12, 5, 1, 1003, "五星", now.AddDays(-1)),
                new AttributeInfo(2, 5, 1, 2002, "end", now.AddDays(30)),
                new AttributeInfo(1, 5, 1, 2001, "mid", now.AddDays(2)),
            };
            // the held list, filled as Initialize would without the database
            typeof(XAttributes).GetField("Items", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, items);

            // Ids 12 and 1 match, but 2 does not, even though its digit appears in "12".
            Assert.Equal(new[] { "五星", "mid" }, XAttributes.Query("1,12").ConvertAll(a => a.cAttValue));
            // An id that no entry has gives an empty list.
            Assert.Empty(XAttributes.Query("3"));
            // Only entries dated after now are kept, soonest first: mid at two days ahead before
            // end at thirty; 五星, a day in the past, is left out.
            Assert.Equal(new[] { "mid", "end" }, XAttributes.QueryFuture().ConvertAll(a => a.cAttValue));
        }
    }
}
