/*
 * Keeps an in-memory cache of recent microblog posts and renders posts, rankings and project
 * panels as HTML strings. The cache is a list plus an id-keyed hashtable, both guarded by
 * ItemsLock. Initialize fills it, Append, Load and Remove keep it current, and the Query methods
 * and TopIndex copy the list under the lock and filter the copy by time, CanRead rules or
 * membership. List and ListForMobile read a page of posts, then fetch the referenced forwarded and
 * subject posts, the attachments and the attributes in one batch each. They write one HTML block
 * per post and pass every body through WeiboMagic, which links #topics# and @names, highlights
 * focus and search words, and cuts long text near 256 visible characters. When search words are
 * given, the finished blocks are held back and reordered by where each post id appears in the sql
 * text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Web;

namespace ZenroTia.Entity
{
    public static class XBlogs
    {
        /// <summary>
        /// Shared data-access object for the blog table. The database reads and counts in this
        /// class (PageList, Query, Load, Count) go through it.
        /// </summary>
        public static Blogs Entity = new Blogs();

        /// <summary>
        /// Cache of loaded posts, filled by Initialize, Append and Load and trimmed by Remove.
        /// QueryHomeCalendar, QueryFor, QueryMessage and TopIndex copy it under ItemsLock, so their
        /// filtering loops run without holding the lock.
        /// </summary>
        private static List<BlogInfo> Items = new List<BlogInfo>();
        /// <summary>
        /// Index from id to the same post objects held in Items. Load answers from it first, and
        /// Append, Load and Initialize test it before adding, so each id is entered in it once.
        /// </summary>
        private static Hashtable hash = new Hashtable();
        // Requests share Items and hash: they are changed and read under this lock.
        private static readonly object ItemsLock = new object();
        /// <summary>
        /// Lowest and highest post id taken into the cache. Both at zero means nothing is loaded
        /// yet, which sends Initialize into its first-load branch. After that, each older block
        /// Initialize reads moves MinIndex down by 1000.
        /// </summary>
        public static int MinIndex = 0;
        public static int MaxIndex = 0;                                                                   //系统索引

        /// <summary>
        /// 在指定页面输出首页1#框架下的微博所要显示的数据
        /// </summary>
        /// <returns></returns>
        public static string ListForMobile(int idProject, int idBlog, int idUser, int idBrowser, int pageIndex, int pageSize, string sql,string format,string original,string SearchWords, string checkString)
        {
            // Row count reported by PageList. Below it becomes a page count, which this mobile
            // list does not display.
            int MaxCount = 0;
            // Posts come newest first by creation time. An empty page returns an empty string
            // before the requested single post is considered, so idBlog alone renders nothing
            // here.
            List<BlogInfo> items = Entity.PageList(pageIndex, pageSize, sql, "ORDER BY DCREATE DESC", out MaxCount);
            if (items.Count == 0)
            {
                return "";
            }


            if (idBlog > 0)                 //读取特定微博
            {
                // The requested post is read straight from the database, not through the cache,
                // and inserted at the head so it renders above the page.
                BlogInfo b = Entity.Load(idBlog);
                items.Insert(0, b);
            }

            if (items.Count == 0)
            {
                return "";
            }

            // Ceiling division into pages, so pageSize must not be zero. Example: 45 rows at 20
            // per page gives 45 % 20 = 5 and (45 - 5) / 20 + 1 = 3 pages, while 40 rows gives 40 /
            // 20 = 2.
            if (MaxCount % pageSize > 0)
            {
                MaxCount = (MaxCount - MaxCount % pageSize) / pageSize + 1;
            }
            else
            {
                MaxCount = MaxCount / pageSize;
            }

            StringBuilder ids = new StringBuilder();
            string sids = "";
            StringBuilder blogids = new StringBuilder();
            // Records ids already handled, so a post appearing twice in items (for example the
            // requested post also on the page) adds its id and its references to the lists once.
            Hashtable hashBlogs = new Hashtable();
            foreach (BlogInfo b in items)
            {
                if (hashBlogs[b.id] == null)
                {
                    hashBlogs.Add(b.id, b.id);
                    //读取专题列表
                    if (b.idHref > 0 && !("," + sids).Contains("," + b.idHref + ","))
                    {
                        // sids mirrors ids as text like "12,34," with a trailing comma. Prefixing
                        // a comma and searching for ",id," therefore matches whole ids only, so 3
                        // is not found inside ",13,". sids is refreshed at the end of each pass,
                        // so a reference repeated by a later post is skipped.
                        ids.Append(b.idHref + ",");
                    }
                    //读取转发
                    if (b.idTransmit > 0 && !("," + sids).Contains("," + b.idTransmit + ","))
                    {
                        ids.Append(b.idTransmit + ",");
                    }
                    //ID列表
                    blogids.Append(b.id + ",");
                    sids = ids.ToString();
                }
            }
            sids = XString.UnTail(ids.ToString());
            string Bs = XString.UnTail(blogids.ToString());
            // From here sids and Bs feed SQL IN lists. With no post ids the method returns an
            // empty string.
            if (Bs.Length < 1)
            {
                return "";
            }

            //
            // 读取转发
            //

            Hashtable hashsids = new Hashtable();

            // Forwarded and subject posts are fetched in one query and keyed by id in hashsids. A
            // reference to a post that no longer exists gets no entry, which later selects the
            // deleted-original text.
            if (sids.Length > 0)
            {
                List<BlogInfo> items_ids = Entity.Query("WHERE ID IN(" + sids + ")", "ORDER BY ID");
                foreach (BlogInfo u in items_ids)
                {
                    if (hashsids[u.id] == null)
                    {
                        hashsids.Add(u.id, u);
                    }
                }
            }


            //
            // 读取附件
            //

            List<DocumentInfo> Ds = XDocuments.Entity.Query("WHERE IDINFO IN(" + Bs + ")", "ORDER BY ID");

            //
            // 读取资料库
            //

            List<AttributeInfo> As = XAttributes.Query(Bs);

            int cursor = 1;

            StringBuilder sb = new StringBuilder();

            // The browsing user's id, login name and interests are passed to WeiboMagic for every
            // post. The interests become the highlighted focus words.
            UserInfo u_this = Users.Find(idBrowser);

            List<ParagraphInfo> QueryList = new List<ParagraphInfo>();
            foreach (BlogInfo b in items)
            {
                UserInfo u_post = Users.Find(b.idUser);                     //微博本人的信息

                // Each block is a div whose class carries the post id, with a background image
                // chosen by idStyle.
                sb.AppendLine("<div id=\"blog_ct\" class=\"blog_panel_" + b.id + "\" style=\"background-image:url(/images/blog/blog-style-" + b.idStyle + ".jpg);background-repeat:repeat-x;\">");

                sb.AppendLine("<table width=\"100%\" cellspacing=0 cellpadding=0 border=0 style=\"border-collapse:collapse;\">");

                // Marks go into their own buffer and are copied to the output only when at least
                // one mark was added, so a post without marks gets no marks row in the mobile
                // view.
                StringBuilder sb_mark = new StringBuilder();

                int mark_num = 0;

                sb_mark.AppendLine("<tr><td colspan=\"2\" style=\"text-align:right;padding-bottom:5px;\" valign=\"top\"><span id=\"marks_of_" + b.id + "\">");

                // As holds attributes for every post on the page, so each post scans the whole
                // list and keeps the entries whose idBlog matches its id.
                foreach (AttributeInfo att in As)
                {
                    if (att.idBlog == b.id)
                    {
                        sb_mark.Append("<span class=\"marks\">" + Common.Stars(att.cAttValue) + "</span>");
                        mark_num++;
                    }
                }
                sb_mark.Append("</span>");

                // A show time earlier than the creation time adds the reminder mark. List applies
                // a one-hour margin to the same test.
                if (b.dShow < b.dCreate)
                {
                    sb_mark.Append("<span class=\"marks\">★" + Z.C("预约提醒") + "★</span>");
                    mark_num++;
                }

                sb_mark.AppendLine("</td>");
                sb_mark.AppendLine("</tr>");


                if (mark_num > 0)
                {
                    sb.Append(sb_mark.ToString());
                }


                sb.AppendLine("<tr>");
                sb.AppendLine("<td rowspan=\"3\" style=\"width:55px;padding-top:3px;text-align:left;\" valign=\"top\"><img id=\"user_icon\" tips=\"" + b.idUser + "\" src=\"" + u_post.cAvatar + "\" width=\"50\" height=\"50\" onerror=\"ShowDefaultImage(this);\"></td>");
                sb.AppendLine("<td class=\"blog_content\" valign=\"top\">");

                // The project and subject line appears when no single user's posts are listed, or
                // when the post carries a project or a subject reference.
                if (idUser == 0 || b.idProject>0 || b.idHref > 0)
                {

                    if ((b.idProject) > 0)
                    {
                        ProjectInfo p = XProjects.Load(b.idProject);
                        sb.Append("项目&nbsp;:&nbsp;" + UrlHelper.ProjectUrl(p.id, p.cTitle) + " ");
                    }

                    // The subject tag is written only when the referenced post was found by the
                    // batch query.
                    if (hashsids[b.idHref] != null)
                    {
                        sb.Append("<a href=\"" + UrlHelper.SubjectUrl(b.idHref) + "\">[" + Z.C("专题") + "]</a> ");
                    }

                    sb.AppendLine("<br>");
                }

            

                // The author name line is left out for the browser's own posts.
                if (idBrowser != b.idUser)
                {
                    sb.AppendLine("<b><a id=\"user_icon\" tips=\"" + b.idUser + "\" href=\"" + UrlHelper.MemberUrl(b.idUser) + "\" style=\"font-size:14px;\">" + Users.NameOf(b.idUser).ToUpper() + "</a></b><br>");
                }

                sb.AppendLine("<div id=\"blog_m_memo\">");
                //
                // 这里是写入内容
                // 图表不显示
                // 图片太大不显示
                // 转发内容请使用转发专用列表
                //

                string m = WeiboMagic(b.id,b.cContent, u_this.id, u_this.cLoginName, u_this.cInterests, SearchWords,false,true);

                // WeiboMagic runs with create_subject false, so rendering never stores topics or
                // sends mention messages. It also runs with length_limit true, so long bodies end
                // in a link to the full post.
                sb.Append(m);
                sb.AppendLine("<br>");

                //
                // 不是转载的，下面是转发框，如果存在转发的话
                //
                if (b.idTransmit > 0)
                {
                    sb.Append("<div style=\"clear:both;height:10px;line-height:0px;font-size:1px;\"></div>");
                    // If the forwarded post is not in hashsids, the box shows the deleted-original
                    // notice instead of its content.
                    if (hashsids[b.idTransmit] != null)
                    {
                        BlogInfo b2 = (BlogInfo)hashsids[b.idTransmit];
                        sb.AppendLine("<div id=\"blog_transmit\">");

                        sb.AppendLine("<a id=\"user_icon\" tips=\"" + b2.idUser + "\" href=\"" + UrlHelper.MemberUrl(b2.idUser) + "\">" + Users.NameOf(b2.idUser).ToUpper() + "</a>&nbsp;:&nbsp;");
                        sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(b2.id) + "\">" + Z.C("原文") + "</a>&nbsp;:&nbsp;");

                        m = WeiboMagic(b2.id, b2.cContent, u_this.id, u_this.cLoginName, u_this.cInterests, SearchWords, false, true);
                        sb.Append(m + " ");
                        sb.AppendLine("</div>");
                    }
                    else
                    {
                        sb.AppendLine("<div id=\"blog_transmit\">" + Z.C("原微博已经被删除！") + "</div>");
                    }
                }
                sb.AppendLine("</div>");
                //
                // 行文结束
                //

                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("<tr>");

                sb.AppendLine("<td style=\"padding-top:10px;\">");


                // shown counts attachments already written for this post. The search hint
                // therefore appears once per post, ahead of the first attachment only.
                int shown = 0;
                foreach (DocumentInfo doc in Ds)                            //附件图标
                {
                    if (doc.idInfo == b.id)
                    {
                        if (SearchWords.Length > 0 && shown == 0)
                        {
                            sb.Append("<div style=\"clear:both;height:20px;font-size:10px;color:#006699;\">" + HttpUtility.HtmlEncode(SearchWords) + Z.C("还可能于附件之中，请点击附件查看") + "...</div>");
                        }
                        // The value from FileStyle picks the frame: 1 gets ImageFrame, 3
                        // AudioFrame and 4 VideoFrame, all fed the image URL. Any other value gets
                        // OfficeFrame, which takes the document id, extension and thumbnail.
                        int fileStyle = Common.FileStyle(doc.cExtention);
                        switch (fileStyle)
                        {
                            case 1:
                                {
                                    sb.Append(FileIcons.ImageFrame(doc.cImageUrl));
                                    break;
                                }
                            case 3:
                                {
                                    sb.Append(FileIcons.AudioFrame(doc.cImageUrl));
                                    break;
                                }
                            case 4:
                                {
                                    sb.Append(FileIcons.VideoFrame(doc.cImageUrl));
                                    break;
                                }
                            default:
                                {
                                    sb.Append(FileIcons.OfficeFrame(doc.id, doc.cExtention, doc.cThumbUrl));
                                    break;
                                }
                        }
                        shown++;
                    }
                }

                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");

                //
                // 底部框架
                //
                sb.AppendLine("<tr>");
                sb.AppendLine("<td style=\"padding-top:10px;\">");
                // The timestamp links to the mobile post page for this id.
                sb.Append("<a href=\"/Mobile/Blog.aspx?id=" + b.id + "\"><font class=\"font_like_href\">");

                // Posts from the current year drop the year. A post whose month and day also match
                // today shows the localized today label with the time only. Example: a post from
                // today at 09:30 shows the label plus 09:30, one from an earlier day this year
                // shows MM-dd HH:mm, and an older one shows yyyy-MM-dd HH:mm.
                if (b.dCreate.Year == DateTime.Now.Year)
                {
                    if (b.dCreate.Month == DateTime.Now.Month && b.dCreate.Day == DateTime.Now.Day)
                    {
                        sb.Append(Z.C("今天") + " " + b.dCreate.ToString("HH:mm") + " ");
                    }
                    else
                    {
                        sb.Append("" + b.dCreate.ToString("MM-dd HH:mm") + " ");
                    }
                }
                else
                {
                    sb.Append("" + b.dCreate.ToString("yyyy-MM-dd HH:mm") + " ");
                }

                sb.AppendLine("</a></font>");
                sb.AppendLine("" + Z.C("来自") + "<font class=\"font_like_href\">" + b.cClient + "</font> ");
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("</table>");

                //
                // 表格结束
                //
                sb.AppendLine("<div id=\"blog_d_clear\"></div>");

                sb.AppendLine("</div>");
                // Each block ends with an HTML comment holding the post id.
                sb.AppendLine("<!--" + b.id + "-->");

                // With search words, the finished block is moved out of sb into a ParagraphInfo
                // and sb is cleared, so blocks can be reordered after the loop.
                if (SearchWords.Length > 0)
                {
                    ParagraphInfo pi = new ParagraphInfo();
                    pi.Content = sb.ToString();
                    // Position is the offset of the post id in sql, counted from the first "(" and
                    // divided by 10, so blocks follow the order in which ids appear in the query
                    // text. Example: an id found 34 characters after the parenthesis gets position
                    // 3, and one found 5 characters after gets 0.
                    pi.Position = (sql.IndexOf(b.id + "") - sql.IndexOf("(")) / 10;
                    QueryList.Add(pi);
                    sb.Remove(0, sb.Length);
                }


                //
                // 递增游标
                //
                cursor++;
            }


            //坐标排序
            if (QueryList.Count > 0)
            {
                sb.Remove(0, sb.Length);
                // Ascending Position rebuilds the output in query order. List.Sort is not stable,
                // so blocks with equal positions keep no fixed relative order.
                QueryList.Sort((x, y) => Comparer<int>.Default.Compare(x.Position, y.Position));
                foreach (ParagraphInfo p in QueryList)
                {
                    sb.Append(p.Content);
                }
            }


            // Every "/Computer/" path built above, including the topic search links WeiboMagic
            // writes, is rewritten to "/Mobile/" in one pass.
            return (sb.ToString()).Replace("/Computer/", "/Mobile/");

        }


        /// <summary>
        /// The seven-name table is indexed by DayOfWeek, which counts from Sunday as 0, so a
        /// Wednesday gives index 3. When the configuration is neither Chinese nor English the
        /// result is an empty string.
        /// </summary>
        public static string WeekdayChinese(DateTime dt)
        {
            if (XConfig.IsChinese)
            {
                string[] WeekOfDay = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };

                return WeekOfDay[Convert.ToInt16(dt.DayOfWeek)];
            }
            else if (XConfig.IsEnglish)
            {
                string[] WeekOfDay = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
                return WeekOfDay[Convert.ToInt16(dt.DayOfWeek)];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Highlights plain text with ordinary string replaces, so every occurrence is wrapped.
        /// Each focus word longer than one character is wrapped in a font tag of class fz first.
        /// Then each analyzer result, taken from its Words without the first character, is wrapped
        /// in class fy.
        /// </summary>
        private static string ReplaceX(string inputString, string[] fa, List<AnalyzerList> sa)
        {
            if (fa.Length > 0)
            {
                foreach (string f in fa)
                {
                    if (f.Length > 1)
                    {
                        inputString = inputString.Replace(f, "<font class=\"fz\">" + f + "</font>");
                    }
                }
            }
            if (sa.Count > 0)
            {
                foreach (AnalyzerList a in sa)
                {
                    string s = a.Words.Substring(1);
                    inputString = inputString.Replace(s, "<font class=\"fy\">" + s + "</font>");
                }
            }
            return inputString;
        }

        /// <summary>
        /// Converts a raw body to display HTML line by line, scanning each character. "#" starts a
        /// topic, "@" starts a mention, and everything else collects in plain. plain is flushed
        /// through ReplaceX whenever a topic or mention begins and at the end of each line. With
        /// create_subject true, topics are stored and mentioned users get a message. With
        /// length_limit true, output stops near 256 counted characters and ends with a link to the
        /// post.
        /// </summary>
        public static string WeiboMagic(int blogId,string inputString, int browserId, string browserName, string focusWords,string searchWords,bool create_subject,bool length_limit)
        {
            StringBuilder sb = new StringBuilder();
            // Focus words are the interests split on spaces with empty entries dropped, so an
            // empty string gives no fz highlights.
            string[] focus = focusWords.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);


            //
            // 提取
            //
            List<AnalyzerList> searchinx = new List<AnalyzerList>();
            if (searchWords.Length > 0)
            {
                // XLucene.Analyzer runs only when search words are present. Its results drive the
                // fy highlighting in ReplaceX.
                searchinx = XLucene.Analyzer(searchWords);
            }


            // lenx adds up, over all lines, the characters seen inside HTML tags. The final
            // cut-off subtracts it, so tag text does not count toward the 256 limit.
            int lenx = 0; //新段落是副文本，
            // Lines are split on newline and empty ones dropped. A post of more than three lines
            // gets an indent and a line break per line. Shorter posts run together with neither.
            string[] mess = inputString.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pp in mess)
            {

                // Encoded apostrophes become "'", and carriage returns and tabs become spaces,
                // before scanning. A line that is blank after this is skipped.
                string p = pp.Replace("&#39;", "'");

                p = p.Replace("\r", " ").Replace("\t", " "); //销毁替换符号
                if (p.Trim().Length < 1)
                {
                    continue;
                }

                // Lines that do not already begin with a full-width space get two full-width
                // spaces in front.
                if (mess.Length > 3 && !p.StartsWith("　"))                   //未缩进
                {
                    sb.Append("　　");
                }

                StringBuilder tag = new StringBuilder();
                StringBuilder plain = new StringBuilder();

                Boolean tag_html = false;
                int len_html = 0;
                string ch = "";
                string next = "";

                // Characters are read as one-character strings. The topic and mention branches
                // move i forward themselves as they consume characters.
                for (int i = 0; i < p.Length; i++)
                {
                    ch = p.Substring(i, 1);


                    // Topic scan: tag starts with "#" and grows until a closing "#" or a space
                    // (both kept), an "@" (not kept), the line end, or 32 characters. Example: for
                    // "#news# ok" tag becomes "#news#", and the loop's i++ then moves past the
                    // closing "#".
                    if (ch == "#")                              //话题标签
                    {
                        //先读取CC
                        if (plain.Length > 0)
                        {
                            sb.Append(ReplaceX(plain.ToString(), focus, searchinx));
                            plain.Remove(0, plain.Length);
                        }

                        tag.Remove(0, tag.Length);
                        tag.Append(ch);

                        next = "";
                        i++;
                        Boolean exists = false;
                        while (i < p.Length && tag.Length < 32)
                        {
                            next = p.Substring(i, 1);
                            if (next == "#")
                            {
                                tag.Append(next);
                                break; //# 之后的 | 结束
                            }
                            if (next == " ")
                            {
                                tag.Append(" ");//为符号安排左右空格
                                break;
                            }
                            if (next == "@")
                            {
                                exists = true;
                                break;
                            }

                            tag.Append(next);
                            i++;
                        }

                        string hashtag = tag.ToString();
                        // A tag ending in "#" with 3 to 31 characters becomes a search link on its
                        // text without "#", so "#news#" links a search for "news". An unclosed tag
                        // such as "#news " is written as highlighted text followed by a space.
                        if (hashtag.Length > 1)
                        {
                            if (hashtag.EndsWith("#") && hashtag.Length > 2 && hashtag.Length < 32)
                            {
                                sb.Append(" <a href=\"/Computer/Search.aspx?q=" + XString.UrlEncrypt(hashtag.Replace("#", "")) + "&s=d\">" + hashtag + "</a> ");

                                // 标签入库
                                if (create_subject)
                                {
                                    if (hashtag.Length > 64)
                                    { hashtag = hashtag.Substring(0, 64); }

                                    // The topic is stored with the browser id as its owner and its
                                    // "#" characters removed.
                                    XTopics.Entity.Insert(new TopicInfo(browserId, hashtag.Replace("#", "")));
                                }
                            }
                            else if (hashtag.Length >= 2)
                            {
                                sb.Append(ReplaceX(hashtag, focus, searchinx) + " ");
                            }
                            else
                            {
                                sb.Append(hashtag + " ");
                            }
                        }
                        // When the scan stopped at "@", i steps back one, so the loop's i++ lands
                        // on that "@" and the mention branch handles it.
                        if (exists)
                        {
                            i--;
                        }
                        continue;                               //进入到了下一个字符@ or '正常字符'
                    }

                    // Mention scan: collects characters after "@" until "#", "@" or a space (none
                    // kept), the line end, 32 characters, or until the text gathered so far names
                    // an existing user. Example "@bob hi": the space ends the scan at "@bob". If a
                    // user "bo" also exists, the scan stops at "@bo" and the final "b" is read as
                    // plain text.
                    if (ch == "@")
                    {
                        //先读取CC
                        if (plain.Length > 0)
                        {
                            sb.Append(ReplaceX(plain.ToString(), focus, searchinx));
                            plain.Remove(0, plain.Length);
                        }

                        tag.Remove(0, tag.Length);
                        tag.Append(ch);

                        next = "";
                        i++;
                        Boolean exists = false;
                        while (i < p.Length && tag.Length < 32)
                        {
                            next = p.Substring(i, 1);
                            if (next == "#")
                            {
                                exists = true;
                                break; //End
                            }
                            if (next == "@")
                            {
                                exists = true;
                                break;
                            }
                            if (next == " ")
                            {
                                exists = true;
                                break;
                            }
                            if (tag.Length > 1)                   //解析用户名
                            {
                                int idu = 0;
                                UserInfo uu = Users.FindByName(tag.ToString().Substring(1));
                                idu = uu.id;

                                if (idu>0)                         //这个用户名存在的话
                                {
                                    exists = true;
                                    break;
                                }


                            }
                            tag.Append(next);
                            i++;
                        }

                        // The collected name is looked up once more. A match becomes a member link
                        // with the user id in tips, and anything else is written as highlighted
                        // text plus a space.
                        if (tag.Length > 1)
                        {
                            int user_id = 0;
                            UserInfo uu2 = Users.FindByName(tag.ToString().Substring(1));
                            user_id = uu2.id;
                            if (user_id > 0)
                            {
                                sb.Append(" <a id=\"user_icon\" tips=\"" + user_id + "\" href=\"" + UrlHelper.MemberUrl(user_id) + "\">" + tag.ToString() + "</a> ");

                                    // With create_subject, the mentioned user gets a message
                                    // linking to the post. The message code comes from
                                    // XMessage.CodeOfSayto of the post and user ids, the sender is
                                    // the browser, and the text follows the language flags.
                                    if (create_subject)
                                    {
                                        StringBuilder blog_message = new StringBuilder();
                                        if (XConfig.IsChinese)
                                        {
                                            blog_message.Append("呵呵！" + browserName + "的微博提到您！<a href=\"" + UrlHelper.BlogUrl(blogId) + "\">点击查看</a>！");
                                        }
                                        if (XConfig.IsEnglish)
                                        {
                                            blog_message.Append("" + browserName + " @YOU <a href=\"" + UrlHelper.BlogUrl(blogId) + "\">click to read...</a>！");
                                        }
                                        XMessage.Append(new MessageInfo(XMessage.CodeOfSayto(blogId,user_id),user_id,browserId,blog_message.ToString()));
                                    }
                            }
                            else
                            {
                                string ss = tag.ToString();
                                if (ss.Length >= 2)
                                {
                                    sb.Append(ReplaceX(ss, focus, searchinx) + " ");
                                }
                                else
                                {
                                    sb.Append(ss + " ");
                                }
                            }
                        }
                        // As with topics, the character that ended the scan is read again by the
                        // main loop.
                        if (exists)
                        {
                            i--;
                        }
                        continue;                               //进入到了下一个字符@ or '正常字符'
                    }


                    // Plain text is gathered and highlighted later in one ReplaceX call rather
                    // than character by character.
                    plain.Append(ch);      //抓取主要的微博的内容……

                    // tag_html marks being inside an HTML tag. Characters after "<" up to but not
                    // including ">" are counted in len_html and lenx. "<" itself takes this
                    // branch, so it is neither counted nor tested against the limit.
                    if (ch == "<")
                    {
                        tag_html = true;
                    }
                    else
                    {
                        if (ch == ">")
                        {
                            tag_html = false;
                        }
                        if (tag_html)
                        {
                            len_html++;                           //过滤HTML时的代码……因为这个HTML字符不计入实际码率
                            lenx++;
                        }

                        // The test counts output so far plus pending plain text, minus this line's
                        // tag characters. Example: sb at 200, plain at 60 with 4 tag characters
                        // gives 256, so the line stops here.
                        if (length_limit && (sb.Length + plain.Length - len_html) >= 256)
                        {
                            break;
                        }
                    }
                } //一个段落的结束
                // Remaining plain text is flushed even when the scan broke off early.
                if (plain.Length > 0)
                {
                    sb.Append(ReplaceX(plain.ToString(), focus, searchinx));
                }
                if (mess.Length > 3)
                {
                    sb.AppendLine("<br>");
                }

                // After each line, if output minus all tag characters has reached 256, a "...(N
                // bytes)" link is added, where N is XString.StringLength of the whole body.
                // Full-width spaces, tabs and line breaks are then stripped, <br> becomes a space,
                // and later lines are dropped.
                if (length_limit && (sb.Length - lenx) >= 256)
                {
                    sb.Append("...(<a href=\"" + UrlHelper.BlogUrl(blogId) + "\">" + XString.StringLength(inputString) + "bytes</a>)");

                    string sz = sb.ToString();
                    sz = sz.Replace("　", "").Replace("\t", "").Replace("\n", "").Replace("\r", "").Replace("<br>", " ");

                    //
                    // 如果是搜索结果，为了排版，全部删除回车
                    //
                    return sz;
                }
            }

            // Without length_limit, or when the body fits, every line is returned with its indents
            // and breaks.
            return sb.ToString();
        }



        /// <summary>
        /// 判断某个微博是否可以看
        /// </summary>
        /// <param name="u_id">浏览者ID</param>
        /// <param name="u_depart">浏览者部门</param>
        /// <param name="b">微博</param>
        /// <returns></returns>
        public static bool CanRead(int u_id, int u_depart, BlogInfo b)
        {
            // Passes the post's style, author, project, department and creation time to the rule
            // overload below.
            return CanRead(u_id, u_depart, b.idStyle, b.idUser, b.idProject, b.idDepartment, b.dCreate);
        }

        /// <summary>
        /// 判断某个微博是否可以看
        /// </summary>
        /// <param name="u_id">浏览者ID</param>
        /// <param name="u_depart">浏览者部门</param>
        /// <param name="style">微博类型</param>
        /// <param name="iduser">微博发送人ID</param>
        /// <param name="prj">项目ID</param>
        /// <param name="depart">部门ID</param>
        /// <param name="d">微博发送时间</param>
        /// <returns></returns>
        public static bool CanRead(int u_id, int u_depart, int style, int iduser, int prj, int depart,DateTime d)
        {
            // Rules run in order and the first match decides. The author may always read, and
            // anyone else is refused a post dated more than one minute ahead. Weibo and Public are
            // open, Department needs the same department, Private is refused, and Project needs
            // XJoiners.Find membership. A Department post from another department falls through to
            // false.
            if (iduser == u_id)
            {
                return true;
            }

            if (d>DateTime.Now.AddMinutes(1))
            {
                return false;
            }

            if (style == (int)BlogStyle.Weibo)
            {
                return true;
            }

            if (style == (int)BlogStyle.Public)
            {
                return true;
            }

            if (style == (int)BlogStyle.Department)
            {
                if (depart == u_depart)
                {
                    return true;
                }
            }
            if (style == (int)BlogStyle.Private)
            {
                return false;
            }

            if (style == (int)BlogStyle.Project)
            {
                if (XJoiners.Find(prj, u_id))
                {
                    return true;
                }
            }

            return false;
        }




        /// <summary>
        /// 显示构建排行榜
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string TopList(int num)
        {
            //
            // 虽然可以方便抓取，但是注意只读取了本月的和广场的微博！
            //
            List<BlogInfo> items = Entity.Query("WHERE IDSTYLE<=" + (int)BlogStyle.Public + " AND DCREATE>'" + DateTime.Now.AddMonths(-1).ToString(Common.F1) + "'", "ORDER BY (IDISCUSS+ITRANSMIT) DESC,DCREATE DESC");

            // The query keeps posts whose style value is at most Public's, created within the last
            // month, ordered by comments plus forwards and then newest first. order counts only
            // rows actually written, so a post whose author lookup gives id 0 uses no rank. The
            // loop stops once num rows exist, so num 10 gives ranks 01 to 10.
            int order = 1;
            StringBuilder sb_0 = new StringBuilder();
            sb_0.AppendLine("<style>");
            sb_0.AppendLine(".list_table td { padding:5px; }");
            sb_0.AppendLine(".list_table .ttd { width:40px;text-align:center; }");
            sb_0.AppendLine(".list_table .ttr { background-color:#F0F0FF;font-weight:bold; }");
            sb_0.AppendLine("</style>");
            sb_0.AppendLine("<table class=\"list_table\" width=\"100%\" border=\"1\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            sb_0.AppendLine("<tr class=\"ttr\"><td nowrap>序号</td><td nowrap>博主</td><td nowrap>微博(仅1个月内广场或公告)</td><td nowrap>评论</td><td nowrap>转发</td></tr>");
            if(items.Count>0)
            {
                foreach (BlogInfo b in items)
                {
                    UserInfo u = Users.Find(b.idUser);

                    if (u.id > 0)
                    { 
                        sb_0.AppendLine("<tr>");
                        // {0:D2} pads the rank to two digits, so 7 shows as 07.
                        sb_0.AppendLine("<td class=\"ttd\">" + string.Format("{0:D2}", order) + "</td>");                                                    //序号
                        sb_0.AppendLine("<td nowrap><a href=\"" + UrlHelper.MemberUrl(b.idUser) + "\">" + u.cLoginName + "</a></td>");
                        // No browser, name, focus or search words are given, so nothing is
                        // highlighted and nothing is stored.
                        string m = WeiboMagic(b.id,b.cContent, 0, "", "", "",false,true);
                        sb_0.AppendLine("<td>" + Common.DateFormating(b.dCreate) + "<br>" + m + " <a href=\"" + UrlHelper.BlogUrl(b.id) + "\">...</a></td>");
                        sb_0.AppendLine("<td nowrap>" + b.iDiscuss + "</td>");
                        sb_0.AppendLine("<td nowrap>" + b.iTransmit + "</td>");

                        sb_0.AppendLine("</tr>");
                        order++;
                    }


                    if (order > num)
                    {
                        break;
                    }
                }
            }
            else 
            {
                sb_0.AppendLine("<tr><td colspan=\"3\"><br><br>尚无微博(仅广场或公告)!<br></td></tr>");
            }

            // The header row is repeated at the foot of the table.
            sb_0.AppendLine("<tr class=\"ttr\"><td>序号</td><td>博主</td><td>微博(仅1个月内广场或公告)</td><td>评论</td><td>转发</td></tr>");
            sb_0.AppendLine("</table>");
            return sb_0.ToString();
        }


        /// <summary>
        /// 初始化系统的时候执行
        /// </summary>
        public static void Initialize()
        {
            // The first call, with both indexes at zero, loads the newest posts into the cache.
            // Later calls read older blocks of 1000 ids, and only while MinIndex is at least
            // 199999000; below that they return at once.
            if (MinIndex == 0 && MaxIndex == 0)
            {
                // Asks for the 1000 posts with the highest ids.
                List<BlogInfo> loaded = Entity.Query("TOP 1000 *", "ORDER BY ID DESC");

                // An empty table leaves both indexes at zero, so the next call tries the first
                // load again.
                if (loaded.Count == 0)
                {
                    return;
                }
                // The loaded list replaces the cache. Each post is passed to XLucene.Append and
                // added to hash while MinIndex and MaxIndex widen, and the zero start of MinIndex
                // is replaced by the first id before any comparison.
                lock (ItemsLock)
                {
                    Items = loaded;

                    foreach (BlogInfo b in Items)
                    {
                        XLucene.Append(b.id, "", b.idStyle, b.idProject, b.idDepartment, b.idUser, b.dCreate, b.cContent);
                        if (MinIndex == 0)
                        {
                            MinIndex = b.id;
                        }
                        if (MinIndex > b.id)
                        {
                            MinIndex = b.id;
                        }
                        if (MaxIndex < b.id)
                        {
                            MaxIndex = b.id;
                        }
                        if (hash[b.id] == null)
                        {
                            hash.Add(b.id, b);
                        }
                    }

                    // MaxIndex + 1 is passed as the upper value, the same shape as the call in the
                    // branch below. There the query takes ids from the lower value up to but not
                    // including the upper one.
                    XDocuments.Initialize(MinIndex, MaxIndex + 1, Items);
                }
            }
            else
            {
                //
                // 不多于20万条记录
                //
                if (MinIndex < 199999000)
                {
                    return;
                }

                //
                // 读取上个部分
                // 读取最近1000条记录
                //
                List<BlogInfo> tempItems = Entity.Query("WHERE (ID>=" + (MinIndex - 1000) + " AND ID<" + MinIndex + ")", "");
                // The block just under MinIndex is indexed and handed to XDocuments but not added
                // to Items or hash. Example: MinIndex 200000500 reads ids 199999500 to 200000499
                // and then becomes 199999500. An empty block returns without moving MinIndex.
                if (tempItems.Count == 0)
                {
                    return;
                }
                foreach (BlogInfo b in tempItems)
                {
                    XLucene.Append(b.id, "", b.idStyle, b.idProject, b.idDepartment, b.idUser, b.dCreate, b.cContent);
                }
                XDocuments.Initialize((MinIndex - 1000), MinIndex, tempItems);
                MinIndex -= 1000;
            }
        }

        /// <summary>
        /// Adds a new post under the lock, raising MaxIndex and setting MinIndex when unset. An id
        /// already in hash is still appended to Items, while hash keeps the first object.
        /// </summary>
        public static void Append(BlogInfo blog)
        {
            lock (ItemsLock)
            {
                Items.Add(blog);
                if (MinIndex == 0) { MinIndex = blog.id; }      // Initialize (every 3 s) then loads no second copy
                if (MaxIndex < blog.id) { MaxIndex = blog.id; }
                if (hash[blog.id] == null)
                {
                    hash.Add(blog.id, blog);
                }
            }
        }

        /// <summary>
        /// Drops the id from hash and the first matching post from Items. The break is required
        /// because changing a List during foreach makes the next iteration throw. An unknown id
        /// changes nothing.
        /// </summary>
        public static void Remove(int id)
        {
            lock (ItemsLock)
            {
                hash.Remove(id);
                foreach (BlogInfo b in Items)
                {
                    if (b.id == id)
                    {
                        Items.Remove(b);
                        break;
                    }
                }
            }
        }

        public static void RemoveOf(int idUser)
        {
            // FindAll returns a separate list, so Remove can change Items while this loop runs.
            // Remove takes ItemsLock again, which the same thread may do because C# locks are
            // reentrant.
            lock (ItemsLock) { foreach (BlogInfo b in Items.FindAll(x => x.idUser == idUser)) { Remove(b.id); } }
        }

        /// <summary>
        /// Answers from hash when it can, otherwise from the database. The database read happens
        /// while ItemsLock is held, so other cache users wait for it.
        /// </summary>
        public static BlogInfo Load(int id)
        {
            lock (ItemsLock)
            {
                if (hash[id] != null)
                {
                    return (BlogInfo)hash[id];
                }
                else
                {
                    BlogInfo b = Entity.Load(id);
                    if (b.id > 0) { Items.Add(b); hash.Add(b.id, b); }     // no empty message (id 0) in the timelines
                    return b;
                }
            }
        }

        /// <summary>
        /// Returns cached posts created from dv_m1 to dv_m2 inclusive that the user wrote, that
        /// belong to a project the user joined, or that share the user's non-zero department.
        /// Results are sorted by ascending id, and style is not consulted. Posts outside the cache
        /// are not seen.
        /// </summary>
        public static List<BlogInfo> QueryHomeCalendar(int user ,DateTime dv_m1,DateTime dv_m2)
        {
            UserInfo u_this = Users.Find(user);

            List<BlogInfo> items = new List<BlogInfo>();

            // The copy is taken under the lock, so the XJoiners calls below run without holding
            // ItemsLock.
            List<BlogInfo> all; lock (ItemsLock) { all = new List<BlogInfo>(Items); }
            foreach (BlogInfo b in all)
            {
                if (b.dCreate < dv_m1)
                {
                    continue;
                }
                if (b.dCreate > dv_m2)
                {
                    continue;
                }

                if (b.idUser == user)
                {
                    items.Add(b);
                }
                else if (b.idProject > 0 && XJoiners.Find(b.idProject, user))
                {
                    items.Add(b);
                }
                else if (b.idDepartment > 0 && b.idDepartment == u_this.idDepartment)
                {
                    items.Add(b);
                }
            }

            items.Sort((x, y) => Comparer<int>.Default.Compare(x.id, y.id));
            return items;
        }

        /// <summary>
        /// 读取微博(近7日)
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static List<BlogInfo> QueryFor(int user)
        {
            UserInfo u_this = Users.Find(user);

            List<BlogInfo> items = new List<BlogInfo>();

            List<BlogInfo> all; lock (ItemsLock) { all = new List<BlogInfo>(Items); }
            foreach (BlogInfo b in all)
            {
                // Keeps cached posts from the last seven days up to now that CanRead allows for
                // this user and department.
                if (b.dCreate < DateTime.Now.AddDays(-7))
                {
                    continue;
                }
                if (b.dCreate > DateTime.Now)
                {
                    continue;
                }

                if (CanRead(user, u_this.idDepartment, b))
                {
                    items.Add(b);
                }
            }
            // Comparing y to x sorts by creation time, newest first.
            items.Sort((x, y) => Comparer<DateTime>.Default.Compare(y.dCreate, x.dCreate));
            return items;
        }

        /// <summary>
        /// Lists cached posts whose id is above works, so works 500 keeps 501 and up. A post must
        /// not be in the future, not be the user's own and not be Private. When a project or
        /// department is set, it must also pass the matching membership test. Newest id comes
        /// first.
        /// </summary>
        public static List<BlogInfo> QueryMessage(int user,int works)
        {
            UserInfo u_this = Users.Find(user);

            List<BlogInfo> result = new List<BlogInfo>();

            List<BlogInfo> all; lock (ItemsLock) { all = new List<BlogInfo>(Items); }
            foreach (BlogInfo b in all)
            {
                if (b.id<=works)
                {
                    continue;
                }

                if (b.dCreate > DateTime.Now)
                {
                    continue;
                }
                if (b.idUser == user)
                {
                    continue;
                }
                if (b.idStyle == (int)BlogStyle.Private)
                {
                    continue;
                }

                // Unlike CanRead, a post that has both a project and a department must pass both
                // tests.
                if (b.idProject > 0)
                {
                    if (XJoiners.Find(b.idProject, user) == false)
                    {
                        continue;
                    }
                }
                if (b.idDepartment > 0)
                {
                    if (b.idDepartment != u_this.idDepartment)
                    {
                        continue;
                    }
                }

                result.Add(b);
            }

            result.Sort((x, y) => Comparer<int>.Default.Compare(y.id, x.id));
            return result;
        }

        /// <summary>
        /// Returns the highest cached post id that passes the filter chosen by cmd, from 0 to 3.
        /// Another cmd value, or no match, returns 0, and future-dated posts are skipped in every
        /// mode.
        /// </summary>
        public static int TopIndex(int user, int cmd)
        {
            int idx = 0;

            if (cmd < 0 || cmd > 3)
            {
                return idx;
            }

            UserInfo u_this = Users.Find(user);

            List<BlogInfo> all; lock (ItemsLock) { all = new List<BlogInfo>(Items); }
            foreach (BlogInfo b in all)
            {
                if (b.dCreate > DateTime.Now)
                {
                    continue;
                }
                // Ids not above the best found so far are skipped before the filter runs.
                if (b.id <= idx)
                {
                    continue;
                }
                switch (cmd)
                {
                    // Mode 0: a Weibo post by another author the user focuses on ends the search
                    // at once with its id, even if a higher id comes later in the cache. Weibo
                    // posts by the user or by unfocused authors are skipped. Public counts,
                    // Department needs the same department, and any other style needs the user as
                    // author or as a project member.
                    case 0:                     //广场的过滤规则
                        {
                            if (b.idStyle == (int)BlogStyle.Weibo)
                            {
                                if (b.idUser == user || !XFocus.IsMyFocus(user, b.idUser))
                                {
                                    continue;
                                }
                                return b.id;
                            }
                            if (b.idStyle == (int)BlogStyle.Public)
                            {
                                break;
                            }
                            if (b.idStyle == (int)BlogStyle.Department)
                            {
                                if (b.idDepartment != u_this.idDepartment)
                                {
                                    continue;
                                }
                            }
                            else if (b.idUser != user && (b.idProject <= 0 || !XJoiners.Find(b.idProject, user)))
                            {
                                continue;
                            }
                            break;
                        }
                    // Mode 1 keeps Public posts only.
                    case 1:
                        {
                            if (b.idStyle != (int)BlogStyle.Public)
                            {
                                continue;
                            }
                            break;
                        }
                    // Mode 2 keeps Project posts with a project id the user has joined.
                    case 2:
                        {
                            if (b.idStyle != (int)BlogStyle.Project || b.idProject == 0)
                            {
                                continue;
                            }
                            if (!XJoiners.Find(b.idProject, user))
                            {
                                continue;
                            }
                            break;
                        }
                    // Mode 3 keeps the user's own Private posts.
                    case 3:
                        {
                            if (b.idStyle != (int)BlogStyle.Private || b.idUser != user)
                            {
                                continue;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // A break out of the switch arrives here and raises idx, while continue skips the
                // update.
                if (b.id > idx)
                {
                    idx = b.id;
                }
            }

            return idx;
        }

        /// <summary>
        /// 列出微博表单
        /// </summary>
        /// <param name="idUser">0表示不限定某人的微博，其它表示读某个人的所有微博</param>
        /// <param name="idBrowser">浏览者ID</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页数量</param>
        /// <param name="sql">其它查询条件</param>
        /// <param name="format">其它链接格式，需要挂接的参数</param>
        /// <param name="max_index">最大索引，方便用户获取自己是否有新微博</param>
        /// <returns></returns>
        public static string List(int idProject, int idBlog,int idUser, int idBrowser, int pageIndex, int pageSize,string sql,string format,string original,string SearchWords,string checkString,out int max_index)
        {
            // max_index is set first so every early return still assigns the out parameter.
            max_index = 0;

			int MaxCount = 0;
            int total = 0;

            List<BlogInfo> items = new List<BlogInfo>();
            // With sql, a database page is read and total keeps its row count for the pager.
            // Without sql the browser's cached seven-day view from QueryFor is used and MaxCount
            // stays 0, so the pager reports 0 pages.
            if (sql.Length > 0)
            {
                items = Entity.PageList(pageIndex, pageSize, sql, "ORDER BY DCREATE DESC",out MaxCount);
                total = MaxCount;
            }
            else
            {
                items = QueryFor(idBrowser);
            }


            if (idBlog > 0)                 //读取特定微博
            {
                // The requested post is read from the database and placed first, even when the
                // page already holds it.
                BlogInfo b = Entity.Load(idBlog);
                items.Insert(0, b);
            }



			if (items.Count == 0)
            {
                return "";
            }

			// Pages are counted by rounding up: 41 rows at 20 per page gives 3. pageSize must not
			// be zero here either.
			if (MaxCount % pageSize > 0)
            {
                MaxCount = (MaxCount - MaxCount % pageSize) / pageSize + 1;
            }
            else
            {
                MaxCount = MaxCount / pageSize;
            }


            StringBuilder ids = new StringBuilder();
            string sids = "";
            StringBuilder blogids = new StringBuilder();
            // Each id passes through once, so a repeated post adds its id and its forwarded and
            // subject references to the IN lists once.
            Hashtable hashBlogs = new Hashtable();
            foreach (BlogInfo b in items)
            {
                if (hashBlogs[b.id] == null)
                {
                    hashBlogs.Add(b.id, b.id);
                    //读取专题列表
                    if (b.idHref > 0 && !("," + sids).Contains("," + b.idHref + ","))
                    {
                        ids.Append(b.idHref + ",");
                    }
                    //读取转发
                    if (b.idTransmit > 0 && !("," + sids).Contains("," + b.idTransmit + ","))
                    {
                        ids.Append(b.idTransmit + ",");
                    }
                    //ID列表
                    blogids.Append(b.id + ",");
                    sids = ids.ToString();
                }
            }
            sids = XString.UnTail(ids.ToString());
            string Bs = XString.UnTail(blogids.ToString());
            if (Bs.Length < 1)
            {
                return "";
            }

            //
            // 读取转发
            //

            Hashtable hashsids = new Hashtable();

            // Referenced posts are loaded together and kept by id for the forward boxes and
            // subject links below.
            if (sids.Length > 0)
            {
                List<BlogInfo> items_ids = Entity.Query("WHERE ID IN(" + sids + ")","ORDER BY ID");
                foreach (BlogInfo u in items_ids)
                {
                    if (hashsids[u.id] == null)
                    {
                        hashsids.Add(u.id, u);
                    }
                }
            }


            //
            // 读取附件
            //

            List<DocumentInfo> Ds = XDocuments.Entity.Query("WHERE IDINFO IN(" + Bs + ")", "ORDER BY ID");

            //
            // 读取资料库
            //

            List<AttributeInfo> As = XAttributes.Query(Bs);


            int cursor = 1;

            StringBuilder sb = new StringBuilder();

            UserInfo u_this = Users.Find(idBrowser);

            // newWorks keeps the highest id rendered and is handed out as max_index, so a caller
            // can compare it against later cache ids.
            int newWorks = 0;

            List<ParagraphInfo> QueryList = new List<ParagraphInfo>();

            foreach (BlogInfo b in items)
            {
                if (newWorks < b.id)
                {
                    newWorks = b.id;
                }

                UserInfo u_post = Users.Find(b.idUser);                     //微博本人的信息

                sb.AppendLine("<div id=\"blog_ct\" class=\"blog_panel_" + b.id + "\">");

                sb.AppendLine("<table width=\"638\" cellspacing=0 cellpadding=0 border=0 style=\"border-collapse:collapse;\">");

                StringBuilder sb_mark = new StringBuilder();

                int mark_num = 0;

                // The attribute marks and the reminder mark are collected first and written only
                // if any exist.
                sb_mark.AppendLine("<tr><td colspan=\"2\" style=\"text-align:right;padding-bottom:5px;\" valign=\"top\" id=\"marks_of_" + b.id + "\">");
                
                foreach (AttributeInfo att in As)
                {
                    if (att.idBlog == b.id)
                    {
                        sb_mark.Append("<div class=\"marks\" style=\"float:right;\">"+Common.Stars(att.cAttValue)+"</div>");
                        mark_num++;
                    }
                }

                // The reminder mark needs dShow more than one hour before dCreate. Example: show
                // at 10:00 and create at 11:30 adds the mark, while create at 10:45 does not.
                if (b.dShow.AddHours(1) < b.dCreate)
                {
                    sb_mark.Append("<div class=\"markt\" style=\"float:right;\">★" + Z.C("预约提醒") + "★</div>");
                    mark_num++;
                }

                sb_mark.AppendLine("</td>");
                sb_mark.AppendLine("</tr>");

                
                // Without marks, an empty row still carries a marks_of_ span with the post id, so
                // that element id exists for every post.
                if (mark_num > 0)
                {
                    sb.Append(sb_mark.ToString());
                }else{
                    sb.AppendLine("<tr style=\"text-align:right;height:10px;\"><td colspan=\"2\"><span id=\"marks_of_" + b.id + "\"></span></td></tr>");
                }
                    



                sb.AppendLine("<tr>");
                sb.AppendLine("<td rowspan=\"3\" style=\"width:65px;padding-top:3px;text-align:left;\" valign=\"top\">");
            

                // Other authors' avatars carry the user_icon id and tips. The browser's own avatar
                // has neither, and both navigate to the member page on click.
                if (idBrowser != b.idUser)
                {
                    sb.AppendLine("<img id=\"user_icon\" tips=\"" + b.idUser + "\" src=\"" + u_post.cAvatar + "\" width=\"50\" height=\"50\" style=\"border:solid 1px #EEEEEE;\" onerror=\"ShowDefaultImage(this);\" onclick=\"window.location='" + UrlHelper.MemberUrl(b.idUser) + "';\">");

                }
                else
                {
                    sb.AppendLine("<img src=\"" + u_post.cAvatar + "\" width=\"50\" height=\"50\" style=\"border:solid 1px #EEEEEE;\" onerror=\"ShowDefaultImage(this);\" onclick=\"window.location='" + UrlHelper.MemberUrl(b.idUser) + "';\">");
                }
                sb.AppendLine("</td>");

                //
                // 推荐查看原文
                //

                sb.AppendLine("<td class=\"blog_content\" valign=\"top\">");

                // The fresh mark appears for posts created between two minutes ago and five
                // minutes ahead.
                if ((b.dCreate > DateTime.Now.AddMinutes(-2)) && b.dCreate < DateTime.Now.AddMinutes(5))
                {
                    sb.AppendLine("<div class=\"marke\" style=\"float:right;\">★" + Z.C("新鲜出炉") + "★</div>");
                }



                // The project line is skipped when the list already belongs to one project. An
                // empty project title shows the deleted text instead of a link.
                if (b.idProject > 0 && idProject == 0)
                {
                    ProjectInfo p = XProjects.Load(b.idProject);

                    if (p.cTitle.Length > 0)
                    {
                        sb.Append("" + Z.C("项目") + "&nbsp;:&nbsp;" + UrlHelper.ProjectUrl(p.id, p.cTitle) + " ");
                    }
                    else
                    {
                        sb.Append("" + Z.C("项目") + "&nbsp;:&nbsp;" + Z.C("已经被删除！") + "");
                    }
                    sb.AppendLine("<br>");
                }


                // The author name and department link appear only in lists not tied to one user,
                // and never for the browser's own posts.
                if (idUser == 0 && idBrowser != b.idUser)
                {
                    sb.AppendLine("<b><a id=\"user_icon\" tips=\"" + b.idUser + "\" href=\"" + UrlHelper.MemberUrl(b.idUser) + "\" style=\"font-size:14px;\">" + Users.NameOf(b.idUser).ToUpper() + "</a></b> ");

                    if (u_post.idDepartment > 0)
                    {
                        sb.AppendLine("(<a href=\"/Computer/Department.aspx?id=" + u_post.idDepartment + "\">" + u_post.cDepartment + "</a>) ");              

                    }

                    sb.AppendLine("<br>");
                }


                sb.AppendLine("<div id=\"blog_m_memo\">");
                //
                // 这里是写入内容
                // 图表不显示
                // 图片太大不显示
                // 转发内容请使用转发专用列表
                //

                string m = WeiboMagic(b.id,b.cContent, u_this.id, u_this.cLoginName, u_this.cInterests, SearchWords, false, true);

                // Same WeiboMagic settings as the mobile list: no topic storage or mention
                // messages, and length-limited output.
                sb.Append(m+" ");

                sb.AppendLine("<br>");

                //
                // 不是转载的，下面是转发框，如果存在转发的话
                //
                if (b.idTransmit > 0)
                {
                    sb.Append("<div style=\"clear:both;height:10px;line-height:0px;font-size:1px;\"></div>");

                    // A found forwarded post gets its author, link, body, time, client and comment
                    // and forward popups. A missing one gets the deleted-original notice.
                    if (hashsids[b.idTransmit] != null)
                    {
                        BlogInfo b2 = (BlogInfo)hashsids[b.idTransmit];
                        sb.AppendLine("<div id=\"blog_transmit\">");

                        sb.AppendLine("<a id=\"user_icon\" tips=\"" + b2.idUser + "\" href=\"" + UrlHelper.MemberUrl(b2.idUser) + "\">" + Users.NameOf(b2.idUser).ToUpper() + "</a>&nbsp;:&nbsp;");
                        sb.AppendLine("<a href=\"" + UrlHelper.BlogUrl(b2.id) + "\">" + Z.C("原文") + "</a>&nbsp;:&nbsp;");

                        m = WeiboMagic(b2.id, b2.cContent, u_this.id, u_this.cLoginName, u_this.cInterests, SearchWords, false, true);
                        sb.Append(m + " ");      
                        
                        sb.AppendLine("<br>");


                        sb.Append("<a href=\"javascript:void(0)\">" + b2.dCreate.ToString("yyyy-MM-dd HH:mm") + "</a> ");
                        sb.AppendLine(" " + Z.C("来自") + " " + b2.cClient + "");



                        sb.AppendLine("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/DiscussFloat.aspx?id=" + b2.id + "','','right')\">" + Z.C("评论") + "</font> | ");
                        sb.AppendLine("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/Transmit.aspx?id=" + b2.id + "','','right')\">" + Z.C("转发") + "</font> ");

                        if (b2.idUser == idBrowser)
                        {
                            // The delete link carries Common.Sign of "id!delete.browser". Example:
                            // post 42 viewed by user 7 signs "42!delete.7".
                            sb.AppendLine(" | <font class=\"a\" onclick=\"BlogDelete(" + b2.id + ",'" + Common.Sign(b2.id + "!delete." + idBrowser) + "');\">" + Z.C("删除") + "</font>");
                        }

                        sb.AppendLine("</div>");
                    }
                    else
                    {
                        sb.Append("<div id=\"blog_transmit\">");
                        sb.AppendLine("" + Z.C("原微博已经被删除！") + "");
                        sb.AppendLine("</div>");
                    }
                }
                sb.AppendLine("</div>");
                //
                // 行文结束
                //

                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("<tr>");


                sb.AppendLine("<td style=\"padding-top:10px;\">");


                // During a search, each attachment whose checksum appears in brackets in
                // checkString gets a hint line. Example: checksum 9031 matches when checkString
                // contains "[9031]".
                if (SearchWords.Length > 0)          //如果是检索操作
                {
                    foreach (DocumentInfo doc in Ds)                            //附件逐个提示
                    {
                        if (doc.idInfo == b.id)
                        {
                            if (checkString.Contains("[" + doc.iChecksum + "]"))
                            {
                                sb.Append("附件(" + doc.cThumbUrl + ") 含有“" + HttpUtility.HtmlEncode(SearchWords) + "”请点击图标查看<br>");
                            }

                        }
                    }
                }


                // Attachment frames follow the same FileStyle mapping as the mobile list, here
                // without a per-post search hint.
                foreach (DocumentInfo doc in Ds)                            //附件逐个处理
                {
                    if (doc.idInfo == b.id)
                    {
                        int fileStyle = Common.FileStyle(doc.cExtention);
                        switch (fileStyle)
                        {
                            case 1:
                                {
                                    sb.Append(FileIcons.ImageFrame(doc.cImageUrl));
                                    break;
                                }
                            case 3:
                                {
                                    sb.Append(FileIcons.AudioFrame(doc.cImageUrl));
                                    break;
                                }
                            case 4:
                                {
                                    sb.Append(FileIcons.VideoFrame(doc.cImageUrl));
                                    break;
                                }
                            default:
                                {
                                    sb.Append(FileIcons.OfficeFrame(doc.id, doc.cExtention, doc.cThumbUrl));
                                    break;
                                }
                        }
                    }
                }

                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");

                //
                // 底部框架
                //
                sb.AppendLine("<tr>");
                sb.AppendLine("<td style=\"padding-top:10px;\">");


                sb.AppendLine("<div style=\"float:left;width:260px;text-align:left;\">");

                // The subject link appears only in general lists (idBlog 0), and only when the
                // subject post was found.
                if (hashsids[b.idHref]!=null&&idBlog==0)
                {
                    sb.Append("<a href=\"" + UrlHelper.SubjectUrl(b.idHref) + "\">[" + Z.C("专题") + "]</a> ");
                }

                sb.Append("<a href=\"" + UrlHelper.BlogUrl(b.id) + "\">");

                // Current-year dates go through Common.DateFormating. Older ones use yyyy-MM-dd
                // HH:mm.
                if (b.dCreate.Year == DateTime.Now.Year)
                {
                    sb.Append("" + Common.DateFormating(b.dCreate) + " ");
                }
                else
                {
                    sb.Append("" + b.dCreate.ToString("yyyy-MM-dd HH:mm") + " ");
                }
                sb.AppendLine("</a> ");
                sb.AppendLine("" + Z.C("来自") + " " + b.cClient + " ");
                sb.AppendLine("</div>");

                sb.AppendLine("<div style=\"float:right;width:250px;text-align:right;\">");

                // The comment popup height starts at 175 and grows by 30 per comment, up to 245.
                // Example: 1 comment gives 205, and 3 comments give 265, which is cut to 245.
                int wide = 175 + (b.iDiscuss * 30);
                if (wide > 245)
                {
                    wide = 245;
                }


                sb.AppendLine("<font class=\"a\" onclick=\"DropFloat(this,this,340," + wide + ",'/Utility/DiscussFloat.aspx?id=" + b.id + "','','right')\">" + Z.C("评论") + "</font>(<span id=\"dis_count_" + b.id + "\">" + b.iDiscuss + "</span>) | ");               //440
                
                // Only original posts (idTransmit 0) get a clickable forward link with an
                // updatable counter. Forwarded posts show the count as text.
                if(b.idTransmit==0)
                {
                    sb.AppendLine("<font class=\"a\" onclick=\"DropFloat(this,this,340,185,'/Utility/Transmit.aspx?id=" + b.id + "','','right')\">" + Z.C("转发") + "</font>(<span id=\"tran_count_" + b.id + "\">" + b.iTransmit + "</span>)");                  //360
                }
                else
                {
                    sb.AppendLine("" + Z.C("转发") + "(" + b.iTransmit + ")");                  //360
                }

                // The author gets delete and mark actions. The mark popup is 260 wide for Chinese
                // and 320 for English, and XRandom.LongIndex adds an rnd value that changes the
                // URL on each render.
                if (b.idUser == idBrowser)
                {
                    sb.AppendLine(" | <font class=\"a\" onclick=\"BlogDelete(" + b.id + ",'" + Common.Sign(b.id + "!delete." + idBrowser) + "');\">" + Z.C("删除") + "</font>");

                    if (XConfig.IsChinese)
                    {
                        sb.AppendLine(" | <font class=\"a\" onclick=\"DropAjax(this,this,260,335,'/Utility/MarksDefine.aspx?id=" + b.id + "&rnd=" + XRandom.LongIndex() + "','ajax','right');\">" + Z.C("标记") + "</font>");
                    }
                    if (XConfig.IsEnglish)
                    {
                        sb.AppendLine(" | <font class=\"a\" onclick=\"DropAjax(this,this,320,335,'/Utility/MarksDefine.aspx?id=" + b.id + "&rnd=" + XRandom.LongIndex() + "','ajax','right');\">" + Z.C("标记") + "</font>");
                    }
                    
                }

                sb.AppendLine("</div>");

                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("</table>");

                //
                // 表格结束
                //
                sb.AppendLine("<div id=\"blog_d_clear\"></div>");
                sb.AppendLine("</div>");
                sb.AppendLine("<!--" + b.id + "-->");
                sb.AppendLine("");

                // As in the mobile list, search results are collected per post so they can be
                // reordered by Position.
                if (SearchWords.Length > 0)
                {
                    ParagraphInfo pp = new ParagraphInfo();
                    pp.Content = sb.ToString();
                    pp.Position = (sql.IndexOf(b.id + "") - sql.IndexOf("(")) / 10;
                    QueryList.Add(pp);
                    sb.Remove(0, sb.Length);
                }


                //
                // 递增游标
                //
                cursor++;
            }
            // Assigned after the loop, so the value covers every rendered post.
            max_index = newWorks;


            //坐标排序
            if (QueryList.Count > 0)
            {
                sb.Remove(0, sb.Length);
                QueryList.Sort((x, y) => Comparer<int>.Default.Compare(x.Position, y.Position));
                foreach (ParagraphInfo p in QueryList)
                {
                    sb.Append(p.Content);
                }
            }



            //
            // 分页翻译翻译
            //
            if (original.Length > 0)
            {

                // The pager is built only when original is given. Inside this block original is
                // non-empty, so it replaces the member, project and subject URLs chosen just
                // before it.
                string url = "";

                if (idUser > 0)
                {
                    url = UrlHelper.MemberUrl(idUser);
                }
                if (idProject > 0)
                {
                    url = UrlHelper.ProjectUrl(idProject);
                }
                if (idBlog > 0)
                {
                    url = UrlHelper.SubjectUrl(idBlog);
                }
                if (original.Length > 0)
                {
                    url = original;
                }

                // format and then "&page=N" are appended, and ".aspx&" becomes ".aspx?" so the
                // first parameter after the page name starts with "?". Example:
                // "/Computer/Member.aspx" + "" + "&page=2" gives "/Computer/Member.aspx?page=2".
                url = url + format;

                string page = "";

                if (pageIndex > 1)
                {
                    string url2 = url + "&page=" + (pageIndex - 1) + "";
                    url2 = url2.Replace(".aspx&", ".aspx?");
                    page = page + "<div class=\"marker_over\" style=\"float:left;width:90px;\" onclick=\"window.location='" + url2 + "';\"><img src=\"/images/arrow-left-1.gif\"> " + Z.C("上一页") + "</div>";
                }

                // page always holds this label, so the shadow bar and pager block are always
                // written.
                page = page + "<div style=\"float:left;width:200px;color:#CCCCCC;font-size:8px;padding-top:5px;\">PAGE " + pageIndex + " / " + MaxCount + "*" + pageSize + " for " + total + "blogs</div>";

                // The next link needs a page before the last and a full current page.
                if (pageIndex < MaxCount)
                {
                    if (items.Count >= pageSize)
                    {
                        string url2 = url + "&page=" + (pageIndex + 1) + "";
                        url2 = url2.Replace(".aspx&", ".aspx?");
                        page = page + "<div class=\"marker_over\" style=\"float:right;width:90px;margin-right:0px;\" onclick=\"window.location='" + url2 + "';\">" + Z.C("下一页") + " <img src=\"/images/arrow-right-1.gif\"></div>";
                    }
                }

                if (page.Length > 0)
                {
                    sb.AppendLine("<div style=\"clear:both;width:700px;height:11px;background-image:url(/images/blog/shadow.gif);background-repeat:repeat-x;margin-bottom:10px;\"></div>");
                    sb.AppendLine("<div style=\"width:700px;height:30px;text-align:right;\">");
                    sb.AppendLine(page);
                    sb.AppendLine("</div>");
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// 这适合并夹到HOME页面使用
        /// </summary>
        /// <param name="idBrowser"></param>
        /// <param name="max_index"></param>
        /// <returns></returns>
        public static string ListOfMyProject(int idBrowser,out int max_index)
        {
            // The first pass only checks that the user has joined at least one unexpired project.
            // With none, the result is an empty string.
            max_index = 0;
            StringBuilder s_prj_ids = new StringBuilder();
            foreach (ProjectInfo p in XProjects.TreeNodes)
            {
                if (p.Expired)
                {
                    continue;
                }
                if (!XJoiners.Find(p.id, idBrowser))
                {
                    continue;
                }
                s_prj_ids.Append(p.id + ",");
            }
            if (s_prj_ids.Length < 1)
            {
                return "";
            }

            // Upcoming project attributes are fetched once and scanned for every project.
            List<AttributeInfo> all_prj_att = XAttributes.QueryFuture();


            int order = 0;

            StringBuilder page = new StringBuilder();
            page.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"padding-top:30px;margin-bottom:1px;\">");
            UserInfo u_this = Users.Find(idBrowser);
            foreach (ProjectInfo p in XProjects.TreeNodes)
            {
                if (p.Expired)
                {
                    continue;
                }
                if (!XJoiners.Find(p.id, idBrowser))
                {
                    continue;
                }

                page.AppendLine("<table width=\"100%\" cellspacing=0 cellpadding=0 border=0 style=\"border-collapse:collapse;margin-bottom:10px;\">");

                
                page.AppendLine("<tr>");
                page.AppendLine("<td>");
                page.AppendLine("<a href=\"" + UrlHelper.ProjectUrl(p.id) + "\" style=\"font-size:14px;\">" + Common.Html(p.cTitle) + "</a>");
                // The first attribute of this project dated before three days from now shows in
                // red with its month, day and value. Only that one is shown.
                foreach (AttributeInfo att in all_prj_att)
                {
                    if (att.idProject == p.id && att.dCreate < DateTime.Now.AddDays(3))
                    {
                        page.AppendLine("<font style=\"color:#AA0000;\">★" + att.dCreate.ToString("MM月dd日") + ": " + att.cAttValue + "★</font> ");
                        break;
                    }
                }
                page.AppendLine("</td>");



                // Three database counts run per project, all measured from the user's last visit
                // time dVisit: new posts, new posts by leaders, and new documents. The leader
                // count runs only when Users.Leaders() returns a non-empty id list.
                int new_blog = Entity.Count("WHERE IDPROJECT=" + p.id + " AND DCREATE>'" + u_this.dVisit.ToString(Common.F1) + "'");

                int new_blog_x = 0;                         //如果有领导的话，那么出现的就是领导的微博数量
                if (Users.Leaders().Length > 0)
                {
                    new_blog_x = Entity.Count("WHERE IDPROJECT=" + p.id + " AND IDUSER IN(" + Users.Leaders() + ") AND DCREATE>'" + u_this.dVisit.ToString(Common.F1) + "'");
                }

                int new_dod = XDocuments.Entity.Count("WHERE IDPROJECT=" + p.id + " AND DCREATE>'" + u_this.dVisit.ToString(Common.F1) + "'");


                page.AppendLine("<td style=\"text-align:right;\">");


                if (XConfig.IsChinese)
                {
                    page.AppendLine("" + u_this.dVisit.ToString(Common.F1) + " 后新增 ");
                    page.AppendLine("信息: <span class=\"prj_info\" id=\"prj_info_1\">" + new_blog + "</span> ");
                    page.AppendLine("领导: <span class=\"prj_info\" id=\"prj_info_1\">" + new_blog_x + "</span> ");
                    page.AppendLine("文档: <span class=\"prj_info\" id=\"prj_info_1\">" + new_dod + "</span>");
                }
                if (XConfig.IsEnglish)
                {
                    page.AppendLine("After " + u_this.dVisit.ToString(Common.F1) + ", there have ");
                    page.AppendLine("Blogs: <span class=\"prj_info\" id=\"prj_info_1\">" + new_blog + "</span> ");
                    page.AppendLine("By Leaders: <span class=\"prj_info\" id=\"prj_info_1\">" + new_blog_x + "</span> ");
                    page.AppendLine("Documents: <span class=\"prj_info\" id=\"prj_info_1\">" + new_dod + "</span>");
                }


                page.AppendLine("</td>");
                page.AppendLine("</tr>");


                page.AppendLine("<tr>");
                page.AppendLine("<td colspan=\"2\">");
               
                // The bar background comes from ProgressBack, with start and end dates in
                // Common.F4 form.
                page.AppendLine("<div style=\"width:636px;height:18px;padding:1px;border-bottom:solid 1px #EEEEEE;background-color:#525252;background-image:url(/Utility/ProgressBack.aspx?s=" + p.dStart.ToString(Common.F4) + "&e=" + p.dEnd.ToString(Common.F4) + ");\">");

                //
                //时间戳
                //
                int width_dot = SchaduleAt(p.dStart, p.dEnd, DateTime.Now);
                // width_dot is the elapsed share of 630 pixels. Example: 25 days into a 100-day
                // project gives 157 pixels, followed by a 7-pixel marker.
                page.AppendLine("<div style=\"float:left;width:" + width_dot + "px;height:18px;background-image:url(/images/project/5s" + p.iGrade + ".png);\"></div>");
                page.AppendLine("<div style=\"float:left;width:7px;height:18px;background-image:url(/images/project/5t" + p.iGrade + ".png);\"></div>");
                // The percentage label is written only while the bar is under 560 pixels. rx is
                // elapsed days times 100 over total days, and F0 rounds it, so 25 of 100 days
                // shows 25%.
                if (width_dot < 560)
                {
                    double rx = DaysOffset(p.dStart, DateTime.Now) * 100.0 / DaysOffset(p.dStart, p.dEnd);
                    page.AppendLine("<div style=\"float:left;width:40px;height:18px;color:#EEEEEE;font-size:10px;padding-left:3px;\">" + string.Format("{0:F0}", rx) + "%</div>");
                }

                page.AppendLine("</div>");

                page.AppendLine("</td>");
                page.AppendLine("</tr>");

                //实际进度10点，计划进度10点
                page.AppendLine("<tr>");
                page.AppendLine("<td colspan=\"2\" style=\"padding-bottom:10px;\">");
                // width_up is where the last drawn element ends, starting after the 68-pixel
                // start-date box. cursorup numbers the milestones from 1.
                int width_up = 68;
                int cursorup = 1;
                page.AppendLine("<div style=\"float:left;width:68px;height:18px;padding-top:7px;font-size:10px;text-align:center;background-image:url(/images/project/6.png);-moz-user-select:none;-webkit-user-select:none;\">" + p.dStart.ToString("yyyy-MM-dd") +"</div>");

                // Company leaders see the project rank and score.
                if (u_this.IsCompanyLeader)           //排名给有访问权限可以看的管理员
                {
                    page.AppendLine("<div style=\"float:left;height:21px;padding-top:4px;padding-left:5px;margin-right:5px;\">");
                    page.AppendLine("<div class=\"rank\">" + XProjects.RankOf(p.id) + "</div>");
                    page.AppendLine("<div class=\"rank_score\">" + p.iRank + "</div>");
                    page.AppendLine("</div>");
                }

                if (u_this.IsCompanyLeader)        //仅仅只在系统管理员中显示该表单
                {
                    // Leader warnings: iRank under 100 with a start in the last seven days, fewer
                    // than three posts in the last seven days, or an end date less than seven days
                    // away or already past.
                    if (p.iRank < 100 && p.dStart > DateTime.Now.AddDays(-7))
                    {
                        page.AppendLine("<div style=\"float:left;height:18px;padding-top:7px;margin-right:5px;color:#FF6701;\">" + Z.C("信息不太靠谱！") + "</div>");
                    }
                    int new_work = Entity.Count("WHERE IDPROJECT=" + p.id + " AND (DCREATE BETWEEN '" + DateTime.Now.AddDays(-7).ToString(Common.F1) + "' AND '" + DateTime.Now.ToString(Common.F1) + "')");
                    if (new_work < 3)
                    {
                        page.AppendLine("<div style=\"float:left;height:18px;padding-top:7px;margin-right:5px;color:#FF6701;\">" + Z.C("近期不活跃！") + "</div>");
                    }
                    if (p.dEnd<DateTime.Now.AddDays(7))
                    {
                        page.AppendLine("<div style=\"float:left;height:18px;padding-top:7px;margin-right:5px;color:#FF6701;\">" + Z.C("即将结束！") + "</div>");
                    }
                }
                else
                {
                    // Other users see numbered markers on the time bar for this project's
                    // attributes of type 2001 or 2002. A marker at 600 pixels or beyond is not
                    // drawn but still advances width_up and the numbering.
                    foreach (AttributeInfo att in all_prj_att)
                    {
                        if (att.idProject == p.id)                  //仅显示资料中现有的条目
                        {
                            if (att.iAttType == 2001 || att.iAttType == 2002)
                            {
                                int width_at = SchaduleAt(p.dStart, p.dEnd, att.dCreate);
                                if (width_at < 600)
                                {
                                    if (width_at > width_up)
                                    {
                                        // A spacer moves the marker into place. Example: a marker
                                        // at 200 pixels with width_up 68 gets a 200 - 68 - 11 =
                                        // 121 pixel spacer, and width_up becomes 222. A marker not
                                        // past width_up gets no spacer.
                                        page.AppendLine("<div style=\"float:left;width:" + (width_at - width_up - 11) + "px;height:25px;\"></div>");
                                    }
                                    page.AppendLine("<div style=\"float:left;width:22px;height:18px;padding-top:7px;font-size:10px;text-align:center;cursor:pointer;background-image:url(/images/project/6.png);background-position:-46px -34px;color:#FFFFFF;\">" + cursorup + "</div>");
                                }
                                width_up = width_at + 22;
                                cursorup++;
                            }
                        }
                    }
                }

                
                // The end-date box floats to the right end of the row.
                page.AppendLine("<div style=\"float:right;width:68px;height:18px;padding-top:7px;font-size:10px;text-align:center;background-image:url(/images/project/6.png);background-position:-71px -0px;-moz-user-select:none;-webkit-user-select:none;\">" + p.dEnd.ToString("yyyy-MM-dd") + "</div>");
                page.AppendLine("</td>");
                page.AppendLine("</tr>");
                page.AppendLine("</table>");

                order++;
            }

            page.AppendLine("</div>");

            return page.ToString();
        }

        /// <summary>
        /// Maps t1 onto the 630-pixel bar as whole days from s1 to t1, times 630, over whole days
        /// from s1 to e1. Times before s1 give 0, because DaysOffset returns 0 for them, and times
        /// after e1 give more than 630. Example: day 50 of 200 gives 157.
        /// </summary>
        private static int SchaduleAt(DateTime s1, DateTime e1, DateTime t1)
        {
            int t2 = DaysOffset(s1, e1);
            int t3 = DaysOffset(s1, t1);

            return (int)(t3 * 630.0 / t2);
        }

        /// <summary>
        /// Gives 0 before t1 and the full width after t2. Otherwise it scales elapsed whole days to
        /// width with integer division and reports total days in dy and elapsed days in dz.
        /// Example: day 40 of a 100-day span at width 500 gives 200, dy 100 and dz 40.
        /// </summary>
        private static int Time2Width(DateTime t1, DateTime t2, int width, out int dy, out int dz)
        {
            dy = 0;
            dz = 0;

            if (DateTime.Now < t1)
            {
                return 0;
            }
            if (DateTime.Now > t2)
            {
                return width;                   //不超出width
            }

            TimeSpan ts1 = new TimeSpan(t1.Ticks);
            TimeSpan ts2 = new TimeSpan(t2.Ticks);
            TimeSpan ts3 = ts2.Subtract(ts1);
            TimeSpan ts4 = ts3.Duration();            //项目
            TimeSpan ts5 = new TimeSpan(DateTime.Now.Ticks);
            TimeSpan ts6 = ts5.Subtract(ts1);
            TimeSpan ts7 = ts6.Duration();
            dy = ts4.Days;
            dz = ts7.Days;
            return (ts7.Days * width / ts4.Days);
        }
        /// <summary>
        /// 返回两个时间相差的天数
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        private static int DaysOffset(DateTime t1, DateTime t2)
        {
            // Returns 0 when t2 is not after t1. Otherwise it returns whole days, truncated, so 36
            // hours gives 1.
            if (t2 <= t1)
            {
                return 0;
            }
            TimeSpan ts1 = new TimeSpan(t1.Ticks);
            TimeSpan ts2 = new TimeSpan(t2.Ticks);
            TimeSpan ts3 = ts2.Subtract(ts1);

            return ts3.Duration().Days;
        }


    }
}
