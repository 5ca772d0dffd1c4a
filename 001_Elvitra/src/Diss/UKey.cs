/*
 * Reads license text from a native library and parses it into the shared UKey.Item. GetUkData gets
 * a buffer and its length from LicenseData, copies it into a managed string and frees the buffer
 * with DelString. Initialize splits that text into lines and fills Model, MaxUser and Period from
 * key=value lines, ignoring any other line.
 */
using System;
using System.Runtime.InteropServices;

namespace Elvitra.Diss
{ 
    public static class UKey
    {
        public static UKeyInfo Item = new UKeyInfo();

         [DllImport("asescrypt.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr LicenseData(String password,out int TextLen);
        [DllImportAttribute("asescrypt.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]  
        static extern void DelString(IntPtr p);

        static private string GetUkData()
        {
            int returnSize = 0;
            string sPassWord = "E8A7AD4F3E67A2EFFC4D2313F4C1A204";
            IntPtr pStr = LicenseData(sPassWord,out returnSize);
            string retValue;
            // The text is copied before DelString releases the native buffer; reading pStr after
            // that call would read freed memory.
            retValue = Marshal.PtrToStringUni(pStr,returnSize);
            DelString(pStr);
             return retValue;

        }
        static public void Initialize()
        {
            // MaxUser starts at 10 and keeps that value when no maxuser= line is present.
            Item.MaxUser = 10;
            string KeyData = UKey.GetUkData(); 
            string[] dataArray = KeyData.Split(new Char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);//按换行符将数据分割为字符串数组，StringSplitOptions.RemoveEmptyEntries表示移除空项
            foreach (string item in dataArray)//dataArray 是一个数组包含着多个关键字，foreach迭代此数组
            {
                // Lower-casing makes key names match in any case, e.g. "MaxUser= 20" becomes
                // "maxuser= 20", which int.Parse accepts; a value that isn't a number throws
                // FormatException and stops parsing.
                string _item = item.Replace("\r", "").Trim().ToLower();//1.掐掉"\r" 2.去掉字符串前后的空格
                if (_item.StartsWith("model="))//如果该项以String参数指定的字符串开头，则为 true；否则为 false。 
                {
                    Item.Model = int.Parse(_item.Replace("model=", "")); //如果Startwish为true 将model=删除转化为Int类型赋给Item。model
                }
                else if (_item.StartsWith("maxuser="))
                {
                    Item.MaxUser = int.Parse(_item.Replace("maxuser=", ""));
                }
                else if (_item.StartsWith("period="))
                {
                    // The time 23:59:59 is appended so the named day counts in full; the date is
                    // parsed in the current culture.
                    Item.Period = DateTime.Parse(_item.Replace("period=", "") + " 23:59:59");
                }
                else
                {

                }
            }

        }

    }
}
