/*
 * Holds one process-wide FreeSql instance for SQL Server, built from the RMConnStr connection
 * string the first time Instance is read.
 */
using System;
using FreeSql;
using FreeSql.SqlServer;

namespace RMSBll
{
    internal static class RmsFreeSql
    {
        /// <summary>
        /// Lazy defers the build until first access, and its default thread-safe mode runs the
        /// factory once even when threads read it concurrently.
        /// </summary>
        private static readonly Lazy<IFreeSql> lazy = new Lazy<IFreeSql>(() =>
        {
            var conn = Common.Utils.GetConnectionString("RMConnStr");
            return new FreeSqlBuilder()
                       .UseConnectionString(DataType.SqlServer, conn, typeof(SqlServerProvider<>))
                       .UseAutoSyncStructure(false)
                       .Build();
        });

        public static IFreeSql Instance => lazy.Value;
    }
}
