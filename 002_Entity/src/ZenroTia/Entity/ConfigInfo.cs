using System;
using System.Text;
using System.IO;
using System.Web;
using System.Security.Cryptography;
//----------------------------------------
namespace ZenroTia.Entity
{
    /// <summary>
    /// String setters store XString.SqlSafe(value), so a getter need not return exactly the
    /// assigned text. The exceptions are cRegistPassword and cCheckcode, which store the value
    /// unchanged, and cRelease, whose setter discards it.
    /// </summary>
    [Serializable]
    public sealed class ConfigInfo
    {
        private string _cSoftware = "JALTELIO(C) DISS";
        private string _cSoftwareName = "星云企业社区平台";
        private string _cRelease = "1.2.0.8";
        private string _cVersion = "0830";

        private int _iRelease = 0;
        private int _iCopyright = 10;

        private string _cCompanyName = "Example Corp.";
        private string _cProjectName = "星云企业社区平台.项目.效率.安全.沟通";


        private int _iLanguage = 0;//0:中文;1:English, 2:Fanti
        private int _iSameRouter = 0;
        private int _iWebStyle = 0;

        //远程访问支持
        private string _cWebServer = String.Empty;
        private string _cImageServer = String.Empty;

        //系统加入密码
        private int _iRegistMode = 0;
        private string _cRegistPassword = String.Empty;

        //默认使用存储类
        private string _cDatabaseName = "Firebird";
        private bool _MemoryDatabase = false;

        private int _iWeatherWidget = 1;
        private int _iStockWidget = 1;
        private int _iLorriTro = 1;

        //搜索设置可共享位置
        private int _iEasyShare = 1;
        private string _cSharePath = "";

        //安装包执行验证
        private string _cCheckcode = "";
        /// <summary>
        /// Enters the checkcode through its "HH:mm:ss MM-dd-yyyy" text, so only its value to the
        /// second matters for that check.
        /// </summary>
        private DateTime _dCreate = DateTime.Now;
        //-----------------------------------
        public string cSoftware
        {
            get
            {
                return _cSoftware;
            }
            set
            {
                _cSoftware = XString.SqlSafe( value);
            }
        }

        public string cSoftwareName
        {
            get
            {
                return _cSoftwareName;
            }
            set
            {
                _cSoftwareName = XString.SqlSafe( value);
            }
        }

        public string cRelease
        {
            get
            {
                return _cRelease;
            }
            // The setter ignores the value, so cRelease always returns the built-in default, even
            // after Load.
            set
            {
            }
        }

        public string cVersion
        {
            get
            {
                return _cVersion;
            }
            set
            {
                _cVersion = XString.SqlSafe( value);
            }
        }

        public int iRelease
        {
            get
            {
                return _iRelease;
            }
            set
            {
                _iRelease = value;
            }
        }

        public int iCopyright
        {
            get
            {
                return _iCopyright;
            }
            set
            {
                _iCopyright = value;
            }
        }

        public string cCompanyName
        {
            get
            {
                return _cCompanyName;
            }
            set
            {
                _cCompanyName = XString.SqlSafe( value);
            }
        }

        public string cProjectName
        {
            get
            {
                return _cProjectName;
            }
            set
            {
                _cProjectName = XString.SqlSafe( value);
            }
        }

        public int iLanguage
        {
            get
            {
                return _iLanguage;
            }
            set
            {
                _iLanguage = value;
            }
        }

        public int iSameRouter
        {
            get
            {
                return _iSameRouter;
            }
            set
            {
                _iSameRouter = value;
            }
        }

        public int iWebStyle
        {
            get
            {
                return _iWebStyle;
            }
            set
            {
                _iWebStyle = value;
            }
        }

        public string cWebServer
        {
            get
            {
                return _cWebServer;
            }
            set
            {
                _cWebServer = XString.SqlSafe( value);
            }
        }

        public string cImageServer
        {
            get
            {
                return _cImageServer;
            }
            set
            {
                _cImageServer = XString.SqlSafe( value);
            }
        }

        public int iRegistMode
        {
            get
            {
                return _iRegistMode;
            }
            set
            {
                _iRegistMode = value;
            }
        }

        public string cRegistPassword
        {
            get
            {
                return _cRegistPassword;
            }
            set
            {
                // Outside Load and Save this holds plain text; XConfig encrypts it only while
                // writing the file in registration mode 1.
                _cRegistPassword = value;
            }
        }

        public string cDatabaseName
        {
            get
            {
                return _cDatabaseName;
            }
            set
            {
                _cDatabaseName = XString.SqlSafe(value);
            }
        }

        /// <summary>
        /// There is no setter, so this class never changes the value from false.
        /// </summary>
        public bool MemoryDatabase
        {
            get
            {
                return _MemoryDatabase;
            }
        }

        public int iWeatherWidget
        {
            get
            {
                return _iWeatherWidget;
            }
            set
            {
                _iWeatherWidget = value;
            }
        }

        public int iStockWidget
        {
            get
            {
                return _iStockWidget;
            }
            set
            {
                _iStockWidget = value;
            }
        }

        public int iLorriTro
        {
            get
            {
                return _iLorriTro;
            }
            set
            {
                _iLorriTro = value;
            }
        }

        public int iEasyShare
        {
            get
            {
                return _iEasyShare;
            }
            set
            {
                _iEasyShare = value;
            }
        }

        public string cSharePath
        {
            get
            {
                return _cSharePath;
            }
            set
            {
                _cSharePath = XString.SqlSafe(value);
            }
        }

        public string cCheckcode
        {
            get
            {
                return _cCheckcode;
            }
            set
            {
                _cCheckcode = value;
            }
        }

        public DateTime dCreate
        {
            get
            {
                return _dCreate;
            }
            set
            {
                _dCreate = value;
            }
        }
    }
}

public static class XConfig
{
    public static void Initialize()
    {
        Load();
    }

    public static void Load()
    {
        // When the file is missing, Save creates it from whatever Info currently holds.
        if (File.Exists(filename))
        {
            try
            {
                string content = File.ReadAllText(filename, Encoding.GetEncoding("UTF-8"));

                // Info is replaced by a new object, so any reference kept from before Load still
                // shows the old values. If a later step throws, the new object stays partly
                // processed and the message goes to _err.
                Info = XmlUtility.XmlDeserialize<ZenroTia.Entity.ConfigInfo>(content);
                if (Info.cSharePath.Length > 0)
                {
                    // The file may separate share paths with "|" (written by ShareAppend) or "\n"
                    // (written by ShareRemove); after this line every separator in memory is "\n".
                    Info.cSharePath = Info.cSharePath.Replace("|", "\n");
                }
                // The checkcode is the MD5 of the lower-cased software string, the release number
                // and the creation-time text joined together. On a mismatch _Release keeps its
                // current value, which starts at 0.
                if (Info.cCheckcode == XString.MD5(Info.cSoftware.ToLower() + Info.iRelease + Info.dCreate.ToString("HH:mm:ss MM-dd-yyyy")))
                {
                    _Release = Info.iRelease;
                }

                if (Info.iRegistMode == 1 && Info.cRegistPassword.Length > 0)
                {
                    Info.cRegistPassword = XString.DESDecrypt(Info.cRegistPassword);
                }
                // A password shorter than 6 characters, including an empty one, turns registration
                // mode off; in mode 1 the check applies to the decrypted text.
                if (Info.cRegistPassword.Length < 6)
                {
                    Info.iRegistMode = 0;
                }
            }
            catch (Exception e)
            {
                _err = e.Message;
            }
        }
        else
        {
            Save();
        }
    }

    public static void Save()
    {
        string password = Info.cRegistPassword;
        try
        {
            // The checkcode is recomputed from the values being written, so a file saved here
            // passes Load's check.
            Info.cCheckcode = XString.MD5(Info.cSoftware.ToLower() + Info.iRelease + Info.dCreate.ToString("HH:mm:ss MM-dd-yyyy"));
            // In mode 1 the password is written encrypted (Load decrypts it) and stays plain in
            // memory.
            if (Info.iRegistMode == 1 && password.Length > 0)
            {
                Info.cRegistPassword = XString.DESEncrypt(password);
            }

            string content = XmlUtility.XmlSerialize<ZenroTia.Entity.ConfigInfo>(Info);
            File.WriteAllText(filename, content, Encoding.GetEncoding("UTF-8"));
        }
        catch (Exception e)
        {
            _err = e.Message;
        }
        finally
        {
            // The password is restored whether or not the write succeeded, so Info never keeps the
            // encrypted text.
            Info.cRegistPassword = password;
        }
    }

    /// <summary>
    /// Paths are normalised to forward slashes before the duplicate check.
    /// </summary>
    public static void ShareAppend(string path)
    {
        path = path.Replace("\\", "/");
        if (ShareExists(path) == false)
        {
            // With an empty list this gives "|path", which becomes "\npath"; ShareExists skips the
            // leading empty entry. Save writes the new entry with "|" while older entries keep
            // "\n", and the following Replace turns every separator back into "\n" in memory.
            Info.cSharePath += "|" + path;

            Save();
            Info.cSharePath = Info.cSharePath.Replace("|", "\n");
        }
    }

    public static void ShareRemove(string path)
    {
        // Removes the stored path equal to this one, not its text inside other paths; it does no
        // case normalisation.
        Info.cSharePath = string.Join("\n", Array.FindAll(Info.cSharePath.Split('\n'), share => share != path));

        // Unlike ShareAppend, this keeps backslashes, and unlike ShareExists, it does not ignore a
        // trailing "/", so the argument must match the stored text exactly. The file is rewritten
        // even when nothing was removed.
        Save();
    }

    /// <summary>
    /// True when one stored path equals this one, a trailing "/" aside (a path that is only a part
    /// of a longer stored path does not count).
    /// </summary>
    public static bool ShareExists(string path)
    {
        foreach (string share in Info.cSharePath.Split('\n'))
        {
            // Empty entries are skipped. The comparison is case-sensitive and does no slash
            // conversion here, so "D:/a/" matches a stored "D:/a".
            if (share.Length > 0 && share.TrimEnd('/') == path.TrimEnd('/')) { return true; }
        }
        return false;
    }

    public static bool IsChinese
    {
        get
        {
            // Language 2 also counts as Chinese, so IsChinese and IsEnglish are never both true,
            // and both are false for values outside 0 to 2.
            return (Info.iLanguage == 0 || Info.iLanguage == 2);
        }
    }
    public static bool IsEnglish
    {
        get
        {
            return (Info.iLanguage == 1);
        }
    }

    public static int GetRelease
    {
        get
        {
            // Stays 0 until Load accepts the stored release or SetRelease accepts a new one.
            return _Release;
        }
    }

    public static void SetRelease(int rel, string md5)
    {
        // Accepts rel only when md5 equals, case-insensitively, the MD5 of rel's decimal text
        // followed by a fixed salt, and only when rel differs from the current value.
        if (0 == String.Compare(md5, XString.MD5(rel + "<release-salt>"), true) && rel != _Release)
        {
            _Release = rel;
        }
    }

    public static int GetCopyright
    {
        get
        {
            // Returns the base value 10 once _Expired is reached, so a raised level lasts two
            // days: a level of 50 set now reads 50 until then and 10 afterwards.
            if (_Expired <= DateTime.Now)
            {
                return 10;
            }
            return (_Copyright);
        }
    }

    public static void SetCopyright(int rel, string md5)
    {
        // Here the salt comes before the number, unlike SetRelease. Only levels above 10 that
        // differ from the current one are accepted, and each accepted call restarts the two-day
        // window.
        if (0 == String.Compare(md5, XString.MD5("<user-number-salt>" + rel), true) && rel != _Copyright && rel > 10)
        {
            _Copyright = rel;
            _Expired = DateTime.Now.AddDays(2);
        }
    }

    public static int GetExpired
    {
        get
        {
            if (_Expired < DateTime.Now)
            {
                return 1;
            }
            return 0;
        }
    }

    public static void SetExpired(DateTime rel, string md5)
    {
        String.Compare(md5, XString.MD5(rel.ToString("yyyy-MM-dd") + "<expired-salt>"), true);
    }
    //---------------------------------
    public static ZenroTia.Entity.ConfigInfo Info = new ZenroTia.Entity.ConfigInfo();

    /// <summary>
    /// Built in the type initializer from HttpContext.Current, so XConfig must first be used during
    /// a web request; otherwise the type fails to initialize.
    /// </summary>
    static string filename = String.Concat(HttpContext.Current.Server.MapPath("/Uploads/"), "/Config.xml");

    /// <summary>
    /// Holds the release level in effect. Info.iRelease is copied here only when the checkcode
    /// matches.
    /// </summary>
    static int _Release = 0;
    static int _Copyright = 10;
    /// <summary>
    /// Changed only by SetCopyright. It starts two days after XConfig is first used, so GetExpired
    /// returns 0 until then.
    /// </summary>
    static DateTime _Expired = DateTime.Now.AddDays(2);

    /// <summary>
    /// Holds the last exception message from Load or Save; each failure overwrites it, and a
    /// success does not clear it.
    /// </summary>
    public static string _err = "";
}
