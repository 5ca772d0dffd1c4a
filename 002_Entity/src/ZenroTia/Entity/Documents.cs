/*
 * Stores and reads file attachments of blog entries. Insert turns each DocumentInfo into one
 * INSERT through GetSql and hands the whole list to ExecuteSqlTran. Content longer than
 * XContent.MAXLENGTH is saved to a file by XContent, and only the file name is stored, encrypted
 * under a key made from the creation time. Each row carries a checksum of user, entry and image
 * URL. Query drops rows whose checksum does not match and loads moved content back from its file.
 * PageList reads every matching ID, cuts out one page, and then calls Query for just those IDs.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

using ZenroTia.Entity;

namespace ZenroTia.Entity
{
	/// <summary>
    /// Documents
	/// </summary>
    public class Documents : FirebirdHelper
	{
        #region Private Field
        private static string Database = "TBLFILES";
        #endregion

        #region 构造函数
        public Documents()
		{
		}
        #endregion

        #region public int CheckCode(int user, int info, string url)
        /// <summary>
        /// For user 5, entry 12 and URL "/A.jpg" the checksum is taken over "5:12:/a.jpg", so the
        /// case of the URL does not change the code.
        /// </summary>
        public int CheckCode(int user, int info, string url)
        {
            return Checksum.Value(user + ":" + info + ":" + url.ToLower());
        }
        #endregion

        #region 获取执行语句
        private string GetSql(DocumentInfo item)
		{
            // The extension is cut to 16 characters on the caller's own item, before any check
            // runs.
            if (item.cExtention.Length > 16)
            {
                item.cExtention = item.cExtention.Substring(0, 16);
            }

            // For a rejected item the method returns an empty string in place of SQL, and Insert
            // still adds that string to the list.
            if (!IndexHelper.IsUser(item.idUser))
            {
                return "";
            }

            if (!IndexHelper.IsBlog(item.idInfo))
            {
                return "";
            }
            
			if (item.cImageUrl.Length<1)
			{
				return "";
			}
			
			if (item.cThumbUrl.Length<1)
			{
				return "";
			}

            // Oversized content is saved under a name built from the thumb URL's checksum and
            // dCreate. The caller's item then holds that name in place of the text. Query loads it
            // back only when the stored text starts with "/uploads/" and contains ".dkf".
            if (item.cContent.Length > XContent.MAXLENGTH)
            {
                string filename = XContent.Filename(CheckCode(item.idUser, item.idInfo, item.cThumbUrl), item.dCreate);

                XContent.Save(filename, item.cContent, item.dCreate);

                item.cContent = filename;
            }

            StringBuilder insertSql = new StringBuilder();
			
			insertSql.Append ("INSERT INTO " + Database + " ");
			insertSql.Append ("(IDUSER,IDINFO,IDPROJECT,IDSTYLE,IFILESIZE,CEXTENTION,CIMAGEURL,CTHUMBURL,CCONTENT,ICHECKSUM,DCREATE) ");
			insertSql.Append ("VALUES (");

			insertSql.Append (""+item.idUser.ToString()+",");
			insertSql.Append (""+item.idInfo.ToString()+",");
			insertSql.Append (""+item.idProject.ToString()+",");
			insertSql.Append (""+item.idStyle.ToString()+",");
			insertSql.Append (""+item.iFilesize.ToString()+",");
			insertSql.Append ("'"+item.cExtention.ToString().Replace("'", "''") + "',");
			insertSql.Append ("'"+item.cImageUrl.ToString().Replace("'", "''") + "',");
			insertSql.Append ("'"+item.cThumbUrl.ToString().Replace("'", "''") + "',");
            insertSql.Append("'" + XString.AESEncrypt(item.cContent, item.dCreate.ToString(Common.F16)) + "',");
            // This checksum uses the image URL, not the thumb URL, and Query checks it on every
            // read.
            insertSql.Append("" + CheckCode(item.idUser, item.idInfo, item.cImageUrl) + ",");
			insertSql.Append ("'"+item.dCreate.ToString(Common.F1) + "'");
			insertSql.Append (");");

			return insertSql.ToString();
		}
        #endregion

        #region Insert
        /// <summary>
        /// GetSql runs for every item before any SQL is sent, so oversized contents are already
        /// written to files when ExecuteSqlTran starts. An empty list passes an empty ArrayList.
        /// </summary>
        public bool Insert(List<DocumentInfo> items)
        {
            System.Collections.ArrayList sqlList = new System.Collections.ArrayList();

            foreach (DocumentInfo item in items)
            {
                sqlList.Add(GetSql(item));
            }
            
            try
            {
                ExecuteSqlTran(sqlList);
            }
            catch (Exception e)
            {
                throw new WeiboException("Entity.Documents,Insert", e);
            }

            return true;
        }
        #endregion

        #region 分页获取附件
        /// <summary>
        /// The out value pageCount is the number of matching rows, not the number of pages.
        /// </summary>
        public List<DocumentInfo> PageList(int pageIndex, int pageSize, string conditionString, string orderString, out int pageCount)
        {
            pageCount = 0;

            List<int> sorted = new List<int>();

            string sql = "SELECT ID FROM " + Database + " " + conditionString + " " + orderString;

            try
            {
                FbDataReader dr = ExecuteReader(sql.ToString());

                while (dr.Read())
                {
                    sorted.Add(int.Parse(dr["id"].ToString()));
                }
                dr.Close();
            }
            catch (Exception e)
            {
                throw new WeiboException("Entity.Documents,PageList:" + sql.ToString(), e);
            }

            if (sorted.Count == 0)
            {
                return new List<DocumentInfo>();
            }

            int rows = pageSize;

            pageCount = sorted.Count;
            
            // A page below 1 is treated as page 1.
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }

            // With pageSize 10 and 23 rows, page 5 gives 50 > 23, so pageIndex becomes (23+9)/10 =
            // 3, rows becomes 23-20 = 3, and GetRange(20, 3) takes the last partial page. Page 3
            // follows the same path. Page 2 gives 20 ≤ 23, so the full 10 rows start at index 10.
            if (pageIndex * pageSize > pageCount)
            {
                pageIndex = (pageCount + pageSize - 1) / pageSize;

                rows = pageCount - ((pageIndex - 1) * pageSize);
            }

            List<int> part = sorted.GetRange((pageIndex - 1) * pageSize, rows);

            StringBuilder ids = new StringBuilder();

            foreach (int id in part)
            {
                ids.Append(id + ",");
            }

            // orderString is applied again so the page keeps its sort. Query also drops rows that
            // fail the checksum, so a page can return fewer rows than rows.
            return this.Query("WHERE ID IN(" + XString.UnTail(ids.ToString()) + ")", orderString);
        }
        #endregion

        #region 根据条件和排序取得个人资料
        public List<DocumentInfo> Query(string conditionString, string orderString)
		{
            List<DocumentInfo> entitys = new List<DocumentInfo>();
			
			string sql = "SELECT * FROM " + Database + " " + conditionString + " " + orderString;
			
			try
			{
				FbDataReader dr = ExecuteReader (sql.ToString ());
				
				while (dr.Read())
				{
                    DocumentInfo entity = new DocumentInfo();
							
					entity.id			    = int.Parse(dr["ID"].ToString());
					entity.idUser		    = int.Parse(dr["IDUSER"].ToString());
					entity.idInfo	        = int.Parse(dr["IDINFO"].ToString());
					entity.idProject		= int.Parse(dr["IDPROJECT"].ToString());
					entity.idStyle		    = int.Parse(dr["IDSTYLE"].ToString());
					entity.iFilesize		= int.Parse(dr["IFILESIZE"].ToString());
					entity.cExtention		= dr["CEXTENTION"].ToString();
					entity.cImageUrl		= dr["CIMAGEURL"].ToString();
					entity.cThumbUrl		= dr["CTHUMBURL"].ToString();
                    entity.iChecksum        = int.Parse(dr["ICHECKSUM"].ToString());
					entity.dCreate		    = DateTime.Parse(dr["DCREATE"].ToString());
                    entity.cContent         = XString.AESDecrypt(dr["CCONTENT"].ToString(), entity.dCreate.ToString(Common.F16));

                    // A row whose stored checksum does not match is skipped without notice.
                    if (entity.iChecksum == CheckCode(entity.idUser, entity.idInfo, entity.cImageUrl))
                    {
                        if (entity.cContent.StartsWith("/uploads/") && entity.cContent.Contains(".dkf"))
                        {
                            entity.cContent = XContent.Load(entity.cContent, entity.dCreate);
                        }

                        entitys.Add(entity);
                    }
				}
				dr.Close();
			}
			catch (Exception e)
			{
				throw new WeiboException ("Entity.Documents,Query:" + sql.ToString(), e);
			}
			
			return entitys;
		}
        #endregion

        #region 获取文件数量
        public int Count(string sql)
        {
            int count = 0;

            try
            {
                // The sql argument follows FROM directly, so it is a WHERE clause or empty.
                FbDataReader dr = ExecuteReader("SELECT COUNT(*) FROM " + Database + " " + sql);

                if (dr.Read())
                {
                    // The "0" prefix lets an empty value parse as 0. "15" becomes "015", which is
                    // still 15.
                    count = int.Parse("0" + dr[0].ToString());
                }
                dr.Close();
            }
            catch (Exception e)
            {
                throw new WeiboException("Entity.Documents,Count", e);
            }

            return count;
        }
        #endregion
    }
}
