using System;

namespace ZenroTia.Page
{
    public class _Utility_Copyright : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["copy"] != null)
            {
                string strc = XString.UrlDecrypt(Request["copy"].ToString());
                strc = XString.AESDecrypt(strc, "AES_KEY_PLACEHOLDER");
                string[] citems = strc.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (citems.Length != 7)
                    return;

                // Field 0 is used only at four characters and field 3 only at two to four
                // characters; each is stored with an MD5 of itself joined to a fixed string.
                if (citems[0].Length == 4)
                    XConfig.SetRelease(int.Parse(citems[0]), XString.MD5(citems[0] + "RELEASE_SALT_PLACEHOLDER"));

                if (citems[3].Length >= 2 && citems[3].Length <= 4)
                    XConfig.SetCopyright(int.Parse(citems[3]), XString.MD5("USER_NUMBER_SALT_PLACEHOLDER" + citems[3]));

                Response.Write("YES");
                return;
            }
            Response.Write("OK");
        }
    }
}
