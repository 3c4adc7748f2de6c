/*
 * Runs SQL Server queries against the database whose connection string is named ConnStr, passing
 * each call through to SqlServerHelper. The string is re-read from configuration on each call and
 * is null if that name is missing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBHelper;

namespace Common
{
    /// <summary>
    /// IDC(Cabernet)数据库，连接字符串 ConnStr
    /// </summary>
    public static class RalmetecSqlHelper
    {
        private static string ConnStr { get { return Utils.GetConnectionString("ConnStr"); } }

        public static DataTable ExcuteDataTable(string sql, params SqlParameter[] parameters)
        {
            return SqlServerHelper.ExcuteDataTable(ConnStr, sql, parameters);
        }

        public static int ExcuteNonQuery(string sql, params SqlParameter[] parameters)
        {
            return SqlServerHelper.ExcuteNonQuery(ConnStr, sql, parameters);
        }

        /// <summary>
        /// Maps DBNull to null for ordinary null checks.
        /// </summary>
        public static object FromDbValue(object value)
        {
            return value == DBNull.Value ? null : value;
        }
    }
}
