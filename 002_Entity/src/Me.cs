/*
 * Static shortcuts over the current ASP.NET request: Request, Response and Server read
 * HttpContext.Current on every call. The other members derive host, port, referer and client
 * details from the request's server variables, compare hosts and addresses, and build the shared
 * page-head HTML whose stylesheet and script tags depend on the user agent and browser
 * capabilities. Nothing is cached, so each call reads the live request again.
 */
using System;
using System.Web;

public static class Me
{
    /// <summary>
    /// HttpContext.Current is null on a thread that is not serving a request, so these three
    /// properties, and every member built on them, work only inside request handling.
    /// </summary>
    public static System.Web.HttpRequest Request { get { return HttpContext.Current.Request; } }
    public static System.Web.HttpResponse Response { get { return HttpContext.Current.Response; } }
    public static System.Web.HttpServerUtility Server { get { return HttpContext.Current.Server; } }
    public static bool HostRequired
    {
        get
        {
            if (Request.ServerVariables["HTTP_REFERER"] == null) { return false; }
            string referer = Request.ServerVariables["HTTP_REFERER"].ToString().ToLower();
            string[] urls = referer.Split('/');
            string hostname = Hostname + Hostport;
            if (hostname != urls[2]) { return false; }
            return true;
        }
    }
    public static string HttpFrom
    {
        get
        {
            if (Request.ServerVariables["HTTP_REFERER"] == null) { return ""; }
            else { return Request.ServerVariables["HTTP_REFERER"].ToString().ToLower(); }
        }
    }
    public static string Hostname { get { return Request.ServerVariables["HTTP_HOST"].ToString().ToLower(); } }
    /// <summary>
    /// SERVER_PORT 80 gives an empty suffix and any other port gives a colon form, e.g. 8080 gives
    /// ":8080".
    /// </summary>
    public static string Hostport { get { int port = int.Parse(Request.ServerVariables["SERVER_PORT"].ToString()); if (port == 80) { return ""; } return ":" + port.ToString(); } }
    public static string HostPath { get { return Server.MapPath("/"); } }
    public static string remoteIP { get { return Request.UserHostAddress; } }
    public static string ScriptName { get { return Request.ServerVariables["SCRIPT_NAME"].ToString().ToLower(); } }
    public static bool SameRouter
    {
        get
        {
            string locIP = Request.ServerVariables["LOCAL_ADDR"].ToString().ToLower();
            string remIP = Request.ServerVariables["REMOTE_ADDR"].ToString().ToLower();
            // The address up to its last group: "." in IPv4, ":" in IPv6 (e.g. "::1").
            if (remIP.StartsWith(locIP.Substring(0, locIP.LastIndexOfAny(new char[] { '.', ':' }))))
            { return true; }
            return false;
        }
    }

    /// <summary>
    /// Builds the head markup for a page. The meta and icon tags come first in every case. Mobile
    /// browsers then get a viewport tag and Mobile.css, while other browsers get the IE=edge tag
    /// and Style-2013.css. In both branches a jQuery script comes before jBasic, jImage, jWrite and
    /// jMarks.
    /// </summary>
    public static string Css()
    {
        System.Text.StringBuilder a = new System.Text.StringBuilder();
        a.AppendLine("<meta name=\"author\" content=\"示例软件公司\">");
        a.AppendLine("<meta name=\"copyright\" content=\"示例系列产品，企业社交软件，企业微博系统\">");
        a.AppendLine("<meta name=\"generator\" content=\"示例实验室\">");

        a.AppendLine("<meta name=\"distribution\" content=\"global\" />");
        a.AppendLine("<meta http-equiv=\"imagetoolbar\" content=\"no\" />");
        a.AppendLine("<meta http-equiv=\"content-language\" content=\"zh-cn\" />");
        a.AppendLine("<meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\" />");
        a.AppendLine("<link href=\"/favicon.ico\" type=\"image/x-icon\" rel=\"shortcut icon\" />");
        a.AppendLine("<link href=\"/favicon.ico\" type=\"image/x-icon\" rel=\"bookmark\" />");
        a.AppendLine("<link rel=\"apple-touch-icon\" href=\"/favicon.png\" />");
        if (IsMobileBrower())
        {
            a.AppendLine("<meta name=\"viewport\" content=\"initial-scale=1.0, maximum-scale=1.0, user-scalable=0\" />");
            a.AppendLine("<link href=\"/Common/Mobile.css\" rel=\"stylesheet\" type=\"text/css\"/>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jQuery-2.0.0.min.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jBasic.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jImage.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jWrite.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jMarks.js\"></script>");
        }
        else
        {
            a.AppendLine("<meta http-equiv=\"x-ua-compatible\" content=\"IE=edge\">");
            a.AppendLine("<link href=\"/Common/Style-2013.css\" rel=\"stylesheet\" type=\"text/css\"/>");
            if (BrowserIsIE()) { a.AppendLine("<script language=\"javascript\" src=\"/Common/jQuery-1.3.2.js\"></script>"); }
            else { a.AppendLine("<script language=\"javascript\" src=\"/Common/jQuery-2.0.0.min.js\"></script>"); }
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jBasic.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jImage.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jWrite.js\"></script>");
            a.AppendLine("<script language=\"javascript\" src=\"/Common/jMarks.js\"></script>");
        }
        return a.ToString();
    }
    /// <summary>
    /// A platform starting with "win" rules out mobile before the user agent is read. Otherwise a
    /// user agent containing mobile, phone or wap, or a browser name containing safari, counts as
    /// mobile. Because of this, Safari on a non-Windows desktop also takes the mobile branch of
    /// Css.
    /// </summary>
    public static bool IsMobileBrower()
    {
        System.Web.HttpBrowserCapabilities bro = Request.Browser;
        if (bro.Platform.ToLower().StartsWith("win")) { return false; }
        string agent = Request.UserAgent.ToLower();
        string browser = bro.Browser.ToLower();
        if (agent.Contains("mobile") || agent.Contains("phone") || agent.Contains("wap") || browser.Contains("safari")) { return true; }
        return false;
    }
    /// <summary>
    /// Exact match on "IE6", whereas BrowserIsIE accepts any Type that begins with "IE".
    /// </summary>
    public static bool BrowserIsIE6()
    {
        System.Web.HttpBrowserCapabilities bro = Request.Browser;
        if (bro.Type == "IE6") { return true; }
        return false;
    }
    public static bool BrowserIsIE()
    {
        System.Web.HttpBrowserCapabilities bro = Request.Browser;
        if (bro.Type.StartsWith("IE")) { return true; }
        return false;
    }
   
}
