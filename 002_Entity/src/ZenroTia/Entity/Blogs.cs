/*
 * Stores blog posts in the TBLBLOG Firebird table and reads them back as BlogInfo objects,
 * building every SQL statement as text. Insert encrypts the content with a key made from the
 * creation date, moves long content into a file through XContent and stores only the file name,
 * and records a checksum from Checkcode. Load and Query reverse this: they decrypt, compare the
 * checksum and then load the file content back. PageList first reads every matching ID, cuts one
 * page out of that list and hands those IDs to Query. Database failures are rethrown as
 * WeiboException, several of them with the SQL text in the message.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;

namespace ZenroTia.Entity
{
    public class Blogs : FirebirdHelper
    {
        /// <summary>
        /// Table name put into every statement built in this class.
        /// </summary>
        private static string Database = "TBLBLOG";

        public Blogs()
        {
        }

        /// <summary>
        /// Builds the integrity value from style, user, project, content length and the creation
        /// time in Common.F1 format. Changing any of these after the insert makes Load and Query
        /// reject the row. The length is taken from whatever cContent holds at call time, which for
        /// a long post is the file name rather than the full text.
        /// </summary>
        private int Checkcode(BlogInfo item)
        {
            return Checksum.Value(item.idStyle + ":" + item.idUser + ":" + item.idProject + ":" + item.cContent.Length + ":" + item.dCreate.ToString(Common.F1));
        }
        /// <summary>
        /// Returns false with index 0 when the user is unknown or the content is empty. Otherwise
        /// it writes one row and returns true, with index set to the new row's ID, or 0 if the ID
        /// could not be read back. Database errors come out as WeiboException, not as false.
        /// </summary>
        public bool Insert(BlogInfo item, out int index)
        {
            index = 0;
            if (!IndexHelper.IsUser(item.idUser))
            {
                return false;
            }
            if (item.cContent.Length < 1)
            {
                return false;
            }
            // ContentEvaluating runs before the copy below, so whatever it leaves in cContent is
            // both what gets stored and what the caller keeps.
            if (item.idTransmit == 0)
            {
                item.ContentEvaluating();
            }
            string content = item.cContent;
            // Content longer than XContent.MAXLENGTH goes to a file named from the checksum of the
            // full text and the creation date. The row then holds only that name, which Load and
            // Query recognise by its /uploads/ prefix and its .dkf part.
            if (item.cContent.Length > XContent.MAXLENGTH)
            {
                string filename = XContent.Filename(Checkcode(item), item.dCreate);
                XContent.Save(filename, item.cContent, item.dCreate);
                item.cContent = filename;
            }
            StringBuilder StrSql = new StringBuilder();
            StrSql.Append("INSERT INTO " + Database + " ");
            StrSql.Append("(IDSTYLE,IDDEPARTMENT,IDPROJECT,IDHREF,IDTRANSMIT,IDUSER,ICHECKSUM,CTITLE,CCONTENT,CCLIENT,IDISCUSS,IFOCUS,ITRANSMIT,IEVALUTE,IACTIVE,DSHOW,DCREATE) ");
            StrSql.Append("VALUES (");
            StrSql.Append("" + item.idStyle.ToString() + ",");                      // IDSTYLE,
            StrSql.Append("" + item.idDepartment.ToString() + ",");                 // IDDEPARTMENT,
            StrSql.Append("" + item.idProject.ToString() + ",");                    // IDPROJECT,
            StrSql.Append("" + item.idHref.ToString() + ",");                       // IDHREF,
            StrSql.Append("" + item.idTransmit.ToString() + ",");                   // IDTRANSMIT,
            StrSql.Append("" + item.idUser.ToString() + ",");                       // IDUSER,
            // This is computed after cContent may have been swapped for the file name, so the
            // stored checksum covers the name's length. Load and Query compare it against the
            // decrypted column before they read the file, so both sides measure the same string.
            StrSql.Append("" + Checkcode(item) + ",");                              // ICHECKSUM,
            StrSql.Append("'" + item.cTitle.ToString().Replace("'", "''") + "',");  // CTITLE,
            // The key is the creation time in Common.F16 format. Load and Query decrypt with the
            // same format of the stored DCREATE, so the row's DCREATE must stay exactly as written
            // here.
            StrSql.Append("'" + XString.AESEncrypt(item.cContent, item.dCreate.ToString(Common.F16)) + "',"); // CCONTENT,            
            StrSql.Append("'" + item.cClient.ToString().Replace("'", "''") + "',"); // CCLIENT,
            // New posts start with zero discussions, focuses and transmits.
            StrSql.Append("0,0,0,");                                                // (IDDISCUSS,IFOCUS,ITRANSMIT),
            StrSql.Append("'" + item.iEvalute.ToString() + "',");                   // IEVALUTE,
            StrSql.Append("0,");                                                    // IACTIVE,
            // DSHOW gets the moment of insertion, not dCreate.
            StrSql.Append("'" + DateTime.Now.ToString(Common.F1) + "',");           // DSHOW,
            StrSql.Append("'" + item.dCreate.ToString(Common.F1) + "'");            // DCREATE
            StrSql.Append(") ");
            item.cContent = content;    // the caller keeps the whole text (XBlogs.Append)
            try
            {
                FirebirdHelper.ExecuteSql(StrSql.ToString());
                StrSql.Remove(0, StrSql.Length);
                // The new ID is taken as the highest ID among this user's rows. index stays 0 when
                // the read returns nothing.
                StrSql.Append("SELECT ID FROM " + Database + " WHERE IDUSER=" + item.idUser + " ORDER BY ID DESC");
                FbDataReader dr = FirebirdHelper.ExecuteReader(StrSql.ToString());
                if (dr.Read())
                {
                    index = int.Parse(dr[0].ToString());
                }
                dr.Close();
                // A positive evaluation adds to the project's and the user's iRank in memory only,
                // and no SQL is run for it here. XProjects.Load hands back the cached tree node,
                // so the change shows in the shared project cache. A project missing from the
                // cache yields a fresh object, and the addition goes nowhere.
                if (index > 0 && item.iEvalute > 0)
                {
                    if (item.idProject > 0)
                    {
                        ProjectInfo project = XProjects.Load(item.idProject);
                        project.iRank += item.iEvalute;
                    }
                    UserInfo user = Users.Find(item.idUser);
                    user.iRank += item.iEvalute;
                }
            }
            catch (Exception ex)
            {
                // By this point StrSql has been cleared and refilled with the SELECT, so a failure
                // after the INSERT ran reports the SELECT text, not the INSERT.
                throw new WeiboException("Entity.Blogs,Insert:" + StrSql.ToString(), ex);
            }
            return true;
        }
        /// <summary>
        /// command is a SET list written into the statement after passing through XString.UnTail,
        /// and the row is picked by ID alone. The method returns true or throws; it never returns
        /// false.
        /// </summary>
        public bool UpdateByCommand(int local_id, string command)
        {
            StringBuilder StrSql = new StringBuilder();
            StrSql.Append("UPDATE " + Database + " SET ");
            StrSql.Append(XString.UnTail(command) + " ");                          
            StrSql.Append("WHERE ID=" + local_id);
            try
            {
                FirebirdHelper.ExecuteSql(StrSql.ToString());
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Blogs,UpdateByCommand:" + StrSql.ToString(), ex);
            }
            return true;
        }
        /// <summary>
        /// Removes the post, its TBLBLOG_ATTRIBUTES rows and its TBLFILES rows in one
        /// ExecuteSqlTran call. The post and file rows are matched on both ID and owner, while the
        /// attribute rows are matched on the post ID alone.
        /// </summary>
        public bool Delete(int local_id, int local_user)
        {
            ArrayList alist = new ArrayList();
            alist.Add("DELETE FROM " + Database + " WHERE ID=" + local_id + " AND IDUSER="+local_user+";");
            alist.Add("DELETE FROM TBLBLOG_ATTRIBUTES WHERE IDBLOG=" + local_id + ";");
            alist.Add("DELETE FROM TBLFILES WHERE IDINFO=" + local_id + " AND IDUSER="+local_user+";");
            try
            {
                FirebirdHelper.ExecuteSqlTran(alist);
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Blogs,Delete(2)", ex);
            }
            return true;
        }
        /// <summary>
        /// Does nothing unless checkcode equals the fixed value below. local_id is a
        /// comma-separated ID list placed inside IN(...). Any character other than a digit, comma
        /// or space makes the method return silently: "12, 15,20" is deleted and "12;15" is not.
        /// Skips are not reported to the caller.
        /// </summary>
        public void Remove(int checkcode, string local_id, int local_user)
        {
            if (checkcode != 712312) return;
            if (local_id != null)
            {
                foreach (char ch in local_id)
                {
                    if (!char.IsDigit(ch) && ch != ',' && ch != ' ') return;
                }
            }
            ArrayList alist = new ArrayList();
            alist.Add("DELETE FROM " + Database + " WHERE ID IN(" + local_id + ") AND IDUSER=" + local_user + ";");
            alist.Add("DELETE FROM TBLBLOG_ATTRIBUTES WHERE IDBLOG IN(" + local_id + ");");
            alist.Add("DELETE FROM TBLFILES WHERE IDINFO IN(" + local_id + ") AND IDUSER=" + local_user + ";");
            try
            {
                FirebirdHelper.ExecuteSqlTran(alist);
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Blogs,Remove", ex);
            }
        }
        /// <summary>
        /// Returns an empty BlogInfo when no row has that ID. Unlike Query, a checksum mismatch
        /// does not drop the row: the item is returned with cContent replaced by "SYSTEM ERROR".
        /// </summary>
        public BlogInfo Load(int local_id)
        {
            BlogInfo item = new BlogInfo();
            string strSql = "SELECT * FROM " + Database + " WHERE ID=" + local_id;
            try
            {
                FbDataReader dr = FirebirdHelper.ExecuteReader(strSql.ToString());
                if (dr.Read())
                {
                    // Each column goes through ToString and then int.Parse or DateTime.Parse, so a
                    // value that does not parse raises the WeiboException below.
                    item.id = int.Parse(dr["id"].ToString());
                    item.idStyle = int.Parse(dr["idStyle"].ToString());
                    item.idDepartment = int.Parse(dr["idDepartment"].ToString());
                    item.idProject = int.Parse(dr["idProject"].ToString());
                    item.idHref = int.Parse(dr["idHref"].ToString());
                    item.idTransmit = int.Parse(dr["idTransmit"].ToString());
                    item.idUser = int.Parse(dr["idUser"].ToString());
                    item.cClient = dr["cClient"].ToString();
                    item.iChecksum = int.Parse(dr["iChecksum"].ToString());
                    item.cTitle = dr["cTitle"].ToString();
                    item.iDiscuss = int.Parse(dr["iDiscuss"].ToString());
                    item.iFocus = int.Parse(dr["iFocus"].ToString());
                    item.iTransmit = int.Parse(dr["iTransmit"].ToString());
                    item.iEvalute = int.Parse(dr["iEvalute"].ToString());
                    item.iActive = int.Parse(dr["iActive"].ToString());
                    item.dShow = DateTime.Parse(dr["dShow"].ToString());
                    item.dCreate = DateTime.Parse(dr["dCreate"].ToString());
                    // The decryption key comes from dCreate, which is why dCreate is read before
                    // cContent.
                    item.cContent = XString.AESDecrypt(dr["cContent"].ToString(), item.dCreate.ToString(Common.F16));
                    if (item.iChecksum == Checkcode(item))
                    {
                        // Here a file name is recognised by the /uploads/ prefix plus .dkf
                        // anywhere in the string. Query requires .dkf at the very end.
                        if (item.cContent.StartsWith("/uploads/") && item.cContent.Contains(".dkf"))
                        {
                            item.cContent = XContent.Load(item.cContent, item.dCreate);
                        }
                    }
                    else
                    {
                        item.cContent = "SYSTEM ERROR";
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Blogs,Load:" + strSql.ToString(), ex);
            }
            return item;
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public List<BlogInfo> PageList(int pageIndex, int pageSize, string conditionString, string orderString, out int pageCount)
        {
            // pageCount returns the total number of matching rows, not the number of pages.
            pageCount = 0;
            List<int> ids = new List<int>();
            string strSql;
            // Every matching ID is read into memory before the page is cut. conditionString and
            // orderString must each be a complete WHERE or ORDER BY clause, or empty.
            strSql = "SELECT id FROM " + Database + " " + conditionString + " " + orderString;
            try
            {
                FbDataReader dr = FirebirdHelper.ExecuteReader(strSql.ToString());
                while (dr.Read())
                {
                    ids.Add(int.Parse(dr["id"].ToString()));
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException(strSql.ToString(), ex);
            }
            if (ids.Count == 0)
            {
                return new List<BlogInfo>();
            }
            int rows = pageSize;
            pageCount = ids.Count;
            if (pageIndex < 1) pageIndex = 1;
            // A page past the end is clamped to the last page. With 23 IDs and pageSize 10,
            // pageIndex 5 gives 50 > 23, so pageIndex = (23 - 3) / 10 + 1 = 3 and rows = 23 - 20 =
            // 3, returning list items 20 to 22. With exactly 20 IDs the same formula gives page 3
            // with 0 rows.
            if (pageIndex * pageSize > pageCount)
            {
                pageIndex = (pageCount - pageCount % pageSize) / pageSize + 1;
                rows = pageCount - (pageIndex - 1) * pageSize;
            }

            List<Int32> ids_part = ids.GetRange((pageIndex - 1) * pageSize, rows);
            StringBuilder builder = new StringBuilder();
            foreach (Int32 id in ids_part)
            {
                builder.Append(id + ",");
            }
            // An empty range leaves the builder empty, so the condition becomes IN() and Query
            // answers with an empty list. orderString is applied again because IN() returns rows
            // in no set order.
            return Query("WHERE ID IN(" + XString.UnTail(builder.ToString()) + ")", orderString);
        }
        /// <summary>
        /// 根据条件返回结果集合类
        /// </summary>
        public List<BlogInfo> Query(string conditionString, string orderString)
        {
            List<BlogInfo> list = new List<BlogInfo>();
            // IN() with no IDs, as PageList builds for an empty page, gets an empty list without
            // touching the database.
            if (conditionString.Contains("()"))
            {
                return list;
            }
            string strSql = "SELECT * FROM " + Database + " " + conditionString + " " + orderString;
            // A condition starting with "TOP " is treated as the column part of the select and
            // rewritten to Firebird's FIRST. For example, "TOP 5 *" becomes SELECT FIRST 5 * FROM
            // TBLBLOG followed by orderString. No WHERE is added in this form.
            if (conditionString.StartsWith("TOP "))
            {
                strSql = "SELECT " + conditionString.Replace("TOP ", "FIRST ") + " FROM " + Database + " " + orderString;
            }
            try
            {
                FbDataReader dr = FirebirdHelper.ExecuteReader(strSql.ToString());
                while (dr.Read())
                {
                    BlogInfo item = new BlogInfo();
                    item.id = int.Parse(dr["id"].ToString());
                    item.idStyle = int.Parse(dr["idStyle"].ToString());
                    item.idDepartment = int.Parse(dr["idDepartment"].ToString());
                    item.idProject = int.Parse(dr["idProject"].ToString());
                    item.idHref = int.Parse(dr["idHref"].ToString());
                    item.idTransmit = int.Parse(dr["idTransmit"].ToString());
                    item.idUser = int.Parse(dr["idUser"].ToString());
                    item.cClient = dr["cClient"].ToString();
                    item.iChecksum = int.Parse(dr["iChecksum"].ToString());
                    item.cTitle = "" + dr["cTitle"].ToString();
                    item.iDiscuss = int.Parse(dr["iDiscuss"].ToString());
                    item.iFocus = int.Parse(dr["iFocus"].ToString());
                    item.iTransmit = int.Parse(dr["iTransmit"].ToString());
                    item.iEvalute = int.Parse(dr["iEvalute"].ToString());
                    item.iActive = int.Parse(dr["iActive"].ToString());
                    item.dShow = DateTime.Parse(dr["dShow"].ToString());
                    item.dCreate = DateTime.Parse(dr["dCreate"].ToString());
                    item.cContent = XString.AESDecrypt(dr["cContent"].ToString(), item.dCreate.ToString(Common.F16));
                    // Rows whose checksum does not match are left out, so the list can be shorter
                    // than the number of rows read.
                    if (item.iChecksum == Checkcode(item))
                    {
                        if (item.cContent.StartsWith("/uploads/") && item.cContent.EndsWith(".dkf"))
                        {
                            item.cContent = XContent.Load(item.cContent, item.dCreate);
                        }
                        list.Add(item);
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Blogs,Query(2):" + strSql.ToString(), ex);
            }
            return list;
        }
        /// <summary>
        /// 获取最新的数据列表
        /// </summary>
        public List<BlogInfo> Query(int pageSize, string conditionString, string orderString)
        {
            // Always returns the first page and discards the total count from PageList.
            int pageCount = 0;
            return PageList(1, pageSize, conditionString, orderString, out pageCount);
        }
        public int Count(string sql)
        {
            int count = 0;
            try
            {
                FbDataReader dr = FirebirdHelper.ExecuteReader("SELECT COUNT(*) FROM " + Database + " " + sql);
                if (dr.Read())
                {
                    // Prefixing "0" makes an empty value parse as 0. sql is a WHERE clause or
                    // empty.
                    count = int.Parse("0" + dr[0].ToString());
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Blogs,Count", ex);
            }
            return count;
        }
    }
}
