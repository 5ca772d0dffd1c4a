namespace ZenroTia.Page
{
    using System;
    using ZenroTia.Entity;
    using System.IO;
    using System.Web.UI;

    public class _Computer_Include_AvatarShow : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (browse.IsLogin)
            {
                // Query parameters that are missing default to 0; non-numeric ones throw. When f
                // is 1, the crop is saved and stored as the new avatar.
                int num = 0;
                if (base.Request["m"] != null)
                {
                    num = int.Parse(base.Request["m"].ToString());
                }
                int num2 = 0;
                if (base.Request["r"] != null)
                {
                    num2 = int.Parse(base.Request["r"].ToString());
                }
                int num3 = 0;
                if (base.Request["s"] != null)
                {
                    num3 = int.Parse(base.Request["s"].ToString());
                }
                int num4 = 0;
                if (base.Request["f"] != null)
                {
                    num4 = int.Parse(base.Request["f"].ToString());
                }
                int num5 = 0;
                if (base.Request["x"] != null)
                {
                    num5 = int.Parse(base.Request["x"].ToString());
                }
                int num6 = 0;
                if (base.Request["y"] != null)
                {
                    num6 = int.Parse(base.Request["y"].ToString());
                }
                string cFileName =
                    XContent.Filename(browse.id, DateTime.Now, "png");
                // The image is written under a new per-user, time-based png name, so the old file
                // remains until it is deleted below.
                MagicCrystal.Avatar(this, browse.cAvatar, num2, num, num3, num5, num6,
                    num4 == 1, cFileName);
                if (num4 == 1)
                {
                    // The old path is kept so its file can be removed after the record points at
                    // the new one.
                    string str2 = browse.cAvatar;
                    XMembers.Entity.UpdateByCommand(browse.id,
                        "CAVATAR='" + cFileName + "'");
                    browse.cAvatar = cFileName;
                    // The shared noname.gif placeholder is never deleted, and the old file is
                    // deleted only if it exists.
                    if ((!string.IsNullOrEmpty(str2) && !str2.Contains("noname.gif") &&
                         File.Exists(Me.HostPath + str2)))
                    {
                        try
                        {
                            File.Delete(Me.HostPath + str2);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("ERROR " + ex.Message);
                        }
                    }
                }
            }
        }
    }
}
