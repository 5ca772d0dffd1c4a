/*
 * Records a project milestone from a posted form. It reads the style, milestone name and project
 * id, then builds a Project-style blog announcing the milestone with the author's login name. The
 * blog is stamped with the client IP, marked when the browser is mobile, and inserted. On success
 * it is added to XBlogs, and an AttributeInfo linking blog, project, user, style, name and date is
 * appended. Once the login and form checks pass, the response is always a single space.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Utility_MarksPrc : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // 检验登录,处理存在的微博输出
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                return;
            }

            // Requests without form fields do nothing and write no output.
            if (Request.Form.Count == 0)
            {
                return;
            }

            // 项目ID，刺激类型，描述内容
            int idstyle = 2001;		// 默认2001(普通风格),2002(艰难风格)
            if (Request.Form["style"] != null)
            {
                idstyle = int.Parse(Request.Form["style"].ToString());
            }
            string name    = "";
            if (Request.Form["stone"] != null)
            {
                name = Request.Form["stone"].ToString().Trim();
            }
            int idproject = 0;
            if (Request.Form["project"] != null)
            {
                // A missing project id stays 0 and is still passed to XProjects.Load.
                idproject = int.Parse(Request.Form["project"].ToString());
            }
            ProjectInfo pinfo  = XProjects.Load(idproject);
            // 构造一个微博数据
            BlogInfo blog = new BlogInfo();
            blog.idUser = browse.id;
            blog.idStyle = (int)BlogStyle.Project;
            blog.idProject = idproject;
            // Both the project title and the milestone name pass through XString.UnHtml before
            // they go into the text.
            blog.cContent = "项目“" + XString.UnHtml(pinfo.cTitle) + "”的里程碑“" + XString.UnHtml(name) + "”--" + browse.cLoginName;
            if (XConfig.IsEnglish)
            {
                blog.cContent = "Mile-stone of " + XString.UnHtml(pinfo.cTitle) + " name: " + XString.UnHtml(name) + " create by " + browse.cLoginName;
            }
            DateTime create = DateTime.Now;
            // A create date is read from the query or the form and combined with the current time
            // of day. Only then is blog.dCreate set; otherwise the attribute still records the
            // current time.
            if (Request["create"] != null)
            {
                string createstr = Request["create"].ToString();
                create = DateTime.Parse(createstr + " " + DateTime.Now.ToString("HH:mm:ss"));
                blog.dCreate = create;
            }
            blog.cClient = Me.remoteIP;
            if (Me.IsMobileBrower())
            {
                // The mobile marker is appended in Chinese or English to the remote IP.
                blog.cClient = (Me.remoteIP + "(手机)");
                if (XConfig.IsEnglish)
                {
                    blog.cClient = (Me.remoteIP + "(MOBILE)");
                }
            }
            // 插入微博记录
            int idblog = 0;
            // The blog id is taken from the insert and set on the object before XBlogs.Append. The
            // milestone attribute is written only when the insert succeeds.
            if (XBlogs.Entity.Insert(blog, out idblog))
            {
                blog.id = idblog;
                XBlogs.Append(blog);
                // 插入刺激记录
                XAttributes.Append(new AttributeInfo(idblog, idproject, browse.id, idstyle, name, create));
            }

            // 返回结果
            Response.Write(" ");
        }
    }
}
