/*
 * Starts the Windows Forms application only when no other process has the same process name. If
 * one exists, it shows a message and returns. Otherwise it runs XBase.Initialize and then the
 * Form5 message loop.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using Elvitra.Base;

namespace Elvitra.Diss
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
           
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool ret=false;
            
            Process cur = Process.GetCurrentProcess();
            Process[] ps = Process.GetProcesses();
            foreach (Process p in ps)
            {
                // Matching is by process name only, so another program with the same executable
                // name also counts, and the loop goes on past the first match.
                if (p.ProcessName == cur.ProcessName && p.Id != cur.Id)
                {
                    ret = true;
                }
            }
            if (ret == true)
            {
                MessageBox.Show("该程序已经启动！点击屏幕右下角的多可图标即可。", "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
             }
            else
            {
                       // Initialize runs before Application.Run, so it has finished before Form5
                       // is created.
                       XBase.Initialize(); //初始化配置文件

                        Application.Run(new Form5());
                  
                    return;
                
            }
        }
        
    }
}
