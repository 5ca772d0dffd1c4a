/*
 * Builds HTML for document galleries from the document table: a paged mobile list, a paged
 * three-column desktop view and an unpaged filtered search, plus a feed of office document text to
 * XLucene and a bulk insert. Each gallery method builds a WHERE clause from the viewer's own rows,
 * the projects from XJoiners.ProjectsOf and the users from XFocus.MyFocus, then queries the shared
 * static Entity. It copies the rows into GalleryInfo items sorted newest first, loads the blogs
 * named by their idInfo values in one XBlogs query, and keys those blogs by id in a Hashtable.
 * Rendering looks each item up in that table to decide what, or whether, to draw.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Data.OleDb;
using System.IO;
using System.Collections.Generic;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity {
    /// <summary>
    /// 文档
    /// </summary>
    public static class XDocuments
    {
        #region Members
        /// <summary>
        /// 文档表
        /// </summary>
        public static Documents Entity = new Documents();
        static List<DocumentInfo> Items = new List<DocumentInfo>();
        #endregion
        #region Public Methods
        /// <summary>
        /// 手机图片列表
        /// </summary>
        public static string GalleryForMobile(int idOnwer, int idBrowser, int pageSize, ref int pageIndex, ref int pageCount)
        {
            // pageCount is reset first so that the early empty return below reports zero pages to
            // the caller.
            pageCount = 0;
            //文档表
            StringBuilder sb = new StringBuilder();
            // Only Picture and Office rows are wanted; the trailing AND joins the ownership
            // conditions appended next.
            sb.Append("WHERE (IDSTYLE=" + (int)DocumentStyle.Picture
                + " OR IDSTYLE=" + (int)DocumentStyle.Office + ") AND ");
            //自己的文档

            sb.Append("IDUSER=" + idBrowser + " ");
            //我关注的项目
            string projects = XJoiners.ProjectsOf(idBrowser);
            // Project rows are added only when the viewer has joined at least one project and
            // XConfig.GetRelease equals 2012; otherwise only own and followed rows are matched.
            if (projects.Length > 0 && XConfig.GetRelease == 2012)
            {
                sb.Append("OR IDPROJECT IN(" + projects + ") ");
            }
            //我的关注
            string myFocus = XFocus.MyFocus(idBrowser);
            if (myFocus.Length > 0)
            {
                // Rows of followed users count only when IDPROJECT is 0, so their project
                // documents are reached only through the project clause.
                sb.Append("OR (IDUSER IN(" + myFocus + ") AND IDPROJECT=0)");
            }
            // Every matching row is loaded at once; paging is applied later inside the render
            // loop, so the work grows with the total row count, not with pageSize.
            List<DocumentInfo> Documents = Entity.Query(sb.ToString(), "ORDER BY ID ASC");
            //压入集合
            List<GalleryInfo> list = new List<GalleryInfo>();
            foreach (DocumentInfo v in Documents)
            {
                // Only the fields the mobile card reads are copied; idUser and idProject stay at
                // their defaults.
                GalleryInfo info = new GalleryInfo();
                // Style is idStyle minus one; the renderer treats Style 0 as an image and every
                // other value as a document card.
                info.Style = v.idStyle - 1;
                info.idInfo = v.idInfo;
                info.idDocument = v.id;
                info.Avatar = v.cImageUrl;
                // cThumbUrl travels as Title and is later handed to FileIcons.Find together with
                // cImageUrl.
                info.Title = v.cThumbUrl;
                info.Content = v.cContent;
                info.Create = v.dCreate;
                list.Add(info);
            }
            // Returning here, before the id list is built, keeps the later WHERE ID IN(...) from
            // being sent with an empty list; pageCount stays 0.
            if(list.Count==0){return "";}
            // pageCount briefly holds the item count and is turned into a page count further down.
            pageCount = list.Count;
            list.Sort(delegate(GalleryInfo a, GalleryInfo b)
            {
                // Comparing b to a gives newest first by dCreate, replacing the ID ASC order of
                // the query.
                return Comparer<DateTime>.Default.Compare(b.Create, a.Create);
            });
            //相关的微博
            StringBuilder mIDs = new StringBuilder();
            {
                Hashtable table = new Hashtable();
                foreach (GalleryInfo a in list)
                {
                    // Several documents can belong to one blog; the null check keeps each idInfo
                    // once in the id list and avoids the ArgumentException Hashtable.Add throws on
                    // a duplicate key.
                    if (table[a.idInfo] == null)
                    {
                        table.Add(a.idInfo, a);
                        mIDs.Append(a.idInfo + ",");
                    }
                }
                //绝对页数
                if (pageCount % pageSize > 0)
                {
                    // Ceiling division: 25 items with pageSize 10 give (25-5)/10+1 = 3 pages,
                    // while 20 items take the else branch and give 2. pageSize must be above zero,
                    // since % by zero throws.
                    pageCount = (pageCount - pageCount % pageSize) / pageSize + 1;
                }
                else
                {
                    pageCount = pageCount / pageSize;
                }
                //读取微博信息
                List<BlogInfo> mBlogs = XBlogs.Entity.Query("WHERE ID IN(" + XString.UnTail(mIDs.ToString()) + ")", "ORDER BY ID DESC");
                // The same table is reused: it is emptied of GalleryInfo entries and refilled with
                // BlogInfo keyed by id, which the render loop reads by idInfo.
                table.Clear();
                foreach(BlogInfo m in mBlogs){
                    if(table[m.id]==null){
                        table.Add(m.id,m);
                    }
                }
                //显示文档信息
                StringBuilder html = new StringBuilder();
                {
                    int index = 0;
                    // Only the items of page pageIndex (pageSize to a page, counted in the sorted
                    // list) are written out.
                    foreach (GalleryInfo v in list)
                    {
                        BlogInfo m = (BlogInfo)table[v.idInfo];
                        // index counts every sorted item, including those with no blog, so
                        // pageIndex 2 with pageSize 10 covers positions 10 to 19 and a page can
                        // show fewer than pageSize cards.
                        if (m != null && index >= (pageIndex - 1) * pageSize && index < pageIndex * pageSize)
                        {
                            if (v.Style == 0)
                            {
                                // The image card shows only a loader gif; the encoded cImageUrl is
                                // carried in its title attribute.
                                html.AppendLine("<div id=\"imgList\" title=\"" + HttpUtility.HtmlEncode(v.Avatar) + "\">");
                                html.AppendLine("<img src=\"/images/ajax-loader.gif\"><br>");
                                html.AppendLine("</div>");
                            }
                            else
                            {
                                html.AppendLine("<div id=\"docList\" style=\"\" title=\"" + HttpUtility.HtmlEncode(v.Avatar) + "\">");
                                html.AppendLine("<div id=\"docContain\">");
                                html.Append(FileIcons.Find(v.idDocument, v.Avatar, v.Title));
                                // The content is cut by XString.Trunc with 256 and then
                                // HTML-encoded; the link opens /Mobile/Include/FileShow.aspx with
                                // the document id.
                                html.AppendLine("" + HttpUtility.HtmlEncode(XString.Trunc(v.Content, 256)) + "<br><a href=\"/Mobile/Include/FileShow.aspx?id=" + v.idDocument + "\">查看文档</a>");
                                html.AppendLine("</div>");
                                html.AppendLine("<div id=\"docClear\"></div>");
                                html.AppendLine("</div>");
                            }
                            html.AppendLine("<div id=\"docShadow\"></div>");
                        }
                        index++;
                    }
                    //翻页
                    {
                        string pagers = "";
                        // Pager links append &page= straight onto UrlHelper.GalleryUrl(idOnwer).
                        string pageurl = UrlHelper.GalleryUrl(idOnwer);
                        if (pageIndex > 1)
                        {
                            string lasturl = pageurl + "&page=" + (pageIndex - 1);
                            pagers += "<div class=\"marker_over\" style=\"float:left;width:90px;\" onclick=\"window.location='" + lasturl + "';\"><img src=\"/images/arrow-left-1.gif\"> " + Z.C("上一页") + "</div>";
                        }
                        // No next link is drawn on the last page; with 3 pages and pageIndex 3
                        // only the previous link appears.
                        if (pageIndex < pageCount)
                        {
                            string nexturl = pageurl + "&page=" + (pageIndex + 1);
                            pagers += "<div class=\"marker_over\" style=\"float:right;width:90px;\" onclick=\"window.location='" + nexturl + "';\">" + Z.C("下一页") + " <img src=\"/images/arrow-right-1.gif\"></div>";
                        }
                        // With a single page neither link applies and nothing is written here.
                        if (pagers.Length > 0)
                        {
                            html.AppendLine(pagers);
                        }
                        html.AppendLine("<div id=\"blog_d_clear\"></div>");
                        //最终返回
                        return html.ToString();
                    }
                }
            }
        }
        #region 幻灯初始化
        /// <summary>
        /// Feeds XLucene with the text of office documents whose blog appears in blist. blist is
        /// indexed by id first, keeping the first entry for a repeated id, so lookups below are by
        /// idInfo.
        /// </summary>
        public static void Initialize(int MinIndex, int MaxIndex, List<BlogInfo> blist)
        {
            Hashtable Blogs = new Hashtable();
            foreach (BlogInfo info in blist)
            {
                if (Blogs[info.id] == null)
                {
                    Blogs.Add(info.id, info);
                }
            }
            //建立反查
            List<DocumentInfo> dList = Entity.Query("WHERE (IDINFO>=" + MinIndex + " AND IDINFO<" + MaxIndex + ")", "ORDER BY IDINFO ASC");
            //根据 dList 做反查
            foreach (DocumentInfo d in dList)
            {
                // dList holds rows with MinIndex <= IDINFO < MaxIndex, so 100 and 200 cover 100 to
                // 199. Rows of other styles, with cContent of one character or less, or whose blog
                // is not in blist are skipped; the rest send the blog's id, style, project,
                // department, user and date with the row's cImageUrl and cThumbUrl and cContent
                // joined by a space.
                if (d.idStyle == (int)DocumentStyle.Office && d.cContent.Length > 1 && Blogs[d.idInfo] != null)
                {
                    BlogInfo info = (BlogInfo)Blogs[d.idInfo];
                    XLucene.Append(info.id, d.cImageUrl, info.idStyle, info.idProject, info.idDepartment, info.idUser, info.dCreate, d.cThumbUrl + " " + d.cContent);
                }
            }
        }
        #endregion
        #region 增加一个文档
        /// <summary>
        /// 增加一个文档
        /// </summary>
        public static void Append(List<DocumentInfo> docs)
        {
            // The whole list goes to Entity.Insert in a single call.
            Entity.Insert(docs);
        }
        #endregion
        public static void Remove(int blog)
        {
        }
        #region 图片（电脑）
        /// <summary>
        /// 图片
        /// </summary>
        public static string Gallery(int idOnwer, int idBrowser, int pageSize, int pageIndex, ref int pageCount)
        {
            // Unlike the mobile list, the page window is cut from the ID DESC query order before
            // sorting, so the date sort only reorders cards within the current page.
            pageCount = 0;
            //文档表
            StringBuilder filter = new StringBuilder();
            filter.Append("WHERE (IDSTYLE=" + (int)DocumentStyle.Picture
                + " OR IDSTYLE=" + (int)DocumentStyle.Office + ") AND ");
            //自己的文档

            filter.Append("IDUSER=" + idBrowser + " ");
            //我关注的项目
            string projects = XJoiners.ProjectsOf(idBrowser);
            if (projects.Length > 0 && XConfig.GetRelease == 2012)
            {
                filter.Append("OR IDPROJECT IN(" + projects + ") ");
            }
            //我的关注
            string myFocus = XFocus.MyFocus(idBrowser);
            if (myFocus.Length > 0)
            {
                filter.Append("OR (IDUSER IN(" + myFocus + ") AND IDPROJECT=0)");
            }
            List<DocumentInfo> Documents = Entity.Query(filter.ToString(), "ORDER BY ID DESC");
            // pageCount first holds the row count; dCount keeps that total for the pager caption
            // after pageCount is turned into pages.
            pageCount = Documents.Count;
            int dCount = pageCount;
            // Starting at -1 with the increment at the top of the loop makes the first row
            // position 0.
            int index = -1;
            //压入集合
            List<GalleryInfo> list = new List<GalleryInfo>();
            foreach (DocumentInfo v in Documents)
            {
                index++;
                // pageIndex is 1-based: pageIndex 1 with pageSize 9 keeps positions 0 to 8. A
                // pageIndex past the last page leaves the list empty and the method returns an
                // empty string.
                if (index >= (pageIndex - 1) * pageSize && index < pageIndex * pageSize)
                {
                    GalleryInfo info = new GalleryInfo();
                    info.Style = v.idStyle - 1;
                    info.idInfo = v.idInfo;
                    info.idUser = v.idUser;
                    info.idProject = v.idProject;
                    info.idDocument = v.id;
                    info.Avatar = v.cImageUrl;
                    info.Title = v.cThumbUrl;
                    info.Content = v.cContent;
                    info.Create = v.dCreate;
                    list.Add(info);
                }
            }
            // The list is non-empty past this point, so the IN list built below always holds at
            // least one id.
            if (list.Count == 0) { return ""; }
            list.Sort(delegate(GalleryInfo a, GalleryInfo b)
            {
                return Comparer<DateTime>.Default.Compare(b.Create, a.Create);
            });
            //相关的微博
            StringBuilder mIDs = new StringBuilder();
            {
                Hashtable table = new Hashtable();
                foreach (GalleryInfo a in list)
                {
                    if (table[a.idInfo] == null)
                    {
                        table.Add(a.idInfo, a);
                        mIDs.Append(a.idInfo + ",");
                    }
                }
                //绝对页数
                if (pageCount % pageSize > 0)
                {
                    // Same ceiling division as the mobile list, applied to the full row count
                    // rather than to the current page.
                    pageCount = (pageCount - pageCount % pageSize) / pageSize + 1;
                }
                else
                {
                    pageCount = pageCount / pageSize;
                }
                //读取微博信息
                List<BlogInfo> mBlogs = XBlogs.Entity.Query("WHERE ID IN(" + XString.UnTail(mIDs.ToString()) + ")", "ORDER BY ID DESC");
                table.Clear();
                foreach(BlogInfo m in mBlogs){
                    if(table[m.id]==null){
                        table.Add(m.id,m);
                    }
                }
                //显示文档信息
                StringBuilder sb1 = new StringBuilder();
                {
                    StringBuilder sb2 = new StringBuilder();
                    {
                        StringBuilder sb3 = new StringBuilder();
                        {
                            int column = 0;
                            {
                                int index2 = 0;
                                foreach (GalleryInfo v in list)
                                {
                                    StringBuilder sb = new StringBuilder();
                                    // Unlike the mobile list, an item with no blog still gets a
                                    // Not found card showing its encoded cImageUrl.
                                    BlogInfo m = (BlogInfo)table[v.idInfo];
                                    if (m == null)
                                    {
                                        sb.AppendLine("<div id=\"docList\"><br>" + HttpUtility.HtmlEncode(v.Avatar) + "<br>Not found!</div>");
                                    }
                                    else
                                    {
                                        // The user is looked up for both card kinds and read for
                                        // its id and login name.
                                        UserInfo u = Users.Find(v.idUser);
                                        if (v.Style == 0)
                                        {//图片
                                            //微博容器
                                            sb.AppendLine("<div id=\"imgList\" tips=\"" + index2 + "\" title=\"" + HttpUtility.HtmlEncode(v.Avatar) + "\"><img src=\"/images/ajax-loader.gif\"></div>");
                                            sb.AppendLine("<div style=\"clear:both;width:290px;background-color:#FFFFFF;padding:10px;\">");
                                            if (v.idProject > 0)
                                            {//属于项目
                                                // The project title is loaded per card with
                                                // XProjects.Load; rows with idProject 0 get no
                                                // project link.
                                                ProjectInfo project = XProjects.Load(v.idProject);
                                                sb.AppendLine("(<a href=\"" + UrlHelper.ProjectUrl(v.idProject) + "\">" + HttpUtility.HtmlEncode(project.cTitle) + "</a>) ");
                                            }
                                            sb.AppendLine("(<a href=\"" + UrlHelper.MemberUrl(u.id) + "\">" + HttpUtility.HtmlEncode(u.cLoginName) + "</a>) ");
                                            sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(v.idInfo) + "\">" + Z.C("微博") + "</a> - ");
                                            sb.AppendLine("<font class=\"a\" onclick=\"SlideShow(" + index2 + ")\">" + Z.C("幻灯") + "</font>");
                                            sb.AppendLine("</div>");
                                            index2++;
                                        }
                                        else
                                        {//非图片
                                            sb.AppendLine("<div id=\"docList\" title=\"" + HttpUtility.HtmlEncode(v.Avatar) + "\">");
                                            sb.AppendLine("<div id=\"docContain\">");
                                            // The icon markup from FileIcons.Find is rewritten so
                                            // that its FileShow(this, call becomes FileShow2(, the
                                            // same handler the document link below uses.
                                            sb.Append(FileIcons.Find(v.idDocument, v.Avatar, v.Title).Replace("FileShow(this,", "FileShow2("));
                                            sb.AppendLine("" + HttpUtility.HtmlEncode(XString.Trunc(v.Content, 256)) + "<br>");
                                            if (v.idProject > 0)
                                            {//属于项目
                                                ProjectInfo project = XProjects.Load(v.idProject);
                                                sb.AppendLine("(<a href=\"" + UrlHelper.ProjectUrl(v.idProject) + "\">" + HttpUtility.HtmlEncode(project.cTitle) + "</a>) ");
                                            }
                                            sb.AppendLine("(<a href=\"" + UrlHelper.MemberUrl(u.id) + "\">" + HttpUtility.HtmlEncode(u.cLoginName) + "</a>) ");
                                            sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(v.idInfo) + "\">" + Z.C("微博") + "</a> - ");
                                            sb.AppendLine("<font class=\"a\" onclick=\"FileShow2(" + v.idDocument + ")\">文档</font>");
                                            sb.AppendLine("</div>");
                                            sb.AppendLine("<div id=\"docClear\"></div>");
                                            sb.AppendLine("</div>");
                                        }
                                    }
                                    sb.AppendLine("<div id=\"docShadow\"></div>");
                                    // Cards go round-robin into three columns: positions 0, 3, 6
                                    // to the first, 1, 4, 7 to the second and 2, 5, 8 to the
                                    // third. column counts every card, Not found ones included.
                                    if (column % 3 == 0)
                                    {
                                        sb1.AppendLine(sb.ToString());
                                    }
                                    if (column % 3 == 1)
                                    {
                                        sb2.AppendLine(sb.ToString());
                                    }
                                    if (column % 3 == 2)
                                    {
                                        sb3.AppendLine(sb.ToString());
                                    }
                                    column++;
                                }
                                StringBuilder html = new StringBuilder();
                                // The first column is 321px wide and floats left, the other two
                                // are 310px, and the third floats right.
                                html.AppendLine("<div style=\"float:left;width:321px;\">" + sb1.ToString() + "</div>");
                                html.AppendLine("<div style=\"float:left;width:310px;\">" + sb2.ToString() + "</div>");
                                html.AppendLine("<div style=\"float:right;width:310px;\">" + sb3.ToString() + "</div>");
                                //翻页
                                {
                                    string pagers = "";
                                    string pageurl = "/Computer/Gallery.aspx?";
                                    if (pageIndex > 1)
                                    {
                                        string lasturl = pageurl + "page=" + (pageIndex - 1);
                                        pagers += "<div class=\"marker_over\" style=\"float:left;width:90px;\" onclick=\"window.location='" + lasturl + "';\"><img src=\"/images/arrow-left-1.gif\"> " + Z.C("上一页") + "</div>";
                                    }
                                    {
                                        // The caption is always added, so pagers is never empty
                                        // and the pager block below is always written. With 20
                                        // rows, pageSize 9 and pageIndex 2 it reads PAGE 2 / 3*9
                                        // for 20 docs.
                                        pagers += "<div style=\"float:left;width:200px;color:#CCCCCC;font-size:8px;padding-top:5px;\">PAGE " + pageIndex + " / " + pageCount + "*" + pageSize + " for " + dCount + " docs</div>";
                                        if (pageIndex < pageCount)
                                        {
                                            string nexturl = pageurl + "page=" + (pageIndex + 1);
                                            pagers += "<div class=\"marker_over\" style=\"float:right;width:90px;\" onclick=\"window.location='" + nexturl + "';\">" + Z.C("下一页") + " <img src=\"/images/arrow-right-1.gif\"></div>";
                                        }
                                        if (pagers.Length > 0)
                                        {
                                            html.AppendLine("<div id=\"docShadow\" style=\"clear:both;width:952px;\"></div>");
                                            html.AppendLine("<div style=\"clear:both;width:947px;height:30px;text-align:right;padding-left:0px;padding-right:5px;\">");
                                            html.AppendLine(pagers);
                                            html.AppendLine("</div>");
                                        }
                                        html.AppendLine("<div id=\"blog_d_clear\"></div>");
                                        //最终返回
                                        return html.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region 高级搜索
        /// <summary>
        /// Unpaged search over the viewer's pictures and office documents. style picks the scope: 0
        /// covers own rows, followed users' non-project rows and joined projects; 1 followed users
        /// only; 2 joined projects only; 3 own rows only. The date range and word filters narrow
        /// the result further.
        /// </summary>
        public static string GallerySearch(int idOnwer, int idBrowser, DateTime d1, DateTime d2, int style, string word)
        {
            //文档表
            StringBuilder filter = new StringBuilder();
            filter.Append("WHERE (IDSTYLE=" + (int)DocumentStyle.Picture
                + " OR IDSTYLE=" + (int)DocumentStyle.Office + ") AND ");
            switch (style)
            {
                // The opening parenthesis is closed by the filter.Append(") ") after the optional
                // OR terms, so the Picture/Office test applies to every branch of the scope.
                case 0:
                    {//全部
                        //自己的文档
                        filter.Append("((IDUSER=" + idBrowser + ") ");
                        //我的关注
                        string myFocus = XFocus.MyFocus(idBrowser);
                        if (myFocus.Length > 0)
                        {
                            filter.Append("OR (IDUSER IN(" + myFocus + ") AND IDPROJECT=0) ");
                        }
                        //我关注的项目
                        string projects = XJoiners.ProjectsOf(idBrowser);
                        // Projects count only when the viewer has joined any and
                        // XConfig.GetRelease equals 2012, as in the gallery methods.
                        if (projects.Length > 0 && XConfig.GetRelease == 2012)
                        {
                            filter.Append("OR (IDPROJECT IN(" + projects + ")) ");
                        }
                        filter.Append(") ");
                    }
                    break;
                case 1:
                    {
                        //我的关注
                        string myFocus = XFocus.MyFocus(idBrowser);
                        if (myFocus.Length > 0)
                        {
                            filter.Append("(IDUSER IN(" + myFocus + ") AND IDPROJECT=0) ");
                        }
                        else
                        {
                            // following nobody: a condition no row meets, not a bare AND
                            filter.Append("(1=0) ");
                        }
                    }
                    break;
                case 2:
                    {
                        //我关注的项目
                        string projects = XJoiners.ProjectsOf(idBrowser);
                        // The same project and release condition as scope 0 decides whether the
                        // project clause or the no-match clause is used.
                        if (projects.Length > 0 && XConfig.GetRelease == 2012)
                        {
                            filter.Append("(IDPROJECT IN(" + projects + ")) ");
                        }
                        else
                        {
                            // in no project: a condition no row meets, not a bare AND
                            filter.Append("(1=0) ");
                        }
                    }
                    break;
                case 3:
                    //自己的文档
                    filter.Append("(IDUSER=" + idBrowser + ") ");
                    break;
            }
            // The date range is added only when d1 is earlier than d2; equal or reversed dates
            // leave creation dates unrestricted.
            if (d1 < d2)
            {
                // BETWEEN includes both ends; both dates are written with Common.F1 inside quotes.
                filter.Append("AND (DCREATE BETWEEN '" + d1.ToString(Common.F1) + "' AND '" + d2.ToString(Common.F1) + "') ");
            }
            List<GalleryInfo> list = new List<GalleryInfo>();
            // The rows come back in ID ASC order and are re-sorted by date once filtered.
            List<DocumentInfo> Documents = Entity.Query(filter.ToString(), "ORDER BY ID ASC");
            foreach (DocumentInfo v in Documents)
            {
                GalleryInfo info = new GalleryInfo();
                info.Style = v.idStyle - 1;
                info.idInfo = v.idInfo;
                info.idUser = v.idUser;
                info.idProject = v.idProject;
                info.idDocument = v.id;
                info.Avatar = v.cImageUrl;
                info.Title = v.cThumbUrl;
                info.Content = v.cContent;
                info.Create = v.dCreate;
                if (word.Length > 0)
                {
                    // string.Contains is ordinal and case-sensitive, and only cContent is
                    // searched, not the title or the file name.
                    if (info.Content.Contains(word))
                    {
                        list.Add(info);
                    }
                }
                else
                {
                    list.Add(info);
                }
            }
            // An empty result returns a fixed message text instead of the empty string the gallery
            // methods return.
            if (list.Count == 0) { return "没有合适的图片、文档！"; }
            list.Sort(delegate(GalleryInfo a, GalleryInfo b)
            {
                return Comparer<DateTime>.Default.Compare(b.Create, a.Create);
            });
            //相关的微博
            StringBuilder mIDs = new StringBuilder();
            {
                // The table is first keyed by idInfo to build a distinct id list for the single
                // blog query, then cleared and rebuilt with BlogInfo keyed by id.
                Hashtable table = new Hashtable();
                foreach (GalleryInfo a in list)
                {
                    if (table[a.idInfo] == null)
                    {
                        table.Add(a.idInfo, a);
                        mIDs.Append(a.idInfo + ",");
                    }
                }
                //读取微博信息
                List<BlogInfo> mBlogs = XBlogs.Entity.Query("WHERE ID IN(" + XString.UnTail(mIDs.ToString()) + ")", "ORDER BY ID DESC");
                table.Clear();
                foreach (BlogInfo m in mBlogs)
                {
                    if (table[m.id] == null)
                    {
                        table.Add(m.id, m);
                    }
                }
                //显示文档信息
                StringBuilder sb1 = new StringBuilder();
                {
                    StringBuilder sb2 = new StringBuilder();
                    {
                        StringBuilder sb3 = new StringBuilder();
                        {
                            int index = 0;
                            int index2 = 0;
                            foreach (GalleryInfo v in list)
                            {
                                BlogInfo m = (BlogInfo)table[v.idInfo];
                                // Items whose blog is missing are skipped entirely, with no Not
                                // found card.
                                if (m != null)
                                {
                                    UserInfo u = Users.Find(v.idUser);
                                    StringBuilder sb = new StringBuilder();
                                    if (v.Style == 0)
                                    {//图片
                                        //微博容器
                                        sb.AppendLine("<div id=\"imgList\" tips=\"" + index2 + "\" title=\"" + HttpUtility.HtmlEncode(v.Avatar) + "\"><img src=\"/images/ajax-loader.gif\"></div>");
                                        sb.AppendLine("<div style=\"clear:both;width:290px;background-color:#FFFFFF;padding:10px;\">");
                                        if (v.idProject > 0)
                                        {//属于项目
                                            ProjectInfo project = XProjects.Load(v.idProject);
                                            sb.AppendLine("(<a href=\"" + UrlHelper.ProjectUrl(v.idProject) + "\">" + HttpUtility.HtmlEncode(project.cTitle) + "</a>) ");
                                        }
                                        sb.AppendLine("(<a href=\"" + UrlHelper.MemberUrl(u.id) + "\">" + HttpUtility.HtmlEncode(u.cLoginName) + "</a>) ");
                                        sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(v.idInfo) + "\">" + Z.C("微博") + "</a> - ");
                                        sb.AppendLine("<font class=\"a\" onclick=\"SlideShow(" + index2 + ")\">" + Z.C("幻灯") + "</font>");
                                        sb.AppendLine("</div>");
                                        index2++;
                                    }
                                    else
                                    {//非图片
                                        sb.AppendLine("<div id=\"docList\" title=\"" + HttpUtility.HtmlEncode(v.Avatar) + "\">");
                                        sb.AppendLine("<div id=\"docContain\">");
                                        sb.Append(FileIcons.Find(v.idDocument, v.Avatar, v.Title).Replace("FileShow(this,", "FileShow2("));
                                        // The word was matched against the whole cContent, but
                                        // highlighting works on the text cut by XString.Trunc with
                                        // 256, so a match past the cut shows no red mark.
                                        if (word.Length > 0)
                                        {
                                            // The word is encoded first so it matches the encoded
                                            // content; a&b becomes a&amp;b on both sides before
                                            // Replace runs.
                                            string mark = HttpUtility.HtmlEncode(word);
                                            sb.AppendLine("" + HttpUtility.HtmlEncode(XString.Trunc(v.Content,256)).Replace(mark, "<font color=red>"+ mark +"</font>") + "<br>");
                                            if (v.idProject > 0)
                                            {//属于项目
                                                ProjectInfo project = XProjects.Load(v.idProject);
                                                sb.AppendLine("(<a href=\"" + UrlHelper.ProjectUrl(v.idProject) + "\">" + HttpUtility.HtmlEncode(project.cTitle) + "</a>) ");
                                            }
                                            sb.AppendLine("(<a href=\"" + UrlHelper.MemberUrl(u.id) + "\">" + HttpUtility.HtmlEncode(u.cLoginName) + "</a>) ");
                                            sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(v.idInfo) + "\">" + Z.C("微博") + "</a> - ");
                                            sb.AppendLine("<font class=\"a\" onclick=\"FileShow2(" + v.idDocument + ")\">" + Z.C("文档") + "</font>");
                                        }
                                        else
                                        {
                                            sb.AppendLine("" + HttpUtility.HtmlEncode(XString.Trunc(v.Content, 256)) + "<br>");
                                            if (v.idProject > 0)
                                            {//属于项目
                                                ProjectInfo project = XProjects.Load(v.idProject);
                                                sb.AppendLine("(<a href=\"" + UrlHelper.ProjectUrl(v.idProject) + "\">" + HttpUtility.HtmlEncode(project.cTitle) + "</a>) ");
                                            }
                                            sb.AppendLine("(<a href=\"" + UrlHelper.MemberUrl(u.id) + "\">" + HttpUtility.HtmlEncode(u.cLoginName) + "</a>) ");
                                            sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(v.idInfo) + "\">" + Z.C("微博") + "</a> - ");
                                            sb.AppendLine("<font class=\"a\" onclick=\"FileShow2(" + v.idDocument + ")\">" + Z.C("文档") + "</font>");
                                        }
                                        sb.AppendLine("</div>");
                                        sb.AppendLine("<div id=\"docClear\"></div>");
                                        sb.AppendLine("</div>");
                                    }
                                    sb.AppendLine("<div id=\"docShadow\"></div>");
                                    // index counts only rendered cards, so skipped items leave no
                                    // gap in the three columns.
                                    if (index % 3 == 0)
                                    {
                                        sb1.AppendLine(sb.ToString());
                                    }
                                    if (index % 3 == 1)
                                    {
                                        sb2.AppendLine(sb.ToString());
                                    }
                                    if (index % 3 == 2)
                                    {
                                        sb3.AppendLine(sb.ToString());
                                    }
                                    index++;
                                }
                            }
                            // There is no pager: every match is rendered in this one response.
                            StringBuilder html = new StringBuilder();
                            html.AppendLine("<div style=\"float:left;width:321px;\">" + sb1.ToString() + "</div>");
                            html.AppendLine("<div style=\"float:left;width:310px;\">" + sb2.ToString() + "</div>");
                            html.AppendLine("<div style=\"float:right;width:310px;\">" + sb3.ToString() + "</div>");
                            html.AppendLine("<div id=\"blog_d_clear\"></div>");
                            return html.ToString();
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
