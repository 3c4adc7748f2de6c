/*
 * Runs SQLite commands, each on its own connection from Open. The first time a given connection
 * string is used in the process, Open also applies LocalDb/schema.sql. The initialized set is
 * shared across threads and is guarded by locking on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Common
{
    /// <summary>
    /// 本地SQLite数据库操作，首次打开某连接时执行 LocalDb/schema.sql 建表
    /// </summary>
    public static class SQLiteHelper
    {
        /// <summary>
        /// Holds the connection strings already initialized. Strings that differ only in spacing or
        /// order count as different.
        /// </summary>
        private static readonly HashSet<string> initialized = new HashSet<string>();

        public static int ExecuteNonQuery(string connstr, string sql, CommandType cmdType, params SQLiteParameter[] parameters)
        {
            using (var conn = Open(connstr))
            using (var cmd = CreateCommand(conn, sql, cmdType, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataSet ExecuteDataSet(string connstr, string sql, CommandType cmdType, params SQLiteParameter[] parameters)
        {
            using (var conn = Open(connstr))
            using (var cmd = CreateCommand(conn, sql, cmdType, parameters))
            using (var adapter = new SQLiteDataAdapter(cmd))
            {
                var ds = new DataSet();
                // Each result set returned by the SQL lands in its own table of the DataSet.
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 返回第一行第一列，没有行时返回null
        /// </summary>
        public static object ExecuteScalar(string connstr, string sql, CommandType cmdType, params SQLiteParameter[] parameters)
        {
            using (var conn = Open(connstr))
            using (var cmd = CreateCommand(conn, sql, cmdType, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection conn, string sql, CommandType cmdType, SQLiteParameter[] parameters)
        {
            var cmd = new SQLiteCommand(sql, conn) { CommandType = cmdType };
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        private static SQLiteConnection Open(string connstr)
        {
            var conn = new SQLiteConnection(connstr);
            conn.Open();
            // The lock makes the check and the script run atomic, so two threads opening the same
            // string do not both run the script.
            lock (initialized)
            {
                string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalDb", "schema.sql");
                // Add returns true only the first time a string is seen. The string is marked even
                // when the schema file is absent or the script throws, so neither case is retried
                // until restart.
                if (initialized.Add(connstr) && File.Exists(schema))
                {
                    // The whole file runs as one command, so it can hold several statements.
                    using (var cmd = new SQLiteCommand(File.ReadAllText(schema), conn))
                        cmd.ExecuteNonQuery();
                }
            }
            return conn;
        }
    }
}
