using System;
using System.Text;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// cAvatar defaults to "/images/project.png" when no value is set. iRank is not stored.
    /// </summary>
    public sealed class DepartmentInfo
    {
        private int _id;
        private int _idRoot;
        private int _iLevel;
        private int _idUser;
        private string _cTitle = string.Empty;
        private string _cContent = string.Empty;
        private string _cAvatar = "/images/project.png";

        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        // 上级部门，0 为顶级
        public int idRoot
        {
            set { _idRoot = value; }
            get { return _idRoot; }
        }
        // 层级，顶级为 0
        public int iLevel
        {
            set { _iLevel = value; }
            get { return _iLevel; }
        }
        // 创建者
        public int idUser
        {
            set { _idUser = value; }
            get { return _idUser; }
        }
        public string cTitle
        {
            set { _cTitle = value; }
            get { return _cTitle; }
        }
        public string cContent
        {
            set { _cContent = value; }
            get { return _cContent; }
        }
        public string cAvatar
        {
            set { _cAvatar = value; }
            get { return _cAvatar; }
        }
        // 积分：部门成员的积分总和
        public int iRank
        {
            // Computed on every read, so sorting or ranking calls it again for each comparison.
            get { return Users.TeamRankOfDepartment(_id); }
        }
    }

    /// <summary>
    /// The department tree from TBLDEPARTMENTS: TreeNodes holds every department in tree order,
    /// each one after its parent and the siblings created before it.
    /// </summary>
    public static class XDepartments
    {
        public static List<DepartmentInfo> TreeNodes = new List<DepartmentInfo>();

        public static void Initialize()
        {
            List<DepartmentInfo> nodes = new List<DepartmentInfo>();
            // Rows come with lower levels first, so a parent is already in nodes when its children
            // are read.
            FbDataReader reader = FirebirdHelper.ExecuteReader("SELECT * FROM TBLDEPARTMENTS ORDER BY ILEVEL,ID");
            while (reader.Read())
            {
                DepartmentInfo item = new DepartmentInfo();
                item.id = int.Parse(reader["id"].ToString());
                item.idRoot = int.Parse(reader["idRoot"].ToString());
                item.iLevel = int.Parse(reader["iLevel"].ToString());
                item.idUser = int.Parse(reader["idUser"].ToString());
                item.cTitle = reader["cTitle"].ToString();
                item.cContent = reader["cContent"].ToString();
                item.cAvatar = reader["cAvatar"].ToString();
                if (item.iLevel == 0)
                {
                    // Top-level departments go to the end, in id order.
                    nodes.Add(item);
                    continue;
                }
                // 插在上级部门的最后一个下级之后；找不到上级的不显示
                int index = nodes.FindIndex(delegate(DepartmentInfo n) { return n.id == item.idRoot; });
                // A node whose parent was skipped is skipped too, so a whole branch under a
                // missing parent is left out.
                if (index < 0) continue;
                int after = index + 1;
                while (after < nodes.Count && nodes[after].iLevel > nodes[index].iLevel) after++;
                nodes.Insert(after, item);
            }
            reader.Close();
            // The list is built locally and swapped in at the end, so TreeNodes is never seen half
            // built.
            TreeNodes = nodes;
        }

        public static bool Insert(DepartmentInfo item)
        {
            FirebirdHelper.ExecuteScalar("INSERT INTO TBLDEPARTMENTS (IDROOT,ILEVEL,IDUSER,CTITLE,CCONTENT,CAVATAR) VALUES (@p0,@p1,@p2,@p3,@p4,@p5)",
                item.idRoot, item.iLevel, item.idUser, item.cTitle, item.cContent, item.cAvatar);
            // The whole tree is reloaded after each write, so the new row gets its database id and
            // its place in tree order.
            Initialize();
            return true;
        }

        // 只有创建者可以删除
        public static bool Delete(int id, int user)
        {
            // A wrong user matches no row, and the method still returns true. Child rows are not
            // deleted; on reload they drop out of the tree because their parent is gone.
            FirebirdHelper.ExecuteScalar("DELETE FROM TBLDEPARTMENTS WHERE ID=@p0 AND IDUSER=@p1", id, user);
            Initialize();
            return true;
        }

        /// <summary>
        /// An unknown id gives a new empty DepartmentInfo with id 0, never null.
        /// </summary>
        public static DepartmentInfo Load(int id)
        {
            foreach (DepartmentInfo node in TreeNodes)
            {
                if (node.id == id) return node;
            }
            return new DepartmentInfo();
        }

        public static bool HasChildren(int id)
        {
            return Sons(id).Count > 0;
        }

        public static List<DepartmentInfo> Sons(int id)
        {
            return TreeNodes.FindAll(delegate(DepartmentInfo node) { return node.idRoot == id; });
        }

        // 从顶级到 idRoot 的各级上级部门
        public static List<DepartmentInfo> Parents(int idRoot)
        {
            List<DepartmentInfo> uplevel = new List<DepartmentInfo>();
            while (idRoot > 0)
            {
                DepartmentInfo node = Load(idRoot);
                uplevel.Insert(0, node);
                idRoot = node.idRoot;
            }
            return uplevel;
        }

        // 积分排名，从 1 开始
        public static int RankOf(int id)
        {
            int num = 1;
            int rank = Load(id).iRank;
            foreach (DepartmentInfo node in TreeNodes)
            {
                if (node.id != id && node.iRank > rank) num++;
            }
            return num;
        }

        /// <summary>
        /// Option value 0 means no parent. Each level is indented by two full-width spaces, and the
        /// option whose id equals root is selected.
        /// </summary>
        public static string AsSelect(int root, string ctrl)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<select id=\"" + ctrl + "\" name=\"" + ctrl + "\" style=\"padding:2px;width:250px;border:dotted 1px #888888;\">");
            builder.AppendLine("<option value=\"0\">" + Z.C("请选择上级部门") + "</option>");
            foreach (DepartmentInfo node in TreeNodes)
            {
                builder.AppendLine("<option " + ((root == node.id) ? "selected" : "") + " value=\"" + node.id + "\">" + new string('　', node.iLevel * 2) + "├─ " + Common.Html(node.cTitle) + "</option>");
            }
            builder.AppendLine("</select>");
            return builder.ToString();
        }

        // 列表行首的缩进：树线画在 /Utility/DepartmentBack.aspx 给出的表格背景上
        public static string PreImage(int level, int index)
        {
            StringBuilder sbuilder = new StringBuilder();
            for (int i = 0; i <= level; i++)
            {
                sbuilder.Append("<div class=\"prespace\"></div>");
            }
            return sbuilder.ToString();
        }

        public static string TopList(int num)
        {
            // Sorts a copy, so TreeNodes keeps its tree order. List.Sort is not stable, so
            // departments with equal iRank may come in any order.
            List<DepartmentInfo> list = new List<DepartmentInfo>(TreeNodes);
            list.Sort(delegate(DepartmentInfo a, DepartmentInfo b)
            {
                return Comparer<Int32>.Default.Compare(b.iRank, a.iRank);
            });
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<style>");
            builder.AppendLine(".list_table td { padding:5px; }");
            builder.AppendLine(".list_table .ttd { width:40px;text-align:center; }");
            builder.AppendLine(".list_table .ttr { background-color:#F0F0FF;font-weight:bold; }");
            builder.AppendLine("</style>");
            builder.AppendLine("<table class=\"list_table\" width=\"100%\" border=\"1\" bordercolor=\"#CCCCCC\" style=\"border-collapse:collapse;\">");
            builder.AppendLine("<tr class=\"ttr\"><td>序号</td><td>部门</td><td>积分</td></tr>");
            int index = 1;
            foreach (DepartmentInfo item in list)
            {
                // num of 0 or less gives only the two header rows.
                if (index > num) break;
                builder.AppendLine("<tr>");
                builder.AppendLine("<td class=\"ttd\">" + string.Format("{0:D2}", index) + "</td>");
                builder.AppendLine("<td><a href=\"" + UrlHelper.DepartmentUrl(item.id) + "\">" + Common.Html(item.cTitle) + "</a></td>");
                builder.AppendLine("<td>" + item.iRank + "</td>");
                builder.AppendLine("</tr>");
                index++;
            }
            // The header row is repeated as a footer.
            builder.AppendLine("<tr class=\"ttr\"><td>序号</td><td>部门</td><td>积分</td></tr>");
            builder.AppendLine("</table>");
            return builder.ToString();
        }
    }
}
