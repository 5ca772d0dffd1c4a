using System;
using System.Configuration;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Runs one statement whose values go in as parameters @p0, @p1 ... (FirebirdHelper's statics
    /// take finished SQL text only) and returns the first column of its first row, e.g. the ID of
    /// an INSERT ... RETURNING ID; null when the statement returns nothing.
    /// </summary>
    internal static class FirebirdScalar
    {
        public static object Execute(string sql, params object[] values)
        {
            using (FbConnection conn = new FbConnection(ConfigurationManager.ConnectionStrings["Firebird"].ConnectionString))
            using (FbCommand cmd = new FbCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.Add(new FbParameter("@p" + i, values[i]));
                }
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }
    }
}
