/*
 * Builds HTML fragments that show an attachment as a clickable box: images as thumbnails, audio
 * and video as play or download boxes, and other files as an icon from one sprite sheet next to
 * the HTML-encoded name. Each fragment is assembled with a StringBuilder, and URLs and names go
 * through Attr or JsArg before they are placed in attributes or inline script. OfficeFrame,
 * OfficeFrame_Pre and Find read the sprite row for a file type from iconOffsets, which Initialize
 * fills, so Initialize must run once before any of those three is called. The _Pre variants render
 * the same boxes, but their clicks only show an alert.
 */
using System;
using System.Text;
using System.Collections;
using System.Web;

/// <summary>
/// 用于显示所有附件类型的ICON
/// </summary>
public static class FileIcons
{
    /// <summary>
    /// Maps a lower-case extension to a vertical sprite offset. Keys are case-sensitive, so a
    /// lookup with "DOC" misses and falls back to "sys". Until Initialize runs, every lookup
    /// returns null, and the (int) unboxing in the frame methods then throws.
    /// </summary>
    private static Hashtable iconOffsets = new Hashtable();

    /// <summary>
    /// Encodes text for use inside a double-quoted HTML attribute value such as src or title.
    /// </summary>
    private static string Attr(string s)
    {
        return HttpUtility.HtmlAttributeEncode(s);
    }

    /// <summary>
    /// Escapes for JavaScript first and then encodes for the attribute, because the result sits in
    /// a single-quoted script string inside a double-quoted onclick attribute. The browser undoes
    /// the attribute encoding before the script parser reads the JavaScript escapes.
    /// </summary>
    private static string JsArg(string s)
    {
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(s));
    }

    public static string ImageFrame(string url)
    {
        StringBuilder h = new StringBuilder();
        if (url.ToLower().StartsWith("http://"))
        {
            h.Append("<div id=\"one_image\" class=\"image_http\" onclick=\"ImageShow2(this,'" + JsArg(url) + "');\">");
            h.Append("<img src=\"" + Attr(url) + "\" width=\"90\" onerror=\"ShowErrorImage(this);\" onload=\"imageAutoThumbs(this)\">");
            h.Append("</div>");
        }
        else
        {
            // Inserts "_thumbs" before the last dot, so "/Uploads/a.b.jpg" becomes
            // "/Uploads/a.b_thumbs.jpg". BlogWriter.Clear deletes thumbnails named the same way.
            string url2 = url.Substring(0, url.LastIndexOf(".")) + "_thumbs" + url.Substring(url.LastIndexOf("."));

            h.Append("<div id=\"one_image\" class=\"image_local\" onclick=\"ImageShow2(this,'" + JsArg(url2) + "');\">");
            h.Append("<img src=\"" + Attr(url2) + "\">");
            h.Append("</div>");
        }
        return h.ToString();
    }

    /// <summary>
    /// Produces the same markup as ImageFrame, but a click only alerts the URL and the remote image
    /// has no onerror handler.
    /// </summary>
    public static string ImageFrame_Pre(string url)
    {
        StringBuilder h = new StringBuilder();
        if (url.ToLower().StartsWith("http://"))
        {
            h.Append("<div id=\"one_image\" class=\"image_http\" onclick=\"alert('" + JsArg(url) + "');\">");
            h.Append("<img src=\"" + Attr(url) + "\" width=\"90\" onload=\"imageAutoThumbs(this)\">");
            h.Append("</div>");
        }
        else
        {
            string url2 = url.Substring(0, url.LastIndexOf(".")) + "_thumbs" + url.Substring(url.LastIndexOf("."));

            h.Append("<div id=\"one_image\" class=\"image_local\" onclick=\"alert('" + JsArg(url2) + "');\">");
            h.Append("<img src=\"" + Attr(url2) + "\">");
            h.Append("</div>");
        }
        return h.ToString();
    }

    public static string AudioFrame(string url)
    {
        StringBuilder h = new StringBuilder();
        // Lower-casing the whole URL makes the .mp3 test case-insensitive, and every URL written
        // into the markup is the lower-cased one.
        url = url.ToLower();
        bool mp3 = (url.EndsWith(".mp3"));
        if (!mp3)
        {
            if (url.StartsWith("http://"))
            {
                h.Append("<div class=\"http_container\" onclick=\"window.open('" + JsArg(url) + "')\">");
            }
            else
            {
                // Local files open through FileShow.aspx; the path is prefixed with Me.HostPath
                // and passed through XString.UrlEncrypt before it goes into the query string.
                h.Append("<div class=\"http_container\" onclick=\"window.open('/Utility/FileShow.aspx?file=" + XString.UrlEncrypt(Me.HostPath + url) + "')\">");
            }

            h.Append("<div style=\"padding-left:10px;\">");
            // Non-mp3 files use the -118px sprite column and mp3 files use the -18px column of the
            // same -815px row.
            h.Append("<div class=\"file_icon\" style=\"background-position:-118px -815px;\"></div>");
            h.Append("</div>");
            h.Append("download...");
            h.Append("</div>");
        }
        else
        {
            h.Append("<div class=\"http_container\" onclick=\"AudioShow(this,'" + JsArg(url) + "')\">");
            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-18px -815px;\"></div>");
            h.Append("</div>");
            h.Append("play...");
            h.Append("</div>");
        }
        return h.ToString();
    }

    /// <summary>
    /// Works like AudioFrame with .swf in place of .mp3 and sprite row -715px. A .swf file gets a
    /// VideoShow play box, and any other file gets a download box.
    /// </summary>
    public static string VideoFrame(string url)
    {
        StringBuilder h = new StringBuilder();
        url = url.ToLower();
        bool flash = (url.ToLower().EndsWith(".swf"));
        if (!flash)
        {
            if (url.StartsWith("http://"))
            {
                h.Append("<div class=\"http_container\" onclick=\"window.open('" + JsArg(url) + "')\">");
            }
            else
            {
                h.Append("<div class=\"http_container\" onclick=\"window.open('/Utility/FileShow.aspx?file=" + XString.UrlEncrypt(Me.HostPath + url) + "')\">");
            }

            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-118px -715px;\"></div>");
            h.Append("</div>");
            h.Append("download...");
            h.Append("</div>");
        }
        else
        {
            h.Append("<div class=\"http_container\" onclick=\"VideoShow(this,'" + JsArg(url) + "')\">");
            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-18px -715px;\"></div>");
            h.Append("</div>");
            h.Append("play...");
            h.Append("</div>");
        }
        return h.ToString();
    }

    public static string OfficeFrame(int id, string fext, string fsource)
    {
        // The fext argument is looked up exactly as given, without lower-casing. An extension not
        // in the table is replaced by "sys", which gives it the 900 row.
        if (null == iconOffsets[fext])
        {
            fext = "sys";
        }

        // Adds 15 to the table value: "docx" gives 200+15=215, "zip" 115, "txt" 15 and "sys" 915.
        int icx = (int)iconOffsets[fext] + 15;

        StringBuilder h = new StringBuilder();

        // Values 215 to 515 (the doc, xls, ppt and pdf groups) and txt open in FileShow with the
        // id. Every other value, including html at 615, archives at 115, media at 715 and unknown
        // at 915, downloads through FileDownload.aspx.
        if ((icx >= 200 && icx <= 600) || fext == "txt")
        {
            h.Append("<div class=\"file_container\" onclick=\"FileShow(this," + id + ")\" title=\"" + Attr(fsource) + "\">");
            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-18px -" + icx + "px;\"></div>");
            h.Append("</div>");
            h.Append("" + HttpUtility.HtmlEncode(fsource) + "");
            h.Append("</div>");
        }
        else
        {
            h.Append("<div class=\"file_container\" onclick=\"window.open('/Utility/FileDownload.aspx?id=" + id + "');\" title=\"" + Attr(fsource) + "\">");
            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-18px -" + icx + "px;\"></div>");
            h.Append("</div>");
            h.Append("" + HttpUtility.HtmlEncode(fsource) + "");
            h.Append("</div>");
        }
        return h.ToString();
    }

    /// <summary>
    /// Picks the same icon as OfficeFrame, but in both branches a click only alerts the file name.
    /// </summary>
    public static string OfficeFrame_Pre(int id, string fext, string fsource)
    {
        if (null == iconOffsets[fext])
        {
            fext = "sys";
        }

        int icx = (int)iconOffsets[fext] + 15;

        StringBuilder h = new StringBuilder();

        if ((icx >= 200 && icx <= 600) || fext == "txt")
        {
            h.Append("<div class=\"file_container\" onclick=\"alert('" + JsArg(fsource) + "');\" title=\"" + Attr(fsource) + "\">");
            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-18px -" + icx + "px;\"></div>");
            h.Append("</div>");
            h.Append("" + HttpUtility.HtmlEncode(fsource) + "");
            h.Append("</div>");
        }
        else
        {
            h.Append("<div class=\"file_container\" onclick=\"alert('" + JsArg(fsource) + "');\" title=\"" + Attr(fsource) + "\">");
            h.Append("<div style=\"padding-left:10px;\">");
            h.Append("<div class=\"file_icon\" style=\"background-position:-18px -" + icx + "px;\"></div>");
            h.Append("</div>");
            h.Append("" + HttpUtility.HtmlEncode(fsource) + "");
            h.Append("</div>");
        }
        return h.ToString();
    }

    public static string Find(int id, string fname, string fsource)
    {
        string fext = "sys";
        // The fdot > 0 test leaves "sys" for a name with no dot and for one whose only dot is the
        // first character, such as ".hidden". "Report.DOCX" gives "docx" and icon offset 215.
        int fdot = fname.LastIndexOf(".");
        if (fdot > 0)
        {
            fext = fname.Substring(fdot + 1).ToLower();
        }
        if (null == iconOffsets[fext])
        {
            fext = "sys";
        }

        int icx = (int)iconOffsets[fext] + 15;

        StringBuilder h = new StringBuilder();
        // Unlike OfficeFrame, every file type opens with FileShow, and the name is not repeated as
        // a title attribute.
        h.Append("<div class=\"file_container\" onclick=\"FileShow(this," + id + ")\">");
        h.Append("<div style=\"padding-left:10px;\">");
        h.Append("<div class=\"file_icon\" style=\"background-position:-18px -" + icx + "px;\"></div>");
        h.Append("</div>");
        h.Append("" + HttpUtility.HtmlEncode(fsource) + "");
        h.Append("</div>");
        return h.ToString();
    }

    /// <summary>
    /// Uses Add, so a second call throws at the first duplicate key. The values are sprite rows 100
    /// px apart, and each group of related extensions shares one row.
    /// </summary>
    public static void Initialize()
    {
        iconOffsets.Add("txt", 0);
        iconOffsets.Add("sys", 900);
        iconOffsets.Add("zip", 100);
        iconOffsets.Add("rar", 100);
        iconOffsets.Add("7z", 100);
        iconOffsets.Add("doc", 200);
        iconOffsets.Add("docx", 200);
        iconOffsets.Add("docm", 200);
        iconOffsets.Add("xls", 300);
        iconOffsets.Add("xlsx", 300);
        iconOffsets.Add("xlsm", 300);
        iconOffsets.Add("ppt", 400);
        iconOffsets.Add("pptx", 400);
        iconOffsets.Add("pptm", 400);
        iconOffsets.Add("pdf", 500);
        iconOffsets.Add("html", 600);
        iconOffsets.Add("htm", 600);
        iconOffsets.Add("shtml", 600);
        iconOffsets.Add("aspx", 600);
        iconOffsets.Add("wav", 700);
        iconOffsets.Add("mp3", 700);
        iconOffsets.Add("ra", 700);
        iconOffsets.Add("wma", 700);
        iconOffsets.Add("mid", 700);
        iconOffsets.Add("avi", 700);
        iconOffsets.Add("mpeg", 700);
        iconOffsets.Add("mp4", 700);
        iconOffsets.Add("mpg", 700);
        iconOffsets.Add("mov", 700);
        iconOffsets.Add("rm", 700);
        iconOffsets.Add("rmvb", 700);
        iconOffsets.Add("swf", 700);
        iconOffsets.Add("flv", 700);
    }
}
