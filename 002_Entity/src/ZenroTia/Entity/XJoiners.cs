using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// A member of a project. The creator, invited leaders and approved applicants are all plain
    /// members; idStyle is not stored: ProjectSummery copies the user's style into it to sort.
    /// </summary>
    public sealed class JoinerInfo
    {
        private int _idProject;
        private int _idUser;
        private int _idStyle;

        public JoinerInfo(int project, int user)
        {
            _idProject = project;
            _idUser = user;
        }
        public int idProject
        {
            set { _idProject = value; }
            get { return _idProject; }
        }
        public int idUser
        {
            set { _idUser = value; }
            get { return _idUser; }
        }
        public int idStyle
        {
            set { _idStyle = value; }
            get { return _idStyle; }
        }
    }

    /// <summary>
    /// In-memory copy of TBLJOINERS, loaded by Initialize and written through by Append/Remove.
    /// </summary>
    public static class XJoiners
    {
        /// <summary>
        /// Each (project, user) pair appears at most once, because Append checks Find first.
        /// </summary>
        private static List<JoinerInfo> Items = new List<JoinerInfo>();

        public static void Initialize()
        {
            List<JoinerInfo> items = new List<JoinerInfo>();
            FbDataReader reader = FirebirdHelper.ExecuteReader("SELECT IDPROJECT,IDUSER FROM TBLJOINERS ORDER BY ID");
            while (reader.Read())
            {
                // idStyle stays 0 here; only ProjectSummery fills it.
                items.Add(new JoinerInfo(int.Parse(reader["idProject"].ToString()), int.Parse(reader["idUser"].ToString())));
            }
            reader.Close();
            Items = items;
        }

        public static void Append(int checkcode, JoinerInfo item)
        {
            // 调用者都给出同一个校验码，同 Blogs.Remove
            if (checkcode != 66273823) return;
            // Duplicates are checked only against this in-memory list.
            if (Find(item.idProject, item.idUser)) return;
            // The database is written first; if the insert throws, Items is left unchanged.
            FirebirdHelper.ExecuteScalar("INSERT INTO TBLJOINERS (IDPROJECT,IDUSER) VALUES (@p0,@p1)", item.idProject, item.idUser);
            Items.Add(item);
        }

        public static void Remove(int project, int user)
        {
            FirebirdHelper.ExecuteScalar("DELETE FROM TBLJOINERS WHERE IDPROJECT=@p0 AND IDUSER=@p1", project, user);
            // Removes every matching entry, the same pairs the DELETE removes.
            Items.RemoveAll(delegate(JoinerInfo j) { return j.idProject == project && j.idUser == user; });
        }

        public static bool Find(int project, int user)
        {
            foreach (JoinerInfo item in Items)
            {
                if (item.idProject == project && item.idUser == user) return true;
            }
            return false;
        }

        public static List<JoinerInfo> MembersOf(int project)
        {
            return Items.FindAll(delegate(JoinerInfo j) { return j.idProject == project; });
        }

        // 用户加入的项目，如 "3,7"，供 IN(...) 使用
        public static string ProjectsOf(int user)
        {
            List<string> ids = new List<string>();
            foreach (JoinerInfo item in Items)
            {
                if (item.idUser == user) ids.Add(item.idProject.ToString());
            }
            // A user in no project gives "", so callers must check it before building IN(...). Ids
            // come in the order of Items: load order by ID, then appends.
            return string.Join(",", ids.ToArray());
        }
    }
}
