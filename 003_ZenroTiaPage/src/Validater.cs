using System;
using System.Collections.Generic;
using System.Web;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public enum ValidateStyle
    {
        Empty,          // may be left empty
        JustBetween     // length must lie between min and max
    }

    public sealed class ValidateInfo
    {
        public ValidateInfo(string name, string title, string tips, int style, int min, int max)
        {
            cName = name;
            cTitle = title;
            cTips = tips;
            iStyle = style;
            iMin = min;
            iMax = max;
        }
        public string cName = "";
        public string cTitle = "";
        public string cTips = "";
        public int iStyle = 0;
        public int iMin = 0;
        public int iMax = 0;
        public string cValue = "";
        public string cEcho = "";
    }

    /// <summary>
    /// The form checks of one request: Clear, Append the fields, then Execute them one by one;
    /// Name, Title, Length, Value and Echo answer for the field executed last. A field that fails
    /// keeps no value.
    /// </summary>
    public static class Validater
    {
        static List<ValidateInfo> Items { get { return (List<ValidateInfo>)HttpContext.Current.Items["Validater"]; } }
        static ValidateInfo Last { get { return (ValidateInfo)HttpContext.Current.Items["Validater.Last"]; } }

        public static void Clear()
        {
            HttpContext.Current.Items["Validater"] = new List<ValidateInfo>();
        }
        public static void Append(ValidateInfo info)
        {
            Items.Add(info);
        }
        /// <summary>
        /// Reads the field from the request and checks its length; an empty field shows its tips.
        /// </summary>
        public static bool Execute(string name)
        {
            ValidateInfo v = Items.Find(x => x.cName == name);
            HttpContext.Current.Items["Validater.Last"] = v;
            string s = HttpContext.Current.Request[name] ?? "";
            v.cValue = "";
            v.cEcho = "";
            if (s.Length == 0)
            {
                v.cEcho = v.cTips;
                return v.iStyle == (int)ValidateStyle.Empty;
            }
            if (s.Length < v.iMin)
            {
                v.cEcho = (XConfig.IsEnglish ? "Too short! " : "太短了！") + v.cTips;
                return false;
            }
            if (s.Length > v.iMax)
            {
                v.cEcho = (XConfig.IsEnglish ? "Too long! " : "太长了！") + v.cTips;
                return false;
            }
            v.cValue = s;
            return true;
        }
        public static string Value() { return Last.cValue; }
        public static string Value(string name) { return Items.Find(x => x.cName == name).cValue; }
        public static string Name() { return Last.cName; }
        public static string Title() { return Last.cTitle; }
        public static int Length() { return Last.iMax; }
        public static string Echo() { return Last.cEcho; }
        public static void Echo(string text) { Last.cEcho = text; }
    }
}
