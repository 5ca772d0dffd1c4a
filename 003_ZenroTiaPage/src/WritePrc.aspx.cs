/*
 * Publishes a new blog entry, or a series of scheduled entries, from a posted form, and reports
 * failures as "ERROR:" codes in the body. It checks login, a non-empty form and Me.HostRequired in
 * that order. Then it takes content, style and the optional from target, which may be a project, a
 * department or a blog being replied to. The current user's pending attachments give the start
 * time and a repeat schedule, and a posted predate overrides both. One cloned entry per computed
 * time is inserted, cached and indexed with the attachments. Finally the attachments are cleared.
 * Unhandled exceptions are turned into "ERROR:" text by Page_Error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    /// <summary>
    /// 微博发布
    /// </summary>
    public partial class _Utility_WritePrc : System.Web.UI.Page
    {
        /// <summary>
        /// 写微博
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //检查登录
            ZenroTia.Entity.UserInfo user = ZenroTia.Entity.Users.Browse;
            if (user.IsLogin == false)
            {
                Response.Write("ERROR:80000");
                return;
            }
            if (Request.Form.Count == 0)
            {
                Response.Write("ERROR:80001");
                return;
            }
            //新写的微博必须带必要的参数
            if (Me.HostRequired == false)
            {
                Response.Write("ERROR:81001");
                return;
            }
            //获取上传的所有文件
            BlogWriter bw = Attachments.My(user.id);
            BlogInfo info = new BlogInfo();
            //来源用户
            info.idUser = user.id;
            String title = "";
            //标题
            if (Request.Form["cTitle"] != null)
            {
                // The title is not stored on the new entry; it is only written onto the replied-to
                // blog after an insert.
                title = Request.Form["cTitle"].ToString().Trim();
            }
            //内容
            if (Request.Form["cContent"] != null)
            {
                info.cContent = Request.Form["cContent"].ToString().Trim();
                // The content is escaped before it is checked for length and bad content, so the
                // checks see the escaped text.
                info.cContent = info.cContent.Replace("<", "&lt;").Replace(">", "&gt;");
                if (info.cContent.Length < 1)
                {
                    Response.Write("ERROR:82001");
                    return;
                }
                if (Common.BadContent(info.cContent))
                {
                    Response.Write("ERROR:82002");
                    return;
                }
            }
            //交流类型
            if (Request["idstyle"] != null)
            {
                // An idstyle given here is overwritten below when from identifies a blog being
                // replied to.
                info.idStyle = int.Parse(Request["idstyle"].ToString());
            }
            //定向消息，如果有from这个参数说明是定向发送的
            int from = 0;
            if (Request.Form["from"] != null)
            {
                // The from value is classified by IndexHelper. A project or department id fills
                // that field, and a blog id makes this a reply.
                from = int.Parse(Request.Form["from"].ToString());
                //若来源是项目
                if (IndexHelper.IsProject(from))
                {
                    info.idProject = from;
                }
                //若来源是本部门
                if (IndexHelper.IsDepartment(from))
                {
                    info.idDepartment = from;
                }
                //回复
                if (IndexHelper.IsBlog(from))
                {
                    // A reply takes its project, when positive, and its style from the replied-to
                    // blog.
                    BlogInfo blog = XBlogs.Load(from);
                    if (blog.idProject > 0)
                    {
                        info.idProject = blog.idProject;
                    }
                    //回复微博
                    info.idHref = from;
                    info.idStyle = blog.idStyle;
                }
                // With any release value other than 2012, project and department links from from
                // are cleared, while a reply's idHref and idStyle are kept.
                if (XConfig.GetRelease != 2012)
                {
                    info.idProject = 0;
                    info.idDepartment = 0;
                }
            }
            int schadule = 0;
            int shadulestyle = 0;
            // A negative Schadule means no schedule, so the entry is dated now and published once.
            if (bw.Schadule < 0)
            {
                //假定是现在
                info.dCreate = System.DateTime.Now;
            }
            else
            {
                info.dCreate = bw.CreateTime;
                schadule = 1;
                shadulestyle = bw.Schadule;
            }
            //支持定时
            if (Request["predate"] != null && Request["predate"].ToString().Length >= 10)
            {
                // A predate value of ten or more characters is parsed as the date, after stripping
                // its prefix text and appending the current time of day, and it cancels any repeat
                // schedule. A value that cannot be parsed throws, and Page_Error reports it.
                info.dCreate = System.DateTime.Parse(Request["predate"].ToString().Replace("预约:", "") + " " + System.DateTime.Now.ToString("HH:mm:ss"));
                schadule = 0;
                shadulestyle = 0;
            }
            // The first time is always included. Style 1 adds 6 daily times (7 posts), 2 adds 3
            // weekly ones (4), 3 adds 5 monthly ones (6), and 4 adds 4 yearly ones (5). Any other
            // style posts only once.
            List<DateTime> times = new List<DateTime>();
            times.Add(info.dCreate);
            if (schadule > 0)
            {
                switch (shadulestyle)
                {
                    case 1://每天1次
                        for (int i = 1; i < 7; i++)
                        {
                            times.Add(info.dCreate.AddDays(i));
                        }
                        break;
                    case 2://每周1次
                        for (int i = 1; i < 4; i++)
                        {
                            times.Add(info.dCreate.AddDays(i*7));
                        }
                        break;
                    case 3://每月1次
                        for (int i = 1; i < 6; i++)
                        {
                            times.Add(info.dCreate.AddMonths(i));
                        }
                        break;
                    case 4://每年1次
                        for (int i = 1; i < 5; i++)
                        {
                            times.Add(info.dCreate.AddYears(i));
                        }
                        break;
                }
            }
            // published counts the inserts that succeed, and its first value limits WeiboMagic to
            // the first entry of a series.
            int published = 0;
            foreach (DateTime shadule in times)
            {
                info.dCreate = shadule;
                //客户端
                info.cClient = Me.remoteIP;
                if (Me.IsMobileBrower())
                {
                    info.cClient = Me.remoteIP + "(手机)";
                    if (XConfig.IsEnglish)
                    {
                        info.cClient = Me.remoteIP + "(MOBILE)";
                    }
                }
                // Each time gets its own clone, so the emotion conversion and the assigned id
                // never change the shared info template.
                BlogInfo publish = info.Clone() as BlogInfo;
                //表情
                if (publish.cContent.Contains("[EM]"))
                {
                    publish.cContent = XString.Emotion2Html(publish.cContent);
                }
                //写入微博
                int newBlog = 0;
                if (XBlogs.Entity.Insert(publish, out newBlog))
                {
                    publish.id = newBlog;
                    //添加缓冲
                    XBlogs.Append(publish);
                    //搜寻对象
                    if (published == 0)
                    {
                        if (publish.cContent.Contains("@") || publish.cContent.Contains("#"))
                        {
                            // Mention and tag processing runs only for the first successful entry
                            // of a series, so it is not repeated for every scheduled copy.
                            XBlogs.WeiboMagic(newBlog, publish.cContent, user.id, user.cLoginName, "", "", true, false);
                        }
                    }
                    //更新被回复的微博
                    if (IndexHelper.IsBlog(from))
                    {
                        if (title.Length > 0)
                        {
                            // Single quotes in the title are doubled before it is put inside the
                            // SQL string literal of the update command.
                            XBlogs.Entity.UpdateByCommand(from, "IDHREF=ID,CTITLE='" + title.Replace("'", "''") + "'");
                        }
                        else
                        {
                            XBlogs.Entity.UpdateByCommand(from, "IDHREF=ID");
                        }
                    }
                    // Each inserted entry is added to the search index with its style, project,
                    // department, author, time and content.
                    XLucene.Append(newBlog, "", publish.idStyle, publish.idProject,publish.idDepartment, publish.idUser, publish.dCreate, publish.cContent);
                    //搜索文件内容
                    if (bw.files.Count > 0)
                    {
                        // On every successful insert the shared file list is stamped with that
                        // entry's id and project, then its text is indexed and the list is
                        // registered again.
                        for (int i = 0; i < bw.files.Count; i++)
                        {
                            bw.files[i].idInfo = newBlog;
                            bw.files[i].idProject = publish.idProject;
                            //建立文件文本搜索
                            if (bw.files[i].cContent.Length>0)
                            {
                                // Only files that have extracted text are indexed, using cImageUrl
                                // as the key and cThumbUrl plus that text as the searchable
                                // content.
                                XLucene.Append(newBlog, bw.files[i].cImageUrl, 0, 0, 0, 0, bw.files[i].dCreate, bw.files[i].cThumbUrl + " " + bw.files[i].cContent);
                            }
                        }
                        //登记文件列表
                        XDocuments.Append(bw.files);
                    }
                    //我的微博数
                    user.iBlogs += 1;
                    published++;
                }
            }//end foreach
            //清空附件
            Attachments.Clear(user.id);
            //回显不用缓冲
            Response.Write(" ");
        }
        //错误处理
        protected void Page_Error(object sender, EventArgs e)
        {
            // The innermost exception's message is written after "ERROR:", and ClearError stops
            // ASP.NET from showing its own error page.
            Exception ex = Server.GetLastError().GetBaseException();
            Response.Write("ERROR:" + ex.Message);
            Server.ClearError();
        }
    }
}
