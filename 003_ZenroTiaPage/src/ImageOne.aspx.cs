/*
 * Builds the upload panel for the logged-in user's pending attachment set into PageBuffer, or sets
 * PageBuffer to ERROR for anyone else. With opr=clear the set is emptied first, so the count shown
 * already reflects the clearing. The embedded uploader movie posts files to UploadPrc.aspx with an
 * id made of the user id followed by a signature. That handler checks the signature to find the
 * user.
 */
using System;
using System.Text;
using SWB = ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Computer_Include_ImageOne : System.Web.UI.Page
    {
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {            
            PageBuffer = "http://" + Me.Hostname + Me.Hostport;

            SWB.UserInfo oUser = SWB.Users.Browse;
            if (!oUser.IsLogin)
            {
                PageBuffer = "ERROR";
                return;
            }

            // Attachments.My returns the same per-user set that UploadPrc appends each stored file
            // to, so its count is the number uploaded so far.
            SWB.BlogWriter oBlog = ZenroTia.Entity.Attachments.My(oUser.id);
            if (Request["opr"] != null)
            {
                if (String.Compare(Request["opr"].ToString(), "clear", true) == 0)
                    oBlog.Clear();
            }

            // UploadPrc reads the first nine characters of this id as the user id and the rest as
            // the signature; for example user 123456789 gives id=123456789 followed by
            // Sign("A123456789b").
            string strUrl = "http://" + Me.Hostname + Me.Hostport + "/Utility/UploadPrc.aspx?id=" + oUser.id + Common.Sign("A" + oUser.id + "b");
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div style=\"float:left;width:540px;\">");
            // The two language checks are independent: if both are true both link blocks are
            // emitted, and if neither is, only the close button and the uploader appear.
            if (XConfig.IsChinese)
            {
                if (oBlog.files.Count > 0)
                    sb.AppendLine("[<a href=\"ImageUrl.aspx\" style=\"color:#0B5A82;\">上传远程文档、图片、音视频</a>] 已上传" + oBlog.files.Count + " [<a href=\"/Computer/Include/ImageOne.aspx?opr=clear\" style=\"color:#FF0000;\">点击清空...</a>]");
                else
                    sb.AppendLine("<a href=\"ImageUrl.aspx\" style=\"color:#0B5A82;\">上传远程文档、图片、音视频</a>");
                sb.AppendLine(" <font style=\"color:#FF0000;\">★上传文件时切勿关闭本浮动窗口★</font>");
            }
            if (XConfig.IsEnglish)
            {
                if (oBlog.files.Count > 0)
                    sb.AppendLine("[<a href=\"ImageUrl.aspx\" style=\"color:#0B5A82;\">Upload remote url of document, image, video...</a>] " + oBlog.files.Count + " have uploaded. [<a href=\"/Computer/Include/ImageOne.aspx?opr=clear\" style=\"color:#FF0000;\">CLEAR...</a>]");
                else
                    sb.AppendLine("<a href=\"ImageUrl.aspx\" style=\"color:#0B5A82;\">Upload remote url of document, image, video...</a>");
                sb.AppendLine(" *Don't close float window while uploading... ");
            }
            sb.AppendLine("</div>");
            sb.AppendLine("<div style=\"float:right;font-size:10px;cursor:pointer;padding-right:5px;\" onclick=\"window.parent.UploaderClose();\">[CLOSE]</div>");
            sb.AppendLine("<object classid='clsid:d27cdb6e-ae6d-11cf-96b8-444553540000' codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=8,0,24,0' width='607' height='313' align='middle'>");
            sb.AppendLine("<param name='movie' value='/Common/Uploader.swf'>");
            sb.AppendLine("<param name='quality' value ='high'>");
            sb.AppendLine("<param name='menu' value='false'>");
            // The same size limit, file filter and upload URL go into both the object parameter
            // and the embed attribute, so whichever element the browser uses gets identical
            // settings.
            sb.AppendLine("<param name='flashvars' value='maxLength=1024000&fileType=*.*&uploadURL=" + strUrl + "'>");
            sb.AppendLine("<embed pluginspage=\"http://www.macromedia.com/go/getflashplayer\" width=\"607\" height=\"313\" align=\"middle\" type=\"application/x-shockwave-flash\" src=\"/Common/Uploader.swf\" quality=\"high\" menu=\"false\" flashvars=\"maxLength=1024000&fileType=*.*&uploadURL=" + strUrl + "\"></embed>");
            sb.AppendLine("</object>");
            this.PageBuffer = sb.ToString();
        }
    }
}
