/*
 * Exposes one Discuss instance through a static field, created when the class is first used, so
 * every caller shares that same object.
 */
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    public static class XDiscuss
    {
        public static Discuss Entity = new Discuss();
    }
}
