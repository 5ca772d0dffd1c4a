using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// A #topic# written in messages; iCount counts the messages that raised it.
    /// </summary>
    public sealed class TopicInfo
    {
        public TopicInfo(int user, string title)
        {
            // dCreate is local time at construction.
            idUser = user; cTitle = title; dCreate = DateTime.Now;
        }
        public int id { get; set; }
        public int idUser { get; set; }
        public string cTitle { get; set; }
        public int iCount { get; set; }
        public DateTime dCreate { get; set; }
    }

    public class Topics : FirebirdHelper
    {
        private static string Database = "TBLTOPICS";

        /// <summary>
        /// A new title is stored with iCount 1; a known one counts one more.
        /// </summary>
        public bool Insert(TopicInfo item)
        {
            // Keyed on CTITLE. On a match only ICOUNT grows; the first writer's IDUSER and DCREATE
            // stay.
            FirebirdHelper.ExecuteScalar("MERGE INTO " + Database + " T USING RDB$DATABASE ON T.CTITLE=@p0 " +
                "WHEN MATCHED THEN UPDATE SET T.ICOUNT=T.ICOUNT+1 " +
                "WHEN NOT MATCHED THEN INSERT (IDUSER,CTITLE,ICOUNT,DCREATE) VALUES (@p1,@p0,1,@p2)", item.cTitle, item.idUser, item.dCreate);
            return true;
        }

        public List<TopicInfo> Query(string conditionString, string orderString)
        {
            List<TopicInfo> items = new List<TopicInfo>();
            // Both strings are pasted into the SQL as whole clauses, e.g. "WHERE ..." and "ORDER
            // BY ICOUNT DESC"; "" leaves a clause out.
            FbDataReader dr = ExecuteReader("SELECT * FROM " + Database + " " + conditionString + " " + orderString);
            while (dr.Read())
            {
                TopicInfo item = new TopicInfo(int.Parse(dr["idUser"].ToString()), dr["cTitle"].ToString());
                item.id = int.Parse(dr["id"].ToString());
                item.iCount = int.Parse(dr["iCount"].ToString());
                // The value goes through ToString and back, so both steps use the current
                // culture's date format.
                item.dCreate = DateTime.Parse(dr["dCreate"].ToString());
                items.Add(item);
            }
            dr.Close();
            return items;
        }
    }

    public static class XTopics
    {
        public static Topics Entity = new Topics();

        static string SearchUrl(TopicInfo t)
        {
            return "/Computer/Search.aspx?q=" + XString.UrlEncrypt(t.cTitle) + "&s=d";
        }

        /// <summary>
        /// The most used topics as links to their search, one a line.
        /// </summary>
        public static string HotTopics(int num)
        {
            StringBuilder sb = new StringBuilder();
            foreach (TopicInfo t in Entity.Query("", "ORDER BY ICOUNT DESC"))
            {
                // The post-decrement lets exactly num links through: num 3 prints three, and 0 or
                // less prints none. All rows are still read first.
                if (num-- <= 0) break;
                sb.AppendLine("<a href=\"" + SearchUrl(t) + "\">#" + HttpUtility.HtmlEncode(t.cTitle) + "#</a><br>");
            }
            return sb.ToString();
        }

        public static string TopList(int num)
        {
            int index = 1;
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<style>");
            builder.AppendLine(".list_table td { padding:5px; }");
            builder.AppendLine(".list_table .ttd { width:40px;text-align:center; }");
            builder.AppendLine(".list_table .ttr { background-color:#F0F0FF;font-weight:bold; }");
            builder.AppendLine("</style>");
            builder.AppendLine("<table class=\"list_table\" width=\"100%\" border=\"1\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            builder.AppendLine("<tr class=\"ttr\"><td>序号</td><td>话题</td><td>次数</td></tr>");
            foreach (TopicInfo t in Entity.Query("", "ORDER BY ICOUNT DESC"))
            {
                builder.AppendLine("<tr>");
                builder.AppendLine("<td class=\"ttd\">" + string.Format("{0:D2}", index) + "</td>");
                builder.AppendLine("<td><a href=\"" + SearchUrl(t) + "\">#" + HttpUtility.HtmlEncode(t.cTitle) + "#</a></td>");
                builder.AppendLine("<td>" + t.iCount + "</td>");
                builder.AppendLine("</tr>");
                index++;
                // The check comes after the row, so num 3 prints rows 1 to 3, and num 0 or less
                // still prints one row.
                if (index > num) break;
            }
            builder.AppendLine("<tr class=\"ttr\"><td>序号</td><td>话题</td><td>次数</td></tr>");
            builder.AppendLine("</table>");
            return builder.ToString();
        }
    }
}
