using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;

/// <summary>
/// Pictures drawn for a page and written to its response as PNG.
/// </summary>
public static class MagicCrystal
{
    /// <summary>
    /// The avatar crop: the picture cAvatar turned by rotate degrees, flipped when mirror is 1,
    /// zoomed to size pixels wide (0: as it is), and of that the 90 x 90 square at x, y; saved
    /// as cFileName (a web path) when save.
    /// </summary>
    public static void Avatar(Page page, string cAvatar, int rotate, int mirror, int size, int x, int y, bool save, string cFileName)
    {
        string root = Me.HostPath + "/";
        using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(root + cAvatar)))
        using (Image source = Image.FromStream(ms))
        using (Bitmap picture = new Bitmap(source))
        using (Bitmap bitmap = new Bitmap(90, 90))
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            picture.RotateFlip((RotateFlipType)((rotate / 90 % 4 + 4) % 4 + (mirror == 1 ? 4 : 0)));
            int width = size > 0 ? size : picture.Width;
            g.Clear(Color.White);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(picture, -x, -y, width, picture.Height * width / picture.Width);
            if (save)
            {
                bitmap.Save(root + cFileName, ImageFormat.Png);
            }
            Write(page, bitmap);
        }
    }

    /// <summary>
    /// A button of width x height with text on a glassy blue face.
    /// </summary>
    public static void Button(Page page, int width, int height, string text)
    {
        using (Bitmap bitmap = new Bitmap(width, height))
        using (Graphics g = Graphics.FromImage(bitmap))
        using (LinearGradientBrush face = new LinearGradientBrush(new Rectangle(0, 0, width, height), Color.FromArgb(160, 200, 255), Color.FromArgb(30, 90, 190), LinearGradientMode.Vertical))
        using (Font font = new Font(FontFamily.GenericSansSerif, height / 3, FontStyle.Bold, GraphicsUnit.Pixel))
        using (StringFormat center = new StringFormat())
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.FillRectangle(face, 0, 0, width, height);
            using (SolidBrush shine = new SolidBrush(Color.FromArgb(90, Color.White)))
            {
                g.FillRectangle(shine, 0, 0, width, height / 2);
            }
            center.Alignment = StringAlignment.Center;
            center.LineAlignment = StringAlignment.Center;
            g.DrawString(text, font, Brushes.White, new RectangleF(0, 0, width, height), center);
            Write(page, bitmap);
        }
    }

    static void Write(Page page, Bitmap bitmap)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            bitmap.Save(ms, ImageFormat.Png);
            page.Response.Clear();
            page.Response.ContentType = "image/png";
            page.Response.BinaryWrite(ms.ToArray());
        }
    }
}
