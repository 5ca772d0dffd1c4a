/*
 * Ranking page for logged-in users; anonymous visitors are redirected to the computer login. cmd
 * picks one list, each asked for 100 entries: 0 topics, 1 members, 2 blogs, 3 projects, 4
 * departments, 5 newest members. A nav bar goes above it and a note below explains how scores are
 * built, in the configured language. The result goes into PageBuffer.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ZenroTia.Entity;

namespace ZenroTia.Page {
	public class _Computer_Top : System.Web.UI.Page {
		public string PageBuffer = "";
		public string PageTitle = "话题,微博,会员,项目,部门排行";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin) { Response.Redirect("/Computer/Login.aspx"); }

            int cmd = 0;
            // A non-numeric cmd makes int.Parse throw, which Page_Error below turns into a
            // message. Values outside 0–5 render only the nav bar and the score note.
            if (Request["cmd"] != null) { cmd = int.Parse(Request["cmd"].ToString()); }

            StringBuilder buffer = new StringBuilder();

            buffer.AppendLine("<div id=\"blog_ct\" class=\"blog_ct_name\" style=\"padding-top:30px;margin-bottom:0px;\">");
            buffer.AppendLine("<div style=\"clear:both;height:30px;\">");
            buffer.AppendLine("<a href=\"Top.aspx?cmd=0\">热门话题</a> - ");
            buffer.AppendLine("<a href=\"Top.aspx?cmd=1\">会员排行</a> - ");
            buffer.AppendLine("<a href=\"Top.aspx?cmd=5\">最新会员</a> - ");
            buffer.AppendLine("<a href=\"Top.aspx?cmd=2\">热门微博</a> - ");
            // Only the links depend on release 2012; the cmd 3 and 4 branches below do not check
            // it, so those lists still render when requested directly.
            if (XConfig.GetRelease == 2012) {
                buffer.AppendLine("<a href=\"Top.aspx?cmd=3\">项目排行</a> - ");
                buffer.AppendLine("<a href=\"Top.aspx?cmd=4\">部门排行</a>");
            }
            buffer.AppendLine("</div>");

            //话题排行
            if (cmd == 0) { buffer.Append(XTopics.TopList(100)); }

            //会员排行
            if (cmd == 1) { buffer.Append(Users.TopList(100)); }

            //微博排行
            if (cmd == 2) { buffer.Append(XBlogs.TopList(100)); }

            //项目排行
            if (cmd == 3) { buffer.Append(XProjects.TopList(100)); }

            //部门排行
            if (cmd == 4) { buffer.Append(XDepartments.TopList(100)); }

            //最新成员
            if (cmd == 5) { buffer.Append(Users.NewComer(100)); }

            buffer.AppendLine("<div style=\"clear:both;\"></div>");
            buffer.AppendLine("</div>");

            buffer.AppendLine("<div id=\"blog_ct\">");
            if (XConfig.IsChinese) {
                buffer.AppendLine("积分：微博积分＝微博内容综合评价值；按发表的微博内容与公司工作的相关性计算；<br>");
                buffer.AppendLine("个人：个人积分＝其微博积分之和；<br>");
                buffer.AppendLine("项目：项目积分＝项目成员积分之和；<br>");
                buffer.AppendLine("部门：部门积分＝部门成员积分之和；<br>");
            }
            if (XConfig.IsEnglish) {
                buffer.AppendLine("blog score = the assessed value of blog.<br>");
                buffer.AppendLine("personal score = the sum of his blog score.<br>");
                buffer.AppendLine("project score = the sum of member score.<br>");
                buffer.AppendLine("department score = the sum of member score.<br>");
            }
            buffer.AppendLine("</div>");
            buffer.AppendLine("<div style=\"clear:both;\"></div>");
            PageBuffer = buffer.ToString();
		}
		protected void Page_Error(object sender, EventArgs e)
		{
			// GetBaseException unwraps to the innermost exception, so the root message is shown.
			// ClearError then keeps ASP.NET from replacing the output with its own error page.
			Exception err = Server.GetLastError().GetBaseException();
			Response.Write(Common.Error(err.Message));
			Server.ClearError();
		}
	}
}
