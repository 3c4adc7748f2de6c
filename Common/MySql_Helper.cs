/*
 * Runs MySQL queries and commands, each on a new connection built from the MySqlConnStr connection
 * string, which is re-read from configuration on every call.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace Common
{
    /// <summary>
    /// MySQL数据库操作，连接字符串 MySqlConnStr
    /// </summary>
    public static class MySql_Helper
    {
        private static string ConnStr { get { return Utils.GetConnectionString("MySqlConnStr"); } }

        /// <summary>
        /// Maps DBNull to null so that callers can test row values with ordinary null checks.
        /// </summary>
        public static object FromDbValue(object value)
        {
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// 查询，不返回null
        /// </summary>
        public static DataTable GetDataTable(CommandType cmdType, string sql, params MySqlParameter[] parameters)
        {
            using (var conn = new MySqlConnection(ConnStr))
            using (var cmd = CreateCommand(conn, cmdType, sql, parameters))
            using (var adapter = new MySqlDataAdapter(cmd))
            {
                var dt = new DataTable();
                // Fill opens and closes the connection itself, so no explicit Open is needed here.
                adapter.Fill(dt);
                return dt;
            }
        }

        public static int ExecuteNonQuery(CommandType cmdType, string sql, params MySqlParameter[] parameters)
        {
            using (var conn = new MySqlConnection(ConnStr))
            using (var cmd = CreateCommand(conn, cmdType, sql, parameters))
            {
                // Unlike the adapter path, ExecuteNonQuery needs the connection to be opened
                // first.
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        private static MySqlCommand CreateCommand(MySqlConnection conn, CommandType cmdType, string sql, MySqlParameter[] parameters)
        {
            var cmd = new MySqlCommand(sql, conn) { CommandType = cmdType };
            // A null parameter array adds no parameters.
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);
            return cmd;
        }
    }
}
