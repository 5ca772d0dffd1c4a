/*
 * Reads the optional "str" query value, using an empty string when it is absent, and passes it
 * with this page and two fixed numbers to MagicCrystal.Button.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace ZenroTia.Page
{
    public partial class _Utility_Button : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string str = "";
            if (Request["str"] != null) str = Request["str"].ToString();
            MagicCrystal.Button(this, 83, 43, str);
        }
    }
}
