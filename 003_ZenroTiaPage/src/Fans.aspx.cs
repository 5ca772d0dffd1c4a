/*
 * Lists the followers of a member on the mobile site. After requiring login, Page_Load takes the
 * member from the "id" request value or uses the visitor, and redirects to Default.aspx when no
 * valid member is found. It queries the member's focus rows and keeps those whose idInfo is the
 * member, showing each row's idUser as a follower card. A hashtable built from the visitor's own
 * focus rows decides whether a card shows an unfollow or a follow button. The HTML goes to
 * PageBuffer only when the query returned rows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text;
using System.Collections;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
   public class _Mobile_Fans : System.Web.UI.Page
      {
      /// <summary>
      /// Visitor from Users.Browse; its id drives the follow-button lookup.
      /// </summary>
      public UserInfo browse = new UserInfo();
      /// <summary>
      /// Member whose followers are listed.
      /// </summary>
      public UserInfo onwer = new UserInfo();
      public string PageNavigate = "";		// 页面导航信息
      public string PageBuffer = "";	// 标题预留扩展区域

      protected void Page_Load(Object sender, EventArgs e)
         {
         //...............................................
         // 检查登录
         browse = Users.Browse;
         if (!browse.IsLogin)
            {
            Response.Redirect("/Mobile/Login.aspx");
            }

         //...............................................
         // 指定会员
         int idMember;
         if (Request["id"] != null)
            {
            // A non-numeric id makes int.Parse throw before any lookup.
            idMember = int.Parse(Request["id"].ToString());
            onwer = Users.Find(idMember);
            }
         else
            {
            onwer = browse;
            }
         // Both a missing user and a user with an id below 1 are sent to the default page.
         if (onwer == null || onwer.id < 1)
            {
            Response.Redirect("/Mobile/Default.aspx");
            }

         //...............................................
         // 查询全部关注
         
         // 获取用户的关注列表
         System.Collections.Generic.List<FocusInfo> focusList = XFocus.Query(onwer.id, onwer.id);
         // Keys are the idInfo values of rows whose idUser is the visitor; only key presence is
         // read later, and the stored value is not used.
         Hashtable hTable = new Hashtable();//反向查找：哪些人关注你

         foreach (FocusInfo dr in XFocus.Query(browse.id, 0))
            {
            // 若关注列表该用户的编号，且之前没有添加过
            if (dr.idUser == browse.id && hTable[dr.idInfo] == null)
               {
               hTable.Add(dr.idInfo, onwer.id);
               }
            }

         //...............................................
         // 输出微博关注列表
         if (focusList.Count > 0)
            {
            StringBuilder sbTable = new StringBuilder();
            // A language hint line is added before the cards, even when no row later matches the
            // member.
            if (XConfig.IsChinese)
               {
               sbTable.AppendLine("点击头像与TA私信，点击登录名访问TA的首页<br>");
               }
            if (XConfig.IsEnglish)
               {
               sbTable.AppendLine("Click photo msg him.<br>");
               }

            foreach(FocusInfo dr in focusList)
               {
               // Only rows pointing at the member become cards; the follower is the row's idUser.
               if (dr.idInfo == onwer.id)
                  {
                  // ------- 谁关注了我? ----------
                  UserInfo record = Users.Find(dr.idUser);
                  // Followers that Users.Find cannot resolve are skipped without output.
                  if (record != null)
                     {
                     // --------------创建行区域------------
                     sbTable.AppendLine("<div style=\"clear:both;height:120px;padding-top:5px;border-top:dotted 1px #CCCCCC;margin-bottom:10px;\">");
                        sbTable.AppendLine("<div style=\"float:left;width:100px;height:100px;padding-left:5px;padding-top:2px;\">");
                        // The avatar links to the message page with the follower as listener; the
                        // avatar URL is attribute-encoded.
                        sbTable.AppendLine("<a href=\"/Mobile/WeiXin/Default.aspx?listener=" + record.id + "\"><img id=\"user_icon\" tips=\"" + record.id + "\" src=\"" + HttpUtility.HtmlAttributeEncode(record.cAvatar) + "\" width=\"90\"></a>");
                        // 加关注按钮
                        if(hTable[dr.idUser]!=null)
                           {
                           // 已经建立关注关系
                           sbTable.AppendLine("<div name=\"over_obj\" class=\"usl_out\" style=\"width:66px;\" title=\"delete\" onclick=\"FocusAction(this," + record.id + ",'" + XString.MD5("" + record.id) + "')\">" + Z.C("取消关注") + "</div>");
                           }
                        else
                           {
                           // 尚未建立关注关系
                           sbTable.AppendLine("<div name=\"over_obj\" class=\"fcs_out\" style=\"width:66px;\" title=\"create\" onclick=\"FocusAction(this," + record.id + ",'" + XString.MD5("" + record.id) + "')\">" + Z.C("关注") + "</div>");
                           }
                        sbTable.AppendLine("</div>");
            
                        // The info column is fixed at 200 by 110 pixels with hidden overflow, so
                        // long names or contact lines are clipped.
                        sbTable.AppendLine("<div style=\"float:left;width:200px;height:110px;overflow:hidden;\">");
                        // 用户名
                        sbTable.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + record.id + "\" style=\"font-size:16px;\">" + HttpUtility.HtmlEncode(record.cLoginName) + "</a> ");
                        // 关注
                        sbTable.AppendLine("<a href=\"/Mobile/Focus.aspx?id=" + record.id + "\">" + Z.C("关注") + "</a> " + record.iFocus + " ");
                        // 粉丝
                        sbTable.AppendLine("<a href=\"/Mobile/Fans.aspx?id=" + record.id + "\">" + Z.C("粉丝") + "</a> " + record.iFans + " ");
                        // 微博
                        sbTable.AppendLine("<a href=\"/Mobile/BlogList.aspx?id=" + record.id + "\">" + Z.C("微博") + "</a> " + record.iBlogs + "<br>");
            
                        // 姓名
                        sbTable.AppendLine("" + Z.C("姓名") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(record.cName) + "<br>");
                        // 电话
                        sbTable.AppendLine("" + Z.C("电话") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(record.cPhone) + " <br>");
                        // 手机
                        sbTable.AppendLine("" + Z.C("手机") + "&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(record.cMobile) + " <br>");
                        // 邮箱
                        sbTable.AppendLine("" + Z.C("邮箱") + "&nbsp;:&nbsp;<a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(record.cMail) + "\">" + HttpUtility.HtmlEncode(record.cMail) + "</a> <br>");
                        // QQ
                        sbTable.AppendLine("ＱＱ&nbsp;:&nbsp;" + HttpUtility.HtmlEncode(record.cQQ) + " ");

                        sbTable.AppendLine("</div>");
                     // --------------创建行区域结束---------
                     sbTable.AppendLine("</div>");
                     }
                  }
               }
            // Without focus rows this is skipped and PageBuffer keeps its empty start value.
            this.PageBuffer = sbTable.ToString();
            }
         } // void Page_Load

      } // class
   } // ns
