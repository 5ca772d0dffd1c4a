/*
 * Prepares a document preview. It requires a login, then builds FileName as an absolute
 * FileDownload.aspx URL on this host carrying the id, user and md5 parameters. FileExt is taken
 * from the matching DocumentInfo record. The page markup reads both public fields.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Preview_Default : System.Web.UI.Page
    {
        public string FileName = "";
        /// <summary>
        /// The default extension is kept when no document record matches the id.
        /// </summary>
        public string FileExt = "doc";
        /// <summary>
        /// 页面输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo me = Users.Browse;
            if (me.IsLogin == false) { Response.Redirect("/Computer/Login.aspx"); }
            int fileid = 0;
            if (Request["id"] != null)
            {
                // int.Parse throws on a non-numeric id or user, and a missing value gives 0.
                fileid = int.Parse(Request["id"].ToString());
            }
            int fileuser = 0;
            if (Request["user"] != null)
            {
                fileuser = int.Parse(Request["user"].ToString());
            }
            string md5 = "";
            if (Request["md5"] != null)
            {
                // md5 is passed on unchanged into the download URL.
                md5 = Request["md5"].ToString();
            }
            this.FileName = "http://" + Me.Hostname + Me.Hostport + "/Utility/FileDownload.aspx?id=" + fileid + "&user=" + fileuser + "&md5=" + md5;
            System.Collections.Generic.List<DocumentInfo> files = XDocuments.Entity.Query("WHERE ID="+fileid, "");
            if (files.Count > 0)
            {
                // Only the first returned record's extension is used.
                FileExt = files[0].cExtention;
            }

        }
    }
}
