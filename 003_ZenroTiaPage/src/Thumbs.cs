using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

/// <summary>
/// Thumbnails of uploaded pictures; names are web paths under the site root, as XContent.Filename
/// gives them. The target may be the source itself.
/// </summary>
public class Thumbs
{
    /// <summary>
    /// An avatar: the middle square of the picture, scaled to width x height.
    /// </summary>
    public void ToUserThumb(string source, string target, int width, int height)
    {
        Draw(source, target, width, height, true);
    }

    /// <summary>
    /// The whole picture, made smaller to fit in width x height.
    /// </summary>
    public void ToThumbnail(string source, string target, int width, int height)
    {
        Draw(source, target, width, height, false);
    }

    static void Draw(string source, string target, int width, int height, bool square)
    {
        string root = Me.HostPath + "/";
        using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(root + source)))
        using (Image picture = Image.FromStream(ms))
        {
            Rectangle part = new Rectangle(0, 0, picture.Width, picture.Height);
            if (square)
            {
                int side = Math.Min(picture.Width, picture.Height);
                part = new Rectangle((picture.Width - side) / 2, (picture.Height - side) / 2, side, side);
            }
            else
            {
                double k = Math.Min(1d, Math.Min((double)width / picture.Width, (double)height / picture.Height));
                width = Math.Max(1, (int)(picture.Width * k));
                height = Math.Max(1, (int)(picture.Height * k));
            }
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(picture, new Rectangle(0, 0, width, height), part, GraphicsUnit.Pixel);
                bitmap.Save(root + target, picture.RawFormat);
            }
        }
    }
}
