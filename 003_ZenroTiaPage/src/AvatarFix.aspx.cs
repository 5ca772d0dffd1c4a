/*
 * Replaces the default no-name image markup in PageEcho with the visitor's avatar image when
 * Users.Browse reports a login.
 */
using System;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Computer_Include_AvatarFix : System.Web.UI.Page
    {
        /// <summary>
        /// Default markup, kept for visitors who are not logged in.
        /// </summary>
        public string PageEcho = "<img src=\"/images/noname.gif\">";
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                return;
            }
            PageEcho = "<img id=\"imgAvatar\" src=\"" + browse.cAvatar + "\" onload=\"ImageOk(this)\">";
        }
    }
}
