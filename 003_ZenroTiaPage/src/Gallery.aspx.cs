/*
 * Mobile gallery page. Anonymous visitors are redirected to the mobile login. The owner is the
 * user named by "id", or the viewer when no id is given, and PageBuffer gets up to 60 items per
 * page from XDocuments.GalleryForMobile.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ZenroTia.Entity;
namespace ZenroTia.Page {
	public class _Mobile_Gallery : System.Web.UI.Page {
		public UserInfo browse = new UserInfo();
		public UserInfo onwer = new UserInfo();
 
		public string PageNavigate = "";
		public string PageBuffer = "";
		public string PageSelection = "";
		protected void Page_Load(object sender, EventArgs e)
		{
            // Safe Access
			browse = Users.Browse;
			if (!browse.IsLogin) { Response.Redirect("/Mobile/Login.aspx"); }

			int account_id = 0;
			if (Request["id"] != null) {
				account_id = int.Parse(Request["id"].ToString());
				onwer = Users.Find(account_id);
			}else {
				onwer = browse;
			}
			int page = 1;
			if(Request["page"] != null){
				page = int.Parse(Request["page"].ToString());
				// Page numbers outside 1–100 fall back to 1.
				if (page < 1 || page > 100) {
					page=1;
				}
			}
			int pagesize = 60;
			int pagecount = 0;

            
			// page and pagecount are passed by reference, so the callee can rewrite page and fill
			// in the page count.
			PageBuffer = XDocuments.GalleryForMobile(onwer.id, browse.id, pagesize, ref page, ref pagecount);
		}
	}
}
