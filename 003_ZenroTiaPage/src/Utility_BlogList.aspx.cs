/*
 * Serves HTML fragments of blog lists for the logged-in viewer, chosen by the cmd parameter. Each
 * handled command calls XBlogs with its own filter and page size. It then raises the viewer's
 * matching counter (HomeIndex, PublicIndex or PrivateIndex) to the returned RecordIndex, and
 * substitutes a localized prompt or placeholder image when the list is empty. Commands 2, 3 and 12
 * and unknown values produce no list. The body always ends with a space, so even an empty result
 * is not a zero-length response.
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
using System.Collections.Generic;

namespace ZenroTia.Page
{
    public class _Utility_BlogList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            //-----------------------
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // A visitor who is not logged in gets a single space instead of an error.
                Response.Write(" ");
                return;
            }
            //-----------------------
            int iRecords = 20;
            int iPages = 1;
            if (Request["page"] != null)
            {
                iPages = int.Parse(Request["page"].ToString());
                // Values below 1 or above 100 become 1.
                if (iPages < 1 || iPages > 100)
                {
                    iPages = 1;
                }
            }
            //--------------------
            int cmd = 0;
            if (Request["cmd"] != null)
            {
                // A non-numeric cmd makes int.Parse throw.
                cmd = int.Parse(Request["cmd"].ToString());
            }
            StringBuilder sout = new StringBuilder();
            //--------------------
            int RecordIndex = 0;
            string code = "";
            switch (cmd)
            {
                // Project feed, built only for release 2012. Under any other release code stays
                // empty and the response is a single space. The page number is not used in this
                // case.
                case 0:
                    if (XConfig.GetRelease == 2012)
                    {
                        code = XBlogs.ListOfMyProject(browse.id, out RecordIndex);
                        //----------------计算主页微博数量
                        if (RecordIndex > browse.HomeIndex)
                        {
                            // The counters only move upward: with HomeIndex at 50, a RecordIndex
                            // of 42 leaves it at 50, while 60 replaces it.
                            browse.HomeIndex = RecordIndex;
                        }
                        //-----------------判定如果为空,显示提示信息
                        if (code.Length < 1)
                        {
                            StringBuilder s = new StringBuilder();
                            // IsChinese and IsEnglish are checked separately: if both were true
                            // both texts would be appended, and if neither is true the wrapped
                            // prompt is empty.
                            if (XConfig.IsChinese)
                            {
                                // The department prompt appears only when the viewer has no
                                // department (idDepartment 0); the project prompt always follows.
                                if (browse.idDepartment == 0)
                                {
                                    s.AppendLine("★您未入职任何部门★ ");
                                    s.AppendLine("<a href=\"/Computer/DepartmentList.aspx\" style=\"color:#FF6701;\">点击这里入职...</a><br>");
                                }
                                s.AppendLine("★您未参加任何项目 或者 所有项目已经结束！★ ");
                                s.AppendLine("<a href=\"/Computer/ProjectList.aspx\" style=\"color:#FF6701;\">点击这里参加...</a><br>");
                            }
                            if (XConfig.IsEnglish)
                            {
                                if (browse.idDepartment == 0)
                                {
                                    s.AppendLine("★You havn't join any department★ ");
                                    s.AppendLine("<a href=\"/Computer/DepartmentList.aspx\" style=\"color:#FF6701;\">Click to join department...</a><br>");
                                }
                                s.AppendLine("★You havn't join any project★ or ★All projects for you have finished.★ ");
                                s.AppendLine("<a href=\"/Computer/ProjectList.aspx\" style=\"color:#FF6701;\">Click join project...</a><br>");
                            }
                            // The project prompt is wrapped by Common.SpaceBlog_NoImage, while the
                            // home feed below uses Common.SpaceBlog.
                            code = Common.SpaceBlog_NoImage(s.ToString());
                        }
                    }
                    break;
                case 1:
                    // Home feed with no filter and up to 200 records per page.
                    iRecords = 200;
                    code = XBlogs.List(0, 0, 0, browse.id, iPages, iRecords, "", "", "", "", "", out RecordIndex);
                    //----------------计算主页微博数量
                    if (RecordIndex > browse.HomeIndex)
                    {
                        browse.HomeIndex = RecordIndex;
                    }
                    //-----------------判定如果为空,显示帮助页面
                    if (code.Length < 1)
                    {
                        StringBuilder s = new StringBuilder();
                        if (XConfig.IsChinese)
                        {
                            s.AppendLine("无相关信息!<br>");
                            s.AppendLine("关注&nbsp;:&nbsp;关注好友可立即获悉TA的最新心得；<br>");
                            s.AppendLine("公共&nbsp;:&nbsp;大家都应该知道的事情，请发布到公共；<br>");
                            s.AppendLine("私事&nbsp;:&nbsp;记录纯粹的个人事务，比如某朋友的生日或约会；<br>");
                        }
                        if (XConfig.IsEnglish)
                        {
                            s.AppendLine("No blogs show for you.<br>");
                            s.AppendLine("Please focus friends to read more blogs...");
                        }
                        code = Common.SpaceBlog(s.ToString());
                    }
                    break;
                case 11:
                    iRecords = 20;
                    // Public posts, 20 per page. /Computer/Company.aspx is passed to XBlogs.List
                    // as the base link.
                    sout.Append("WHERE IDSTYLE=" + (int)BlogStyle.Public);
                    code = XBlogs.List(0, 0, 0, browse.id, iPages, iRecords,
                     sout.ToString(), "",
                     "/Computer/Company.aspx", "", "", out RecordIndex);
                    //----------------计算主页微博数量
                    if (RecordIndex > browse.PublicIndex)
                    {
                        browse.PublicIndex = RecordIndex;
                    }
                    //-----------------判定如果为空,显示帮助页面
                    if (code.Length < 1)
                    {
                        StringBuilder s = new StringBuilder();
                        // Empty public list: a fixed-size div showing the no-02.jpg help image
                        // replaces the list.
                        s.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                        s.AppendLine("</div>");
                        code = s.ToString();
                    }
                    break;
                case 3:
                    iRecords = 200;
                    break;
                case 13:
                    iRecords = 20;
                    // Private posts: only the viewer's own, and only those created before now plus
                    // five seconds.
                    sout.Append("WHERE IDSTYLE=" + (int)BlogStyle.Private);
                    sout.Append(" AND ");
                    sout.Append("(IDUSER=" + browse.id + ")");
                    sout.Append(" AND ");
                    sout.Append("(DCREATE<'" + DateTime.Now.AddSeconds(5).ToString(Common.F1) + "') ");
                    code = XBlogs.List(0, 0, 0, browse.id, iPages, iRecords,
                     sout.ToString(), "", 
                     "/Computer/Personal.aspx", "", "", out RecordIndex);
                    //----------------计算主页微博数量
                    if (RecordIndex > browse.PrivateIndex)
                    {
                        browse.PrivateIndex = RecordIndex;
                    }
                    //-----------------判定如果为空,显示帮助页面
                    if (code.Length < 1)
                    {
                        StringBuilder s = new StringBuilder();
                        s.AppendLine("<div id=\"blog_ct0\" class=\"blog_sz\" style=\"width:698px;height:486px;padding:0px;margin-bottom:1px;background-image:url(/Images/Help/no-02.jpg);background-repeat:no-repeat;\">");
                        s.AppendLine("</div>");
                        code = s.ToString();
                    }
                    break;
                case 2:
                    break;
                case 12:
                    break;
            }
            //------------------
            Response.Write(code + " ");
        }
    }
}
