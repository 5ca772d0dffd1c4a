/*
 * Answers a chat poll with the newest message id shared between the logged-in user and a listener.
 * With no listener parameter the user is paired with themself and the reply is "id,maxId";
 * otherwise the reply is just maxId. When the listener is someone else, the user's message entry
 * for that conversation is removed first.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public partial class _Computer_WeiXin_Query : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo Employee = Users.Browse;
            if (!Employee.IsLogin)
            { 
                return;
            }

            int id = 0;
            if (Request["listener"] != null)
            {
                id = int.Parse(Request["listener"].ToString());
            }
            else
            {
                id = Employee.id;
            }
            Users.Find(id);

            //如果不在聊天室发言
            if (Employee.id != id)
            {
                XMessage.Remove(Employee.id, XMessage.CodeOfWeiXin(id, Employee.id));
            }

            int MaxId = 0;
            List<WeiXinInfo> infos = XWeiXin.Entity.Query("WHERE IDGROUP=" + XWeiXin.Group(Employee.id,id), "ORDER BY ID DESC");
            if (infos.Count > 0)
            {
                // ID DESC makes the first row hold the largest id. With no rows MaxId stays 0.
                MaxId = infos[0].id;
            }

            if (Request["listener"] == null)
            {
                Response.Write(id + "," + MaxId.ToString());
                return;
            }

            Response.Write(MaxId.ToString());
        }
    }
}
