/*
 * Updates the beckman DEMO table: one method sets DEMNOM on rows matching a DEMIPP value, and the
 * other runs any given statement and returns its affected-row count.
 */
using System;

namespace RMSDal
{
    public class UpdateDemoNomDal
    {
        /// <summary>
        /// 更新检测病例编号号码(EID)
        /// </summary>
        /// <param name="demipp">数字号码</param>
        /// <param name="demnom">条码号码</param>
        /// <returns></returns>
        public int UpdateDemnomByDemipp(string demipp, string demnom)
        {
            const string strSql = @"UPDATE [beckman].[DEMO] SET [DEMNOM] = @DEMNOM WHERE [DEMIPP] = @DEMIPP";

            // A null argument is sent as DBNull, because a SqlParameter whose Value is null counts
            // as not supplied.
            var paras = new[]
            {
                new System.Data.SqlClient.SqlParameter("@DEMNOM", demnom??System.DBNull.Value as object),
                new System.Data.SqlClient.SqlParameter("@DEMIPP", demipp??System.DBNull.Value as object)
            };

            try
            {
                return Common.RmsSqlHelper.ExcuteNonQuery(strSql, paras);
            }
            catch
            {
                // Any failure returns 0, the same as when no row matches, so callers cannot tell
                // an error from a missing DEMIPP.
                return 0;
            }
        }

        /// <summary>
        /// 按参数执行CRUD
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, params System.Data.SqlClient.SqlParameter[] parameters)
        {
            // Unlike UpdateDemnomByDemipp, this method lets exceptions reach the caller.
            return Common.RmsSqlHelper.ExcuteNonQuery(sql, parameters);
        }
    }
}
