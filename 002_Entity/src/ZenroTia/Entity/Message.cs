/*
 * Defines a message record and a Firebird-backed store that writes, deletes and reads TBLMESSAGE
 * rows by building SQL text. Insert checks both user ids and requires non-empty content, then
 * stores the content AES-encrypted with a key taken from the creation time formatted by
 * Common.F16. Query rebuilds each record and decrypts with the creation time read back, so
 * decryption depends on the dCreate written with Common.F1 and parsed again yielding the same
 * Common.F16 string. Database failures are rethrown as WeiboException carrying the SQL text.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;

namespace ZenroTia.Entity
{
    public sealed class MessageInfo
    {
        private int _id;
        private int _iCheckcode;
        private int _idUser;
        private int _idSayer;
        private string _cContent = string.Empty;
        private DateTime _dCreate = System.DateTime.Now;

        public MessageInfo()
        { }
        /// <summary>
        /// dCreate is not set here, so it keeps the construction time, which Insert later uses as
        /// the encryption key input.
        /// </summary>
        public MessageInfo(int code, int user, int sayer, string content)
        { _iCheckcode = code; _idUser = user; _idSayer = sayer; cContent = content; }

        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        public int iCheckcode
        {
            set { _iCheckcode = value; }
            get { return _iCheckcode; }
        }
        public int idUser
        {
            set { _idUser = value; }
            get { return _idUser; }
        }
        public int idSayer
        {
            set { _idSayer = value; }
            get { return _idSayer; }
        }
        public string cContent
        {
            set { _cContent = value; }
            get { return _cContent; }
        }
        public DateTime dCreate
        {
            set { _dCreate = value; }
            get { return _dCreate; }
        }
    }

    public class Messages : FirebirdHelper
    {
        private string Database = "TBLMESSAGE";
        public Messages() { }

        /// <summary>
        /// Returns false without touching the database when either user id fails IndexHelper.IsUser
        /// or the content is empty; a null cContent throws at the Length check.
        /// </summary>
        public bool Insert(MessageInfo item)
        {
            if (!IndexHelper.IsUser(item.idUser))
                return false;
            if (!IndexHelper.IsUser(item.idSayer))
                return false;
            if (item.cContent.Length < 1)
                return false;

            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO " + Database + " ");
            strSql.Append("(IDUSER,IDSAYER,ICHECKCODE,CCONTENT,DCREATE) ");
            strSql.Append("VALUES (");
            strSql.Append("" + item.idUser.ToString() + ",");
            strSql.Append("" + item.idSayer.ToString() + ",");
            strSql.Append("" + item.iCheckcode.ToString() + ",");
            // The key comes from dCreate, so the same dCreate, formatted the same way, is needed
            // to read the text back in Query.
            strSql.Append("'" + XString.AESEncrypt(item.cContent, item.dCreate.ToString(Common.F16)) + "',");
            strSql.Append("'" + item.dCreate.ToString(Common.F1) + "'");
            strSql.Append(") ");

            try
            {
                ExecuteSql(strSql.ToString());
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Messages,Insert:" + strSql.ToString(), ex);
            }
            return true;
        }

        /// <summary>
        /// Removes every row for that user with that check code; returns true even when no row
        /// matched, and fails only by throwing.
        /// </summary>
        public bool Delete(int local_user, int local_check)
        {
            string strSql = "";
            strSql += "DELETE FROM " + Database + " ";
            strSql += "WHERE IDUSER=" + local_user + " AND ICHECKCODE=" + local_check;
            try
            {
                ExecuteSql(strSql);
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Messages,Delete:" + strSql.ToString(), ex);
            }
            return true;
        }

        /// <summary>
        /// Both strings are pasted verbatim after the table name, so callers supply their own WHERE
        /// and ORDER BY keywords; two empty strings return all rows.
        /// </summary>
        public List<MessageInfo> Query(string conditionString, string orderString)
        {
            var strSql = "SELECT * FROM " + Database + " " + conditionString + " " + orderString;
            var result = new List<MessageInfo>();
            try
            {
                var read = ExecuteReader(strSql.ToString());
                while (read.Read())
                {
                    var info = new MessageInfo();
                    // Each column is converted through its string form; a NULL column becomes an
                    // empty string, which int.Parse or DateTime.Parse rejects, and that surfaces
                    // as WeiboException.
                    info.id = int.Parse(read["id"].ToString());
                    info.idUser = int.Parse(read["idUser"].ToString());
                    info.idSayer = int.Parse(read["idSayer"].ToString());
                    info.iCheckcode = int.Parse(read["iCheckcode"].ToString());
                    info.dCreate = DateTime.Parse(read["dCreate"].ToString());
                    info.cContent = XString.AESDecrypt(read["cContent"].ToString(), info.dCreate.ToString(Common.F16));
                    result.Add(info);
                }
                read.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Messages,Query:" + strSql.ToString(), ex);
            }
            return result;
        }
    }
}
