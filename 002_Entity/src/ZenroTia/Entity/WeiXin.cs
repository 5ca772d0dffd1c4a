/*
 * Stores private chat messages between two members. WeiXinInfo is one message, and WeiXin inserts
 * and reads messages through FirebirdHelper. The constructor that takes sayer and listener fills
 * idGroup from XWeiXin.Group, and Insert stores that value beside both member ids. Content is
 * encrypted under a key made from dCreate in F16 form while the time is stored with F1, so Query
 * can rebuild the key from the stored time. Database errors are rethrown as WeiboException with
 * the SQL text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// 微聊记录数据模型
    /// </summary>
    public sealed class WeiXinInfo
    {
        #region Constructor
        public WeiXinInfo()
        {
        }

        public WeiXinInfo(int sayer, int listener, string content)
        {
            _idSayer = sayer;

            _idListener = listener;

            // Only this constructor computes idGroup. An object made with the empty constructor
            // keeps 0 until idGroup is set, and Insert writes the value as it stands.
            _idGroup = XWeiXin.Group(sayer, listener);

            _cContent = content;
        }
        #endregion

        #region 私有成员
        private int _id;
        private int _idGroup;
        private int _idSayer;
        private int _idListener;
        private string _cContent = string.Empty;
        /// <summary>
        /// Defaults to the time of construction, which becomes both the stored time and the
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

        #region public int idGroup
        public int idGroup
        {
            set { _idGroup = value; }
            get { return _idGroup; }
        }
        #endregion

        #region public int idSayer
        public int idSayer
        {
            get { return _idSayer; }
            set { _idSayer = value; }
        }
        #endregion

        #region public int idListener
        public int idListener
        {
            get { return _idListener; }
            set { _idListener = value; }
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
    /// WeiXin
    /// </summary>
    public class WeiXin : FirebirdHelper
    {
        #region 私有属性
        private string Database = "TBLWEIXIN";        
        #endregion

        #region 构造函数
        public WeiXin()
        {
        }
        #endregion

        #region 增加一条记录
        /// <summary>
        /// Returns false without touching the database when IndexHelper rejects either member or
        /// the content is empty. A message from a member to the same member is not rejected. A null
        /// cContent throws.
        /// </summary>
        public bool Insert(WeiXinInfo item)
        {
            if (! IndexHelper.IsUser(item.idSayer))
            {
                return false;
            }

            if (! IndexHelper.IsUser(item.idListener))
            {
                return false;
            }

            if (item.cContent.Length<1)
            {
                return false;
            }
            
            StringBuilder insertSql = new StringBuilder();
			
			insertSql.Append ("INSERT INTO " + Database + " ");
			insertSql.Append ("(IDGROUP,IDSAYER,IDLISTENER,CCONTENT,DCREATE) ");
			insertSql.Append ("VALUES (");

            // idGroup is written as held, without being recomputed from sayer and listener.
            insertSql.Append("" + item.idGroup.ToString() + ",");
			insertSql.Append (""+item.idSayer.ToString()+",");
			insertSql.Append (""+item.idListener.ToString()+",");
            // The key is dCreate in F16 form. Query rebuilds it from the stored DCREATE, whose
            // seconds survive through F1.
            insertSql.Append("'" + XString.AESEncrypt(item.cContent, item.dCreate.ToString(Common.F16)) + "',");
            insertSql.Append("'" + item.dCreate.ToString(Common.F1) + "'");
			insertSql.Append (");");
            
            try
			{
                ExecuteSql(insertSql.ToString());
			}
            catch (Exception e)
			{
                throw new WeiboException("Entity.Weixin,Insert:" + insertSql.ToString(), e);
			}

			return true;
        }
        #endregion

        #region 根据条件和排序取得个人资料
        /// <summary>
        /// conditionString and orderString are appended as given, with their own WHERE and ORDER BY
        /// keywords. Empty strings return every message.
        /// </summary>
        public List<WeiXinInfo> Query(string conditionString, string orderString)
        {
            List<WeiXinInfo> entitys = new List<WeiXinInfo>();

            string sql = "SELECT * FROM " + Database + " " + conditionString + " " + orderString;

            try
            {
                FbDataReader dr = ExecuteReader(sql.ToString());

                while (dr.Read())
                {
                    WeiXinInfo entity = new WeiXinInfo();

                    entity.id           = int.Parse(dr["id"].ToString());
                    entity.idGroup      = int.Parse(dr["idGroup"].ToString());
                    entity.idSayer      = int.Parse(dr["idSayer"].ToString());
                    entity.idListener   = int.Parse(dr["idListener"].ToString());
                    // dCreate is read before cContent because it supplies the decryption key.
                    entity.dCreate      = DateTime.Parse(dr["dCreate"].ToString());
                    entity.cContent     = XString.AESDecrypt(dr["cContent"].ToString(), entity.dCreate.ToString(Common.F16));
                    entitys.Add(entity);
                }
                dr.Close();
            }
            catch (Exception e)
            {
                throw new WeiboException("Entity.Weixin,Query:" + sql.ToString(), e);
            }

            return entitys;
        }
        #endregion
    }
}
