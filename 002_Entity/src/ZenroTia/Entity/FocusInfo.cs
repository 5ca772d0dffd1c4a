/*
 * Keeps pairs of a user id (idUser) and a second id (idInfo) in a Firebird table and mirrors them
 * in a process-wide in-memory list. FocusInfo carries one row, Focus builds and runs the SQL that
 * inserts, deletes and selects rows, and XFocus answers lookups from the cached list. Initialize
 * must run first to load the table into the cache. Append and Remove then write to the database
 * and update the cache under the same lock. Every lookup scans a snapshot of the cache and never
 * queries the database.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    public sealed class FocusInfo
    {
        private int _id;
        private int _idInfo;
        private int _idUser;
        /// <summary>
        /// Defaults to the moment of construction, so a new item carries its creation time unless
        /// Query overwrites it with the stored value.
        /// </summary>
        private DateTime _dCreate = DateTime.Now;

        public FocusInfo() { }
        /// <summary>
        /// The first argument goes to idInfo, not id; id stays 0 until Query fills it from a row.
        /// </summary>
        public FocusInfo(int id, int user)
        {
            this._idInfo = id;
            this._idUser = user;
        }
        public int id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public int idInfo
        {
            get { return this._idInfo; }
            set { this._idInfo = value; }
        }

        public int idUser
        {
            get { return this._idUser; }
            set { this._idUser = value; }
        }

        public DateTime dCreate
        {
            get { return this._dCreate; }
            set { this._dCreate = value; }
        }
    }

    public class Focus : FirebirdHelper
    {
        public Focus() { }

        /// <summary>
        /// Returns false without writing when either id fails IndexHelper.IsUser or the pair is
        /// already stored. A database error is rethrown as WeiboException carrying the SQL text.
        /// </summary>
        public bool Insert(FocusInfo item)
        {
            if (!IndexHelper.IsUser(item.idUser)) return false;
            if (!IndexHelper.IsUser(item.idInfo)) return false;
            if (Duplicated(item.idUser, item.idInfo)) return false;

            StringBuilder sb = new StringBuilder();
            // Values are concatenated into the statement text, and the date is quoted and
            // formatted with Common.F1.
            sb.Append("INSERT INTO " + Focus.Database + " ");
            sb.Append("(IDINFO,IDUSER,DCREATE) ");
            sb.Append("VALUES (");
            sb.Append("" + item.idInfo.ToString() + ",");
            sb.Append("" + item.idUser.ToString() + ",");
            sb.Append("'" + item.dCreate.ToString(Common.F1) + "'");
            sb.Append(") ");

            try { ExecuteSql(sb.ToString()); }
            catch (Exception e)
            { throw new WeiboException("Entity.Focus,Insert:" + sb.ToString(), e); }

            return true;
        }
        /// <summary>
        /// Deletes every row matching the pair and returns true even when no row matched; only an
        /// exception signals failure.
        /// </summary>
        public bool Delete(int local_id, int local_user)
        {
            string sqlString = "";
            sqlString = sqlString + "DELETE FROM " + Focus.Database + " ";
            sqlString = sqlString + "WHERE IDINFO=" + local_id + " AND IDUSER=" + local_user;
            try { ExecuteSql(sqlString); }
            catch (Exception e)
            { throw new WeiboException("Entity.Focus,Delete:" + sqlString.ToString(), e); }

            return true;
        }


        /// <summary>
        /// Asks the database rather than the cache, so it also sees rows written outside XFocus.
        /// </summary>
        bool Duplicated(int user, int focus)
        {
            System.Collections.Generic.List<FocusInfo> items = Query("WHERE IDUSER=" + user + " AND IDINFO=" + focus, "");
            if (items.Count <= 0) return false;
            return true;
        }
        /// <summary>
        /// conditionString and orderString are placed after the table name as given, so callers
        /// pass whole clauses such as "WHERE ..." or empty strings. Each column value goes through
        /// ToString and Parse, and a null or malformed value fails the whole query with a
        /// WeiboException.
        /// </summary>
        public System.Collections.Generic.List<FocusInfo> Query(string conditionString, string orderString)
        {
            System.Collections.Generic.List<FocusInfo> items = new System.Collections.Generic.List<FocusInfo>();
            string sqlString = "SELECT * FROM " + Focus.Database + " " + conditionString + " " + orderString;
            try
            {
                FbDataReader Reader = ExecuteReader(sqlString.ToString());
                while (Reader.Read())
                {
                    FocusInfo item = new FocusInfo();
                    item.id = System.Int32.Parse(Reader["id"].ToString());
                    item.idInfo = System.Int32.Parse(Reader["idInfo"].ToString());
                    item.idUser = System.Int32.Parse(Reader["idUser"].ToString());
                    item.dCreate = DateTime.Parse(Reader["dCreate"].ToString());
                    items.Add(item);
                }
                Reader.Close();
            }
            catch (Exception e)
            { throw new WeiboException("Entity.Focus,Query:" + sqlString.ToString(), e); }

            return items;
        }

        static string Database = "TBLATTENTION";
    }

    public static class XFocus
    {
        public static void Initialize()
        {
            // Until this runs the cache is empty, so every lookup returns false, zero or an empty
            // result.
            lock (ItemsLock) { Items = Entity.Query("", ""); }
        }

        public static bool Append(FocusInfo focus)
        {
            lock (ItemsLock)
            {
                // Duplicated takes ItemsLock again, but Monitor locks are reentrant, so the same
                // thread does not block itself.
                if (Duplicated(focus)) return false;
                // The cache already ruled out a duplicate, but Insert checks again against the
                // database; what it refuses (no member, or a stored pair) stays out of the cache.
                if (!Entity.Insert(focus)) return false;
                Items.Add(focus);
                return true;
            }
        }

        public static bool Duplicated(FocusInfo focus)
        {
            // Copies under the lock and scans outside it. A long scan then never holds up Append
            // or Remove, and their changes to the list cannot break the scan.
            List<FocusInfo> all; lock (ItemsLock) { all = new List<FocusInfo>(Items); }
            foreach (var item in all)
            {
                if (item.idInfo == focus.idInfo)
                {
                    if (item.idUser == focus.idUser)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void Remove(int info, int user)
        {
            // The database row is deleted first and outside the lock. If Delete throws, the cache
            // is left unchanged.
            Entity.Delete(info, user);
            lock (ItemsLock)
            {
                foreach (var item in Items)
                {
                    if (item.idInfo == info)
                    {
                        if (item.idUser == user)
                        {
                            // Breaking right after Remove stops the loop before the enumerator
                            // sees the changed list. Only the first matching entry is removed.
                            Items.Remove(item);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when a cached pair has idUser me and idInfo he; IsMyFans checks the same pair with
        /// the roles swapped.
        /// </summary>
        public static bool IsMyFocus(int me, int he)
        {
            List<FocusInfo> all; lock (ItemsLock) { all = new List<FocusInfo>(Items); }
            foreach (var item in all)
            {
                if (item.idUser == me)
                {
                    if (item.idInfo == he)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsMyFans(int me, int he)
        {
            List<FocusInfo> all; lock (ItemsLock) { all = new List<FocusInfo>(Items); }
            foreach (var item in all)
            {
                if (item.idUser == he)
                {
                    if (item.idInfo == me)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A non-positive argument switches off its test. Both tests run on every item and each
        /// adds one, so with me=5 and he=9 the pair (idUser 5, idInfo 9) counts twice, while Query
        /// below lists it once.
        /// </summary>
        public static int CountOf(int me, int he)
        {
            int count = 0;
            List<FocusInfo> all; lock (ItemsLock) { all = new List<FocusInfo>(Items); }
            foreach (var item in all)
            {
                if (he > 0)
                {
                    if (item.idInfo == he)
                    {
                        ++count;
                    }
                }
                if (me > 0)
                {
                    if (item.idUser == me)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        public static List<FocusInfo> Query(int me, int he)
        {
            List<FocusInfo> items = new List<FocusInfo>();
            List<FocusInfo> all; lock (ItemsLock) { all = new List<FocusInfo>(Items); }
            foreach (var item in all)
            {
                // The else makes the tests exclusive: an item matching he is added once and is not
                // checked against me.
                if (he > 0 && item.idInfo == he)
                {
                    items.Add(item);
                }
                else
                {
                    if (me > 0)
                    {
                        if (item.idUser == me)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Collects idInfo of each pair whose idUser is me as a string like "3,7," and passes it to
        /// XString.UnTail. When nothing matches, an empty string is passed.
        /// </summary>
        public static string MyFocus(int me)
        {
            StringBuilder sb = new StringBuilder();
            List<FocusInfo> all; lock (ItemsLock) { all = new List<FocusInfo>(Items); }
            foreach (var item in all)
            {
                if (item.idUser == me)
                {
                    sb.Append(item.idInfo + ",");
                }
            }
            return XString.UnTail(sb.ToString());
        }

        /// <summary>
        /// The single Focus instance through which XFocus reaches the table.
        /// </summary>
        public static Focus Entity = new Focus();
        /// <summary>
        /// Shared by all requests and replaced wholesale by Initialize; changed and read under
        /// ItemsLock.
        /// </summary>
        static List<FocusInfo> Items = new List<FocusInfo>();
        /// <summary>
        /// Guards Items; lookups hold it only while copying the list.
        /// </summary>
        static readonly object ItemsLock = new object();
    }
}
