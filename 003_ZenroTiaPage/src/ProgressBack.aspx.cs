/*
 * Draws a 638 by 20 pixel PNG ruler for a date range given as s and e in the query, each
 * defaulting to now. DaysOffset gives the whole days between them, and the width divided by that
 * count sets the pixels per day. Narrow scales mark only month starts, with the year written at
 * each January; wider scales mark every day, with month starts drawn taller. The image is encoded
 * in memory and written as the whole response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.IO;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_ProgressBack : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int imgHeight = 20;
            int imgWidth = 638;

            SolidBrush sbrBlack = new SolidBrush(Color.FromArgb(160, 160, 160));
            Font drawFont = new Font("arial", 6);

            DateTime dateStarting = DateTime.Now;
            if (Request["s"] != null) { dateStarting = DateTime.Parse(Request["s"].ToString()); }
            DateTime dateLimited = DateTime.Now;
            if (Request["e"] != null) { dateLimited = DateTime.Parse(Request["e"].ToString()); }

            Pen penLine = new Pen(Color.FromArgb(128, 128, 128));

            using (Bitmap bitmap = new Bitmap(imgWidth, imgHeight, PixelFormat.Format32bppArgb))
            {
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    graphic.SmoothingMode = SmoothingMode.HighQuality;
                    graphic.TextRenderingHint = TextRenderingHint.AntiAlias;
                    graphic.SmoothingMode = SmoothingMode.AntiAlias; //消除锯齿

                    graphic.Clear(Color.FromArgb(82, 82, 82));

                    // When there is no positive span, DaysOffset returns 0; d1 then becomes
                    // infinity and the loop below draws nothing, leaving a plain background.
                    int dd = DaysOffset(dateStarting, dateLimited);
                    double d1 = (double)imgWidth / dd;

                    for (int i = 0; i < dd; i++)
                    {
                        DateTime dt = dateStarting.AddDays(i);
                        // Horizontal position of the day, although the variable is named y.
                        int y = (int)(i * d1);
                        // Under 5 pixels per day only the first of each month is marked; 365 days,
                        // for example, gives about 1.75 pixels each.
                        if (d1 < 5)
                        {
                            // The jump below moves i to the month's last day, so the loop's
                            // increment lands on the 1st. Starting on 15 January, 31 - 15 = 16 is
                            // added and i++ then reaches 1 February.
                            if (dt.Day == 1)
                            {
                                // January starts get the year label and a full-height line; other
                                // month starts get a line from y=10 down.
                                if (dt.Month == 1)
                                {
                                    graphic.DrawString(dt.ToString("yyyy"), drawFont, sbrBlack, y + 1, 0);
                                    graphic.DrawLine(penLine, y, 0, y, 20);
                                }
                                else
                                {
                                    graphic.DrawLine(penLine, y, 10, y, 20);
                                }
                            }
                            //跳到下个月1日
                            i += DateTime.DaysInMonth(dt.Year, dt.Month) - dt.Day;
                        }
                        else
                        {
                            //月
                            graphic.DrawLine(penLine, y, dt.Day == 1 ? 10 : 15, y, 20);
                        }
                    }

                    MemoryStream memoryStream = new MemoryStream();
                    bitmap.Save(memoryStream, ImageFormat.Png);

                    Response.Clear();
                    Response.ContentType = "image/png";
                    Response.BinaryWrite(memoryStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Absolute difference in whole days with any partial day dropped, so 2.5 days gives 2;
        /// returns 0 when t2 is not after t1.
        /// </summary>
        private static int DaysOffset(DateTime t1, DateTime t2)
        {
            if (t2 <= t1) { return 0; }
            TimeSpan start = new TimeSpan(t1.Ticks);
            TimeSpan end = new TimeSpan(t2.Ticks);
            TimeSpan t3 = end.Subtract(start);
            return t3.Duration().Days;
        } 
    }
}
