/*
 * Runs a full-text search for the signed-in mobile user and renders the matching blog entries into
 * PageBuffer. The query comes from words, or from q passed through XString.UrlDecrypt, which takes
 * precedence. XLucene.Search returns results whose Index values become an id list and whose
 * non-zero File values become bracketed tokens. Both go to XBlogs.ListForMobile together with the
 * page number, the page size and a creation-time filter.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Mobile_Search : System.Web.UI.Page
    {
        public string PageNavigate = "";
        public string PageWords = "";
        public string PageBuffer = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 用户检测

            UserInfo user = Users.Browse;
            if (user.IsLogin == false)
            {
                // A single-argument Response.Redirect ends the request for anonymous visitors.
                Response.Redirect("/Mobile/Login.aspx");
            }

            #endregion

            #region 参数处理...

            string name = "";
            if (Request["words"] != null)
            {
                name = Request["words"].ToString().Trim();
                PageWords = name;
            }
            // When both parameters are present, q is read second and overwrites words.
            if (Request["q"] != null)
            {
                name = XString.UrlDecrypt(Request["q"].ToString().Trim());
                PageWords = name;
            }

            string style = "";
            if (Request["s"] != null)
            {
                style = Request["s"].ToString().Trim().ToLower();
            }

            #endregion

            #region 搜索并且显示搜索结果

            // An empty query skips the search and leaves PageBuffer empty.
            if (name.Length > 0)
            {
                List<ResultInfo> list = XLucene.Search(user.id, name.ToLower(), 0);

                // With no results PageBuffer stays empty, while PageWords still carries the query
                // back to the page.
                if (list.Count == 0)
                {
                    PageBuffer = "";
                    return;
                }

                #region 分页...
                // The page size is 60. A page number outside 1 to 100 resets to 1, and a
                // non-numeric value makes int.Parse throw.
                int iMaxRecord = 60;
                int iPageCurrent = 1;
                if (Request["page"] != null)
                {
                    iPageCurrent = int.Parse(Request["page"].ToString());
                    if (iPageCurrent < 1 || iPageCurrent > 100)
                    {
                        iPageCurrent = 1;
                    }
                }
                #endregion

                // 搜对方的图片...
                int count = 0;
                StringBuilder sbid = new StringBuilder();
                StringBuilder sbfile = new StringBuilder();
                foreach (ResultInfo item in list)
                {
                    // For results with Index 4 and 9 and File 0 and 12, sbid becomes "4,9," and
                    // sbfile becomes "[12]". sbid then goes through XString.UnTail before it is
                    // placed in the IN clause.
                    sbid.Append("" + item.Index + ",");
                    if (item.File != 0)
                    {
                        sbfile.Append("[" + item.File + "]");
                    }
                    count += 1;
                }

                // Only entries created before the current time, formatted with Common.F1, are
                // listed. The query text and the search path are passed on along with the file
                // tokens.
                PageBuffer = XBlogs.ListForMobile(0, 0, user.id,user.id,iPageCurrent, iMaxRecord, "WHERE ID IN(" + XString.UnTail(sbid.ToString()) + ") AND (DCREATE<'" + DateTime.Now.ToString(Common.F1) + "')", "", "/Mobile/Search.aspx", name, sbfile.ToString());
            }
            #endregion
        }
    }
}
