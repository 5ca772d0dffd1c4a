/*
 * Returns an HTML fragment for editing the marks on one post, given its id in the query. The
 * post's attributes are read once, and the first value of each attribute type is kept in a table
 * keyed by the type code as text. Each group of options compares its labels with that value
 * through Option, so the label that is set is drawn differently and a click can toggle it. A
 * custom-value field follows, then a delete-all button when any mark exists. The finished HTML is
 * then changed: class names gain an _e suffix on English sites, and MarkAction calls become
 * MarkAction_Mobile for mobile browsers.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Text;
using System.Collections.Generic;

using ZenroTia.Entity;

namespace ZenroTia.Page
{
    public class _Utility_MarksDefine : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            // Without an id the response stays empty; when an id is given, it must parse as an
            // integer.
            if (Request["id"] == null) return;
            StringBuilder sb = new StringBuilder();
            List<AttributeInfo> attributes = new List<AttributeInfo>();
            Hashtable marks = new Hashtable();

            int id = int.Parse(Request["id"].ToString());
            attributes = XAttributes.Query(id + "");
            foreach (AttributeInfo attr in attributes)
            {
                // Hashtable returns null for a missing key, so only the first attribute of each
                // type is kept and later duplicates are ignored.
                if (marks[attr.iAttType.ToString()] == null)
                    marks.Add(attr.iAttType.ToString(), attr.cAttValue);
            }

            // The post supplies the project id that every MarkAction call carries.
            BlogInfo blog = XBlogs.Load(id);
            // Mobile browsers get a viewport, a stylesheet and script includes along with the
            // fragment.
            if (Me.IsMobileBrower())
            {
                sb.AppendLine("<meta name=\"viewport\" content=\"initial-scale=1.0, maximum-scale=1.0, user-scalable=0\" />");
                sb.AppendLine("<link href=\"/Common/Mobile.css\" rel=\"stylesheet\" type=\"text/css\"/>");
                sb.AppendLine("<script language=\"javascript\" src=\"/Common/jQuery-2.0.0.min.js\"></script>");
                sb.AppendLine("<script language=\"javascript\" src=\"/Common/jBasic.js\"></script>");
                sb.AppendLine("<script language=\"javascript\" src=\"/Common/jImage.js\"></script>");
                sb.AppendLine("<script language=\"javascript\" src=\"/Common/jWrite.js\"></script>");
                sb.AppendLine("<script language=\"javascript\" src=\"/Common/jMarks.js\"></script>");
            }
            sb.AppendLine("<div style=\"padding:10px;\">");

            string ad = "";
            string av = "";
            //活动
            av = "" + marks["1007"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("活动") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("会议");
            // Each label goes through Z.C before the comparison, so a stored value highlights an
            // option only when it equals the label text in that form.
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1007"));
            ad = Z.C("谈判");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1007"));
            ad = Z.C("培训");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1007"));
            sb.AppendLine("</div>");

            //项目
            av = "" + marks["1001"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("项目") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("开始");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1001"));
            ad = Z.C("中期");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1001"));
            ad = Z.C("完成");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1001"));
            sb.AppendLine("</div>");
            //状态
            av = "" + marks["1002"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("状态") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("提前");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1002"));
            ad = Z.C("正常");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1002"));
            ad = Z.C("延误");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1002"));
            sb.AppendLine("</div>");

            av = "" + marks["1003"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("重要") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("五星");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1003"));
            ad = Z.C("三星");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1003"));
            ad = Z.C("一星");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1003"));
            sb.AppendLine("</div>");

            //问题
            av = "" + marks["1004"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("问题") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("待解决");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1004"));
            ad = Z.C("已解决");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1004"));
            sb.AppendLine("</div>");

            //提问
            av = "" + marks["1005"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("提问") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("待回复");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1005"));
            ad = Z.C("已回复");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1005"));
            sb.AppendLine("</div>");

            //销售
            av = "" + marks["1006"];
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("销售") + "&nbsp;:&nbsp;</div>");
            ad = Z.C("售前");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1006"));
            ad = Z.C("售中");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1006"));  
            ad = Z.C("售后");
            sb.AppendLine(Option(id, blog.idProject, av, ad, "1006"));
            sb.AppendLine("</div>");

            //自定义
            sb.AppendLine("<div class=\"mk00\">");
            sb.AppendLine("<div class=\"mk0a\">" + Z.C("自定") + "&nbsp;:&nbsp;</div>");
            sb.Append("<input type=\"hidden\" size=\"6\" id=\"f3name\" name=\"f3name\" style=\"font-size:12px;border:solid 1px #CCCCCC;\" value=\"9999\"> ");
            sb.Append("<div class=\"mk1c\" style=\"width:120px;\"><input type=\"text\" id=\"f3value\" name=\"f3value\" size=\"16\" maxlength=\"12\" style=\"font-size:12px;padding:2px;padding-top:5px;padding-bottom:5px;border:solid 1px #CCCCCC;\" value=\"\"></div>");
            // The hidden f3name field supplies the type code 9999 for custom marks and f3value
            // supplies the typed text. Both are read when the button is clicked, and the current
            // value is sent as empty.
            sb.Append("<div class=\"mk1a\" style=\"width:40px;padding-top:8px;height:19px;\" onclick=\"MarkAction(" + id + "," + blog.idProject + ",$('#f3name').val(),$('#f3value').val(),'')\">");
            sb.Append("<img src=\"/images/plus.gif\">");
            sb.AppendLine("</div>");
            sb.AppendLine("</div>");

            //删除
            if (attributes.Count > 0)
            {
                // Delete-all passes project 0, type -1 and 'all' for both value arguments; it is
                // shown only when the post has at least one mark.
                sb.AppendLine("<div class=\"mk00\" style=\"padding-top:5px;border-top:solid 1px #EEEEEE;\">");
                sb.AppendLine("<div class=\"mk0a\"></div>");
                sb.AppendLine("<div class=\"mk1a\" onclick=\"MarkAction(" + id + ",0,-1,'all','all')\">" + Z.C("删除所有") + "</div>");
                sb.AppendLine("</div>");
            }

            sb.AppendLine("</div>");

            string html = sb.ToString();
            if (XConfig.IsEnglish)
            {
                // Only these five class names are renamed, and mk1c keeps its name. Replace works
                // on substrings, so it runs once, after the whole fragment is built.
                html = html.Replace("mk00", "mk00_e").Replace("mk0a", "mk0a_e").Replace("mk1a", "mk1a_e").Replace("mk1b", "mk1b_e").Replace("mk1e", "mk1e_e");
            }
            // Matching the opening parenthesis renames every call at once, including those from
            // Option, the custom field and delete-all.
            if (Me.IsMobileBrower()) { html = html.Replace("MarkAction(","MarkAction_Mobile("); }
            Response.Write(html);
        }


        /// <summary>
        /// Builds one clickable option. av is the group's current value, ad the option label and ak
        /// the attribute type code. When av equals ad, the div gets class mk1b and a delete
        /// tooltip; otherwise it gets mk1a and a create tooltip. Both send id, project, type code,
        /// label and current value to MarkAction. For example, if the 1002 value equals the label
        /// for 正常, that option renders as mk1b and the other two as mk1a.
        /// </summary>
        private string Option(int id, int prj, string av, string ad, string ak)
        {
            return
                "<div class=\"" + (av == ad ? "mk1b" : "mk1a") +
                    "\" title=\"" + (av == ad ? "点击删除" : "点击创建(再次点击删除)") +
                    "\" onclick=\"MarkAction(" + id + "," + prj + "," + ak + ",'" + ad + "','" + av + "')\">" +
                    ad+
                "</div>"; 
        }

    }
}
