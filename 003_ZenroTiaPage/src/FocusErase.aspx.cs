/*
 * Removes the logged-in user's follow of the member given by "id" and answers in plain text. The
 * checksum parameter must match the MD5 of that id, compared without case, or an error string is
 * written and nothing changes.
 */
using System; 
using System.Collections.Generic;
using ZenroTia.Entity;

namespace ZenroTia.Page {
	public class _Utility_FocusErase : System.Web.UI.Page {
        protected void Page_Load( object sender , EventArgs e ) { this.Response.ContentType = "text/html;charset=UTF-8";
			UserInfo browse = Users.Browse;
			if (!browse.IsLogin) { return; }

			int member_id = 0;
			if (Request["id"] != null) { member_id = int.Parse(Request["id"].ToString()); }

			string check_sum = "";
			if (Request["checksum"] != null) {
				check_sum = XString.SqlSafe(Request["checksum"].ToString().ToLower());
			} else {
				Response.Write("ERROR CHECKSUM(NULL)"); return;
			}
			if (string.Compare(check_sum, XString.MD5(member_id.ToString()), true) != 0) {
				Response.Write("ERROR CHECKSUM(NE)"); return;
			}

			XFocus.Remove(member_id, browse.id);

			UserInfo r = ZenroTia.Entity.Users.Find(member_id);
			// After the stored follow is removed, the followed user's fans count and the caller's
			// follow count each drop by one.
			r.iFans -= 1;
			browse.iFocus -= 1;

			this.Response.Write("OK");
		}
    }
}
