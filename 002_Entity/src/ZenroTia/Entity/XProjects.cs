/*
 * Keeps every project in memory as a flattened tree, used for lookups and for building HTML.
 * Initialize reloads all projects through Projects and orders TreeNodes depth-first, so each
 * node's whole subtree follows it directly. It then fills hash_id, which maps an ID to a position,
 * and hash_name, which maps a parent and lower-case title to a position. Insert, Delete and
 * UpdateByCommand write through Projects and then rebuild, UpdateByCommand only when asked to.
 * Readers hold TreeLock briefly, and several of them copy TreeNodes and scan the copy outside the
 * lock. Load returns the cached objects themselves, so any change made to one is seen by every
 * caller.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    public static class XProjects
    {
        /// <summary>
        /// Depth-first list rebuilt by Initialize. A position in it stays valid only until the next
        /// rebuild.
        /// </summary>
        public static List<ProjectInfo> TreeNodes = new List<ProjectInfo>();
        private static Hashtable hash_id = new Hashtable();
        /// <summary>
        /// Keys are the parent ID, a colon and the lower-cased title, for example "4:design". Only
        /// the first node with a given key is stored.
        /// </summary>
        private static Hashtable hash_name = new Hashtable();
        private static Projects Entity = new Projects();
        // Requests share TreeNodes and its two indexes: XProjects changes and reads them under this lock.
        private static readonly object TreeLock = new object();
        
        public static void Initialize()
        {
            // All three structures are cleared and refilled under TreeLock, so readers that take
            // the lock never see a half-built tree.
            lock (TreeLock)
            {
                hash_id.Clear();
                hash_name.Clear();
                TreeNodes.Clear();

                List<ProjectInfo> child = Entity.Query("", "ORDER BY ILEVEL,IGRADE,DCREATE");
                // With no projects, the cache stays empty after the clear above.
                if (child.Count == 0) return;
                // The query sorts by ILEVEL first, so the last row holds the deepest level and the
                // loop runs once per level from 0 up to it. Lower levels are placed first, so
                // every parent is already in TreeNodes before its children arrive.
                ProjectInfo topNode = child[child.Count - 1];
                for (int i = 0; i <= topNode.iLevel; i++)
                {
                    foreach (ProjectInfo item in child)
                    {
                        if (item.iLevel == i)
                        {
                            if (i == 0)
                            {
                                TreeNodes.Add(item);
                            }
                            else
                            {
                                int index = 0;
                                foreach (ProjectInfo item2 in TreeNodes)
                                {
                                    if (item.idRoot == item2.id)
                                    {
                                        // A child is inserted right after its parent. This keeps
                                        // each subtree contiguous but reverses siblings: parent P
                                        // with children A then B in query order gives [P, A] and
                                        // then [P, B, A]. A node whose parent is not already in
                                        // the list is left out of TreeNodes.
                                        TreeNodes.Insert(index + 1, item);
                                        break;
                                    }
                                    index++;
                                }
                            }
                        }
                    }
                }
                int index2 = 0;
                foreach (ProjectInfo node in TreeNodes)
                {
                    // hash_id.Add throws if two rows share an ID. hash_name keeps only the first
                    // node for each key.
                    hash_id.Add(node.id, index2);
                    if (hash_name[node.idRoot + ":" + node.cTitle.ToLower()] == null)
                    {
                        hash_name.Add(node.idRoot + ":" + node.cTitle.ToLower(), index2);
                    }
                    index2++;
                }
                // Widens each ancestor's dStart and dEnd to cover this node's dates, walking up
                // through idRoot. Load takes TreeLock again here, which works because a thread can
                // re-enter a lock it already holds. Only the cached objects are changed.
                foreach (ProjectInfo node in TreeNodes)
                {
                    int root = node.idRoot;
                    while (root > 0)
                    {
                        ProjectInfo up = XProjects.Load(root);
                        if (up.dStart > node.dStart)
                        {
                            up.dStart = node.dStart;
                        }
                        if (up.dEnd < node.dEnd)
                        {
                            up.dEnd = node.dEnd;
                        }
                        root = up.idRoot;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a project whose title, ignoring case, already exists under the same parent.
        /// After a successful write the whole cache is rebuilt.
        /// </summary>
        public static bool Insert(ProjectInfo item)
        {
            if (Duplicate(item.idRoot, item.cTitle)) return false;
            if (Entity.Insert(item))
            {
                Initialize();
                return true;
            }
            return false;
        }
        public static bool Delete(int id, int user)
        {
            if (Entity.Delete(id, user))
            {
                Initialize();
                return true;
            }
            return false;
        }
        /// <summary>
        /// With rebuild false, the cache keeps the old values until the next Initialize.
        /// </summary>
        public static bool UpdateByCommand(int id, string cmd, bool rebuild)
        {
            if (Entity.UpdateByCommand(id, cmd))
            {
                if (rebuild) Initialize();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the shared cached node, so setting its fields changes the cache for everyone. An
        /// unknown ID gets a new ProjectInfo that is not in the cache.
        /// </summary>
        public static ProjectInfo Load(int id)
        {
            lock (TreeLock)
            {
                if (hash_id[id] != null)
                {
                    int index = (int)hash_id[id];
                    return TreeNodes[index];
                }
            }
            return new ProjectInfo();
        }
        public static bool HasChildren(int id)
        {
            List<ProjectInfo> all; lock (TreeLock) { all = new List<ProjectInfo>(TreeNodes); }
            foreach (ProjectInfo node in all)
            {
                if (node.idRoot == id)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool Duplicate(int root, string name)
        {
            lock (TreeLock)
            {
                if (hash_name[root + ":" + name.ToLower()] != null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The rank is one plus the number of other nodes with a strictly higher iRank, so ties
        /// share a place. iRank values 50, 30, 30, 10 give ranks 1, 2, 2, 4.
        /// </summary>
        public static int RankOf(int id)
        {
            int num = 1;
            ProjectInfo node = Load(id);
            List<ProjectInfo> all; lock (TreeLock) { all = new List<ProjectInfo>(TreeNodes); }
            foreach (ProjectInfo node2 in all)
            {
                if ((node2.id != node.id) && (node2.iRank > node.iRank))
                {
                    num++;
                }
            }
            return num;
        }
        public static List<ProjectInfo> Sons(int id)
        {
            List<ProjectInfo> children = new List<ProjectInfo>();
            List<ProjectInfo> all; lock (TreeLock) { all = new List<ProjectInfo>(TreeNodes); }
            foreach (ProjectInfo node in all)
            {
                if (node.idRoot == id)
                {
                    children.Add(node);
                }
            }
            return children;
        }
        /// <summary>
        /// Walks up from idRoot and returns that node and its ancestors, with the top-level project
        /// first. For idRoot 0 the list is empty.
        /// </summary>
        public static List<ProjectInfo> Parents(int idRoot)
        {
            List<ProjectInfo> uplevel = new List<ProjectInfo>();
            while (idRoot > 0)
            {
                ProjectInfo node = XProjects.Load(idRoot);
                uplevel.Insert(0, node);
                idRoot = node.idRoot;
            }
            return uplevel;
        }
        /// <summary>
        /// Relies on the depth-first order: the node is followed by its descendants until a node at
        /// the same or a higher level appears. With levels A0, B1, C2, D1, E0, Childrens(B) gives B
        /// and C. An unknown ID gives an empty list.
        /// </summary>
        public static List<ProjectInfo> Childrens(int id)
        {
            List<ProjectInfo> list = new List<ProjectInfo>();
            int maxLevel = 0;
            bool isParent = false;
            List<ProjectInfo> all; lock (TreeLock) { all = new List<ProjectInfo>(TreeNodes); }
            foreach (ProjectInfo node in all)
            {
                if (node.id == id)
                {
                    list.Add(node);
                    maxLevel = node.iLevel;
                    isParent = true;
                    continue;
                }
                if (isParent)
                {
                    if (node.iLevel <= maxLevel) break;
                    list.Add(node);
                }
            }
            return list;
        }
        /// <summary>
        /// Lists only top-level projects that have not expired, so Pre always returns the level-0
        /// marker here and the level shown is always (0). The option whose ID equals root is marked
        /// selected, and value 0 is the leading placeholder.
        /// </summary>
        public static string AsSelect(int root, string ctrl)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<select id=\"" + ctrl + "\" name=\"" + ctrl + "\" style=\"padding:2px;width:250px;border:dotted 1px #888888;\">");
            builder.AppendLine("<option value=\"0\">" + Z.C("请选择上级项目") + "</option>");
            List<ProjectInfo> all; lock (TreeLock) { all = new List<ProjectInfo>(TreeNodes); }
            foreach (ProjectInfo pNode in all)
            {
                if ((pNode.Expired) || (pNode.iLevel > 0)) continue;
                builder.AppendLine("<option " + ((root == pNode.id) ? "selected" : "") + " value=\"" + pNode.id + "\">" + XProjects.Pre(pNode.iLevel) + " " + Common.Html(pNode.cTitle) + "(" + pNode.iLevel + ")</option>");
            }
            builder.AppendLine("</select>");
            return builder.ToString();
        }
        /// <summary>
        /// Lists the non-expired projects that XJoiners.Find reports the user as joined to. When
        /// there are none, it returns an empty string instead of a select.
        /// </summary>
        public static string UserJoined(int userid, string ctrl)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<select id=\"" + ctrl + "\" name=\"" + ctrl + "\" style=\"padding:2px;width:250px;border:dotted 1px #888888;\">");
            builder.AppendLine("<option selected value=\"0\">" + Z.C("请选择项目") + "</option>");
            int count = 0;
            List<ProjectInfo> all; lock (TreeLock) { all = new List<ProjectInfo>(TreeNodes); }
            foreach (ProjectInfo pNode in all)
            {
                if ((!pNode.Expired) && XJoiners.Find(pNode.id, userid))
                {
                    builder.AppendLine("<option value=\"" + pNode.id + "\">" + XProjects.Pre(pNode.iLevel) + " " + Common.Html(pNode.cTitle) + "</option>");
                    count++;
                }
            }
            builder.AppendLine("</select>");
            if (count == 0) return "";
            return builder.ToString();
        }
        // 【树型列表图片变量】
        private static string Pre(int level)
        {
            // Level 0 gets a single branch marker. Deeper levels get one bar, then level - 1 pairs
            // of full-width spaces, then a corner, so level 3 yields a bar, two pairs and a
            // corner.
            if (level == 0)
            {
                //重要计划列表
                return "├─";
            }

            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("│　");
            for (int i = 1; i < level; i++)
            {
                sbuilder.Append("　　");
            }
            sbuilder.Append("└─");
            return sbuilder.ToString();
        }
        //【普通计划列表】
        public static string PreImage(int level)
        {
            // Same shape as Pre, built from background-position offsets: one div for level 0 and
            // level + 1 divs for deeper levels.
            if (level == 0)
            {
                return "<div class=\"preimage\" style=\"background-position:-0px -40px;\"></div>";
            }

            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("<div class=\"preimage\" style=\"background-position:-0px -80px;\"></div>");
            for (int i = 1; i < level; i++)
            {
                sbuilder.Append("<div class=\"preimage\" style=\"background-position:-0px -0px;\"></div>");
            }
            sbuilder.Append("<div class=\"preimage\" style=\"background-position:-0px -120px;\"></div>");
            return sbuilder.ToString();
        }
        public static string PreImage(int level, int index)
        {
            // Every branch here appends the same prespace div, so the result depends only on
            // level: one div for level 0 and level + 1 divs otherwise. index must be a position in
            // TreeNodes.
            if (level == 0)
            {
                if (index == TreeNodes.Count - 1)
                {
                    return "<div class=\"prespace\"></div>";
                }
                return "<div class=\"prespace\"></div>";
            }

            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("<div class=\"prespace\"></div>");
            for (int i = 1; i < level; i++)
            {
                sbuilder.Append("<div class=\"prespace\"></div>");
            }
            if (index == TreeNodes.Count - 1)
            {
                sbuilder.Append("<div class=\"prespace\"></div>");
            }
            else
            {
                ProjectInfo info = TreeNodes[index + 1];
                if (info.iLevel == level)
                {
                    sbuilder.Append("<div class=\"prespace\"></div>");
                }
                else
                {
                    sbuilder.Append("<div class=\"prespace\"></div>");
                }
            }
            return sbuilder.ToString();
        }
        // 【Rank】
        public static string TopList(int num)
        {
            // Ranks come from a fresh Entity.Query rather than the cached nodes, sorted by iRank
            // in descending order. List.Sort is not stable, so ties may come out in any order. The
            // limit is checked after a row is written, so a num of 0 or less still gives one row,
            // while num 3 gives three.
            int index = 1;
            List<ProjectInfo> list = Entity.Query("", "ORDER BY ID");
            list.Sort(delegate(ProjectInfo a, ProjectInfo b)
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
            builder.AppendLine("<tr class=\"ttr\"><td>序号</td><td>项目</td><td>积分</td></tr>");
            foreach (ProjectInfo item in list)
            {
                builder.AppendLine("<tr>");
                builder.AppendLine("<td class=\"ttd\">" + string.Format("{0:D2}", index) + "</td>");
                builder.AppendLine("<td><a href=\"" + UrlHelper.ProjectUrl(item.id) + "\">" + Common.Html(item.cTitle) + "</a></td>");
                builder.AppendLine("<td>" + item.iRank + "</td>");
                builder.AppendLine("</tr>");
                index++;
                if (index > num) break;
            }
            // The header row is repeated as a footer.
            builder.AppendLine("<tr class=\"ttr\"><td>序号</td><td>项目</td><td>积分</td></tr>");
            builder.AppendLine("</table>");
            return builder.ToString();
        }
    }
}
