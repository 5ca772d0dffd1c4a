using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
namespace ZenroTia.Page {
	public class Components_Footer : System.Web.UI.UserControl
	{	
        	public string PageBuffer = "";
		protected void Page_Load(object sender, EventArgs e)
		{
			//生成页尾
			StringBuilder buffer = new StringBuilder();
			buffer.AppendLine("<style>");
			buffer.AppendLine("#footer a { font-size:10px;color:#666666;text-decoration: none;  } ");
			buffer.AppendLine("#footer a:hover { font-size:10px;color:#0066CC;text-decoration: none;  } ");
			buffer.AppendLine(".it { font-size:10px;color:#666666;text-decoration:none;  } ");
			buffer.AppendLine("</style>");

			buffer.AppendLine("<div id=\"footer\" style=\"clear:both;width:952px;padding-top:10px;text-align:left;line-height:16px;color:#666666;\">");
			buffer.AppendLine("COPYRIGHT&copy;(2001-" + DateTime.Now.Year + ") <a href=\"http://www.sampleworks.example\" target=\"_blank\" title=\"访问样例科技官网\">SAMPLEWORKS CO.</a><br>");

			buffer.AppendLine("<a href=\"http://www.productsite.example/diss/\" target=\"_blank\" title=\"访问样例智慧社区系列软件产品官网\">" + XConfig.Info.cSoftware + "</a> ");
			buffer.AppendLine("<a>" + XConfig.Info.cRelease + "(" + XConfig.Info.cVersion + ")</a>, LANGUAGE: ");
			// iLanguage values 0, 1 and 2 each add their own label; any other value adds none and
			// the text runs straight on to the IP part.
			if (XConfig.Info.iLanguage == 0) {
				buffer.AppendLine("<a title=\"修改CONFIG.XML iLanguage\n可设置为:0简体中文,1ENGLISH,2繁体中文\">CHINESE</a> ");
			}

			if (XConfig.Info.iLanguage == 1) {
				buffer.AppendLine("<a title=\"修改CONFIG.XML iLanguage\n可设置为:0简体中文,1ENGLISH,2繁体中文\">ENGLISH</a> ");
			}

			if (XConfig.Info.iLanguage == 2) {
				buffer.AppendLine("<a title=\"修改CONFIG.XML iLanguage\n可设置为:0简体中文,1ENGLISH,2繁体中文\">TRADITIONAL CHINESE</a> ");
			}

			buffer.AppendLine(",IP: <a href=\"http://" + Me.Hostname + "\">HTTP://" + Me.Hostname + "</a> ");
			buffer.AppendLine(",DB: <a title=\"商业应用请选用高性能的MICROSOFT SQL SERVER 及\nWINDOWS SERVER 2003/2008等自带的IIS；\">" + XConfig.Info.cDatabaseName.ToUpper() + "</a> ");

			// Nothing separates the FROM timestamp from "SOFTWARE SN", which follows it on the
			// same line.
			buffer.AppendLine("<br>FROM: <a>" + XConfig.Info.dCreate.ToString("yyyy-MM-dd HH:mm:ss") + "</a>");
			buffer.Append("SOFTWARE SN: <a>");
			buffer.Append(XConfig.GetRelease + "." + XConfig.GetCopyright + ".");
			// The checksum covers the upper-cased site root path plus the configured company name,
			// so moving the site or renaming the company changes the serial.
			buffer.Append(Checksum.UintValue(Server.MapPath("/").ToUpper() + XConfig.Info.cCompanyName));
			buffer.AppendLine("</a></div>");

			PageBuffer = buffer.ToString();
		}
	}
}
