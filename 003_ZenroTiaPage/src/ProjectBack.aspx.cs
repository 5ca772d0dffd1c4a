/*
 * Draws the connector lines of the project tree as a PNG and writes it directly to the response.
 * Each node in XProjects.TreeNodes gets one row of nSpan pixels below a header band of nHeight,
 * indented by its iLevel. For each node, a scan back over earlier rows finds the nearest row one
 * level up, and a vertical line joins the child to that parent.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_ProjectBack : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int nHeight = 31;
            int nSpan = 37;
            // For example, 5 nodes give a height of 5*37+31 = 216 pixels.
            int nHeightAll = XProjects.TreeNodes.Count * nSpan + nHeight;

            int nMaxWidth = 0;
            foreach (ProjectInfo element in XProjects.TreeNodes)
            {
                if (element.iLevel > nMaxWidth)
                {
                    nMaxWidth = element.iLevel;
                }
            }
            int nMove = 32;
            // Width is the deepest level times 32, with at least one level so the bitmap is never
            // zero wide; a deepest level of 3 gives 96.
            if (nMaxWidth < 1) nMaxWidth = 1;
            int nWidthAll = nMaxWidth * nMove;

            Pen datPen = new Pen(Color.FromArgb(207, 223, 232));
            using (Bitmap datBitmap = new Bitmap(nWidthAll, nHeightAll, PixelFormat.Format32bppArgb)) {
                using (Graphics datGraph = Graphics.FromImage(datBitmap)) {
                    datGraph.SmoothingMode = SmoothingMode.HighQuality;
                    datGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    datGraph.SmoothingMode = SmoothingMode.AntiAlias;
                    datGraph.Clear(Color.White);

                    int nIndex = 0;
                    int[,] tweeCode = new int[1000, 2];
                    foreach (ProjectInfo element in XProjects.TreeNodes) {
                        // Row centre: a node at level 2 and index 4 gives x = 32 and y =
                        // 4*37+18+31 = 197.
                        int nPX = element.iLevel * nMove / 2;
                        int nPY = nIndex * nSpan + nSpan / 2 + nHeight;

                        // Draws a horizontal stub plus a short diagonal tick at its left end.
                        datGraph.DrawLine(datPen, nPX + 3, nPY, nPX + nMove, nPY);
                        datGraph.DrawLine(datPen, nPX + 3, nPY, nPX, nPY - 3);

                        // When no earlier row is one level up, the vertical line runs up to the
                        // header edge at y = nHeight.
                        int nParentLevel = 0;
                        int nPrentY = nHeight;
                        for (int i = nIndex - 1; i >= 0; i-- ) { 
                            if(tweeCode[i,0] == element.iLevel -1) {
                                nParentLevel = tweeCode[i,0];
                                nPrentY = tweeCode[i, 1];
                                break;
                            }
                        }
                        if (nParentLevel == element.iLevel) {
                            datGraph.DrawLine(datPen, nPX, nPY-3, nPX, nPrentY);
                        } else {
                            datGraph.DrawLine(datPen, nPX, nPY-3, nPX, nPrentY);
                        }
                        // Records this row so later children can find it as their parent.
                        tweeCode[nIndex, 0] = element.iLevel;
                        tweeCode[nIndex, 1] = nPY;
                        nIndex++;
                    }

                    using (MemoryStream ms = new MemoryStream()) {
                        datBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        this.Response.Clear();
                        this.Response.ContentType = "image/png";
                        this.Response.BinaryWrite(ms.ToArray());
                    }
                }
            }
        }
    }
}
