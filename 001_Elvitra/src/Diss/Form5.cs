using System;
using System.Drawing;
using System.Windows.Forms;
using Elvitra.Base;

namespace Elvitra.Diss
{
    public class Form5 : Form
    {
        private NotifyIcon notifyIcon1 = new NotifyIcon();
        private Label label1 = new Label();

        public Form5()
        {
            // XBase.Info starts as a default ConfigInfo, so the form shows defaults unless
            // XBase.Initialize has already run.
            ConfigInfo info = XBase.Info;
            UKey.Initialize();
            // cWebServer is host[:port]; none set means this machine, port 80.
            string[] server = (info.cWebServer.Length > 0 ? info.cWebServer : "localhost").Split(':');
            // A port that is not a number makes int.Parse throw, and the form is not built.
            int port = server.Length > 1 ? int.Parse(server[1]) : 80;
            // A true result is shown as "无响应" and false as "在线".
            bool offline = PortScanner.Scan(server[0], port);

            Text = info.cSoftware;
            ClientSize = new Size(420, 140);
            label1.Dock = DockStyle.Fill;
            label1.Padding = new Padding(10);
            label1.Text = "产品：" + info.cSoftware + " " + info.cSoftwareName
                + "\n版本：" + info.cRelease + " (" + info.cVersion + ")"
                + "\n授权：型号 " + UKey.Item.Model + "，用户数 " + UKey.Item.MaxUser + "，有效期至 " + UKey.Item.Period.ToString("yyyy-MM-dd")
                + "\nWeb服务器 " + server[0] + ":" + port + (offline ? " 无响应" : " 在线");
            Controls.Add(label1);

            notifyIcon1.Icon = SystemIcons.Application;
            notifyIcon1.Text = info.cSoftware;
            notifyIcon1.Visible = true;
            // Clicking the tray icon shows and focuses the form again; closing it hides the icon
            // so it leaves the tray.
            notifyIcon1.Click += delegate { Show(); Activate(); };
            FormClosed += delegate { notifyIcon1.Visible = false; };
        }
    }
}
