/*
 * Sets up the site when the application starts. Application_Start initializes the shared modules
 * in a fixed order, loads project and joiner data only when the release value is 2012, and then
 * starts background work. One thread creates a timer that reruns XBlogs.Initialize every three
 * seconds. When the release value is 2014, a second timer scans the template directories every
 * second and records new ones in application state. The other application and session handlers are
 * empty.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using ZenroTia.Entity;
using System.Threading;

namespace ZenroTia.Page
{
    public class Settings : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            //-----------------------template schemes
            XDirectorys.Initialize();
            //-----------------------
            Z.Initialize();
            //-----------------------
            Common.Initialize();
            //-----------------------
            FileIcons.Initialize();
            //-----------------------
            XConfig.Initialize();
            //-----------------------
            LorriTro.Initialize();
            //-----------------------
            XDepartments.Initialize();
            //-----------------------
            Users.Initialize();
            //-----------------------
            if (XConfig.GetRelease == 2012)
            {
                // The pages that read XProjects and XJoiners check the same release value before
                // using them.
                XProjects.Initialize();
                XJoiners.Initialize();
            }
            //-----------------------
            XBlogs.Initialize();
            //-----------------------
            XFocus.Initialize();
            //-----------------------
            XAttributes.Initialize();
            //-----------------------
            XMessage.Initialize();
            //-----------------------
            XWeiXin.Initialize();            
            //-----------------------独立线程
            Thread thread = new Thread(new ThreadStart(write_1));
            // The thread only creates the timer and returns. System.Timers.Timer raises Elapsed on
            // thread-pool threads, so myTimer1_Elapsed keeps running every 3000 ms after this
            // thread has finished.
            thread.Start();
            //-----------------------皮肤目录扫描器
            if (XConfig.GetRelease == 2014)
            {
                Thread thread2 = new Thread(new ThreadStart(write_2));
                thread2.Start();
            }
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        private void write_1()
        {
            System.Timers.Timer myTimer1 = new System.Timers.Timer(3000);
            myTimer1.Enabled = true;
            myTimer1.Elapsed += new System.Timers.ElapsedEventHandler(myTimer1_Elapsed);
            myTimer1.AutoReset = true;
        }

        private void myTimer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Rebuilds XBlogs on every tick for as long as the application runs.
            XBlogs.Initialize();
        }

        private void write_2()
        {
            // Same pattern as write_1, with a 1000 ms interval that drives the template directory
            // scan.
            System.Timers.Timer myTimer2 = new System.Timers.Timer(1000);
            myTimer2.Enabled = true;
            myTimer2.Elapsed += new System.Timers.ElapsedEventHandler(myTimer2_Elapsed);
            myTimer2.AutoReset = true;
        }

        private void myTimer2_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            //--------------template schemes
            string sp =  XDirectorys.Scan();
            // A scan result is kept only if it is non-empty and XConfig.ShareExists returns false
            // for it.
            if(sp.Length > 0 && !XConfig.ShareExists(sp))
            {
                if (Application["template_directory"] == null)
                {
                    Application["template_directory"] = sp;
                }
                else
                {
                    string t = Application["template_directory"].ToString();
                    // The check is a substring match on the '|' joined text. With "blue|green"
                    // stored, scanning "green" or "gre" adds nothing, while scanning "red" stores
                    // "blue|green|red".
                    if (!t.Contains(sp))
                    {
                        Application["template_directory"] = Application["template_directory"] + "|" + sp;
                    }
                }
            }
        }
    }
}
