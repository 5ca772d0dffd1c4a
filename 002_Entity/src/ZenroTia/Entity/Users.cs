/*
 * Keeps every member of the members table in a process-wide cache of UserInfo objects, and builds
 * the HTML fragments that list, rank and invite them. UserInfo wraps a loaded MemberInfo with
 * presence state, a department title and role flags packed into idStyle bits. Its Rebuild method
 * recounts a user's rank, blog, fan and follow totals and writes them back through XMembers. Users
 * holds the cache as a list plus two Hashtables that map the id and the lowercased login name to
 * list positions. Initialize must fill the cache before lookups; Append and Remove keep the
 * indexes in step with the list, and readers copy the list under ItemsLock before scanning it.
 * FormatedWeibo turns a post marked with blanks and choice brackets into form inputs.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Cached form of a member. It adds presence (Online, dLastVisit) and the department title to
    /// the MemberInfo fields.
    /// </summary>
    public sealed class UserInfo : MemberInfo
    {
        /// <summary>
        /// Set by Users.Browse when the user makes a request. Users.Find clears it once dLastVisit
        /// is more than 10 minutes old.
        /// </summary>
        public bool Online = false;
        public DateTime dLastVisit = DateTime.Now;

        public int HomeIndex = 0;
        public int PublicIndex = 0;
        public int PrivateIndex = 0;

        public string cDepartment = "";
        // the request's, as Me gives them: pages that name a UserInfo "Me" reach them through it
        public string remoteIP { get { return global::Me.remoteIP; } }
        public bool SameRouter { get { return global::Me.SameRouter; } }

        public UserInfo() { }

        /// <summary>
        /// Copies the member's fields but leaves cPassword empty, so cached users never hold the
        /// stored password.
        /// </summary>
        public UserInfo(MemberInfo mv)
        {
            id = mv.id;
            idSystem = mv.idSystem;
            idStyle = mv.idStyle;
            idDepartment = mv.idDepartment;
            cLoginName = mv.cLoginName;
            cPassword = "";
            cAvatar = mv.cAvatar;
            idGender = mv.idGender;
            cName = mv.cName;

            cPhone = mv.cPhone;
            cMobile = mv.cMobile;
            cMail = mv.cMail;
            cQQ = mv.cQQ;

            cInterests = mv.cInterests;

            iBlogs = mv.iBlogs;
            iFocus = mv.iFocus;
            iFans = mv.iFans;
            iRank = mv.iRank;

            dVisit = mv.dVisit;
            dCreate = mv.dCreate;

            // 计算部门名称
            if (idDepartment > 0)
            {
                // The department title is filled only when the member has a department and
                // XDepartments.Load returns a record with a positive id. Otherwise cDepartment
                // stays "".
                DepartmentInfo dInfo = XDepartments.Load(idDepartment);
                if (dInfo.id > 0)
                {
                    cDepartment = dInfo.cTitle;
                }
            }
        }

        /// <summary>
        /// Logged in means both that IndexHelper.IsUser accepts the id and that Online is set. A
        /// fresh UserInfo from a failed lookup depends on what IsUser says about its default id.
        /// </summary>
        public Boolean IsLogin
        {
            get
            {
                if (!IndexHelper.IsUser(id))
                {
                    return false;
                }
                return Online;
            }
        }

        /// <summary>
        /// Role flags share idStyle: 0x80 admin, 0x08 company leader, 0x04 department leader, 0x02
        /// project leader. Each clearing mask keeps only the low eight bits minus its own flag.
        /// Example: 0x8A (admin, company leader, project leader) with IsAdmin=false becomes 0x0A.
        /// </summary>
        public Boolean IsAdmin
        {
            set
            {
                if (value)
                {
                    idStyle |= 0x80;
                }
                else
                {
                    idStyle &= 0x7F;
                }
            }
            get
            {
                if ((idStyle & 0x80) > 0)
                {
                    return true;
                }
                return false;
            }
        }

        // 1000 = company leader
        // 0100 = department leader
        // 0010 = project leader
        public Boolean IsCompanyLeader
        {
            set
            {
                if (value)
                {
                    idStyle |= 0x08;
                }
                else
                {
                    idStyle &= 0xF7;
                }
            }
            get
            {
                if ((idStyle & 0x08) > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean IsDepartmentLeader
        {
            set
            {
                if (value)
                {
                    idStyle |= 0x04;
                }
                else
                {
                    idStyle &= 0xFB;
                }
            }
            get
            {
                if ((idStyle & 0x04) > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean IsProjectLeader
        {
            set
            {
                if (value)
                {
                    idStyle |= 0x02;
                }
                else
                {
                    idStyle &= 0xFD;
                }
            }
            get
            {
                if ((idStyle & 0x02) > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive substring match tried in turn against login name, name, phone, mobile,
        /// mail and QQ. The first hit returns true.
        /// </summary>
        public Boolean MatchOf(string words)
        {
            words = words.ToLower();

            if (cLoginName.ToLower().Contains(words))
            {
                return true;
            }
            if (cName.ToLower().Contains(words))
            {
                return true;
            }
            if (cPhone.ToLower().Contains(words))
            {
                return true;
            }
            if (cMobile.ToLower().Contains(words))
            {
                return true;
            }
            if (cMail.ToLower().Contains(words))
            {
                return true;
            }
            if (cQQ.ToLower().Contains(words))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes the rank as 50 plus iEvalute plus iActive for each of the user's blogs.
        /// Example: two blogs with (3,2) and (0,1) give 55+51=106. It then sets the blog count and
        /// the fan and follow counts. The cached object and the members row are both updated, and
        /// DVISIT is written from dLastVisit.
        /// </summary>
        public void Rebuild()
        {
            iRank = 0;
            List<BlogInfo> mItems = XBlogs.Entity.Query("WHERE IDUSER="+this.id, "");
            foreach (BlogInfo si in mItems)
            {
                iRank = iRank + 50 + si.iEvalute + si.iActive;
            }
            iBlogs = mItems.Count;

            // CountOf(0, id) supplies the fan count and CountOf(id, 0) the follow count. The
            // argument order decides which direction is counted.
            iFans = XFocus.CountOf(0, id);
            iFocus = XFocus.CountOf(id, 0);

            StringBuilder gSql = new StringBuilder();
            gSql.Append("IBLOGS=" + iBlogs + ",");
            gSql.Append("IFANS=" + iFans + ",");
            gSql.Append("IFOCUS=" + iFocus + ",");
            gSql.Append("IRANK=" + iRank + ",");
            gSql.Append("DVISIT='" + dLastVisit.ToString(Common.F1) + "' ");
            XMembers.Entity.UpdateByCommand(this.id, gSql.ToString());
        }
    }

    public static class Users
    {
        /// <summary>
        /// Position i in Items is the value stored in both indexes. Any change to the list must
        /// rebuild or extend the indexes to keep that true.
        /// </summary>
        private static List<UserInfo> Items = new List<UserInfo>();
        private static Hashtable hash_id = new Hashtable();
        /// <summary>
        /// Keys are lowercased login names. When two users share a name, only the first one's
        /// position is kept, so FindByName returns the earlier user.
        /// </summary>
        private static Hashtable hash_name = new Hashtable();
        // Requests share Items and its two indexes: they are changed and read under this lock.
        private static readonly object ItemsLock = new object();

        /// <summary>
        /// Loads every member into the cache. It must run once on an empty cache: a second call
        /// adds the same ids again, and Hashtable.Add throws on a duplicate key.
        /// </summary>
        public static void Initialize()
        {
            Int32 ci = 0;
            List<MemberInfo> mItems = XMembers.Entity.Query("","");
            lock (ItemsLock)
            {
                foreach (MemberInfo mv in mItems)
                {
                    UserInfo item = new UserInfo(mv);
                    Items.Add(item);
                    hash_id.Add(item.id, ci);

                    if (hash_name[item.cLoginName.ToLower()] == null)
                    {
                        hash_name.Add(item.cLoginName.ToLower(), ci);
                    }
                    ci++;
                }
            }
        }

        public static Boolean Append(int id)
        {
            // Refuses to grow the cache once it holds XConfig.GetCopyright users, and returns
            // false. The count is read before the lock is taken.
            if (Items.Count >= XConfig.GetCopyright)
            {
                return false;
            }

            List<MemberInfo> mItems = XMembers.Entity.Query("WHERE ID="+id,"");
            lock (ItemsLock)
            {
                foreach (MemberInfo mv in mItems)
                {
                    UserInfo item = new UserInfo(mv);
                    Items.Add(item);
                    // The new position equals hash_id.Count, which equals Items.Count before this
                    // add, because every cached user has exactly one id entry. Appending an id
                    // that is already cached makes Add throw.
                    hash_id.Add(item.id, hash_id.Count);

                    if (hash_name[item.cLoginName.ToLower()] == null)
                    {
                        hash_name.Add(item.cLoginName.ToLower(), hash_id.Count - 1);
                    }
                }
            }
            // Returns true even when no member with that id was found.
            return true;
        }

        public static void Remove(int id)
        {
            lock (ItemsLock)
            {
                // Removing shifts every later position, so the method builds a new list and new
                // indexes with fresh positions and swaps all three references together under the
                // lock.
                List<UserInfo> left = Items.FindAll(u => u.id != id);
                Hashtable ids = new Hashtable();
                Hashtable names = new Hashtable();
                for (int i = 0; i < left.Count; i++)
                {
                    ids.Add(left[i].id, i);
                    if (names[left[i].cLoginName.ToLower()] == null)
                    {
                        names.Add(left[i].cLoginName.ToLower(), i);
                    }
                }
                Items = left;
                hash_id = ids;
                hash_name = names;
            }
        }

        /// <summary>
        /// Resolves the current request's member through Members.Default, marks it online and
        /// stamps the visit time on the cached object. Without a default member it returns a fresh,
        /// empty UserInfo.
        /// </summary>
        public static UserInfo Browse
        {
            get
            {
                Members mp = new Members();
                mp.Initialize();

                if (mp.Default != null)
                {
                    UserInfo item = Find(mp.Default.id);
                    item.Online = true;
                    item.dLastVisit = System.DateTime.Now;

                    // A rebuild happens only on requests that arrive during the one second of each
                    // minute that equals the id modulo 60. For id 125 that is second 5: none if no
                    // request lands then, several if many do.
                    if (System.DateTime.Now.Second % 60 == (item.id % 60))
                    {
                        // 每分钟只重建用户信息一次
                        item.Rebuild();
                    }
                    return item;
                }
                return new UserInfo();
            }
        }
        
        // 根据ID查找用户
        public static UserInfo Find(int id)
        {
            lock (ItemsLock)
            {
                // An unknown id returns a fresh UserInfo, not null, so callers must check its id
                // rather than test for null.
                if (hash_id[id] != null)
                {
                    int i = (int)hash_id[id];
                    UserInfo item = Items[i];

                    // A user unseen for more than 10 minutes is marked offline here, and dVisit is
                    // set to now.
                    if (item.dLastVisit < DateTime.Now.AddMinutes(-10))
                    {
                        item.dVisit = DateTime.Now;
                        item.Online = false;
                    }
                    return item;
                }
            }
            return new UserInfo();
        }

        public static UserInfo FindByName(string loginname)
        {
            lock (ItemsLock)
            {
                // The match ignores case because the stored keys are lowercased too.
                if (hash_name[loginname.ToLower()] != null)
                {
                    int i = (int)hash_name[loginname.ToLower()];
                    return Items[i];
                }
            }
            return new UserInfo();
        }

        public static String NameOf(int id)
        {
            // For an id that is not cached, this returns the login name of a fresh UserInfo.
            return Find(id).cLoginName;
        }

        public static List<UserInfo> Search(string words)
        {
            List<UserInfo> m_list = new List<UserInfo>();

            // An empty search string returns an empty list rather than every user.
            if (words.Length > 0)
            {
                List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
                foreach (UserInfo mv in all)
                {
                    if (mv.MatchOf(words))
                    {
                        m_list.Add(mv);
                    }
                }
            }

            return m_list;
        }

        /// <summary>
        /// The rank is 1 plus the number of other users with a strictly higher iRank, so ties share
        /// a rank. Example: scores 90, 70, 70 and 50 give ranks 1, 2, 2 and 4.
        /// </summary>
        public static int RankOf(int id)
        {
            int rank = 1;
            UserInfo mp = Find(id);
            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (mv.id != mp.id)
                {
                    if (mv.iRank > mp.iRank)
                    {
                        rank++;
                    }
                }
            }
            return rank;
        }

        // 按组织读出会员列表
        public static string MemberOf(int depart)
        {
            StringBuilder html = new StringBuilder();
            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (mv.idDepartment == depart)
                {
                    html.AppendLine("<div style=\"clear:both;height:50px;margin-bottom:5px;border:solid 1px #EEEEEE;-webkit-border-radius:3px;-moz-border-radius:3px;border-radius:3px;\">");
                    // 头像
                    html.AppendLine("<div style=\"float:left;width:60px;height:50px;\">");
                    // The avatar and department title are HTML-encoded. The MemberUrl output is
                    // appended as returned.
                    html.AppendLine("<img id=\"user_icon\" tips=\"" + mv.id + "\" src=\"" + WebUtility.HtmlEncode(mv.cAvatar) + "\" width=\"50\" height=\"50\" onerror=\"ShowDefaultImage(this);\">");
                    html.AppendLine("</div>");
                    // 其他
                    html.Append("<div style=\"float:left;width:130px;padding-top:3px;overflow:hidden;white-space:nowrap;-o-text-overflow:ellipsis;text-overflow:ellipsis;\">");
                    if (mv.idDepartment > 0)
                    {
                        html.AppendLine("<a href=\"/Computer/Department.aspx?id=" + mv.idDepartment + "\">" + WebUtility.HtmlEncode(mv.cDepartment) + "</a> ");
                    }
                    html.Append(UrlHelper.MemberUrl(mv.id, mv.cLoginName) + " ");
                    html.AppendLine("<div>");
                    html.AppendLine("<div class=\"rank\">" + RankOf(mv.id) + "</div>");
                    html.AppendLine("<div class=\"rank_score\">" + mv.iRank + "</div>");
                    html.AppendLine("</div>");
                    html.AppendLine("</div>");
                    html.AppendLine("</div>");
                }
            }

            return html.ToString();
        }

        public static int CountOfMember(int depart)
        {
            int rs = 0;
            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (mv.idDepartment == depart)
                {
                    rs++;
                }
            }
            return rs;
        }

        // 组织领导人列表
        public static string Leaders()
        {
            StringBuilder ids = new StringBuilder();
            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (mv.IsCompanyLeader)
                {
                    ids.Append(mv.id + ",");
                }
            }
            return XString.UnTail(ids.ToString());
        }

        public static int Count
        {
            get
            {
                return Items.Count;
            }
        }

        // 邀请 或 移除
        public static string List(int browse,int prj)
        {
            StringBuilder html = new StringBuilder();

            StringBuilder joined = new StringBuilder();
            int ci = 0;

            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (mv.id != browse)
                {
                    if (XJoiners.Find(prj, mv.id))
                    {
                        joined.Append("<div class=\"usl_out\" onclick=\"KickoutHe(this,"+prj+"," + mv.id + ")\">");
                        joined.Append(WebUtility.HtmlEncode(mv.cLoginName) + "");
                        joined.AppendLine("</div>");

                        ci++;
                    }
                    else
                    {
                        html.Append("<div class=\"sel_out\" onclick=\"InviteHe(this," + prj + "," + mv.id + ")\">");
                        html.Append(WebUtility.HtmlEncode(mv.cLoginName) + "");
                        html.AppendLine("</div>");
                    }
                }
            }

            if (ci > 0)
            {
                html.Append("<div style=\"clear:both;height:20px;padding-top:10px;\">" + Z.C("点击踢出下面的成员") + "&nbsp;:&nbsp;</div>");
                html.Append(joined.ToString());
            }

            return html.ToString();
        }

        // 组织内成员的积分总和
        public static int TeamRankOfDepartment(int depart)
        {
            int rs = 0;
            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (mv.idDepartment == depart)
                {
                    rs += mv.iRank;
                }
            }
            return rs;
        }

        // 项目内成员的积分总和
        public static int TeamRankOfProject(int prj)
        {
            int rs = 0;
            List<UserInfo> all; lock (ItemsLock) { all = new List<UserInfo>(Items); }
            foreach (UserInfo mv in all)
            {
                if (XJoiners.Find(prj, mv.id))
                {
                    rs += mv.iRank;
                }
            }
            return rs;
        }

        /// <summary>
        /// Reads members straight from the database ordered by score, not from the cache. The loop
        /// stops after writing the row whose index reaches num, so num=3 writes rows 01 to 03.
        /// Because the check follows the append, num of 0 or less still writes one row if any
        /// member exists.
        /// </summary>
        public static string TopList(int num)
        {
            int index = 1;
            
            List<MemberInfo> mItems = XMembers.Entity.Query("","ORDER BY IRANK DESC");

            StringBuilder html = new StringBuilder();
            html.AppendLine("<style>");
            html.AppendLine(".list_table td { padding:5px; }");
            html.AppendLine(".list_table .ttd { width:40px;text-align:center; }");
            html.AppendLine(".list_table .ttr { background-color:#F0F0FF;font-weight:bold; }");
            html.AppendLine("</style>");
            html.AppendLine("<table class=\"list_table\" width=\"100%\" border=\"1\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            html.AppendLine("<tr class=\"ttr\"><td>序号</td><td>会员</td><td>积分</td></tr>");
            
            foreach (MemberInfo mv in mItems )
            {
                html.AppendLine("<tr>");
                html.AppendLine("<td class=\"ttd\">"+ (String.Format("{0:D2}", index)) +"</td>");
                html.AppendLine("<td><a href=\""+UrlHelper.MemberUrl(mv.id)+"\">"+WebUtility.HtmlEncode(mv.cLoginName)+"</a></td>");
                html.AppendLine("<td>"+mv.iRank+"</td>");
                html.AppendLine("</tr>");

                index++;

                if (index > num)
                {
                    break;
                }
            }

            // The header row is repeated as a footer.
            html.AppendLine("<tr class=\"ttr\"><td>序号</td><td>会员</td><td>积分</td></tr>");
            html.AppendLine("</table>");

            return html.ToString();
        }

        // NewComer
        public static string NewComer(int num)
        {
            // Same table as TopList, but ordered newest member first, and the member cell also
            // shows the join date formatted by Common.DateFormating.
            int index = 1;

            List<MemberInfo> mItems = XMembers.Entity.Query("", "ORDER BY DCREATE DESC");

            StringBuilder html = new StringBuilder();
            html.AppendLine("<style>");
            html.AppendLine(".list_table td { padding:5px; }");
            html.AppendLine(".list_table .ttd { width:40px;text-align:center; }");
            html.AppendLine(".list_table .ttr { background-color:#F0F0FF;font-weight:bold; }");
            html.AppendLine("</style>");
            html.AppendLine("<table class=\"list_table\" width=\"100%\" border=\"1\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            html.AppendLine("<tr class=\"ttr\"><td>序号</td><td>会员</td><td>积分</td></tr>");

            foreach (MemberInfo mv in mItems)
            {
                html.AppendLine("<tr>");
                html.AppendLine("<td class=\"ttd\">" + (String.Format("{0:D2}", index)) + "</td>");
                html.AppendLine("<td><div style=\"float:left;width:120px;\"><a href=\"" + UrlHelper.MemberUrl(mv.id) + "\">" + WebUtility.HtmlEncode(mv.cLoginName) + "</a></div> " + Common.DateFormating(mv.dCreate) + "加入</td>");
                html.AppendLine("<td>" + mv.iRank + "</td>");
                html.AppendLine("</tr>");

                index++;

                if (index > num)
                {
                    break;
                }
            }

            html.AppendLine("<tr class=\"ttr\"><td>序号</td><td>会员</td><td>积分</td></tr>");
            html.AppendLine("</table>");

            return html.ToString();
        }
    }

    public static class FormatedWeibo
    {
        // 判定是否是可格式化的微博
        public static Boolean IsFormatedWeibo(string str)
        {
            if (str.Contains("__")) { return true; }
            if (str.Contains("()")) { return true; }
            if (str.Contains("[]")) { return true; }
            return false;
        }

        /// <summary>
        /// Accepts a wider set than IsFormatedWeibo: blank markers wrapped in "{_" and "_}", and
        /// choice markers that are empty or filled with "*" or "x".
        /// </summary>
        public static Boolean IsFormatedAnswer(string str)
        {
            if (str.Contains("{_") && str.Contains("_}")) { return true; }
            if (str.Contains("()")) { return true; }
            if (str.Contains("(*)")) { return true; }
            if (str.Contains("(x)")) { return true; }
            if (str.Contains("[]")) { return true; }
            if (str.Contains("[*]")) { return true; }
            if (str.Contains("[x]")) { return true; }
            return false;
        }

        // 把微博正文转换成用户表单
        public static string WeiboToHtml(string content)
        { 
            if (content.Contains("___"))
            {
                // Runs of three or more underscores collapse to two, so a long blank yields a
                // single input instead of several.
                content = System.Text.RegularExpressions.Regex.Replace(content, "___+", "__");
            }

            StringBuilder html = new StringBuilder();

            string[] lines = content.Split('\n');

            int kind = 0; // 0=none;1=text line;2=one choose;3=multi choose;
            int field = 1;
            int options = 0;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                line = line.Replace("\r", "").Trim();
                line = line.Trim();

                // An empty line emits only a line break, and kind keeps its value from the line
                // before.
                if (line.Length < 1)
                {
                    html.AppendLine("<br>");
                    continue;
                }

                if (i > 0)
                {
                    html.AppendLine("<br><br>");
                }

                if (IsFormatedWeibo(line))
                {
                    int length = line.Length;
                    for (int k = 0; k < length; k++)
                    {
                        // A pair is read only when a next character exists, so a single trailing
                        // character falls through to the plain append.
                        if (k < (length - 1))
                        {
                            string pair = line.Substring(k, 2);
                            if (pair == "__")
                            {
                                html.AppendLine("<input type=\"text\" id=\"cContent"+field+"\" name=\"cContent"+field+"\" size=\"8\" value=\"\" class=\"formatted_input\">");
                                field++;

                                k++;
                                kind = 1;
                                continue;
                            }
                            else if (pair == "()")
                            {
                                String option = "";
                                // The option text runs from after the marker to the next space or
                                // "(" or the end of the line. Example: in "Color ()red ()blue",
                                // the first option is "red".
                                for (int k1 = k + 2; k1 < length; k1++)
                                {
                                    if (line.Substring(k1, 1) == " " || line.Substring(k1, 1) == "(")
                                    {
                                        break;
                                    }
                                    option += line.Substring(k1, 1);
                                }
                                if (option.Length > 0)
                                {
                                    html.AppendLine("<input type=\"radio\" id=\"cContent" + field + "_radio\" name=\"cContent" + field + "_radio\" value=\"" + WebUtility.HtmlEncode(option) + "\">" + WebUtility.HtmlEncode(option) + " ");
                                    options++;
                                }

                                // Jumps past the option. In the example, the marker at index 6 and
                                // "red" give k=10, and the loop's k++ moves to the space at 11,
                                // which is then copied. The radios "red" and "blue" both get the
                                // name cContent1_radio.
                                k = k + option.Length + 1;
                                kind = 2;
                                continue;
                            }
                            else if (pair == "[]")
                            {
                                String option = "";
                                for (int k1 = k + 2; k1 < length; k1++)
                                {
                                    if (line.Substring(k1, 1) == " " || line.Substring(k1, 1) == "[")
                                    {
                                        break;
                                    }
                                    option += line.Substring(k1, 1);
                                }
                                if (option.Length > 0)
                                {
                                    html.AppendLine("<input type=\"checkbox\" id=\"cContent" + field + "_checkbox\" name=\"cContent" + field + "_checkbox\" value=\"" + WebUtility.HtmlEncode(option) + "\">" + WebUtility.HtmlEncode(option) + " ");
                                    options++;
                                }

                                k = k + option.Length + 1;
                                kind = 3;
                                continue;
                            }
                        }

                        html.Append(WebUtility.HtmlEncode(line.Substring(k, 1)));
                    }

                    // After a line that ended on a choice, the field number moves on once, so the
                    // whole line forms one group. In the example, field becomes 2 and k_count
                    // becomes 1.
                    if (kind > 1)
                    {
                        field++;
                    }
                }
                else
                {
                    html.AppendLine(WebUtility.HtmlEncode(line) + "<br>");
                    kind = 0;
                }
            }

            // The count is field minus 1 because numbering starts at 1.
            html.AppendLine("<input type=\"hidden\" id=\"k_count\" name=\"k_count\" value=\"" + (field-1) + "\">");
            html.AppendLine("<input type=\"hidden\" id=\"cContent\" name=\"cContent\" value=\"\">");

            return html.ToString();
        }
    }
}
