using System;

namespace ZenroTia.Entity
{
    /// <summary>
    /// One picture or document of a gallery page, taken from a DocumentInfo (XDocuments).
    /// Style 0 is a picture, 1 a document.
    /// </summary>
    public sealed class GalleryInfo
    {
        public int Style = 0;
        public int idInfo = 0;
        public int idDocument = 0;
        public int idUser = 0;
        public int idProject = 0;
        public string Avatar = "";
        public string Title = "";
        public string Content = "";
        public DateTime Create = DateTime.Now;
    }
}
