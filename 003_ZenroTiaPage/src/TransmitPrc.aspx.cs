/*
 * Handles a posted form that reposts an existing blog entry as a new entry by the current user. It
 * requires a logged-in user, a true Me.HostRequired and a non-empty form; otherwise it returns
 * without output. The new entry references the source through idTransmit and starts from the
 * source's style and project, which the request can override. On a successful insert it updates
 * the cache, the user's count and the source's transmit counter. It finishes with a script that
 * redirects the parent window or calls BlogEcho, depending on the mode value and the browser type.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    /// <summary>
    /// 转发微博
    /// </summary>
    public partial class _Utility_TransmitPrc : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //检查用户
            UserInfo user = Users.Browse;
            if (user.IsLogin==false) return;
            //转发是用来发微博的，必须带host参数
            if (Me.HostRequired == false) return;
            if (Request.Form.Count == 0) return;
            int blog = 0;
            if (Request["from"] != null)
            {
                // A missing from value leaves 0, which is still passed to XBlogs.Load.
                blog = int.Parse(Request["from"].ToString());
            }
            //取得要转发的微博
            BlogInfo show = XBlogs.Load(blog);
            //转发微博
            BlogInfo info = new BlogInfo();
            //来源用户
            info.idUser = user.id;
            //转发微博
            info.idTransmit = blog;
            if (Request["content"] != null)
            {
                info.cContent = Request["content"].ToString();
                // Angle brackets are escaped before the length check, so a lone "<" becomes "&lt;"
                // and is kept rather than replaced by the default text.
                info.cContent = info.cContent.Replace("<", "&lt;").Replace(">", "&gt;");
                // Empty submitted content falls back to a default repost text, which is switched
                // to English when English is configured.
                if (info.cContent.Length < 1)
                {
                    //默认设置
                    info.cContent = "转发微博";
                    if (XConfig.IsEnglish)
                    {
                        info.cContent = "Transmit from...";
                    }
                }
            }
            // The style and project are copied from the source first, so they stay the same unless
            // idstyle or project is posted.
            info.idStyle = show.idStyle;
            if (Request["idstyle"] != null)
            {
                info.idStyle = int.Parse(Request["idstyle"].ToString());
            }
            info.idProject = show.idProject;
            if (Request["project"] != null)
            {
                info.idProject = int.Parse(Request["project"].ToString());
            }
            info.cClient = Me.remoteIP;
            // The client field records the remote IP, with a mobile marker added when the browser
            // is detected as mobile.
            if (Me.IsMobileBrower())
            {
                info.cClient = Me.remoteIP + "(手机)";
                if (XConfig.IsEnglish)
                {
                    info.cClient = Me.remoteIP + "(MOBILE)";
                }
            }
            //写入微博
            int newBlog = 0;
            // The cache, the counters and the source's transmit count change only when the insert
            // succeeds, and then the new id is put on the entry before it is cached.
            if (XBlogs.Entity.Insert(info, out newBlog))
            {
                info.id = newBlog;
                //添加缓冲
                XBlogs.Append(info);
                //我的微博数
                user.iBlogs += 1;
                //原始微博数
                show.iTransmit += 1;
                // The in-memory source object and the stored row are both incremented, the row by
                // an SQL expression keyed by the source blog id.
                XBlogs.Entity.UpdateByCommand(blog, "ITRANSMIT=ITRANSMIT+1");
            }
            //返回
            if (Request["mode"] != null)
            {
                //javascript跳转
                Response.Write("<script language=\"javascript\">window.parent.location='");
                // split records whether a style-specific page was chosen. For example, a Project
                // style with idProject 0 matches nothing, so the redirect goes to the source
                // blog's URL.
                bool split=false;
                if (info.idStyle == (int)BlogStyle.Public)
                {
                    Response.Write("/Computer/Company.aspx");
                    split = true;
                }
                if (info.idStyle == (int)BlogStyle.Project && info.idProject > 0)
                {
                    Response.Write(UrlHelper.ProjectUrl(info.idProject));
                    split = true;
                }
                if (info.idStyle == (int)BlogStyle.Private)
                {
                    Response.Write("/Computer/Personal.aspx");
                    split = true;
                }
                if (!split)
                {
                    Response.Write(UrlHelper.BlogUrl(blog));
                }
                Response.Write("';</script>");
                return;
            }
            // Without mode, mobile browsers are sent to the mobile home page and return, so
            // BlogEcho runs only for other browsers.
            if (Me.IsMobileBrower())
            {
                //移动转发
                Response.Write("<script language=\"javascript\">parent.window.location='/Mobile/';</script>");
                return;
            }
            // The parent page is told the source blog id rather than the new one.
            Response.Write("<script language=\"javascript\">window.parent.BlogEcho(" + blog + ",1);</script>");
        }
    }
}
