using System;
using System.IO;
using System.Net;
using System.Text;

namespace ZenroTia.Tests
{
    /// <summary>
    /// A member's browser against the started site (bash 003_ZenroTiaPage/start.sh, port ZENROTIA_PORT,
    /// 8080 by default): keeps its cookies, sends the referer of the page it posts to, follows no redirect.
    /// </summary>
    public class SiteClient
    {
        public static string Root = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("ZENROTIA_PORT") ?? "8080");

        // The first member registered is the administrator (Regist gives it idStyle 128): "admin" comes first.
        static SiteClient() { Member("admin"); }
        public CookieContainer Cookies = new CookieContainer();
        public string UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:20.0) Firefox/20.0";
        public int Status;
        public string Location;

        public string Get(string path) { return Send(path, null); }

        public string Post(string path, string form) { return Send(path, form); }

        string Send(string path, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Root + path);
            request.CookieContainer = Cookies;
            request.AllowAutoRedirect = false;
            request.UserAgent = UserAgent;
            request.Referer = Root + path;
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = request.GetRequestStream()) { s.Write(body, 0, body.Length); }
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"];
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Logged in as the member of that login name (password: name + "pwd"), registered on first use.
        /// The tests share a few such members, as the free licence allows 10.
        /// </summary>
        public static SiteClient Member(string name)
        {
            SiteClient client = new SiteClient();
            string login = "cLoginName=" + Uri.EscapeDataString(name) + "&cPassword=" + Uri.EscapeDataString(name + "pwd");
            client.Post("/Computer/Login.aspx", login);
            if (client.Location == null || client.Location.Contains("Login"))
            {
                client.Post("/Computer/Regist.aspx", login + "&cPassword2=" + Uri.EscapeDataString(name + "pwd"));
            }
            return client;
        }
    }
}
