/*
 * Sends a stored file to a signed-in member as an attachment when the query values pass every
 * check; otherwise it returns with an empty response. u and v must be nine-character member ids,
 * and the caller must be one of them. w must be a 14-character timestamp. The timestamp, together
 * with the extension of the x file name, selects the content through XContent.Filename and
 * XContent.LoadBinary.
 */
namespace ZenroTia.Page
{
    using ZenroTia.Entity;
    using System;
    using System.Web.UI;

    public class _Computer_WeiXin_Download : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Clearing and buffering first keeps earlier output out of the binary body.
            Response.Clear();
            Response.Buffer = true;
            UserInfo login = Users.Browse;
            if (!login.IsLogin)
            {
                return;
            }
            string uid = "";
            if (Request["u"] != null)
            {
                uid = Request["u"].ToString();
            }
            string vid = "";
            if (Request["v"] != null)
            {
                vid = Request["v"].ToString();
            }
            if ((uid.Length != 9) || (vid.Length != 9))
            {
                return;
            }
            // Only the lengths were checked so far, so a non-numeric value such as 12345678a makes
            // int.Parse throw here.
            if ((int.Parse(uid) != login.id) && (int.Parse(vid) != login.id))
            {
                return;
            }
            string time = "";
            if (Request["w"] != null)
            {
                time = Request["w"].ToString();
            }
            if (time.Length != 14)
            {
                return;
            }
            // The file is named after u, the member it was sent to; the sender v fetches it only when
            // v's message to u holds that link.
            if ((int.Parse(uid) != login.id) && !XWeiXin.QueryGroup(XWeiXin.Group(login.id, int.Parse(uid))).Exists(m => m.idSayer == login.id && m.cContent.Contains("Download(" + uid + "," + vid + ",'" + time + "'")))
            {
                return;
            }
            string filename = "";
            if (Request["x"] != null)
            {
                filename = Request["x"].ToString();
            }
            // w is split as four year digits, then two digits each for month, day, hour, minute
            // and second.
            DateTime dEvent = DateTime.Parse(time.Substring(0, 4) + "-" + time.Substring(4, 2) + "-" + time.Substring(6, 2) + " " + time.Substring(8, 2) + ":" + time.Substring(10, 2) + ":" + time.Substring(12, 2));
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("content-disposition", "attachment;filename=" + filename);
            // The extension keeps its dot, so report.pdf gives .pdf; a name with no dot makes
            // LastIndexOf return -1 and Substring throw.
            string sExt = filename.Substring(filename.LastIndexOf("."));
            string path = XContent.Filename(int.Parse(uid), dEvent, sExt);
            byte[] bytes = XContent.LoadBinary(path, dEvent);
            // When LoadBinary returns null, the attachment headers are still sent but the body is
            // empty.
            if (bytes != null)
            {
                Response.BinaryWrite(bytes);
            }
        }
    }
}
