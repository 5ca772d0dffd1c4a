/*
 * Shows one blog entry and its replies on the mobile site. Page_Load requires a logged-in user and
 * the blog id from the query string. It sends the visitor to the mobile home page when the blog is
 * missing, has no user, is dated in the future, is private to someone else, or belongs to a
 * project the viewer has not joined. Otherwise it sets the title and fills PageBuffer with one
 * page of replies from XBlogs.ListForMobile.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page {
public partial class _Mobile_Subject : System.Web.UI.Page
{
    public string PageNavigate = "";
    public string PageName = "";
    public string PageBuffer = "";
    public string PageSummary = "";

    protected void Page_Load(object sender, System.EventArgs e) {
        UserInfo Me = Users.Browse;
        if (!Me.IsLogin) {
            Response.Redirect("/Mobile/Login.aspx");
        }
        int id = 0;
        if (Request["id"] != null) { id = int.Parse(Request["id"].ToString()); }
        BlogInfo Blog = XBlogs.Load(id);
        if (Blog == null) {
            Response.Redirect("/Mobile/Default.aspx");
        }
        if (Blog.idUser < 1) {
            Response.Redirect("/Mobile/Default.aspx");
        }
        // Entries dated ahead, such as a project's end entry, stay hidden until their moment
        // arrives.
        if (Blog.dCreate > DateTime.Now) {
            Response.Redirect("/Mobile/Default.aspx");
        }
        if (Blog.idStyle==(int)BlogStyle.Private && Blog.idUser != Me.id) {
            Response.Redirect("/Mobile/Default.aspx");
        }
        // Entries tied to a project are visible only to its joiners.
        if (Blog.idProject > 0 && !XJoiners.Find(Blog.idProject,Me.id)) {
            Response.Redirect("/Mobile/Default.aspx");
        }
        PageName = Blog.cTitle;
        int iPagesize = 20;
        int iPageno = 1;
        // Pages outside 1..100 fall back to 1, so page=150 shows the first page. A non-numeric
        // value makes int.Parse throw.
        if (Request["page"] != null) { iPageno = int.Parse(Request["page"].ToString()); if (iPageno < 1 || iPageno > 100) { iPageno = 1; } }
        // The condition keeps rows whose IDHREF is this blog, leaves out the blog itself, and
        // includes only rows created before now plus five seconds, formatted with Common.F1.
        PageBuffer = XBlogs.ListForMobile(0, id, (int)BlogStyle.All, Me.id, iPageno, iPagesize,
        "WHERE IDHREF=" + id + " AND ID!=IDHREF AND (DCREATE<'"+ DateTime.Now.AddSeconds(5).ToString(Common.F1) + "')",
        "", "/Mobile/Subject.aspx","","");
    }
}

}
