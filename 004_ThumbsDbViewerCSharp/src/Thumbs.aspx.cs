/*
 * Serves the thumbs.db file in the page's folder in two modes chosen by the query string. With a
 * "thumb" parameter, Page_Load fetches that entry's bytes through ThumbDB and returns them as the
 * whole response. Without one, it adds an Image to plcThumbs for each listed name whose file still
 * exists beside the page, each image pointing back here with that name as "thumb".
 */
using System;
using System.IO;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ThumbDBLib;

namespace ThumbsDbViewer_CSharp
{
    public class Thumbs : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected PlaceHolder plcThumbs;

        protected void Page_Load(object sender, EventArgs e)
        {

            string inputFile = Path.Combine(Server.MapPath("."), "thumbs.db");
            if (File.Exists(inputFile))
            {
                ThumbDB thumbDB = new ThumbDB(inputFile);

                if (Request.QueryString["thumb"] != null)
                {
                    string thumbname=Request.QueryString["thumb"];
                    byte[] bytes=thumbDB.GetThumbData(thumbname);
                    Response.Clear();
                    // The type comes from the name's extension, so "Photo.JPG" becomes ".jpg",
                    // then "image/jpg".
                    Response.ContentType = "image/"+Path.GetExtension(thumbname).ToLower().Replace(".","");
                    Response.BinaryWrite(bytes);
                    Response.Flush();
                    // Ending the response here keeps any page markup from being written after the
                    // image bytes.
                    Response.End();
                }
                else
                {
                    string[] thumbfiles = thumbDB.GetThumbfiles();
                    for (int i = 0; i < thumbfiles.Length; i++)
                    {
                        string thumbfile = thumbfiles[i];
                        // Names whose file is gone from the folder are skipped.
                        if (File.Exists(Path.Combine(Server.MapPath("."), thumbfile)))
                        {
                            Image image = new Image();
                            image.ImageUrl = "thumbs.aspx?thumb=" + Server.UrlEncode(thumbfile);
                            image.ImageAlign = ImageAlign.Top;
                            image.AlternateText = thumbfile;
                            image.BorderStyle = BorderStyle.Outset;
                            image.BorderWidth = new Unit(1);
                            image.Attributes.Add("hspace", "4");
                            image.Attributes.Add("vspace", "4");
                            // A click opens the full file by its name, relative to the page.
                            image.Attributes.Add("onclick", "window.location.href='" + thumbfile+"';");
                            image.Style.Add("cursor","hand");
                            plcThumbs.Controls.Add(image);
                        }
                    }
                }
                thumbDB = null;
            }
            else
            {
                Response.Write("Thumbs.db Not Found!");
            }
        }
    }
}
