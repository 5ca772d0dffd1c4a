/*
 * Finds directories on the local drives that hold more than 20 image, video or audio files.
 * Initialize must run first: it puts the drive roots into drivers, and it puts the system and
 * browser-cache paths that IsSystemFolder excludes into folders as lowercase prefixes. Each Scan
 * call then takes the entry of drivers at Index, appends its non-system subdirectories to the same
 * list, counts matching files and advances Index. Repeated calls therefore walk the tree one step
 * at a time. Show and Echo report the lists, the position and err, which every step overwrites
 * with its outcome.
 */
using System;
using System.Collections;
using System.Text;
using Microsoft.Win32;
using System.IO;

namespace ZenroTia.Entity
{
    public static class XDirectorys
    {
        public static void Initialize()
        {
            Drivers(); SystemFolders(); IEFolder();
        }
        /// <summary>
        /// GetFolderPath returns an empty string for folders absent on this machine, and this check
        /// drops those. Paths are lowercased to match the lowercased input that IsSystemFolder
        /// compares them with.
        /// </summary>
        private static void Add(string path)
        {
            if (path.Trim().Length < 1) { return; }
            folders.Add(path.ToLower());
        }
        private static string ParentFolder(string path)
        {
            // For example, "C:\Windows\system32" gives "C:\Windows". A path without a backslash
            // makes LastIndexOf return -1, and Substring then throws.
            return path.Substring(0, path.LastIndexOf("\\"));
        }
        private static void Drivers()
        {
            try
            {
                foreach (string drive in Environment.GetLogicalDrives())
                {
                    new DirectoryInfo(drive);
                    drivers.Add(drive);
                }
                err = "";
            }
            catch (Exception e) { err = e.Message; }
        }
        private static void SystemFolders()
        {
            Environment.SpecialFolder[] specials = new Environment.SpecialFolder[]
            {
                Environment.SpecialFolder.ApplicationData,
                Environment.SpecialFolder.CommonApplicationData,
                Environment.SpecialFolder.Cookies,
                Environment.SpecialFolder.Desktop,
                Environment.SpecialFolder.DesktopDirectory,
                Environment.SpecialFolder.Favorites,
                Environment.SpecialFolder.History,
                Environment.SpecialFolder.InternetCache,
                Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolder.MyComputer,
                Environment.SpecialFolder.Programs,
                Environment.SpecialFolder.ProgramFiles,
                Environment.SpecialFolder.Programs,
                Environment.SpecialFolder.Recent,
                Environment.SpecialFolder.SendTo,
                Environment.SpecialFolder.StartMenu,
                Environment.SpecialFolder.Startup,
                Environment.SpecialFolder.System
            };
            try
            {
                foreach (Environment.SpecialFolder special in specials)
                {
                    Add(Environment.GetFolderPath(special));
                }
                Add(ParentFolder(Environment.GetFolderPath(Environment.SpecialFolder.System)));
                Add(Environment.GetFolderPath(Environment.SpecialFolder.Templates));
                err = "";
            }
            catch (Exception e) { err = e.Message; }
        }
        /// <summary>
        /// Reads the "directory" value under HKLM\SOFTWARE\...\Internet Settings\Cache\Paths. If
        /// any key or the value is missing, the method returns early and err keeps whatever the
        /// previous step set.
        /// </summary>
        private static void IEFolder()
        {
            string cachePaths = "Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Cache\\Paths";
            string valueName = "directory";
            try
            {
                RegistryKey machine = Registry.LocalMachine;
                if (machine == null) { return; }
                RegistryKey software = machine.OpenSubKey("SOFTWARE", false);
                if (software == null) { return; }
                RegistryKey cache = software.OpenSubKey(cachePaths, false);
                if (cache == null) { return; }
                if (cache.GetValue(valueName) == null) { return; }
                string path = cache.GetValue(valueName).ToString().ToLower();
                Add(path);
                err = "";
            }
            catch (Exception e) { err = e.Message; }
        }
        /// <summary>
        /// The path is lowercased to match folders and marks. A path under any collected folder is
        /// a system folder. Otherwise any mark found anywhere in the path counts, with no trailing
        /// separator needed, so "d:\tempo\a" matches "\temp".
        /// </summary>
        public static bool IsSystemFolder(string path)
        {
            path = path.Trim().ToLower();
            foreach (string folder in folders)
            {
                if (path.StartsWith(folder)) { return true; }
            }
            string[] marks = new string[]
            {
                "\\system volume information", "\\recycler", "\\windows", "\\winnt", "\\program files",
                "\\inetpub", "\\360downloads", "\\360rec", "\\temp", "\\wmpub", "\\administrator",
                "\\localservice", "\\networkservice", "\\local settings", "\\application data",
                "\\cookies", "\\favorites", "\\程序\\", "\\msocache", "\\intel", "\\temprary",
                "\\template", "\\nethood", "\\printhood", "\\recent", "\\sendto",
                "\\temporary internet files"
            };
            foreach (string mark in marks)
            {
                if (path.Contains(mark)) { return true; }
            }
            return false;
        }
        public static string Show()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<center>");
            html.AppendLine("<div style=\"clear:both;width:910px;border:solid 1px #9999FF;padding:20px;text-align:left;\">");
            // err holds only the outcome of the last step that set it. One failure therefore
            // replaces the whole listing with its message until a later step succeeds.
            if (err.Length < 1)
            {
                foreach (string drive in drivers) { html.AppendLine(drive + "<br>"); }
                html.AppendLine("<br>");
                foreach (string folder in folders) { html.AppendLine(folder + "<br>"); }
            }
            else
            {
                html.AppendLine("<br>" + err + "<br>");
            }
            html.AppendLine("</div>");
            html.AppendLine("</center>");
            return html.ToString();
        }
        /// <summary>
        /// Non-system subdirectories are appended to drivers, so the walk goes breadth-first. When
        /// Index wraps to 0, the next pass appends only subdirectories not already listed.
        /// </summary>
        public static string Scan()
        {
            if (Index >= drivers.Count) { Index = 0; }
            string current = (string)drivers[Index];
            int count = 0;
            try
            {
                DirectoryInfo dir = new DirectoryInfo(current);
                foreach (DirectoryInfo sub in dir.GetDirectories())
                {
                    if (!IsSystemFolder(sub.FullName) && !drivers.Contains(sub.FullName)) { drivers.Add(sub.FullName); }
                }
                string[] patterns = new string[] { "*.jpg", "*.jpeg", "*.mov", "*.mp4", "*.mp3" };
                // GetFiles with a pattern looks only in the directory itself, not in its
                // subdirectories; Scan reaches those on later calls through drivers.
                foreach (string pattern in patterns)
                {
                    count += dir.GetFiles(pattern).Length;
                }
                err = "";
            }
            catch (Exception e) { err = e.Message; }
            // Index advances even when the directory could not be read, so an inaccessible entry
            // is passed over instead of being retried on every call.
            Index++;
            // For example, 15 .jpg files plus 6 .mp4 files gives 21 and returns the path, while 20
            // or fewer gives an empty string.
            if (count > 20) { return current; }
            return "";
        }
        public static string Echo()
        {
            // Index has already been advanced by Scan; when it equals drivers.Count the next Scan
            // wraps it to 0, so that is the directory shown.
            return "Index=" + Index + " SCANNING " + (string)drivers[Index < drivers.Count ? Index : 0];
        }
        private static string err = "";
        /// <summary>
        /// Lowercase prefixes collected by Initialize; any path starting with one of them counts as
        /// a system folder.
        /// </summary>
        private static ArrayList folders = new ArrayList();
        /// <summary>
        /// Starts as the drive roots from Drivers and grows with every subdirectory Scan accepts,
        /// so it is the work queue of the walk.
        /// </summary>
        private static ArrayList drivers = new ArrayList();
        private static int Index = 0;
    }
}
