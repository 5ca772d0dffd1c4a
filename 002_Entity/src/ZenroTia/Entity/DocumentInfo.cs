/*
 * Holds one document's record: owning user, info and project ids, a style id, size, checksum,
 * extension, two URLs, content text and creation time. The full constructor fills everything
 * except id and checksum, and derives the style from the lowercased extension. The extension and
 * both URL setters pass values through XString.SqlSafe, while content is stored as given.
 */
using System;

namespace ZenroTia.Entity
{
    public sealed class DocumentInfo
    {
        private int _id;
        private int _idUser;
        private int _idInfo;
        private int _idProject;
        private int _idStyle;
        private int _iFilesize;
        private int _iChecksum;
        private string _cExtention = string.Empty;
        private string _cImageUrl = string.Empty;
        private string _cThumbUrl = string.Empty;
        private string _cContent = string.Empty;
        /// <summary>
        /// Defaults to the moment the object is built; the full constructor overwrites it with its
        /// d argument.
        /// </summary>
        private DateTime _dCreate = System.DateTime.Now;

        public DocumentInfo()
        { }
        public DocumentInfo(int blog, int project, int user, int fsize, string fext, string url, string src, string content, DateTime d)
        {
            _idInfo = blog;
            _idProject = project;
            _iFilesize = fsize;
            _idUser = user;
            // Lowercasing runs before the setter, so fext must not be null. The value the setter
            // stores is what FileStyle reads on the next line, which is why the extension is
            // assigned before the style.
            cExtention = fext.ToLower();
            _idStyle = Common.FileStyle(_cExtention);
            cImageUrl = url;
            cThumbUrl = src;
            cContent = content;
            dCreate = d;
        }

        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        public int idUser
        {
            set { _idUser = value; }
            get { return _idUser; }
        }
        public int idInfo
        {
            set { _idInfo = value; }
            get { return _idInfo; }
        }
        public int idProject
        {
            set { _idProject = value; }
            get { return _idProject; }
        }
        /// <summary>
        /// Not kept in step with cExtention: setting either one afterwards leaves the other
        /// unchanged.
        /// </summary>
        public int idStyle
        {
            set { _idStyle = value; }
            get { return _idStyle; }
        }
        public int iFilesize
        {
            set { _iFilesize = value; }
            get { return _iFilesize; }
        }
        public string cExtention
        {
            set { _cExtention = XString.SqlSafe(value); }
            get { return _cExtention; }
        }
        public string cImageUrl
        {
            set { _cImageUrl = XString.SqlSafe(value); }
            get { return _cImageUrl; }
        }
        public string cThumbUrl
        {
            set { _cThumbUrl = XString.SqlSafe(value); }
            get { return _cThumbUrl; }
        }
        public string cContent
        {
            // Unlike the URL setters, content is stored without passing through XString.SqlSafe.
            set { _cContent = value; }
            get { return _cContent; }
        }
        public int iChecksum
        {
            set { _iChecksum = value; }
            get { return _iChecksum; }
        }
        public DateTime dCreate
        {
            set { _dCreate = value; }
            get { return _dCreate; }
        }
    }
}
