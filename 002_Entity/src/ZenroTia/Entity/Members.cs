using System;
using System.Web;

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
            set { _cLoginName = XString.SqlSafe(value); }
            get { return _cLoginName; }
        }
        #endregion

        #region public string cPassword
        public string cPassword
        {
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
    
    #region XMembers
    /// <summary>
    /// XMember
    /// </summary>
    public static class XMembers
    {
        public static Members Entity = new Members();
    }
    #endregion
}
