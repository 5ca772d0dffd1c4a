/*
 * Static string helpers for hashing, two ciphers, and clean-up and width-cutting of display text.
 * The AES methods use Rijndael with a UTF-8 key and a fixed IV, return Base64 text and decode it
 * back. The DES methods write the cipher bytes as uppercase hex for URLs. The one-argument
 * overloads and DESEncrypt/DESDecrypt use keys read once from AppSettings. The width helpers
 * Trunc, StringLength, TruncTail and TruncWidth count a wide character as two columns.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace    Elvitra.Base
{
    public static class XString
    {

        #region MD5加密字符串, 要求 Using System.Security.Cryptography;
        /// <summary>
        /// The text is turned into bytes with Encoding.Default, the platform's default encoding, so
        /// the same text can hash differently where that differs; BitConverter gives "AB-CD-…",
        /// which becomes 32 lowercase hex characters.
        /// </summary>
        public static string MD5(string inputString)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            string v = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(inputString))).Replace("-", "");
            return v.ToLower();
        }
        #endregion

        #region AES 加密解密
     
        /// <summary>
        /// Both AES methods assign this 16-byte array as the IV, so encryption and decryption agree
        /// on it.
        /// </summary>
        private static byte[] _aes_key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        // The key of the one-argument overloads: the setting XString.AESKey, else the built-in one.
        private static string _aes_keystring = System.Configuration.ConfigurationManager.AppSettings["XString.AESKey"] ?? "SUPERAES12345678";

        /// <summary>
        /// Rijndael.Create runs with its defaults (128-bit block, CBC, PKCS7 padding); the key is
        /// the UTF-8 bytes of strKey and must be 16, 24 or 32 bytes long, e.g. 16 ASCII characters
        /// give AES-128.
        /// </summary>
        public static byte[] AESEncrypt(byte[] inputByteArray, string strKey)
        {
            try
            {
                SymmetricAlgorithm mCSP = Rijndael.Create();
                mCSP.Key = Encoding.UTF8.GetBytes(strKey);
                mCSP.IV = _aes_key;
                Byte[] textByte = null;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, mCSP.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(inputByteArray, 0, inputByteArray.Length);
                        cs.FlushFinalBlock();
                        // ToArray is read only after FlushFinalBlock has written the last padded
                        // block; read earlier, that block would be missing.
                        textByte = ms.ToArray();
                        cs.Close();
                        ms.Close();
                    }
                }
                return textByte;
            }
            catch
            {
                // A key of a size AES does not take: no plain text goes out as if it were encrypted.
                throw;
            }
        }

        public static string AESEncrypt(string plainText, string strKey)
        {
            // Empty text is returned as is, and null throws at .Length; otherwise the UTF-8 bytes
            // are encrypted and Base64-encoded.
            if (plainText.Length < 1) return plainText;

            return Convert.ToBase64String(AESEncrypt(Encoding.UTF8.GetBytes(plainText),strKey));
        }

        public static string AESEncrypt(string plainText)
        {
            if (plainText.Length < 1) return plainText;

            return Convert.ToBase64String(AESEncrypt(Encoding.UTF8.GetBytes(plainText), _aes_keystring));
        }

         /// <summary>
         /// On any failure, such as a wrong key or bad padding, the catch returns cipherText
         /// itself, so callers get the input bytes back instead of an exception.
         /// </summary>
         public static byte[] AESDecrypt(byte[] cipherText,  string strKey)
         {
              try
             {
                 SymmetricAlgorithm mCSP = Rijndael.Create();
                 mCSP.Key = Encoding.UTF8.GetBytes(strKey);
                 mCSP.IV = _aes_key;
                 Byte[] textByte = new Byte[cipherText.Length];
                 using (MemoryStream ms = new MemoryStream(cipherText))
                 {
                     using (CryptoStream cs = new CryptoStream(ms, mCSP.CreateDecryptor(), CryptoStreamMode.Read))
                     {
                         // Read gives the plain length; the buffer's padding tail is cut off.
                         Array.Resize(ref textByte, cs.Read(textByte, 0, textByte.Length));
                         cs.Close();
                         ms.Close();
                     }
                 }
                 return textByte;
            }
            catch
            {
                return cipherText;
            }
        }

         public static string AESDecrypt(string plainText, string strKey)
         {
             // Text shorter than 4 characters, the shortest Base64 group, is returned unchanged;
             // non-Base64 text throws FormatException here, a failed decrypt yields the cipher
             // bytes read as UTF-8, and NUL characters are removed.
             if (plainText.Length < 4) return plainText;

             return Encoding.UTF8.GetString(AESDecrypt(Convert.FromBase64String(plainText), strKey)).Replace("\0","");
         }

         public static string AESDecrypt(string plainText)
         {
             if (plainText.Length < 4) return plainText;

             return Encoding.UTF8.GetString(AESDecrypt(Convert.FromBase64String(plainText), _aes_keystring)).Replace("\0", "");
         }

       #endregion

 

        #region 4EDES加密解密
        /// <summary>
        /// 利用DES加密Url参数并把结果转化为16进制的字符串
        /// </summary>
        /// <param name="pToEncrypt">待加密的字符串</param>
        /// <param name="sKey">密钥</param>
        /// <returns>返回16进制的字符串</returns>
        public static string UrlEncrypt(string pToEncrypt, string sKey)
        {
            // DES needs an 8-byte key; the ASCII bytes of sKey serve as both key and IV, so sKey
            // must be 8 ASCII characters or setting Key throws; with padding, 8 input bytes become
            // 16 cipher bytes and 32 hex characters.
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();
        }

        /// <summary>
        /// 利用DES解密Url传过来的参数
        /// </summary>
        /// <param name="pToDecrypt">16进制的字符串</param>
        /// <param name="sKey">密钥</param>
        /// <returns>解密后的字符串</returns>
        public static string UrlDecrypt(string pToDecrypt, string sKey)
        {           
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Each pair of hex digits becomes one byte, e.g. "3F" gives 63; an odd last digit is
            // dropped by the integer division, and a pair that isn't hex throws FormatException.
            byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }
            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock checks and removes the padding, so a wrong key or altered text can
            // throw CryptographicException here, uncaught; the bytes are decoded with
            // Encoding.Default, matching UrlEncrypt.
            cs.FlushFinalBlock();
            return System.Text.Encoding.Default.GetString(ms.ToArray());

        }

        // The key of the URL cipher: the setting XString.UrlKey, else the built-in one (Config.xml keeps the
        // registration password in this cipher).
        private static string _QueryStringKey = System.Configuration.ConfigurationManager.AppSettings["XString.UrlKey"] ?? "grandprz";
        public static string UrlEncrypt(string QueryString)
        {
            return XString.UrlEncrypt(QueryString, _QueryStringKey);
        }
        public static string UrlDecrypt(string QueryString)
        {
            return XString.UrlDecrypt(QueryString, _QueryStringKey);
        }
        #endregion

        #region 数据安全转换
        /// <summary>
        /// SafeString and SqlSafe do the same: "" + v turns null into "", then each apostrophe
        /// becomes &amp;#39;, e.g. it's gives it&amp;#39;s.
        /// </summary>
        public  static string SafeString(string v)
        {
            string val = "" + v;
            if (val.Length > 0)
            {
                val = val.Replace("'", "&#39;");
            }
            return val;
        }
        public static string SqlSafe(string v)
        {
            string val = "" + v;
            if (val.Length > 0)
            {
                val = val.Replace("'", "&#39;");
            }
            return val;
        }
        /// <summary>
        /// Only &lt; and &gt; are escaped; &amp; and quotes are left, and null throws.
        /// </summary>
        public static string UnHtml(string v)
        {
            string val = v;
            val = val.Replace("<", "&lt;");
            val = val.Replace(">", "&gt;");
            return val;
        }
        /// <summary>
        /// The ASCII bytes are used, where each non-ASCII character becomes 63 ('?'): those count
        /// 2, others 1; control characters below 32 count but are not kept, and the character that
        /// passes len is still kept, e.g. "ab中文" with len 3 gives a=1, b=2, 中=4 → "ab中". A len of 0
        /// or less returns the input.
        /// </summary>
        public static string Trunc(string inputData, int len)
        {
            if (!(len > 0)) return inputData;

            ASCIIEncoding ascii = new ASCIIEncoding();//去除换行符并且截取指定长度
            int tempLen = 0;//当前截取长度
            string tempString = "";
            byte[] s = ascii.GetBytes(inputData);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == 63)//中文就会转化为ASCII码为63的？,是中文加2，否则加1
                    tempLen += 2;
                else
                    tempLen += 1;
                if (s[i] > 31) tempString += inputData.Substring(i, 1);
               
                if (tempLen > len)
                {
                    break;
                }
            }
            return tempString;
        }
        /// <summary>
        /// Entities are decoded to &lt; and &gt; before StripHTML runs, so escaped tags are removed
        /// as well; then spaces, full-width spaces and '=' are dropped.
        /// </summary>
        public static string Subtract(string inputString)
        {
            string val = inputString;
            val = val.Replace("\r\n", "");
            val = val.Replace("&lt;", "<");
            val = val.Replace("&gt;", ">");
            val = StripHTML(val);
            val = val.Replace(" ", "");
            val = val.Replace("　", "");
            val = val.Replace("=", "");
            return val;
        }
        public static string StripHTML(string strHtml)
        {
            // The lazy patterns remove each <…> and […] within a line (. does not match a
            // newline), then stray brackets and &nbsp;, e.g. "<b>hi</b>[EM]1[/EM]" gives "hi1".
            Regex objRegExp = new Regex("<.+?>", RegexOptions.IgnoreCase);
            Regex objRegExp2 = new Regex(@"\[.+?\]", RegexOptions.IgnoreCase);
            string strOutput;
            strOutput = objRegExp.Replace(strHtml, "");
            strOutput = objRegExp2.Replace(strOutput, "");
            strOutput = strOutput.Replace("<", "");
            strOutput = strOutput.Replace(">", "");
            strOutput = strOutput.Replace("&nbsp;", "");

            return strOutput;
        }
        public static string PureText(string inputString)
        {
            // Keeps ASCII letters, digits, parentheses, @, CJK characters U+4E00–U+9FA5 and the
            // range U+FE30–U+FFA0; every other character is removed.
            Regex objRegExp = new Regex(@"[^a-zA-Z0-9()\u4e00-\u9fa5\ufe30-\uffa0@]", RegexOptions.IgnoreCase);
            string strOutput = objRegExp.Replace(inputString, "");
            return strOutput;
        }
        public static string PureChinese(string inputString) //2010-07-30
        {
            Regex objRegExp = new Regex(@"[^\u4e00-\u9fa5@]", RegexOptions.IgnoreCase);
            string strOutput = objRegExp.Replace(inputString, "");
            return strOutput;
        }

        public static string PureNickname(string nick)
        {
            // The anchored pattern matches only a whole nick of exactly <font class=f2>, one word
            // character or '-', then </font>; such a nick becomes "", any other is returned
            // unchanged.
            Regex objRegExp = new Regex(@"^<font class=f2>[\w-]</font>$", RegexOptions.IgnoreCase);
            return objRegExp.Replace(nick,"");
        }
        public static string PureNumber(string v)
        {
            // Keeps digits and @ only.
            string strOutput = Regex.Replace(v, @"[^\d@]", "");
            return strOutput;
        }



        public static bool IsTwoBytesChar(string str)
        {

            // True when the whole string encodes to exactly 2 GB18030 bytes: one Chinese character
            // gives true, one ASCII character false, and two ASCII characters also true.
            Encoding ed = Encoding.GetEncoding("GB18030");
            return ed.GetByteCount(str) == 2;
        }

        public static int ASCII(string chr)
        {
            Encoding ed = Encoding.GetEncoding("GB18030");
            byte[] buffer = ed.GetBytes(chr);
            if (IsTwoBytesChar(chr))
            {
                // A two-byte code gives a negative number, e.g. bytes 0xD6 0xD0 give
                // 214*256+208-65536 = -10544; otherwise the first byte is returned, and an empty
                // string throws at buffer[0].
                return buffer[0] * 256 + buffer[1] - 65536;
            }
            else
            {
                return buffer[0];
            }
        }

        #endregion

        #region 截断、表情与口令
        /// <summary>
        /// Drops the trailing comma of a list built as "a,b," or "X=1,Y=2,".
        /// </summary>
        public static string UnTail(string v)
        {
            // Only one trailing comma is removed, so "a,," becomes "a,".
            if (v.EndsWith(","))
            {
                return v.Substring(0, v.Length - 1);
            }
            return v;
        }

        /// <summary>
        /// Width in bytes as Trunc counts it: a non-ASCII (Chinese) character counts 2.
        /// </summary>
        public static int StringLength(string v)
        {
            int len = 0;
            foreach (char c in v)
            {
                // Each UTF-16 char above 127 counts 2; a literal '?' counts 1 here but 2 in Trunc.
                len += c > 127 ? 2 : 1;
            }
            return len;
        }

        /// <summary>
        /// A text wider than len is cut by Trunc and gets "..." at its end.
        /// </summary>
        public static string TruncTail(string v, int len)
        {
            if (StringLength(v) <= len)
            {
                return v;
            }
            // Trunc keeps the character that passes len, so the result plus "..." can be wider
            // than len.
            return Trunc(v, len) + "...";
        }

        /// <summary>
        /// TruncTail to len; with line above 0, a run wider than line without a space gets a
        /// "&lt;br&gt;" so that it wraps in a narrow box.
        /// </summary>
        public static string TruncWidth(string v, int len, int line)
        {
            string s = TruncTail(v, len);
            if (line <= 0)
            {
                return s;
            }
            StringBuilder sb = new StringBuilder();
            int w = 0;
            foreach (char c in s)
            {
                w = c == ' ' ? 0 : w + (c > 127 ? 2 : 1);
                if (w > line)
                {
                    sb.Append("<br>");
                    w = c > 127 ? 2 : 1;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The emotion code [EM]n[/EM] (n as listed by /Utility/Emotion.aspx) becomes its image.
        /// </summary>
        public static string Emotion2Html(string v)
        {
            // Only one or two digits match, e.g. [EM]12[/EM] becomes <img
            // src="/Images/Emotion/12.gif">, while [EM]123[/EM] is left as text.
            return Regex.Replace(v, @"\[EM\](\d{1,2})\[/EM\]", "<img src=\"/Images/Emotion/$1.gif\">");
        }

        /// <summary>
        /// Keeps the Chinese characters; every other character becomes a space between words.
        /// </summary>
        public static string PureChinese2(string inputString)
        {
            // Each non-Chinese character becomes its own space, so a run of them leaves several
            // spaces.
            return Regex.Replace(inputString, @"[^\u4e00-\u9fa5]", " ");
        }

        public static string DESEncrypt(string v)
        {
            // Same as UrlEncrypt with the configured URL key, so the result is uppercase hex.
            return UrlEncrypt(v);
        }

        public static string DESDecrypt(string v)
        {
            return UrlDecrypt(v);
        }
        #endregion

    }
}
