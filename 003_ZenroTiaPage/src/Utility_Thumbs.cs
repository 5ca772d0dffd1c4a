/*
 * Sends the cached thumbnail for a file, read from the Thumbs.db in that file's folder; the file
 * is named by the decrypted file parameter. If the database or the entry is absent, the response
 * is left empty.
 */
using System;
using System.IO;
using ThumbDBLib;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class Utility_Thumbs : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string strFolder = "";
            string strFilename = "";
            if (Request["file"] != null)
            {
                strFilename = XString.UrlDecrypt(Request["file"].ToString());
                strFilename = strFilename.Replace("\\", "/");
                // A file of C:\a\b.jpg becomes folder C:/a/ and name b.jpg; the folder keeps its
                // slash, so the database path is C:/a//Thumbs.db.
                strFolder = strFilename.Substring(0, strFilename.LastIndexOf("/") + 1);
                strFilename = strFilename.Substring(strFolder.Length);
            }

            string strThumbs = strFolder + "/Thumbs.db";
            if (File.Exists(strThumbs))
            {
                ThumbDB tdb = new ThumbDB(strThumbs);
                byte[] bpic = tdb.GetThumbData(strFilename);
                if (bpic != null)
                {
                    Response.Clear();
                    // The type comes from the extension, so b.JPG is sent as image/jpg.
                    Response.ContentType = "image/" + System.IO.Path.GetExtension(strFilename).ToLower().Replace(".", "");
                    Response.BinaryWrite(bpic);
                    Response.Flush();
                    Response.End();
                }
                tdb = null;
            }
        }
    }
}
