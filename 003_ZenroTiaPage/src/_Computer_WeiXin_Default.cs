using System;
using System.Text;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_WeiXin_Default : System.Web.UI.Page
    {
        public string UserName = "";
        public string UserId = "";
        public string PageBuffer = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                return;
            }

            int id = 0;
            if (Request["listener"] != null)
            {
                id = int.Parse(Request["listener"].ToString());
            }
            if (id < 100000000)
            {
                Response.Redirect("Friends.aspx");
            }
            UserInfo listen = Users.Find(id);
            UserName = listen.cLoginName;
            UserId = id.ToString();

            if (Request.Form.Count > 0)
            {
                string content = Request["content"].ToString();
                if (content.Length > 250)
                {
                    content = content.Substring(0, 250) + "...";
                }
                if (content.Length > 0 && content.Length <= 256)
                {
                    WeiXinInfo winfo = new WeiXinInfo(browse.id, id, Common.Html(content));
                    XWeiXin.Append(winfo);

                    //系统Tip
                    StringBuilder buf = new StringBuilder();
                    if (XConfig.IsChinese)
                    {
                        buf.Append("“" + browse.cLoginName + "”给您发了私信！");
                        buf.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + browse.id + "')\">点击查看</font>");
                    }
                    if (XConfig.IsEnglish)
                    {
                        buf.Append("" + browse.cLoginName + " send message to you.");
                        buf.Append("<font class=\"a\" onclick=\"DropMobile(this,320,570,'/Computer/Weixin/Default.aspx?listener=" + browse.id + "')\">detail...</font>");
                    }
                    MessageInfo msg = new MessageInfo(XMessage.CodeOfWeiXin(browse.id, id), id, browse.id, buf.ToString());
                    XMessage.Append(msg);
                }
            }

            XMessage.Remove(browse.id, XMessage.CodeOfWeiXin(id, browse.id));

            System.Collections.Generic.List<WeiXinInfo> ls = XWeiXin.Entity.Query(
                "WHERE IDGROUP=" + XWeiXin.Group(browse.id, id) + " AND DCREATE>'" + DateTime.Now.AddDays(-15) + "'",
                "ORDER BY ID ASC");
            StringBuilder buffer = new StringBuilder();
            int iLast = 0;
            foreach (WeiXinInfo sinfo in ls)
            {
                iLast = sinfo.id;
                if (sinfo.idSayer == browse.id)
                {
                    buffer.AppendLine("<table class=\"new_table\" style=\"width:300px;\">");
                    buffer.AppendLine("<tr><td colspan=\"2\" " +
                        "style=\"color:#AAAAAA;text-align:right;padding-right:50px;font-size:10px;\">" +
                        Common.DateFormating(sinfo.dCreate) + "</td></tr>");
                    buffer.AppendLine("<tr><td>");
                    if (sinfo.cContent.StartsWith("<img "))
                    {
                        buffer.AppendLine("" + sinfo.cContent + "");
                    }
                    else
                    {
                        buffer.AppendLine("<div class=\"right_memo\">");
                        if (sinfo.cContent.Contains("onclick="))
                        {
                            buffer.AppendLine("" + sinfo.cContent + "");
                        }
                        else
                        {
                            buffer.AppendLine("" + XString.TruncWidth(sinfo.cContent, 210, 30) + "");
                        }
                        buffer.AppendLine("</div>");
                    }
                    buffer.AppendLine("<td style=\"width:50px;text-align:right;\" valign=\"top\">" +
                        "<img src=\"" + browse.cAvatar + "\" width=\"40\" height=\"40\"></td>");
                    buffer.AppendLine("</tr>");
                    buffer.AppendLine("</table>");
                }
                else
                {
                    buffer.AppendLine("<table class=\"new_table\" style=\"width:300px;\">");
                    buffer.AppendLine("<tr><td colspan=\"2\" " +
                        "style=\"color:#AAAAAA;text-align:left;padding-left:50px;font-size:10px;\">" +
                        Common.DateFormating(sinfo.dCreate) + "</td></tr>");
                    buffer.AppendLine("<tr>");
                    buffer.AppendLine("<td style=\"width:50px;text-align:left;\" valign=\"top\">" +
                        "<img src=\"" + listen.cAvatar + "\" width=\"40\" height=\"40\"></td>");
                    buffer.AppendLine("<td style=\"width:250px;\">");
                    if (sinfo.cContent.StartsWith("<img "))
                    {
                        buffer.AppendLine("" + sinfo.cContent + "");
                    }
                    else
                    {
                        buffer.AppendLine("<div class=\"left_memo\">");
                        if (sinfo.cContent.Contains("onclick="))
                        {
                            buffer.AppendLine("" + sinfo.cContent + "");
                        }
                        else
                        {
                            buffer.AppendLine("" + XString.TruncWidth(sinfo.cContent, 210, 30) + "");
                        }
                        buffer.AppendLine("</div>");
                    }
                    buffer.AppendLine("</td></tr></table>");
                }
            }
            buffer.AppendLine("<script language=\"javascript\">");
            buffer.AppendLine("var last_index=" + iLast + ";");
            buffer.AppendLine("var id_dayer=" + browse.id + ";");
            buffer.AppendLine("var id_listener=" + id + ";");
            buffer.AppendLine("</script>");
            PageBuffer = buffer.ToString();
        }

        protected void Page_Error(object sender, EventArgs e)
        {
            Exception exp = Server.GetLastError().GetBaseException();
            Response.Write(Common.Error(exp.Message));
            Server.ClearError();
        }
    }
}
