using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// The repeat chosen for a scheduled message (BlogWriter.Schadule); WritePrc posts it once,
    /// or daily for 7 days, weekly for 4 weeks, monthly for 6 months, yearly for 5 years.
    /// </summary>
    public enum ScheduleInterval
    {
        单次 = 0,
        日 = 1,
        周 = 2,
        月 = 3,
        年 = 4
    }

    /// <summary>
    /// One mark on a message: iAttType 1001-1007 or 9999 (MarksDefine) with the chosen word in
    /// cAttValue, or a project milestone, 2001/2002, named in cAttValue and dated by dCreate.
    /// </summary>
    public sealed class AttributeInfo
    {
        public AttributeInfo(int blog, int project, int user, int type, string value, DateTime create)
        {
            idBlog = blog; idProject = project; idUser = user; iAttType = type; cAttValue = value; dCreate = create;
        }
        public int id { get; set; }
        public int idBlog { get; set; }
        public int idProject { get; set; }
        public int idUser { get; set; }
        public int iAttType { get; set; }
        public string cAttValue { get; set; }
        public DateTime dCreate { get; set; }
    }

    /// <summary>
    /// The marks of table TBLBLOG_ATTRIBUTES, held in memory from Initialize on; Append and
    /// Remove write through to the table.
    /// </summary>
    public static class XAttributes
    {
        static List<AttributeInfo> Items = new List<AttributeInfo>();

        public static void Initialize()
        {
            List<AttributeInfo> items = new List<AttributeInfo>();
            FbDataReader dr = FirebirdHelper.ExecuteReader("SELECT * FROM TBLBLOG_ATTRIBUTES ORDER BY ID");
            while (dr.Read())
            {
                AttributeInfo item = new AttributeInfo(int.Parse(dr["idBlog"].ToString()), int.Parse(dr["idProject"].ToString()),
                    int.Parse(dr["idUser"].ToString()), int.Parse(dr["iAttType"].ToString()), dr["cAttValue"].ToString(), DateTime.Parse(dr["dCreate"].ToString()));
                item.id = int.Parse(dr["id"].ToString());
                items.Add(item);
            }
            dr.Close();
            Items = items;
        }

        public static void Append(AttributeInfo item)
        {
            item.id = Convert.ToInt32(FirebirdHelper.ExecuteScalar("INSERT INTO TBLBLOG_ATTRIBUTES (IDBLOG,IDPROJECT,IDUSER,IATTTYPE,CATTVALUE,DCREATE) " +
                "VALUES (@p0,@p1,@p2,@p3,@p4,@p5) RETURNING ID", item.idBlog, item.idProject, item.idUser, item.iAttType, item.cAttValue, item.dCreate));
            Items.Add(item);
        }

        /// <summary>
        /// Removes the marks of a message; with a user only that user's, with a type (0 or more)
        /// only that type.
        /// </summary>
        public static void Remove(int idBlog, int idUser = 0, int iAttType = -1)
        {
            FirebirdHelper.ExecuteScalar("DELETE FROM TBLBLOG_ATTRIBUTES WHERE IDBLOG=@p0 AND (@p1=0 OR IDUSER=@p1) AND (@p2<0 OR IATTTYPE=@p2)", idBlog, idUser, iAttType);
            Items.RemoveAll(a => a.idBlog == idBlog && (idUser == 0 || a.idUser == idUser) && (iAttType < 0 || a.iAttType == iAttType));
        }

        /// <summary>
        /// The marks of the messages whose ids are listed, e.g. "12" or "12,15,20".
        /// </summary>
        public static List<AttributeInfo> Query(string ids)
        {
            List<string> blogs = new List<string>(ids.Split(','));
            return Items.FindAll(a => blogs.Contains(a.idBlog.ToString()));
        }

        public static List<AttributeInfo> QueryForProject(string idProject)
        {
            return Items.FindAll(a => a.idProject.ToString() == idProject);
        }

        /// <summary>
        /// The marks dated from now on, soonest first (the home page shows each project's next
        /// milestone and draws them left to right).
        /// </summary>
        public static List<AttributeInfo> QueryFuture()
        {
            DateTime now = DateTime.Now;
            List<AttributeInfo> list = Items.FindAll(a => a.dCreate >= now);
            list.Sort((x, y) => x.dCreate.CompareTo(y.dCreate));
            return list;
        }
    }
}
