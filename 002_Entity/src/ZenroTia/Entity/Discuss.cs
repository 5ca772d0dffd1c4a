/*
 * Stores comments on blog entries. DiscussInfo carries one row, and Discuss inserts, deletes and
 * reads rows through FirebirdHelper's ExecuteSql and ExecuteReader. Content is stored encrypted
 * under a key made from the row's creation time in the F16 form, and that time is stored with F1,
 * so Query can rebuild the key from the stored time and decrypt. Database errors are rethrown as
 * WeiboException carrying the SQL text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// 评论数据模型
    /// </summary>
    public sealed class DiscussInfo
    {
        #region Constructor
        public DiscussInfo()
        {
        }

        /// <summary>
        /// The id argument sets idInfo, the entry being commented on. It does not set the row's own
        /// id, which Insert never writes.
        /// </summary>
        public DiscussInfo(int id, int user, string content)
        {
            _idInfo = id;
            _idUser = user;
            _cContent = content;
        }
        #endregion

        #region 私有成员
        private int _id;
        private int _idInfo;
        private int _idUser;
        private string _cContent = string.Empty;
        /// <summary>
        /// Defaults to the time of construction. This value becomes both the stored time and the
        /// encryption key.
        /// </summary>
        private DateTime _dCreate = DateTime.Now;
        #endregion

        #region public int id
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        #endregion

        #region public int idInfo
        public int idInfo
        {
            set { _idInfo = value; }
            get { return _idInfo; }
        }
        #endregion

        #region public int idUser
        public int idUser
        {
            get { return _idUser; }
            set { _idUser = value; }
        }
        #endregion

        #region public string cContent
        public string cContent
        {
            set { _cContent = value; }
            get { return _cContent; }
        }
        #endregion

        #region public DateTime dCreate
        public DateTime dCreate
        {
            get { return _dCreate; }
            set { _dCreate = value; }
        }
        #endregion
    }

    /// <summary>
    /// Discuss
    /// </summary>
    public class Discuss : FirebirdHelper
    {
        #region 私有属性
        private string Database = "TBLDISCUSS";
        #endregion

        #region 构造函数
        public Discuss()
        {
        }
        #endregion

        #region 增加一条记录
        /// <summary>
        /// Returns false without touching the database when IndexHelper rejects the user or the
        /// entry, or when the content is empty. It returns true once the INSERT has run. A null
        /// cContent throws.
        /// </summary>
        public bool Insert(DiscussInfo item)
        {
            if (!IndexHelper.IsUser(item.idUser))
            {
                return false;
            }

            if (!IndexHelper.IsBlog(item.idInfo))
            {
                return false;
            }

            if (item.cContent.Length<1)
            {
                return false;
            }
            
            StringBuilder insertSql = new StringBuilder();
			
			insertSql.Append ("INSERT INTO " + Database + " ");
			insertSql.Append ("(IDINFO,IDUSER,CCONTENT,DCREATE) ");
			insertSql.Append ("VALUES (");

			insertSql.Append(""+item.idInfo.ToString()+",");
			insertSql.Append(""+item.idUser.ToString()+",");
            // The key is dCreate in F16 form, "SW" plus 14 digits. F1 keeps the seconds of the
            // stored DCREATE, so Query derives the same key. Milliseconds are in neither form.
            insertSql.Append("'" + XString.AESEncrypt(item.cContent, item.dCreate.ToString(Common.F16)) + "',");
			insertSql.Append ("'"+item.dCreate.ToString(Common.F1) + "'");
			insertSql.Append (") ");

			try
			{
				ExecuteSql(insertSql.ToString());
			}
			catch (Exception e)
			{
				throw new WeiboException ("Entity.Discuss,Insert:" + insertSql.ToString(), e);
			}

			return true;
        }
        #endregion

        #region 删除记录
        /// <summary>
        /// The IDUSER condition means a comment is removed only together with the id of its author.
        /// A wrong pair deletes nothing and still returns true.
        /// </summary>
        public bool Delete(int local_id, int local_user)
        {
            string deleteSql = "";

            deleteSql += "DELETE FROM " + Database + " ";

            deleteSql += "WHERE ID=" + local_id + " AND IDUSER=" + local_user;

            try
            {
                ExecuteSql(deleteSql);
            }
            catch (Exception e)
            {
                throw new WeiboException("Entity.Discuss,Delete:" + deleteSql.ToString(), e);
            }

            return true;
        }
        #endregion

        #region 根据条件和排序取得个人资料
        /// <summary>
        /// conditionString and orderString are appended as given, so they carry their own WHERE and
        /// ORDER BY keywords. Empty strings select every row.
        /// </summary>
        public List<DiscussInfo> Query(string conditionString, string orderString)
        {
            List<DiscussInfo> entitys = new List<DiscussInfo>();

            string sql = "SELECT * FROM " + Database + " " + conditionString + " " + orderString;

            try
            {
                FbDataReader dr = ExecuteReader(sql.ToString());

                while (dr.Read())
                {
                    DiscussInfo entity = new DiscussInfo();

                    entity.id           = int.Parse(dr["id"].ToString());
                    entity.idInfo       = int.Parse(dr["idInfo"].ToString());
                    entity.idUser       = int.Parse(dr["idUser"].ToString());
                    // dCreate is read before cContent because the stored time is the decryption
                    // key.
                    entity.dCreate      = DateTime.Parse(dr["dCreate"].ToString());
                    entity.cContent     = XString.AESDecrypt(dr["cContent"].ToString(), entity.dCreate.ToString(Common.F16));
                    entitys.Add(entity);
                }
                dr.Close();
            }
            catch (Exception e)
            {
                throw new WeiboException("Entity.Discuss,Query:" + sql.ToString(), e);
            }

            return entitys;
        }
        #endregion
    }
}
