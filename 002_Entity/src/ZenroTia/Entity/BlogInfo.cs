/*
 * Holds one blog post as a serializable, cloneable record: integer ids, client, title and content
 * text, counters and two timestamps. Title and client pass through XString.SqlSafe when set and
 * are trimmed when read. iActive is recomputed from the counters on every read. ContentEvaluating
 * sets iEvalute by looking up pairs of adjacent characters of the content in XLucene.
 */
using System;
using System.Collections.Generic;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Binary serialization stores these private fields by name, so renaming one breaks reading
    /// data serialized before the rename.
    /// </summary>
    [Serializable]
    public sealed class BlogInfo: System.ICloneable
    {
        public BlogInfo() { }
        int _id;
        int _idStyle;
        int _idDepartment;
        int _idProject;
        int _idHref;
        int _idTransmit;
        int _idUser;
        /// <summary>
        /// A new instance starts with client "PC" and with both timestamps set to the construction
        /// time.
        /// </summary>
        string _cClient = "PC";
        string _cTitle = string.Empty;
        string _cContent = string.Empty;
        int _iChecksum;
        int _iDiscuss;
        int _iFocus;
        int _iTransmit;
        int _iEvalute;
        int _iActive;
        DateTime _dShow = DateTime.Now;
        DateTime _dCreate = DateTime.Now;
      
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int idStyle
        {
            get { return _idStyle; }
            set { _idStyle = value; }
        }
        public int idDepartment
        {
            get { return _idDepartment; }
            set { _idDepartment = value; }
        }
        public int idProject
        {
            get { return _idProject; }
            set { _idProject = value; }
        }
        public int idHref
        {
            get { return _idHref; }
            set { _idHref = value; }
        }
        public int idTransmit
        {
            get { return _idTransmit; }
            set { _idTransmit = value; }
        }
        public int idUser
        {
            get { return _idUser; }
            set { _idUser = value; }
        }
        public string cClient
        {
            get { return _cClient.Trim(); }
            set { _cClient = XString.SqlSafe(value); }
        }
        public string cTitle
        {
            get { return _cTitle.Trim(); }
            set { _cTitle = XString.SqlSafe(value); }
        }
        /// <summary>
        /// Falls back to the first eight characters of the content when the title is empty. A title
        /// of only spaces has nonzero length, so it returns an empty string rather than the
        /// content.
        /// </summary>
        public string ShortTitle
        {
            get
            {
                if (_cTitle.Length > 0) { return _cTitle.Trim(); }
                if (cContent.Length > 8)
                {
                    return cContent.Substring(0, 8).Trim();
                }
                return cContent.Trim();
            }
        }
        public string cContent
        {
            get { return _cContent; }
            set { _cContent = value; }
        }
        public int iChecksum
        {
            get { return _iChecksum; }
            set { _iChecksum = value; }
        }
        public int iDiscuss
        {
            get { return _iDiscuss; }
            set { _iDiscuss = value; }
        }
        public int iFocus
        {
            get { return _iFocus; }
            set { _iFocus = value; }
        }
        public int iTransmit
        {
            get { return _iTransmit; }
            set { _iTransmit = value; }
        }
        public int iEvalute
        {
            get { return _iEvalute; }
            set { _iEvalute = value; }
        }
        public int iActive
        {
            // The getter overwrites the stored value, so a set value lasts only until the next
            // read. For example, iDiscuss 3 and iTransmit 2 read back as 3 + 2*2 = 7.
            get { _iActive = iDiscuss + iTransmit * 2; return _iActive; }
            set { _iActive = value; }
        }
        public DateTime dShow
        {
            get { return _dShow; }
            set { _dShow = value; }
        }
        public DateTime dCreate
        {
            get { return _dCreate; }
            set { _dCreate = value; }
        }
        /// <summary>
        /// Each space-separated token of at least two characters is walked pair by pair. A pair
        /// found in 20 or more search results adds 100, and a pair with fewer results adds 5 per
        /// result. n caps the lookups at 50 across all tokens. Example: pairs with 25, 4 and 0 hits
        /// sum to 100+20+0 = 120, which integer division turns into 1, so the score runs from 0 to
        /// 50.
        /// </summary>
        public void ContentEvaluating()
        {
            try
            {
                string c = XString.PureChinese2(_cContent);
                string[] ss = c.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int n = 0;
                _iEvalute = 0;

                foreach (string s in ss)
                {
                    if (s.Length >= 2)
                    {
                        for (int i = 0; i <= s.Length - 2 && n < 50; n++, i++)
                        {
                            List<ResultInfo> items = XLucene.Search(-1, s.Substring(i, 2), 0);
                            if (items.Count >= 20) { _iEvalute += 100; }
                            else { _iEvalute += items.Count * 5; }
                        }
                    }
                }
                _iEvalute /= 100;
            }
            catch (Exception e) { throw new Exception("ContentEvaluating:" + e.Message); }
        }
        /// <summary>
        /// MemberwiseClone copies every field. All fields are value types or immutable strings, so
        /// the clone shares no state that either copy could change.
        /// </summary>
        public Object Clone()
        {
            //该方法为创建当前对象的复制，为深度复制
            return this.MemberwiseClone();
        }

    }
}
