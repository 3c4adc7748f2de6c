using System;
using System.Data;
using SqlServerStub;
using Xunit;

namespace SmartQC.Tests
{
    /// <summary>
    /// One SQL Server stand-in for the IDC and RMS tests, with ConnStr and RMConnStr pointed at it. One per run:
    /// RmsFreeSql and DelUpdateRemisolMethod keep the first RMConnStr they read.
    /// </summary>
    public sealed class SqlEnv : IDisposable
    {
        public readonly TdsServer Server = new TdsServer();

        public SqlEnv()
        {
            Server.Start();
            TestEnv.SetConnectionString("ConnStr", Server.ConnectionString);
            TestEnv.SetConnectionString("RMConnStr", Server.ConnectionString);
        }

        /// <summary>Empties every table, then runs the SQLite seed statements.</summary>
        public void Seed(params string[] sqlite)
        {
            foreach (var db in new[] { "main", "beckman" })
                foreach (DataRow r in Server.Query("SELECT name FROM " + db + ".sqlite_master WHERE type='table'").Rows)
                    Server.Execute("DELETE FROM " + db + ".[" + r[0] + "]");
            foreach (var s in sqlite) Server.Execute(s);
        }

        /// <summary>The first column of each row, as text.</summary>
        public string Col(string sqlite)
        {
            var t = Server.Query(sqlite);
            var v = new string[t.Rows.Count];
            for (int i = 0; i < v.Length; i++) v[i] = Convert.ToString(t.Rows[i][0]);
            return string.Join(",", v);
        }

        public void Dispose() { Server.Dispose(); }
    }

    [CollectionDefinition("Sql")]
    public class SqlCollection : ICollectionFixture<SqlEnv> { }
}
