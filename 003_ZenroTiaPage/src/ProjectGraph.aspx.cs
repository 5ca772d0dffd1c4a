/*
 * Renders a 698x340 PNG timeline for one project, but only for a logged-in caller who has joined
 * it; otherwise the response stays empty. Page_Load picks the date range, sets start_time and
 * scale, and XB then uses both to turn any date into an x pixel. Drawing runs in order: watermark
 * background, grey band, calendar ticks, project bar, today bar, attribute markers above the band
 * and document markers below it. The bitmap is then streamed as the response.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page {
    public class _Computer_Include_ProjectGraph : System.Web.UI.Page {
        //默认坐标系参数
        DateTime start_time = DateTime.Now;
        DateTime end_time = DateTime.Now;
        /// <summary>
        /// Pixels per day, set in Page_Load before drawing; XB reads it, so no draw helper may run
        /// earlier.
        /// </summary>
        double scale = 1.0;
        /// <summary>
        /// pageOffset and pageLeft stay 0, so the whole image width enters the scale.
        /// </summary>
        int pageOffset = 0;
        int pageLeft = 0;
        int width = 698;
        int height = 340;

        /// <summary>
        /// Dark fill used for document tag text; DrawCalendar declares its own local brush of the
        /// same name.
        /// </summary>
        SolidBrush brush = new SolidBrush(Color.FromArgb(0, 0, 64));
        SolidBrush brushWhite = new SolidBrush(Color.FromArgb(255, 255, 255));
        Font font10 = new Font("微软雅黑", 10F);
        Font font07 = new Font("微软雅黑", 08F);
        Font font06 = new Font("微软雅黑", 06F);
        Pen bdPen = new Pen(Color.FromArgb(204, 204, 204));
        Pen bkPen = new Pen(Color.FromArgb(128, 128, 128));
        protected void Page_Load(object sender, System.EventArgs e) {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin) { return; }

            // 参数检查
            int project_id = 0;
            if (Request["id"] != null) { project_id = int.Parse(Request["id"].ToString()); }
            if (project_id <= 0) { return; }

            ProjectInfo r = XProjects.Load(project_id);
            if (r.id <= 0) { return; }
            if (!XJoiners.Find(r.id, browse.id)) { return; }

            DateTime tm1 = r.dStart;
            DateTime tm2 = r.dEnd;
            bool custom_step = false;
            // t1 gets midnight and t2 the end of its day, so both whole days are included. Either
            // parameter marks the range custom, which skips month snapping; a malformed date makes
            // DateTime.Parse throw.
            if (Request["t1"] != null) { tm1 = DateTime.Parse(Request["t1"].ToString() + " 00:00:00"); custom_step = true; }
            if (Request["t2"] != null) { tm2 = DateTime.Parse(Request["t2"].ToString() + " 23:59:59"); custom_step = true; }
            if (!custom_step) {
                // Without custom dates the start moves back to the 1st of its month. The end moves
                // to the 1st of the next month unless it already falls on a 1st: a start on the
                // 15th goes back 14 days, an end on the 10th becomes the next month's 1st.
                if (tm1.Day != 1) { tm1 = tm1.AddDays(1 - tm1.Day); }
                if (tm2.Day != 1) { tm2 = tm2.AddDays(1 - tm2.Day); tm2 = tm2.AddMonths(1); }
            }

            this.start_time = tm1;
            this.end_time = tm2;

            // 提取数据
            List<AttributeInfo> attrs = XAttributes.QueryForProject(project_id + "");
            List<DocumentInfo> files = XDocuments.Entity.Query("WHERE IDPROJECT=" + project_id, "ORDER BY ID");

            //图像初始化
            double scale_x = 0.9;
            // 0.9 of the 698 px width is spread over the range, so a 122-day range gives 628.2/122
            // ≈ 5.15 px per day. Math.Max keeps an empty range (DaysOffset 0) from dividing by
            // zero and yields 628.2 px per day.
            this.scale = scale_x * ((width - 0) - this.pageLeft - this.pageOffset * 2) / Math.Max(1, DaysOffset(tm1, tm2));
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb)) {
            using (Graphics g = Graphics.FromImage(bitmap)) {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.FromArgb(255, 255, 255));

                DrawBackground(g);

                // The band spans y 159–181; bars, calendar ticks and marker stems all meet it.
                LinearGradientBrush theme2 = new LinearGradientBrush(new Rectangle(0, 159, width, 22), Color.FromArgb(240, 240, 240), Color.FromArgb(220, 220, 220), LinearGradientMode.Vertical);
                g.FillRectangle(theme2, new Rectangle(0, 159, width, 22));

                DrawCalendar(g, tm1, tm2);

                //项目时间条
                int x1 = XB(r.dStart);
                // The bar is 10 px short of the end because the half-disc cap drawn from x1+x2-10
                // covers 10 more pixels, ending at XB(dEnd). Bars of 10 px or less are not drawn.
                int x2 = XB(r.dEnd) - XB(r.dStart)-10;
                if (x2 > 0) {
                    LinearGradientBrush theme = new LinearGradientBrush(new Rectangle(0, 160, x2, 20), Color.FromArgb(192, 230, 230, 230), Color.FromArgb(192, 160, 160, 160), LinearGradientMode.Vertical);
                    g.FillRectangle(theme, new Rectangle(x1, 160, x2+1, 20));
                    g.FillPie(theme, new Rectangle(x1 + x2 - 10, 160, 20, 20), -90, 180);
                }

                //今日时间条
                int x3 = XB(DateTime.Now) - XB(r.dStart)-10;
                if (x3 > 0) {
                    LinearGradientBrush theme3 = new LinearGradientBrush(new Rectangle(0, 160, x3, 20), Color.FromArgb(192, 237, 57, 130), Color.FromArgb(192, 190, 30, 100), LinearGradientMode.Vertical);
                    g.FillRectangle(theme3, new Rectangle(x1, 160, x3+1, 20));
                    g.FillPie(theme3, new Rectangle(x1 + x3 - 10, 160, 20, 20), -90, 180);
                }

                //项目分割标识
                int y1 = 160;
                // Attribute marker stems run up from the band top at 160; document stems use 180,
                // the band bottom, and run down.
                DrawMarks(g, attrs, r.id, 0, y1);

                //项目文档标识
                y1 = 180;
                DrawDocuments(g, files, r.id, 0,y1);
                
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
                    bitmap.Save(ms, ImageFormat.Png);
                    Response.Clear();
                    Response.ContentType = "image/png";
                    Response.BinaryWrite(ms.ToArray());
                }
            }
            }
        }
        /// <summary>
        /// Scatters 20 pairs of faint watermark strings, alpha 64, at positions and font sizes
        /// taken from XRandom.Rand, so the background differs on every request.
        /// </summary>
        void DrawBackground(Graphics g)
        {
            Font font12 = new Font("arial", 12);
            SolidBrush brush = new SolidBrush(Color.FromArgb(64, 240, 240, 240));
            for (int i = 0; i < 20; i++) {
                Font ft = new Font("微软雅黑", 10+ XRandom.Rand(6));
                g.DrawString("样例智慧社区", ft, brush, XRandom.Rand(600), XRandom.Rand(340));
                g.DrawString("WWW.PRODUCTSITE.EXAMPLE", new Font("arial", 6 + XRandom.Rand(6)), brush, XRandom.Rand(600), XRandom.Rand(340));
            }
        }
        /// <summary>
        /// Steps one day at a time from s1, mapping each day through XB until x passes 700. unit
        /// matches scale when the offsets are 0. Below 5 px per day only month starts are marked:
        /// January 1st gets a tall tick and a year label. Other month starts get a short tick, plus
        /// a yyyy-MM label only when that day is s1 itself, since dayOfWeek is 1 only on the first
        /// step. At 5 px or more, every month start is labelled and every day gets a tick, 5 px
        /// long or 10 px on a 1st.
        /// </summary>
        void DrawCalendar(Graphics g,DateTime s1,DateTime e1)
        {
            Font font = new Font("arial", 7);
            Pen pen = new Pen(Color.FromArgb(128, 128, 128));

            SolidBrush brush = new SolidBrush(Color.FromArgb(240,240,240));
            int x_current = 0;
            int y1 = 160;
            int min_sx=0;
            int range = DaysOffset(s1, e1);
            // With range 0 this is 628.2/0, which is infinity, so the daily-tick branch is used.
            double unit = 628.2 / range;
            int dayOfWeek = 0;
            while (x_current < 700) {
                DateTime dTime = s1.AddDays(dayOfWeek++);
                x_current = XB(dTime);
                if (x_current >= min_sx  && x_current <= 700) {
                    if (unit < 5) {
                        if (dTime.Day == 1) {
                            if (dTime.Month == 1) {
                                string sDate = dTime.ToString("yyyy");
                                g.DrawString(sDate, font, brush, x_current - 1, y1 + 22 );
                                g.DrawLine(pen, x_current, y1, x_current, y1 + 20);
                            } else {
                                if (dayOfWeek == 1) {
                                    string sDate = dTime.ToString("yyyy-MM");
                                    g.DrawString(sDate, font, brush, x_current - 1, y1 + 22);
                                }
                                g.DrawLine(pen, x_current, y1 + 10, x_current, y1 + 20);
                            }
                        }
                    } else {
                        if (dTime.Day == 1) {
                            string sDate = dTime.ToString("yyyy-MM");
                            g.DrawString(sDate, font, brush, x_current - 1, y1 + 22 );
                            g.DrawLine(pen, x_current, y1 + 10, x_current, y1 + 20  );
                        }
                        g.DrawLine(pen, x_current, y1 + (dTime.Day == 1 ? 10 : 15), x_current, y1 + 20  );
                    }
                }
            }            
        }
        /// <summary>
        /// Attributes dated inside (0, 700] px get a labelled box above the band. The row is chosen
        /// by id mod 5, giving y of 130, 100, 70, 40 or 10, so close dates are less likely to
        /// overlap. A grey stem joins the box to y1. The colour is picked by iAttType mod 8 from
        /// the first eight of the nine RGB triples, at alpha 128. A date exactly on start_time maps
        /// to 0 and is skipped.
        /// </summary>
        void DrawMarks(Graphics g ,List<AttributeInfo> attrs,int project_id,int y2,int y1)
        {
            string colors = @"128,64,64;64,64,64;64,64,128;128,128,64;128,64,128;64,128,128;100,50,50;50,100,50;50,50,100";
            string[] cols = colors.Split(';');
            //绘制标识
            foreach (AttributeInfo item in attrs) {
                int x3 = XB(item.dCreate);
                if (x3 > 0 && x3 <= 700) {
                    int y = 160-(item.id % 5 + 1) * 30;
                    string tag = item.dCreate.ToString("MM-dd") + " " + item.cAttValue.ToUpper();
                    SizeF szTag = g.MeasureString(tag, font07);

                    Pen pen1 = new Pen(Color.FromArgb(200, 200, 200));
                    g.DrawLine(pen1, x3,  y, x3,  y1);

                    string bcolor = cols[item.iAttType%8];
                    string[] bcol= bcolor.Split(',');
                    SolidBrush brush1 = new SolidBrush(Color.FromArgb(128, int.Parse(bcol[0]), int.Parse(bcol[1]), int.Parse(bcol[2])));
                    g.FillRectangle(brush1,new Rectangle(x3,  y, (int)(szTag.Width + 5), (int)(szTag.Height + 5)));
                    g.DrawRectangle(pen1, new Rectangle(x3,  y, (int)(szTag.Width + 5), (int)(szTag.Height + 5)));
                    g.DrawString(tag, font07, new SolidBrush(Color.FromArgb(255, 255, 255)), x3 + 3,  y + 3);
                }
            }
        }
        /// <summary>
        /// Works like DrawMarks below the band. It skips any document whose extension
        /// Common.FileStyle rates as 1, and places boxes at 180 + (id mod 5)*30 + 10, so at 190 to
        /// 310. The tag is the upper-cased cThumbUrl in the dark brush on half-transparent white.
        /// </summary>
        void DrawDocuments( Graphics g, List<DocumentInfo> docs, int project_id,int y2,int y1)
        {
            //绘制标识
            foreach (DocumentInfo item in docs) {
                string ext = Common.GetExtention(item.cThumbUrl);
                if (Common.FileStyle(ext) == 1) { continue; }

                int x3 = XB(item.dCreate);
                if (x3 > 0 && x3 <= 700) {
                    int y = y1 + (item.id % 5) * 30+10;
                    string tag = item.dCreate.ToString("MM-dd") + " " + item.cThumbUrl.ToUpper();
                    SizeF szTag = g.MeasureString(tag, font07);
                    Pen pen1 = new Pen(Color.FromArgb(200, 200, 200));
                    g.DrawLine(pen1, x3,  y, x3,  y1);
                    g.FillRectangle(new SolidBrush(Color.FromArgb(128, 255, 255, 255)), new Rectangle(x3,  y, (int)(szTag.Width + 5), (int)(szTag.Height + 5)));
                    g.DrawRectangle(pen1, new Rectangle(x3, y,  (int)(szTag.Width + 5), (int)(szTag.Height + 5)));
                    g.DrawString(tag, font07, brush, x3 + 3,  y + 3);
                }
            }
        }
        int XB(DateTime t)
        {
            // Dates on or before start_time map to 0; the product is truncated to whole pixels.
            return (int)(this.scale * DaysOffset(this.start_time, t));
        }
        static int DaysOffset(DateTime t1, DateTime t2)
        {
            // Counts whole days only, dropping partial days: from midnight on one day to 23:59:59
            // two days later gives 2. An end not after the start gives 0.
            if (t2 <= t1) { return 0; }
            TimeSpan ts_t1 = new TimeSpan(t1.Ticks);
            TimeSpan ts_t2 = new TimeSpan(t2.Ticks);
            TimeSpan offset = ts_t2.Subtract(ts_t1);
            return offset.Duration().Days;
        }
    }
}
