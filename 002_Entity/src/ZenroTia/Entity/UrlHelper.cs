using System;
using System.Web;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Addresses of the desktop pages (the mobile pages replace "/Computer/" with "/Mobile/");
    /// the forms with a name give the whole link. Project titles are kept SQL-safe (' as &#39;)
    /// and written with Common.Html, as the pages write them; login names are encoded.
    /// </summary>
    public static class UrlHelper
    {
        public static string MemberUrl(int id)
        {
            return "/Computer/Detail.aspx?id=" + id;
        }
        public static string MemberUrl(int id, string name)
        {
            return "<a href=\"" + MemberUrl(id) + "\">" + HttpUtility.HtmlEncode(name) + "</a>";
        }
        public static string ProjectUrl(int id)
        {
            return "/Computer/Project.aspx?id=" + id;
        }
        public static string ProjectUrl(int id, string title)
        {
            return "<a href=\"" + ProjectUrl(id) + "\">" + Common.Html(title) + "</a>";
        }
        public static string BlogUrl(int id)
        {
            return "/Computer/Blog.aspx?id=" + id;
        }
        public static string SubjectUrl(int idBlog)
        {
            return "/Computer/Subject.aspx?id=" + idBlog;
        }
        public static string DepartmentUrl(int id)
        {
            return "/Computer/Department.aspx?id=" + id;
        }
        // 手机图片列表：翻页时接上 "&page="
        public static string GalleryUrl(int idUser)
        {
            return "/Mobile/Gallery.aspx?id=" + idUser;
        }
    }
}
