/*
 * Reads and writes project rows in the TBLPROJECTS Firebird table. ProjectInfo holds one row: its
 * text fields pass through XString.SqlSafe when assigned, its rank is taken from Users, and an
 * Expired flag is worked out from its dates. Projects builds INSERT, UPDATE, DELETE and SELECT
 * statements as text and runs them through the FirebirdHelper base class. Insert stores a checksum
 * of the owner id and the lowercased title, and Query keeps only rows whose stored checksum
 * matches that value computed again. Database failures reach the caller as WeiboException, with
 * the statement text in the message.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// One project row. A new instance starts with the default avatar path, empty text and all
    /// three dates set to the moment it was constructed, so Insert writes the current time for any
    /// date the caller leaves unset.
    /// </summary>
    public sealed class ProjectInfo
    {
        private int _id;
        private int _iGrade;
        private int _iLevel;
        private int _idDepartment;
        private int _idRoot;
        private int _idUser;
        private string _cTitle = string.Empty;
        private string _cContent = string.Empty;
        private string _cAvatar = "/images/project.png";
        private string _cPassword = string.Empty;
        private int _iRank;
        private DateTime _dStart = DateTime.Now;
        private DateTime _dEnd = DateTime.Now;
        private DateTime _dCreate = DateTime.Now;

        public int id
        {
            set 
            {
                _id = value; 
            }
            get 
            {
                return _id; 
            }
        }

        public int iGrade
        {
            set 
            {
                _iGrade = value; 
            }
            get 
            {
                return _iGrade; 
            }
        }

        public int iLevel
        {
            set 
            {
                _iLevel = value; 
            }
            get 
            {
                return _iLevel; 
            }
        }

        public int idDepartment
        {
            set 
            {
                _idDepartment = value; 
            }
            get 
            {
                return _idDepartment; 
            }
        }

        public int idRoot
        {
            set 
            {
                _idRoot = value; 
            }
            get 
            {
                return _idRoot; 
            }
        }

        public int idUser
        {
            set 
            {
                _idUser = value; 
            }
            get 
            {
                return _idUser; 
            }
        }

        // 名称
        public string cTitle
        {
            set
            {
                // Every assignment passes through XString.SqlSafe, including the one Query makes
                // while loading. The checksum Query computes again therefore uses the title as
                // stored after this setter.
                _cTitle = XString.SqlSafe(value);
            }
            get
            {
                return _cTitle;
            }
        }

        // 简介
        public string cContent
        {
            set
            {
                _cContent = XString.SqlSafe(value);
            }
            get
            {
                return _cContent;
            }
        }

        // 小图头像
        public string cAvatar
        {
            set
            {
                _cAvatar = XString.SqlSafe(value);
            }
            get
            {
                return _cAvatar;
            }
        }

        /// <summary>
        /// Holds whatever is assigned. Insert hashes a non-empty value before writing it, and Query
        /// loads the stored hash back into this field unchanged.
        /// </summary>
        public string cPassword
        {
            set 
            {
                _cPassword = value; 
            }
            get 
            {
                return _cPassword; 
            }
        }

        // 积分
        public int iRank
        {
            set
            {
                _iRank = value;
                // A negative value is stored as 0. The getter below replaces it on the next read
                // anyway.
                if (_iRank < 0)
                {
                    _iRank = 0;
                }
            }
            get
            {
                // Each read recomputes the value as the sum of the ranks of all cached users
                // joined to this project id and overwrites the field. An assigned value is
                // therefore never returned. Every read scans the whole user cache.
                _iRank = Users.TeamRankOfProject(_id);

                return _iRank;
            }
        }

        public DateTime dStart
        {
            set 
            {
                _dStart = value; 
            }
            get 
            {
                return _dStart; 
            }
        }

        public DateTime dEnd
        {
            set 
            {
                _dEnd = value; 
            }
            get 
            {
                return _dEnd; 
            }
        }

        public DateTime dCreate
        {
            set 
            {
                _dCreate = value; 
            }
            get 
            {
                return _dCreate; 
            }
        }

        public Boolean Expired
        {
            get 
            {
                // Counts as expired when the start lies more than 7 days ahead or the end more
                // than 7 days back. Example: on the 20th, a start on the 28th or an end on the
                // 12th gives true, while a start on the 26th with an end on the 14th gives false.
                if (this.dStart > DateTime.Now.AddDays(7))
                {
                    return true;
                }

                if (this.dEnd < DateTime.Now.AddDays(-7))
                {
                    return true;
                }

                return false;
            }
        }
    }

    public sealed class Projects : FirebirdHelper
    {
        private static string Database = "TBLPROJECTS";

        public Projects()
        {

        }

        public Boolean Insert(ProjectInfo item)
        {
            // Insert does nothing and returns false unless XConfig.GetRelease equals 2012. The
            // same gate makes Query return an empty list.
            if (XConfig.GetRelease != 2012)
            {
                return false;
            }

            // The owner must pass IndexHelper.IsUser, and the title must not be empty. Otherwise
            // no row is written and the method returns false.
            if (!IndexHelper.IsUser(item.idUser))
            {
                return false;
            }

            if (item.cTitle.Length < 1)
            {
                return false;
            }

            StringBuilder sSql = new StringBuilder();
            // Keyed on owner id, a colon and the lowercased title (for example "7:alpha" for user
            // 7 and title "Alpha"). Query computes the same string, so a later change to IDUSER or
            // CTITLE through UpdateByCommand hides the row from Query.
            int checksum = Checksum.Value(item.idUser + ":" + item.cTitle.ToLower());
            //
            sSql.Append("INSERT INTO " + Database + " ");
            sSql.Append("(IGRADE,IDDEPARTMENT,IDROOT,ILEVEL,IDUSER,CTITLE,CCONTENT,ICHECKSUM,CAVATAR,CPASSWORD,IRANK,DSTART,DEND,DCREATE) ");
            sSql.Append("VALUES (");
            sSql.Append("" + item.iGrade.ToString() + ",");
            sSql.Append("" + item.idDepartment.ToString() + ",");
            sSql.Append("" + item.idRoot.ToString() + ",");
            sSql.Append("" + item.iLevel.ToString() + ",");
            sSql.Append("" + item.idUser.ToString() + ",");
            sSql.Append("'" + item.cTitle.ToString() + "',");
            sSql.Append("'" + item.cContent.ToString() + "',");
            sSql.Append("" + checksum + ",");
            sSql.Append("'" + item.cAvatar.ToString() + "',");

            // The stored password is the MD5 of the lowercased title, a dash and the lowercased
            // password, so a check must rebuild it from the title. An empty password is stored as
            // an empty string.
            if (item.cPassword.Length > 0)
            {
                sSql.Append("'" + XString.MD5(item.cTitle.ToLower() + "-" + item.cPassword.ToLower()) + "',");
            }
            else
            {
                sSql.Append("'',");
            }

            // IRANK always starts at 0, whatever item.iRank would return.
            sSql.Append("0,");
            // All three dates are written as quoted text in the Common.F1 format.
            sSql.Append("'" + item.dStart.ToString(Common.F1) + "',");
            sSql.Append("'" + item.dEnd.ToString(Common.F1) + "',");
            sSql.Append("'" + item.dCreate.ToString(Common.F1) + "'");
            sSql.Append(") ");

            try
            {
                ExecuteSql(sSql.ToString());
            }
            catch (Exception ex)
            {
                // The exception keeps the full statement text and the original exception as its
                // inner exception.
                throw new WeiboException("Entity.Projects,Insert:" + sSql.ToString(), ex);
            }
            return true;
        }

        /// <summary>
        /// The caller supplies the body of the SET clause, as column=value pairs. It is passed
        /// through XString.UnTail and aimed at one row by id. The method returns true whenever the
        /// statement runs, even if no row matched.
        /// </summary>
        public Boolean UpdateByCommand(int local_id, string command)
        {
            StringBuilder pSql = new StringBuilder();
            pSql.Append("UPDATE " + Database + " SET ");
            pSql.Append(XString.UnTail(command) + " ");
            pSql.Append("WHERE ID=" + local_id + ";");

            try
            {
                ExecuteSql(pSql.ToString());
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Projects,UpdateByCommand:" + pSql.ToString(), ex);
            }
            return true;
        }

        /// <summary>
        /// Deletes only when both the id and the owner match, so another user's id leaves the row
        /// in place. It still returns true.
        /// </summary>
        public Boolean Delete(int local_id, int local_user)
        {
            StringBuilder sSql = new StringBuilder();
            sSql.Append("DELETE FROM "+Database+" ");
            sSql.Append("WHERE ID=" + local_id + " ");
            sSql.Append("AND IDUSER=" + local_user + ";");

            try
            {
                ExecuteSql(sSql.ToString());
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Projects,Delete:" + sSql.ToString(), ex);
            }
            return true;
        }

        /// <summary>
        /// The condition and order strings are appended verbatim after the table name, so callers
        /// pass complete clauses such as "WHERE IDUSER=3" and "ORDER BY DCREATE DESC", or empty
        /// strings.
        /// </summary>
        public List<ProjectInfo> Query(string conditionString, string orderString)
        {
            List<ProjectInfo> mList = new List<ProjectInfo>();
            
            if (XConfig.GetRelease != 2012)
            {
                return mList;
            }

            string selectSql = "SELECT * FROM " + Database + " "+conditionString+" "+orderString+"";

            try
            {
                FbDataReader DataReader = ExecuteReader(selectSql.ToString());
                while (DataReader.Read())
                {
                    ProjectInfo mp = new ProjectInfo();

                    // Columns are read by name and parsed from their text. A NULL column becomes
                    // an empty string, int.Parse or DateTime.Parse then throws, and the catch
                    // below wraps the error.
                    mp.id = int.Parse(DataReader["id"].ToString());
                    mp.iGrade = int.Parse(DataReader["iGrade"].ToString());
                    mp.iLevel = int.Parse(DataReader["iLevel"].ToString());
                    mp.idDepartment = int.Parse(DataReader["idDepartment"].ToString());
                    mp.idRoot = int.Parse(DataReader["idRoot"].ToString());
                    mp.idUser = int.Parse(DataReader["idUser"].ToString());
                    mp.cTitle = DataReader["cTitle"].ToString();
                    mp.cContent = DataReader["cContent"].ToString();
                    mp.cAvatar = DataReader["cAvatar"].ToString();
                    mp.cPassword = DataReader["cPassword"].ToString();

                    // Goes through the setter, but ProjectInfo.iRank recomputes the value on every
                    // read, so the stored IRANK is not what callers see.
                    mp.iRank = int.Parse(DataReader["iRank"].ToString());
                    mp.dStart = DateTime.Parse(DataReader["dStart"].ToString());
                    mp.dEnd = DateTime.Parse(DataReader["dEnd"].ToString());
                    mp.dCreate = DateTime.Parse(DataReader["dCreate"].ToString());

                    int storedChecksum = int.Parse(DataReader["iChecksum"].ToString());
                    int checksum = Checksum.Value(mp.idUser + ":" + mp.cTitle.ToLower());

                    // Rows whose stored ICHECKSUM differs from the recomputed value are skipped
                    // silently rather than reported.
                    if (storedChecksum == checksum)
                    {
                        mList.Add(mp);
                    }
                }
                DataReader.Close();
            }
            catch (Exception ex)
            {
                throw new WeiboException("Entity.Projects,Query:" + selectSql.ToString(), ex);
            }

            return mList;
        }
    }
}
