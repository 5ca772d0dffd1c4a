using System;
using System.Web;
using System.Web.UI;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Preview_Help : System.Web.UI.Page
    {
        public string ServerName = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // The scheme is always http, and Me.Hostport is appended directly after the host name.
            ServerName = "http://" + Me.Hostname + Me.Hostport + "";
        }
    }
}
