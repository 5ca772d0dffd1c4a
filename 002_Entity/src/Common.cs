/*
 * Static helpers used by the entity classes and pages: a table mapping file extensions to a
 * numbered category, path helpers that pull a lowercase extension or file name from an upload
 * path, HTML fragments for blog boxes, error pages and number pickers, date formats and a relative
 * date, a per-run checksum, and word filters for login names and content. Initialize must run once
 * before FileStyle, or every extension reads as category 0. The entity classes write dates with F1
 * and build each row's content key from the same date with F16.
 */
using System;
using System.Text;
using System.Collections;

/// <summary>
/// Common 的摘要说明
/// </summary>
public static class Common
{
    #region 初始化
    /// <summary>
    /// Maps a lowercase extension to its category: 1 image, 2 office, 3 audio, 4 video. Only
    /// Initialize fills it.
    /// </summary>
    private static Hashtable hash = new Hashtable();

    private static string ImageExtention  = "jpg.jpeg.gif.png.bmp.tif.tiff";
    /// <summary>
    /// The trailing dot leaves an empty piece after Split, which RemoveEmptyEntries drops.
    /// </summary>
    private static string OfficeExtention = "doc.docx.docm.xls.xlsx.xlsm.ppt.pptx.pptm.rtf.pdf.txt.eml.";
    private static string AudioExtention  = "wav.mp3.ra.wma.mid";
    private static string VideoExtention  = "avi.mpeg.mp4.mpg.mov.rm.rmvb.swf.flv";

    public static void Initialize()
    {
        // Each list is split on '.', so "jpg.jpeg" gives "jpg" and "jpeg". Hashtable.Add throws if
        // an extension appears in two lists or if Initialize runs a second time.
        foreach (string e in ImageExtention.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
        {
            hash.Add(e, 1);
        }

        foreach (string e in OfficeExtention.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
        {
            hash.Add(e, 2);
        }

        foreach (string e in AudioExtention.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
        {
            hash.Add(e, 3);
        }

        foreach (string e in VideoExtention.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
        {
            hash.Add(e, 4);
        }
    }
    #endregion

    #region 取得上传文件类型
    public static string GetExtention(string filename)
    {
        // "C:\Dir\A.JPG" becomes "c:/dir/a.jpg". Lowercasing here lets the result match the
        // lowercase keys in hash.
        filename = filename.Replace("\\", "/").Replace("//", "/").ToLower().Trim();

        int s = filename.LastIndexOf("/");

        int e = filename.LastIndexOf(".");

        // A name with no dot has no extension.
        if (e < 0)
        {
            return "";
        }

        // A dot before the last slash belongs to a folder: in "a.b/file", e is 1 and s is 3, so
        // the result is "".
        if (s >= 0 && e < s)
        {
            return "";
        }

        // "photo.tar.gz" gives "gz". A name ending in "." gives "".
        return filename.Substring(e + 1);
    }
    #endregion

    #region 取得文件名
    /// <summary>
    /// Normalises the path as GetExtention does, so the name comes back lowercased. A path ending
    /// in "/" gives "".
    /// </summary>
    public static string GetFilename(string filename)
    {
        filename = filename.Replace("\\", "/").Replace("//", "/").ToLower().Trim();

        int p = filename.LastIndexOf("/");

        if (p >= 0)
        {
            return filename.Substring(p + 1);
        }
        else
        {
            return filename;
        }
    }
    #endregion

    #region 取得文件类别
    public static int FileStyle(string file_ext)
    {
        // The key is lowercased here, so "JPG" finds category 1. Unknown extensions give 0, and so
        // does every extension if Initialize has not run. A null file_ext throws.
        if (hash[file_ext.ToLower()] == null)
        {
            return 0;
        }

        return (int)hash[file_ext.ToLower()];
    }
    #endregion

    #region X星
    public static string Stars(string v)
    {
        // Only the five-, three- and one-star words are replaced. Any other rating passes through
        // unchanged.
        return v.Replace("五星", "★★★★★").Replace("三星", "★★★").Replace("一星", "★");
    }
    #endregion

    #region 个人空间
    /// <summary>
    /// Wraps v in a 698x486 box with a background image. The inner div is padded 112px from the
    /// left and 40px from the top over that image.
    /// </summary>
    public static string SpaceBlog(string v)
    {
        StringBuilder html = new StringBuilder();

        html.AppendLine(@"<div id=""blog_ct0"" class=""blog_sz"" style=""width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;"">");

        html.AppendLine(@"<div style=""height:260px;padding-left:112px;padding-top:40px;line-height:22px;"">");

        html.AppendLine(v);

        html.AppendLine("</div>");

        html.AppendLine("</div>");

        return html.ToString();
    }
    #endregion

    #region 个人空间
    /// <summary>
    /// The same box with no image and no fixed height. The clear:both div keeps 40px of space below
    /// the text.
    /// </summary>
    public static string SpaceBlog_NoImage(string v)
    {
        StringBuilder html = new StringBuilder();

        html.AppendLine(@"<div id=""blog_ct0"" class=""blog_sz"" style=""width:698px;padding:0px;"">");

        html.AppendLine(@"<div style=""width:506px;padding-left:30px;padding-top:40px;line-height:22px;"">");

        html.AppendLine(v);

        html.AppendLine("</div>");

        html.AppendLine(@"<div style=""clear:both;height:40px;""></div>");
        
        html.AppendLine("</div>");

        return html.ToString();
    }
    #endregion

    #region 校验码
    // A random key of this run of the site: the checksums that guard links, forms and uploads are
    // made from their text and this key, so no one outside the site can make them.
    private static readonly string SignKey = Guid.NewGuid().ToString("N");

    public static string Sign(string v)
    {
        // The same v gives the same checksum only while the site keeps running. After a restart
        // SignKey is new, so checksums issued earlier no longer match.
        return XString.MD5(v + "!" + SignKey);
    }
    #endregion

    #region 页面文字
    // A stored text (SqlSafe keeps ' as &#39;) written into a page or an attribute: it shows as
    // the member typed it, and its markup shows as text.
    public static string Html(string v)
    {
        // Decoding first keeps a stored entity such as &#39; from being encoded a second time into
        // the literal text "&amp;#39;".
        return System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.HtmlDecode(v));
    }
    #endregion

    #region 错误报告
    public static string Error(string err)
    {
        StringBuilder html = new StringBuilder();

        html.AppendLine("<center>");

        // A click anywhere on the box sends the browser to the site root.
        html.AppendLine(@"<div style=""width:910px;height:440px;padding:20px;font-size:16px;background-image:url(/images/help/error.jpg);cursor:pointer;"" onclick=""window.location='/';"">");

        // The padding places err 403px from the left and 253px from the top of the 910x440 box.
        html.AppendLine(@"<div style=""float:left;padding-left:403px;padding-top:253px;text-align:left;color:#EE0000;"">");
        html.AppendLine(err);
        html.AppendLine("</div>");
        html.AppendLine("</div>");

        html.AppendLine("</center>");

        return html.ToString();
    }
    #endregion

    #region 所有日期格式
    /// <summary>
    /// Full timestamp used when dates are written into SQL. Its seconds carry over to F16, which
    /// rebuilds content keys from the stored date.
    /// </summary>
    public static string F1
    {
        get { return "yyyy-MM-dd HH:mm:ss"; }
    }

    public static string F2
    {
        get { return "yyyy-MM-dd HH:mm"; }
    }

    public static string F3
    {
        get { return "MM-dd HH:mm"; }
    }
    
    public static string F4
    {
        get { return "yyyy-MM-dd"; }
    }

    /// <summary>
    /// Produces hour, day, second and minute digits, in that order.
    /// </summary>
    public static string F8
    {
        get { return "HHddssmm"; }
    }

    public static string F16
    {
        // S and W are not format letters, so they are copied as they stand: the output is "SW"
        // followed by 14 digits, year to second. The entity classes use it as each row's content
        // key, so changing it changes the key for every row already stored.
        get { return "SWyyyyMMddHHmmss"; }
    }
    #endregion

    #region HMS
    /// <summary>
    /// Builds a select of the integers s to e with d selected, plus a hidden input named
    /// controlName that holds d. The select's onchange copies each choice into the hidden input, so
    /// the form posts the value under controlName and the select's own value under "slt_" +
    /// controlName. If s &gt; e the select is empty. If d lies outside s to e, no option is
    /// selected but the hidden field still holds d.
    /// </summary>
    public static string HMS(string controlName, int s, int e, int d)
    {
        StringBuilder ctl = new StringBuilder();

        ctl.AppendLine("<select id=\"slt_" + controlName + "\" name=\"slt_" + controlName + "\" style=\"border:solid 1px #EEEEEE;\" " + "onchange=\"document.getElementById('" + controlName + "').value=this.options[this.selectedIndex].value;\">");

        for (int i = s; i <= e; i++)
        {
            if (i == d)
            {
                ctl.AppendLine("<option value=\"" + i + "\" selected>" + i + "</option>");
            }
            else
            {
                ctl.AppendLine("<option value=\"" + i + "\">" + i + "</option>");
            }
        }
        ctl.AppendLine("</select>");

        ctl.AppendLine("<input type=\"hidden\" id=\"" + controlName + "\" name=\"" + controlName + "\" value=\"" + d + "\">");

        return ctl.ToString();
    }

    /// <summary>
    /// The same select with no hidden input. Each change calls TimeAction(this), which the page has
    /// to define.
    /// </summary>
    public static string HMS2(string controlName, int s, int e, int d)
    {
        StringBuilder ctl = new StringBuilder();

        ctl.AppendLine("<select id=\"slt_" + controlName + "\" name=\"slt_" + controlName + "\" style=\"border:solid 1px #EEEEEE;\" " + "onchange=\"TimeAction(this)\">");

        for (int i = s; i <= e; i++)
        {
            if (i == d)
            {
                ctl.AppendLine("<option value=\"" + i + "\" selected>" + i + "</option>");
            }
            else
            {
                ctl.AppendLine("<option value=\"" + i + "\">" + i + "</option>");
            }
        }
        ctl.AppendLine("</select>");

        return ctl.ToString();
    }
    #endregion

    #region 时间格式化
    public static string DateFormating(DateTime d)
    {
        DateTime now  = DateTime.Now;

        // Midnight at the start of today, found by formatting the current time with a zero time
        // and parsing it back.
        DateTime myDate = DateTime.Parse(now.ToString("yyyy-MM-dd 00:00:00"));

        // Today is the range from this midnight up to, but not including, the next midnight.
        if (d >= myDate && d < myDate.AddDays(1))
        {
            return "今天 " + d.ToString("HH:mm");
        }

        // Both bounds are strict, so a time of exactly midnight yesterday falls through to the
        // "MM-dd HH:mm" form. Times later than today also use that form.
        if (d < myDate && d > myDate.AddDays(-1))
        {
            return "昨天 " + d.ToString("HH:mm");
        }

        return d.ToString("MM-dd HH:mm");
    }
    #endregion

    #region BadLoginname
    /// <summary>
    /// Returns true when login contains a comma or any listed word. A comma cannot be an entry in a
    /// list that is split on commas, so it is checked on its own first.
    /// </summary>
    public static bool BadLoginname(string login)
    {
        if (login.Contains(","))
        {
            return true;
        }

        string words = "习近平,江泽民,胡锦涛,温家宝,毛泽东,周恩来,朱德,&,?,/,\\,*,#,@,>,<,=,+,|, ,\u3000,法轮,他妈,混蛋,鸡巴,操你,大法,性交,阴道,阳具,性生活,性福,李宏志,你妈,sex,fuck";

        foreach (string word in words.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // This is a substring match, so a longer name that merely contains an entry, such as
            // "Sexton" containing "sex", is rejected as well.
            if (login.ToLower().Contains(word))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region BadContent
    /// <summary>
    /// Uses a shorter list with the same lowercase substring match as BadLoginname. A null content
    /// throws.
    /// </summary>
    public static bool BadContent(string content)
    {
        string words = "法轮,他妈,混蛋,鸡巴,操你,大法,性交,阴道,阳具,性生活,性福,李宏志,你妈,fuck";

        foreach (string word in words.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (content.ToLower().Contains(word))
            {
                return true;
            }
        }

        return false;
    }
    #endregion
}
