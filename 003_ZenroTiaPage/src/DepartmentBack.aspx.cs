/*
 * Draws the connector lines of the department tree as a PNG and writes it straight to the
 * response, one 37 px row per node in XDepartments.TreeNodes order below a 31 px title band. Each
 * node's row gets a short horizontal arm, and a vertical line joins it to the nearest earlier row
 * one level shallower.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using System.Data.OleDb;

 
using ThumbDBLib;


using ZenroTia.Entity;
namespace ZenroTia.Page {
	public class _Utility_DepartmentBack : System.Web.UI.Page {
		protected void Page_Load(object sender, EventArgs e)
		{
			int title_h = 31;
			int row_h = 37;
 
			// Example: 10 nodes give 10*37+31 = 401 px high; a deepest level of 3 gives 3*32 = 96
			// px wide, and a tree with no level above 0 still gets one 32 px column.
			int h = XDepartments.TreeNodes.Count * row_h + title_h;
			int level_max = 0;
			foreach (DepartmentInfo item in XDepartments.TreeNodes) { if (item.iLevel > level_max) { level_max = item.iLevel; } }
			int col_w = 32;
            if (level_max < 1) { level_max = 1; }
            int w = level_max * col_w;

				Pen detailPen = new Pen(Color.FromArgb(207, 223, 232));
			 


			using (Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb)) {
				using (Graphics g = Graphics.FromImage(bitmap)) {
					g.SmoothingMode = SmoothingMode.HighQuality;
					g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					g.SmoothingMode = SmoothingMode.AntiAlias;

					g.Clear(Color.White);

					int row_count = 0;

					// Each slot holds a drawn row's level and its trunk y, so later rows can find
					// their parent; the fixed 1000 rows bound how many nodes this can hold.
					int[,] row_levels = new int[1000, 2];
					foreach (DepartmentInfo item in XDepartments.TreeNodes) {
						// Each level indents half a column, 16 px; the trunk sits mid-row below
						// the title, so row 0 is at 37/2+31 = 49.
						int x = item.iLevel * col_w / 2 ;
						int trunk_y = row_count * row_h + (row_h / 2)+title_h;
						g.DrawLine(detailPen, x + 3, trunk_y, x + col_w, trunk_y);
						g.DrawLine(detailPen, x + 3, trunk_y, x, trunk_y - 3);

						int offset = 0, top = title_h;
						// The search walks back to the closest earlier row whose level is one
						// less. When none is found, top stays at the title bottom, so the vertical
						// runs up to y 31.
						for (int i = row_count - 1; i >= 0; i--) {
							if (row_levels[i, 0] == item.iLevel - 1) {
								offset = row_levels[i, 0];
								top = row_levels[i, 1];
								break;
							}
						}
						if (offset == item.iLevel) {
							g.DrawLine(detailPen, x, trunk_y - 3, x, top);
						} else {
							g.DrawLine(detailPen, x, trunk_y - 3, x, top);
						}

						// 行计数器
						row_levels[row_count, 0] = item.iLevel;
						row_levels[row_count, 1] = trunk_y;
						row_count++;
					}
					
					using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
						bitmap.Save(ms, ImageFormat.Png);

						Response.Clear();
						Response.ContentType = "image/png";
						Response.BinaryWrite(ms.ToArray());
					}
				}
			}
		}
	}
}
