/*
 * MemberInfo holds one member row. Its string setters pass values through XString.SqlSafe, the
 * password setter also lowercases, and the counters are clamped at zero. Members reads and writes
 * the member table with parameterised SQL and tracks the logged-in member. Initialize reads the
 * session or the remember cookie, Login checks a name and password against the stored hash, and
 * Logout clears both. XMembers holds one static Members instance for the application, so code that
 * goes through it shares a single Default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// MemberInfo 实体类
    /// </summary>
    public class MemberInfo
    {
        #region private Field
        private int _id = 0;
        private int _idSystem = 0;

        private int _idStyle = 0;
        private int _idDepartment = 0;
        private string _cLoginName = string.Empty;
        private string _cPassword = string.Empty;

        private int _idGender = 0;
        /// <summary>
        /// The avatar path a member has until another is set.
        /// </summary>
        private string _cAvatar = "/images/noname.gif";
        private string _cName = string.Empty;
        private string _cPhone = string.Empty;
        private string _cMobile = string.Empty;
        private string _cMail = string.Empty;
        private string _cQQ = string.Empty;

        private string _cInterests = string.Empty;

        private int _iBlogs = 0;
        private int _iFans = 0;
        private int _iFocus = 0;
        private int _iRank = 0;

        private DateTime _dVisit = DateTime.Now;
        private DateTime _dCreate = DateTime.Now;
        #endregion

        #region public int id
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        #endregion

        #region public int idSystem
        public int idSystem
        {
            set { _idSystem = value; }
            get { return _idSystem; }
        }
        #endregion

        #region public int idStyle
        public int idStyle
        {
            set { _idStyle = value; }
            get { return _idStyle; }
        }
        #endregion

        #region public int idDepartment
        public int idDepartment
        {
            set { _idDepartment = value; }
            get { return _idDepartment; }
        }
        #endregion

        #region public string cLoginName
        public string cLoginName
        {
            // SqlSafe runs on set, so the getter returns the converted form. Read sets values
            // through these setters, so values coming from the database pass through SqlSafe
            // again.
            set { _cLoginName = XString.SqlSafe(value); }
            get { return _cLoginName; }
        }
        #endregion

        #region public string cPassword
        public string cPassword
        {
            // Lowercased on both set and get, so any comparison works on lowercase text.
            set { _cPassword = XString.SqlSafe(value).ToLower(); }
            get { return _cPassword.ToLower(); }
        }
        #endregion

        #region public int idGender
        public int idGender
        {
            set { _idGender = value; }
            get { return _idGender; }
        }
        #endregion

        #region public string cAvatar
        public string cAvatar
        {
            set { _cAvatar = XString.SqlSafe(value); }
            get { return _cAvatar; }
        }
        #endregion

        #region public string cName
        public string cName
        {
            set { _cName = XString.SqlSafe(value); }
            get { return _cName; }
        }
        #endregion

        #region public string cPhone
        public string cPhone
        {
            set { _cPhone = XString.SqlSafe(value); }
            get { return _cPhone; }
        }
        #endregion

        #region public string cMobile
        public string cMobile
        {
            set { _cMobile = XString.SqlSafe(value); }
            get { return _cMobile; }
        }
        #endregion

        #region public string cMail
        public string cMail
        {
            set { _cMail = XString.SqlSafe(value); }
            get { return _cMail; }
        }
        #endregion

        #region public string cQQ
        public string cQQ
        {
            set { _cQQ = XString.SqlSafe(value); }
            get { return _cQQ; }
        }
        #endregion

        #region public string cInterests
        public string cInterests
        {
            set { _cInterests = XString.SqlSafe(value); }
            get { return _cInterests; }
        }
        #endregion

        #region public int iBlogs
        public int iBlogs
        {
            set
            {
                // A negative value is stored as 0, so iBlogs = -1 reads back as 0. The other three
                // counters behave the same way.
                _iBlogs = value;
                if (_iBlogs<0)
                {
                    _iBlogs = 0;
                }
            }
            get { return _iBlogs; }
        }
        #endregion

        #region public int iFans
        public int iFans
        {
            set
            {
                _iFans = value;
                if (_iFans<0)
                {
                    _iFans = 0;
                }
            }
            get { return _iFans; }
        }
        #endregion

        #region public int iFocus
        public int iFocus
        {
            set
            {
                _iFocus = value;
                if (_iFocus<0)
                {
                    _iFocus = 0;
                }
            }
            get { return _iFocus; }
        }
        #endregion

        #region public int iRank
        public int iRank
        {
            set { 
                _iRank = value;
                if (_iRank < 0)
                {
                    _iRank = 0;
                }
            }
            get { return _iRank; }
        }
        #endregion

        #region public DateTime dVisit
        public DateTime dVisit
        {
            get { return _dVisit; }
            set { _dVisit = value; }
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
    
    #region Members
    /// <summary>
    /// The members table, and the login state of the request: the member's id in the session,
    /// and with "remember" a cookie "id.token" that logs in again when the session is new.
    /// </summary>
    public class Members : FirebirdHelper
    {
        private static string Database = "TBLMEMBERS";
        private static string Columns = "IDSYSTEM,IDSTYLE,IDDEPARTMENT,CLOGINNAME,CPASSWORD,IDGENDER,CAVATAR,CNAME,CPHONE,CMOBILE,CMAIL,CQQ,CINTERESTS,IBLOGS,IFANS,IFOCUS,IRANK,DVISIT,DCREATE";
        /// <summary>
        /// Used both as the session key and as the cookie name.
        /// </summary>
        private static string Key = "ZENROTIA_MEMBER";

        /// <summary>
        /// Belongs to this instance and is changed only by Initialize, Login and Logout.
        /// </summary>
        private MemberInfo _Default = null;

        /// <summary>
        /// The logged-in member after Initialize or Login, else null.
        /// </summary>
        public MemberInfo Default
        {
            get { return _Default; }
        }

        /// <summary>
        /// The condition and order are appended as given, with their own keywords. A NULL in a
        /// numeric or date column makes Convert throw inside Read, which surfaces as a
        /// WeiboException.
        /// </summary>
        public List<MemberInfo> Query(string conditionString, string orderString)
        {
            List<MemberInfo> list = new List<MemberInfo>();
            string sql = "SELECT * FROM " + Database + " " + conditionString + " " + orderString;
            try
            {
                FbDataReader dr = ExecuteReader(sql);
                while (dr.Read())
                {
                    list.Add(Read(dr));
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Members,Query:" + sql, ex);
            }
            return list;
        }

        /// <summary>
        /// An empty MemberInfo (id 0) when there is no such member.
        /// </summary>
        public MemberInfo Load(int local_id)
        {
            MemberInfo item = new MemberInfo();
            string sql = "SELECT * FROM " + Database + " WHERE ID=@ID";
            try
            {
                FbDataReader dr = ExecuteReader(sql, new FbParameter("@ID", local_id));
                if (dr.Read())
                {
                    item = Read(dr);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Members,Load:" + sql, ex);
            }
            return item;
        }

        /// <summary>
        /// The password is kept as the hash that Login checks; item itself is not changed.
        /// </summary>
        public bool Insert(MemberInfo item, out int index)
        {
            index = 0;
            // The values must keep the order of the names in Columns, because parameter i pairs
            // names[i] with values[i]. A column added to only one of the two shifts every later
            // value, or runs past the end of the array.
            object[] values = { item.idSystem, item.idStyle, item.idDepartment, item.cLoginName, Hash(item.cLoginName, item.cPassword),
                                item.idGender, item.cAvatar, item.cName, item.cPhone, item.cMobile, item.cMail, item.cQQ, item.cInterests,
                                item.iBlogs, item.iFans, item.iFocus, item.iRank, item.dVisit, item.dCreate };
            string[] names = Columns.Split(',');
            FbParameter[] parameters = new FbParameter[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                parameters[i] = new FbParameter("@" + names[i], values[i]);
            }
            // Columns.Replace gives "@IDSYSTEM,@IDSTYLE,...", matching the parameter names.
            // RETURNING ID sends the new row's id back as a one-row result, and a missing row
            // leaves index at 0, which makes Insert return false.
            string sql = "INSERT INTO " + Database + " (" + Columns + ") VALUES (@" + Columns.Replace(",", ",@") + ") RETURNING ID";
            try
            {
                FbDataReader dr = ExecuteReader(sql, parameters);
                if (dr.Read())
                {
                    index = Convert.ToInt32(dr[0]);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Members,Insert:" + sql, ex);
            }
            return index > 0;
        }

        public bool UpdateByCommand(int local_id, string command)
        {
            // Only the id is a parameter. The SET text is placed into the SQL as given, after
            // XString.UnTail.
            string sql = "UPDATE " + Database + " SET " + XString.UnTail(command) + " WHERE ID=@ID";
            try
            {
                ExecuteSql(sql, new FbParameter("@ID", local_id));
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Members,UpdateByCommand:" + sql, ex);
            }
            return true;
        }

        /// <summary>
        /// Deletes the member with what the member wrote, followed and said (the admin page).
        /// </summary>
        public void Remove(int local_id, string loginName, int checkcode)
        {
            // Returns without deleting anything unless checkcode equals this fixed value.
            if (checkcode != 127823492) return;
            ArrayList alist = new ArrayList();
            alist.Add("DELETE FROM " + Database + " WHERE ID=@ID");
            alist.Add("DELETE FROM TBLBLOG WHERE IDUSER=@ID");
            alist.Add("DELETE FROM TBLFILES WHERE IDUSER=@ID");
            alist.Add("DELETE FROM TBLDISCUSS WHERE IDUSER=@ID");
            // Rows where the member is on either side of a follow, a message or a chat are
            // removed, so records of other members that involve this member go too. Every
            // statement shares the one @ID parameter.
            alist.Add("DELETE FROM TBLATTENTION WHERE IDUSER=@ID OR IDINFO=@ID");
            alist.Add("DELETE FROM TBLMESSAGE WHERE IDUSER=@ID OR IDSAYER=@ID");
            alist.Add("DELETE FROM TBLWEIXIN WHERE IDSAYER=@ID OR IDLISTENER=@ID");
            try
            {
                ExecuteSqlTran(alist, new FbParameter("@ID", local_id));
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Members,Remove:" + loginName, ex);
            }
        }

        /// <summary>
        /// Sets Default from the session, or from the remember cookie when its token still
        /// matches the member's password.
        /// </summary>
        public void Initialize()
        {
            HttpContext context = HttpContext.Current;
            int id = 0;
            // The session takes precedence. The cookie is read only when the session holds no id.
            if (context.Session[Key] != null)
            {
                id = (int)context.Session[Key];
            }
            else if (context.Request.Cookies[Key] != null)
            {
                // Read on each request, not kept in the session: a request still under way when the
                // member logs out cannot log the member in again.
                string[] parts = context.Request.Cookies[Key].Value.Split('.');
                // The cookie must hold exactly two dot-separated parts. The token is recomputed
                // from the stored password hash, so a password change makes every earlier remember
                // cookie fail. Any failed test leaves id at 0.
                if (!(parts.Length == 2 && int.TryParse(parts[0], out id) && parts[1] == Token(Load(id))))
                {
                    id = 0;
                }
            }
            // Default stays null unless IndexHelper.IsUser accepts the id.
            _Default = IndexHelper.IsUser(id) ? Users.Find(id) : null;
        }

        /// <summary>
        /// On a right name and password Default is the member; with remember the member is also
        /// logged in, for the session and for 30 days by cookie (without, the admin page's witness
        /// check leaves the session as it is).
        /// </summary>
        public void Login(string loginName, string password, bool remember)
        {
            _Default = null;
            // The name goes through SqlSafe so it matches names stored through the SqlSafe setter.
            UserInfo user = Users.FindByName(XString.SqlSafe(loginName));
            if (!IndexHelper.IsUser(user.id)) return;
            MemberInfo item = Load(user.id);
            // The hash uses the stored login name and the typed password. Both are lowercased in
            // Hash, so "Secret" and "secret" are accepted alike.
            if (item.cPassword != Hash(item.cLoginName, password)) return;

            if (remember)
            {
                HttpContext.Current.Session[Key] = item.id;
                // The cookie value is the id, a dot, then the token, for example "42." followed by
                // the MD5 text.
                HttpCookie cookie = new HttpCookie(Key, item.id + "." + Token(item));
                cookie.Expires = DateTime.Now.AddDays(30);
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
            _Default = user;
        }

        public void Logout()
        {
            HttpContext.Current.Session.Remove(Key);
            // The cookie is also removed from the request, so later code in this same request,
            // such as Initialize, no longer sees it.
            HttpContext.Current.Request.Cookies.Remove(Key);
            HttpCookie cookie = new HttpCookie(Key, "");
            // An empty cookie dated one day back tells the browser to drop the stored one.
            cookie.Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.Cookies.Add(cookie);
            _Default = null;
        }

        // Passwords count without case, as MemberInfo keeps them; the hash is salted with the
        // login name as project passwords are with the title.
        private static string Hash(string loginName, string password)
        {
            // For name "Tom" and password "Abc", the hashed text is "tom-abc".
            return XString.MD5(loginName.ToLower() + "-" + XString.SqlSafe(password).ToLower());
        }

        private static string Token(MemberInfo item)
        {
            // The token depends only on the id and the stored hash, not on time. A cookie
            // therefore stays valid until the password changes or the browser expires it.
            return XString.MD5(item.id + "." + item.cPassword);
        }

        private static MemberInfo Read(FbDataReader dr)
        {
            MemberInfo item = new MemberInfo();
            // Column names here must match the table. Because values go through MemberInfo's
            // setters, SqlSafe and the zero clamp apply to what is read.
            item.id = Convert.ToInt32(dr["ID"]);
            item.idSystem = Convert.ToInt32(dr["IDSYSTEM"]);
            item.idStyle = Convert.ToInt32(dr["IDSTYLE"]);
            item.idDepartment = Convert.ToInt32(dr["IDDEPARTMENT"]);
            item.cLoginName = dr["CLOGINNAME"].ToString();
            item.cPassword = dr["CPASSWORD"].ToString();
            item.idGender = Convert.ToInt32(dr["IDGENDER"]);
            item.cAvatar = dr["CAVATAR"].ToString();
            item.cName = dr["CNAME"].ToString();
            item.cPhone = dr["CPHONE"].ToString();
            item.cMobile = dr["CMOBILE"].ToString();
            item.cMail = dr["CMAIL"].ToString();
            item.cQQ = dr["CQQ"].ToString();
            item.cInterests = dr["CINTERESTS"].ToString();
            item.iBlogs = Convert.ToInt32(dr["IBLOGS"]);
            item.iFans = Convert.ToInt32(dr["IFANS"]);
            item.iFocus = Convert.ToInt32(dr["IFOCUS"]);
            item.iRank = Convert.ToInt32(dr["IRANK"]);
            item.dVisit = Convert.ToDateTime(dr["DVISIT"]);
            item.dCreate = Convert.ToDateTime(dr["DCREATE"]);
            return item;
        }
    }
    #endregion

    #region XMembers
    /// <summary>
    /// XMember
    /// </summary>
    public static class XMembers
    {
        /// <summary>
        /// Created once when XMembers is first used, and shared from then on.
        /// </summary>
        public static Members Entity = new Members();
    }
    #endregion
}
