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
    public partial class _Computer_Include_ImageUrl : System.Web.UI.Page
    {
        /// <summary>
        /// Shown in red in the panel; it stays empty unless a posted URL fails the prefix check.
        /// </summary>
        string PageResult = "";
        public string PageBuffer = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                return;
            }
            // Fetched before the post is handled, so a URL added in this request is already
            // counted and previewed in the same response.
            BlogWriter blogWriter = Attachments.My(browse.id);
            if (Request.Form.Count > 0 && Request.Form["cUrl"] != null)
            {
                string url = XString.SqlSafe(Request.Form["cUrl"].ToString());
                string lowerUrl = url.ToLower();
                if (!lowerUrl.StartsWith("http://"))
                {
                    PageResult = "ERROR";
                }
                else
                {
                    string fileExt = "";
                    // A URL that contains ".swf" anywhere is typed swf before any extension
                    // lookup; otherwise Common.GetExtention decides, and "html" is used when that
                    // gives an empty string.
                    if (lowerUrl.Contains(".swf")) fileExt = "swf";

                    if (fileExt.Length < 1) fileExt = Common.GetExtention(lowerUrl); 
                    if (fileExt.Length < 1) fileExt = "html";
                    // The length of the lowered URL is stored as the file size, the SqlSafe URL in
                    // its original case serves as both file name and thumbnail, the image URL is
                    // left empty, and the date comes from the blog being written.
                    blogWriter.files.Add(new DocumentInfo(
                        blogWriter.Id, //idBlog
                        blogWriter.IdProject, //idProject
                        browse.id, //idUser
                        lowerUrl.Length, //lFileSize
                        fileExt, //cExtention
                        url, //cFileName
                        url, //cThumbUrl
                        "", //cImageUrl
                        blogWriter.blog.dCreate)); //dCreate
                }
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (XConfig.IsChinese)
            {
                sb.AppendLine("<div style=\"float:left;width:540px;\">");
                sb.AppendLine("拷贝并粘贴文档、图片、音视频网址。");
                if (blogWriter.files.Count > 0)
                {
                    sb.AppendLine("已上传" + blogWriter.files.Count + " [<a href=\"/Computer/Include/ImageOne.aspx?opr=clear\" style=\"color:#FF0000;\">清除</a>]。");
                }
                sb.AppendLine("<span style=\"color:#EE0000;\">" + PageResult + "</span>");
                sb.AppendLine("<a href=\"ImageOne.aspx\" style=\"color:#0B5A82;\">上传本地文件</a>");
                sb.AppendLine("</div>");
            }
            if (XConfig.IsEnglish)
            {
                sb.AppendLine("<div style=\"float:left;width:450px;\">");
                sb.AppendLine("Copy&paste url of document,image,video");
                if (blogWriter.files.Count > 0)
                {
                    sb.AppendLine(" " + blogWriter.files.Count + " ok, [<a href=\"/Computer/Include/ImageOne.aspx?opr=clear\" style=\"color:#FF0000;\">CLEAR</a>]。");
                }
                sb.AppendLine("<span style=\"color:#EE0000;\">" + PageResult + "</span>");
                sb.AppendLine("<a href=\"ImageOne.aspx\" style=\"color:#0B5A82;\">Local attachments.</a>");
                sb.AppendLine("</div>");
            }
            sb.AppendLine("<div style=\"float:right;font-size:10px;cursor:pointer;padding-right:5px;\" onclick=\"window.parent.UploaderClose();\">[CLOSE]</div>");

            sb.AppendLine("<div style=\"clear:both;width:607px;height:29px;padding-top:7px;\">");
            sb.AppendLine("<form id=\"form1\" name=\"form1\" method=\"post\" action=\"ImageUrl.aspx\">");
            sb.AppendLine("<input type=\"text\" id=\"cUrl\" name=\"cUrl\" style=\"width:601px;border:solid 1px #006699;\" value=\"\">");
            sb.AppendLine("</form>");
            sb.AppendLine("</div>");
            sb.AppendLine("<div style=\"clear:both;width:607px;padding-top:5px;margin-bottom:5px;\">");
            if (blogWriter.files.Count > 0)
            {
                int slideNumber = 5;
                int count = blogWriter.files.Count;
                sb.AppendLine("<script language=\"\">");
                sb.AppendLine("var slide_number = " + slideNumber + ";");
                sb.AppendLine("var slide_count = " + count + ";");
                // slide_index is count minus 5, so 3 files give -2 and 8 files give 3.
                sb.AppendLine("var slide_index = " + (count - slideNumber) + ";");
                sb.AppendLine("</script>");

                int iZindex = 0;
                foreach (DocumentInfo di in blogWriter.files)
                {
                    int fileStyle = Common.FileStyle(di.cExtention);
                    // Pictures use ImageFrame_Pre with cImageUrl, which entries added on this page
                    // leave empty; every other type uses OfficeFrame_Pre with the id, extension
                    // and thumbnail URL.
                    if (fileStyle == (int)DocumentStyle.Picture)//图片
                    {
                        sb.Append(FileIcons.ImageFrame_Pre(di.cImageUrl));
                    }
                    else
                    {
                        sb.Append(FileIcons.OfficeFrame_Pre(di.id, di.cExtention, di.cThumbUrl));
                    }
                    iZindex++;
                }
            }
            sb.AppendLine("</div>");
            this.PageBuffer = sb.ToString();
        }
    }
}
