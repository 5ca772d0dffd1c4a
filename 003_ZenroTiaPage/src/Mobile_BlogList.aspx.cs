/*
 * Renders one user's blog list for the mobile site, for a logged-in viewer. Page_Load works out
 * the viewer and the owner of the list. It then builds a SQL WHERE clause that limits which posts
 * the viewer may see, and passes that clause with the page number to XBlogs.ListForMobile. The
 * resulting HTML is left in PageBuffer for the page markup to output.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Mobile_BlogList : System.Web.UI.Page
    {
        /// <summary>
        /// The viewer of the request; Page_Load replaces it with Users.Browse.
        /// </summary>
        public UserInfo browse = new UserInfo();
        /// <summary>
        /// The user whose posts are listed; it is the same object as browse when no id is given.
        /// </summary>
        public UserInfo onwer = new UserInfo();
        public string PageBuffer = "";
        //-----------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // Response.Redirect ends the response here by default, so a visitor who is not
                // logged in never reaches the query below.
                Response.Redirect("/Mobile/Login.aspx");
            }
            //-----------------------
            int id;
            if (Request["id"] != null)
            {
                // A non-numeric id makes int.Parse throw.
                id = int.Parse(Request["id"].ToString());
                onwer = Users.Find(id);
            }
            else
            {
                // 如果id为空,加载自己的微博列表
                onwer = browse;
            }
            //-----------------------
            int iRecords = 20;
            int iPages = 1;
            if (Request["page"] != null)
            {
                iPages = int.Parse(Request["page"].ToString());
                // Pages outside 1..100 fall back to 1, so page=150 lists page 1.
                if (iPages < 1 || iPages > 100)
                {
                    iPages = 1;
                }
            }
            //--------------------
            StringBuilder s = new StringBuilder();
            s.Append("WHERE ");
            // In the viewer's own space every post by the viewer is listed. In another user's
            // space only that user's Weibo and Public posts are listed, plus Project posts in
            // projects the viewer has joined.
            if (onwer.id == browse.id)
            {
                //个人空间
                s.Append("IDUSER=" + browse.id + " ");
            }
            else
            {
                // 查找我参加的项目
                string idlist = "";
                // The project list is read only for release 2012; otherwise idlist stays empty and
                // the Project branch below is left out.
                if (XConfig.GetRelease == 2012)
                {
                    idlist = XJoiners.ProjectsOf(browse.id);
                }
                s.Append("IDUSER=" + onwer.id + " AND ");
                s.Append("(");
                s.Append("IDSTYLE=" + (int)BlogStyle.Weibo + " OR " + "IDSTYLE=" + (int)BlogStyle.Public + " ");
                // An empty idlist would give "IN ()", so the Project condition is added only when
                // there are ids.
                if (idlist.Length > 0)
                {
                    s.Append("OR " );
                    s.Append("(IDSTYLE=" + (int)BlogStyle.Project + " AND ");
                    s.Append("(IDPROJECT IN (" + idlist + "))");
                    s.Append(")");
                }
                s.Append(") ");
            }
            //--------------------
            s.Append(" AND ");
            // Only rows created before now plus five seconds are listed.
            s.Append(" (DCREATE<'" + DateTime.Now.AddSeconds(5).ToString(Common.F1) + "') ");
            //--------------------
            PageBuffer = XBlogs.ListForMobile(0, 0, onwer.id, browse.id, iPages, iRecords,
             s.ToString(), "", "/Mobile/BlogList.aspx", "", "");
        }
    }
}
