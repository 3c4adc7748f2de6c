/*
 * Runs SQL Server commands with optional parameters against an explicit connection string. Each
 * call opens a new connection and disposes it before returning.
 */
using System.Data;
using System.Data.SqlClient;

namespace DBHelper
{
    /// <summary>
    /// SQL Server数据库操作
    /// </summary>
    public static class SqlServerHelper
    {
        public static object ExecuteScalar(string connstr, string sql, params SqlParameter[] parameters)
        {
            using (var conn = new SqlConnection(connstr))
            using (var cmd = CreateCommand(conn, sql, parameters))
            {
                conn.Open();
                // Returns the first column of the first row, or null when there are no rows.
                return cmd.ExecuteScalar();
            }
        }

        public static int ExcuteNonQuery(string connstr, string sql, params SqlParameter[] parameters)
        {
            using (var conn = new SqlConnection(connstr))
            using (var cmd = CreateCommand(conn, sql, parameters))
            {
                conn.Open();
                // Returns the count of rows affected as reported by the server.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 查询，不返回null
        /// </summary>
        public static DataTable ExcuteDataTable(string connstr, string sql, params SqlParameter[] parameters)
        {
            using (var conn = new SqlConnection(connstr))
            using (var cmd = CreateCommand(conn, sql, parameters))
            using (var adapter = new SqlDataAdapter(cmd))
            {
                var dt = new DataTable();
                // Fill opens and closes the connection itself, and an empty table comes back when
                // no rows match.
                adapter.Fill(dt);
                return dt;
            }
        }

        private static SqlCommand CreateCommand(SqlConnection conn, string sql, SqlParameter[] parameters)
        {
            var cmd = new SqlCommand(sql, conn);
            // A null parameter array adds no parameters.
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);
            return cmd;
        }
    }
}
