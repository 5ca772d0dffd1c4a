using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Draws the text out of an uploaded office file, kept as the file's content for reading and
    /// search: text files as they are, Office Open XML files (docx, xlsx, pptx ...) from their XML
    /// parts; other kinds give "".
    /// </summary>
    public sealed class FileDrawer : IDisposable
    {
        public string Draw(string filename)
        {
            string ext = Common.GetExtention(filename);
            if (ext == "txt" || ext == "eml")
            {
                return File.ReadAllText(filename);
            }
            if (Array.IndexOf(new string[] { "docx", "docm", "xlsx", "xlsm", "pptx", "pptm" }, ext) < 0)
            {
                return "";
            }
            StringBuilder text = new StringBuilder();
            using (ZipArchive zip = new ZipArchive(File.OpenRead(filename)))
            {
                foreach (ZipArchiveEntry part in zip.Entries)
                {
                    if (part.FullName == "word/document.xml" || part.FullName == "xl/sharedStrings.xml" || part.FullName.StartsWith("ppt/slides/slide"))
                    {
                        using (StreamReader reader = new StreamReader(part.Open()))
                        {
                            // paragraphs (w:p, a:p) and shared strings (si) end lines
                            string xml = Regex.Replace(reader.ReadToEnd(), "</(w:p|a:p|si)>", "\n");
                            text.Append(WebUtility.HtmlDecode(Regex.Replace(xml, "<[^>]*>", "")));
                        }
                    }
                }
            }
            return text.ToString();
        }

        public void Dispose()
        {
        }
    }
}
