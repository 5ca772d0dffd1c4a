/*
 * For a logged-in user, reads the integer query values m, r, s, f, x and y, each 0 when absent,
 * and hands them with the user's current avatar path to MagicCrystal.Avatar, together with a new
 * png file name built from the user id and the current time. When f is 1, the new name is written
 * to the member's CAVATAR column and to the in-memory user, and the previous avatar file under
 * Me.HostPath is deleted. Requests without a login get no output from this handler.
 */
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
                int mirror = 0;
                if (base.Request["m"] != null)
                {
                    // A value that is present but not numeric makes int.Parse throw, so the
                    // request fails instead of falling back to 0.
                    mirror = int.Parse(base.Request["m"].ToString());
                }
                int rotate = 0;
                if (base.Request["r"] != null)
                {
                    rotate = int.Parse(base.Request["r"].ToString());
                }
                int size = 0;
                if (base.Request["s"] != null)
                {
                    size = int.Parse(base.Request["s"].ToString());
                }
                int save = 0;
                if (base.Request["f"] != null)
                {
                    save = int.Parse(base.Request["f"].ToString());
                }
                int x = 0;
                if (base.Request["x"] != null)
                {
                    x = int.Parse(base.Request["x"].ToString());
                }
                int y = 0;
                if (base.Request["y"] != null)
                {
                    y = int.Parse(base.Request["y"].ToString());
                }
                // The name is built on every call, including previews, and the same value is what
                // gets stored when f is 1.
                string cFileName =
                    XContent.Filename(browse.id, DateTime.Now, "png");
                MagicCrystal.Avatar(this, browse.cAvatar, rotate, mirror, size, x, y,
                    save == 1, cFileName);
                if (save == 1)
                {
                    // The old path is captured before browse.cAvatar is overwritten, because it is
                    // needed for the delete below.
                    string oldAvatar = browse.cAvatar;
                    XMembers.Entity.UpdateByCommand(browse.id,
                        "CAVATAR='" + cFileName + "'");
                    browse.cAvatar = cFileName;
                    // The delete is skipped for an empty path, for any path containing noname.gif,
                    // and for a file that is not on disk.
                    if (!string.IsNullOrEmpty(oldAvatar) && !oldAvatar.Contains("noname.gif") &&
                        File.Exists(Me.HostPath + oldAvatar))
                    {
                        try
                        {
                            File.Delete(Me.HostPath + oldAvatar);
                        }
                        catch (Exception ex)
                        {
                            // By the time this throws, the database row and browse.cAvatar already
                            // point to the new file.
                            throw new Exception("ERROR " + ex.Message);
                        }
                    }
                }
            }
        }
    }
}
