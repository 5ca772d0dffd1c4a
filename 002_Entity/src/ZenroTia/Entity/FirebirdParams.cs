using System;
using System.Configuration;
using FirebirdSql.Data.FirebirdClient;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Runs one statement whose values go in as parameters @p0, @p1 ... (FirebirdHelper's
    /// statics take finished SQL text only).
    /// </summary>
    internal static class FirebirdParams
    {
        public static void Execute(string sql, params object[] values)
        {
            using (FbConnection conn = new FbConnection(ConfigurationManager.ConnectionStrings["Firebird"].ConnectionString))
            using (FbCommand cmd = new FbCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.Add(new FbParameter("@p" + i, values[i]));
                }
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
