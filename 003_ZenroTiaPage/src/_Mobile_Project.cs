/*
 * Mobile project page. It chooses a project from the id parameter, or from a tap height y matched
 * against the list of joined projects. Users who are not members are sent home. The chosen project
 * is loaded and PageTitle is set. PageBuffer is then filled with blog entries from the user's
 * member projects among its children, created before now, with paging.
 */
using System;
using System.Web.UI;
using System.Text;
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Mobile_Project : System.Web.UI.Page
    {
        public UserInfo browse = new UserInfo();
        public ProjectInfo prj = new ProjectInfo();
        public string PageTitle = "";
        public string PageBuffer = "";
        public string PageIndex = "" ;
        public string PageNavigate = "";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            browse = Users.Browse;
            if (!browse.IsLogin)
            {
                // Redirect ends the response by default, so the default empty UserInfo is never
                // used below.
                Response.Redirect("/Mobile/Login.aspx");
            }

            int project_id = 0;
            if (Request["id"] != null)
            {
                project_id = int.Parse(Request["id"].ToString());
                PageIndex = project_id.ToString();
            }
            // The y position maps to list rows: rows start at 85 and each joined, non-expired
            // project adds 52. With y=150, the first row ends at 137 and the second at 189, so the
            // second joined project is chosen. A y beyond the last row keeps the project from id,
            // or 0.
            if (Request["y"] != null)
            {
                int y = int.Parse ( Request["y"].ToString()) ; 
                int y2 = 85;
                foreach (ProjectInfo prj_x in XProjects.TreeNodes)
                {
                    if (!prj_x.Expired)
                    {
                        if (XJoiners.Find(prj_x.id, browse.id))
                        {
                            y2 += 52;
                            if (y < y2)
                            {
                                project_id = prj_x.id;
                                break;
                            }
                        }
                    }
                }
            }

            // Membership is checked again after either choice, so a project id that the user does
            // not belong to redirects home.
            if ( !XJoiners.Find(project_id, browse.id ))
            {
                Response.Redirect("/Mobile/Default.aspx");
            }
             
            // 载入项目
            prj = XProjects.Load(project_id);
            PageTitle = prj.cTitle;
            List<ProjectInfo> prjs = new List<ProjectInfo>();
            prjs.Add( prj ); 
            List<ProjectInfo> prjParents = XProjects.Parents(prj.idRoot);
            List<ProjectInfo> prjSons = XProjects.Sons(prj.id);
            List<ProjectInfo> prjchldrens = XProjects.Childrens(prj.id);
            StringBuilder sbProjectId = new StringBuilder();
            // Only child projects the user has joined are collected, as a comma-ended list that
            // XString.UnTail receives below.
            foreach ( ProjectInfo prj_x in prjchldrens )
            {
                if( XJoiners.Find( prj_x.id , browse.id  ) )
                    sbProjectId.Append( prj_x.id + "," );
            }

            int page_size = 20;
            int page = 1;
            if (Request["page"] != null)
            {
                page = int.Parse(Request["page"].ToString());
                // Pages outside 1 to 100 fall back to 1.
                if (page < 1 || page > 100)
                    page = 1;
            }

             // The DCREATE condition hides entries whose creation time is later than the current
             // time.
             string sWhere = "WHERE IDPROJECT IN(" + XString.UnTail(sbProjectId.ToString()) + ") AND (DCREATE<'" + DateTime.Now.ToString(Common.F1) + "')";
             PageBuffer = XBlogs.ListForMobile(project_id, 0, 0, browse.id ,
                  page, page_size, sWhere, "", "/Mobile/Project.aspx", "", "");
             // An empty list is replaced with a language-specific "no records" block built by
             // Common.SpaceBlog.
             if (PageBuffer.Length < 1 )
             {
                 PageBuffer = Common.SpaceBlog("本项目尚无任何记载！");
                 if (XConfig.IsEnglish)
                     PageBuffer = Common.SpaceBlog("There no any blogs for this project.");
             }

        }
    }
} 
