/*
 * Holds one set of application settings as a serializable object, with each field starting at a
 * default and exposed through a property. Most string setters pass the value through
 * XString.SqlSafe, so an apostrophe is stored as &#39;. cRegistPassword and cCheckcode keep their
 * values as given. MemoryDatabase has only a getter.
 */
using System;
using System.Security.Cryptography;

namespace    Elvitra.Base
{
    /// <summary>
    /// A serializer that copies fields writes and reads the private fields as they are, so on load
    /// the SqlSafe step in the setters is not run.
    /// </summary>
    [Serializable]
    public class ConfigInfo
    {
        private string _cSoftware = "DUOKE(C) DISS";
        /// <summary>
        /// The setter runs SqlSafe, which turns null into "" and each apostrophe into &amp;#39;,
        /// e.g. O'Neil is stored and read back as O&amp;#39;Neil.
        /// </summary>
        public string cSoftware { get { return _cSoftware; } set { _cSoftware = XString.SqlSafe(value); } }
          private string _cSoftwareName = "";
        public string cSoftwareName { get { return _cSoftwareName; } set { _cSoftwareName = XString.SqlSafe(value); } }
        private string _cRelease = "1.0.0.9";
        public string cRelease { get { return _cRelease; } set { _cRelease = XString.SqlSafe(value); } }
        private string _cVersion = "0830";
        public string cVersion { get { return _cVersion; } set { _cVersion = XString.SqlSafe(value); } }
        private int _iRelease = 0;
        public int iRelease { get { return _iRelease; } set { _iRelease = value; } }
        private int _iCopyright = 10;
        public int iCopyright { get { return _iCopyright; } set { _iCopyright = value; } }
        private string _cCompanyName = "";
        public string cCompanyName { get { return _cCompanyName; } set { _cCompanyName = XString.SqlSafe(value); } }
        private string _cProjectName = "";
        public string cProjectName { get { return _cProjectName; } set { _cProjectName = XString.SqlSafe(value); } }
        private int _iLanguage = 0;
        public int iLanguage { get { return _iLanguage; } set { _iLanguage = value; } }
        private int _iSameRouter = 0;
        public int iSameRouter { get { return _iSameRouter; } set { _iSameRouter = value; } }
        private int _iWebStyle = 0;
        public int iWebStyle { get { return _iWebStyle; } set { _iWebStyle = value; } }
       
        private string _cWebServer = string.Empty;
        public string cWebServer { get { return _cWebServer; } set { _cWebServer = XString.SqlSafe(value); } }
        private string _cImageServer = string.Empty;
        public string cImageServer { get { return _cImageServer; } set { _cImageServer = XString.SqlSafe(value); } }
        private int _iRegistMode = 0;
        public int iRegistMode { get { return _iRegistMode; } set { _iRegistMode = value; } }
        private string _cRegistPassword = string.Empty;
        /// <summary>
        /// Unlike most string setters here, this one stores the value unchanged, so apostrophes and
        /// null are kept.
        /// </summary>
        public string cRegistPassword { get { return _cRegistPassword; } set { _cRegistPassword = value; } }


        private string _cDatabaseName = "Firebird";
        public string cDatabaseName { get { return _cDatabaseName; } set { _cDatabaseName = XString.SqlSafe(value); } }
        private bool _MemoryDatabase = false;
        /// <summary>
        /// Read-only from outside: there is no setter, and nothing in this class assigns
        /// _MemoryDatabase, so through the property it reads false.
        /// </summary>
        public bool MemoryDatabase { get { return _MemoryDatabase; } }
        private int _iWeatherWidget = 1;
        public int iWeatherWidget { get { return _iWeatherWidget; } set { _iWeatherWidget = value; } }
        private int _iStockWidget = 1;
        public int iStockWidget { get { return _iStockWidget; } set { _iStockWidget = value; } }
        private int _iEasyShare = 1;
        public int iEasyShare { get { return _iEasyShare; } set { _iEasyShare = value; } }
        private string _cSharePath = "";
        public string cSharePath { get { return _cSharePath; } set { _cSharePath = XString.SqlSafe(value); } }
        private int _iLorriTro = 1;
        public int iLorriTro { get { return _iLorriTro; } set { _iLorriTro = value; } }
        private string _cCheckcode = "";
        /// <summary>
        /// Stored unchanged, like cRegistPassword, with no SqlSafe step.
        /// </summary>
        public string cCheckcode { get { return _cCheckcode; } set { _cCheckcode = value; } }
        /// <summary>
        /// DateTime.Now is taken in local time when each instance is constructed, so every new
        /// object gets its own creation time until dCreate is assigned.
        /// </summary>
        private DateTime _dCreate = DateTime.Now;
        public DateTime dCreate { get { return _dCreate; } set { _dCreate = value; } }

    }

}
