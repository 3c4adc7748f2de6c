/*
 * Reads and writes HhSBM records through RmsSqlHelper, not RalmetecSqlHelper as the other readers
 * here do. GetHhSBMs maps the rows of caller-built queries to HhSBM objects. ExcuteNonQurey passes
 * insert, update and delete statements through unchanged.
 */
using Common;
using MelneRo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RALMETECDal
{
    public class HhSBMDal
    {
        /// <summary>
        /// DataRow对象转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private HhSBM RowToModel(DataRow row)
        {
            return new HhSBM
            {
                barcode = (string)RmsSqlHelper.FromDbValue(row["barcode"]),
                from_lo = (string)RmsSqlHelper.FromDbValue(row["from_lo"]),
                receive_dt = (DateTime)RmsSqlHelper.FromDbValue(row["receive_dt"]),
                to_lo = (string)RmsSqlHelper.FromDbValue(row["to_lo"]),
                track_to_lo = (string)RmsSqlHelper.FromDbValue(row["track_to_lo"]),
            };
        }
        /// <summary>
        /// 获取实体列表
        /// </summary>
        /// <param name="sql">拼接的sql语句</param>
        /// <param name="sqlParameters">传递的参数</param>
        /// <returns></returns>
        public  List<HhSBM> GetHhSBMs(string sql, params SqlParameter[] sqlParameters)
        {
            List<HhSBM> hhSBMs = new List<HhSBM>();

            DataTable dataTable = RmsSqlHelper.ExcuteDataTable(sql, sqlParameters);

            // An empty table yields null rather than an empty list, so callers must check before
            // iterating.
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    hhSBMs.Add(RowToModel(row));
                }
            }
            else
            {
                hhSBMs = null;
            }
            return hhSBMs;
        }

        /// <summary>
        /// 执行Sql增删改语句，对HHSBM表进行增删改操作
        /// </summary>
        /// <param name="sql">拼接SQL语句</param>
        /// <param name="sqlParameters">SQL参数</param>
        public int ExcuteNonQurey(string sql, params SqlParameter[] sqlParameters)
        {
            // Returns the helper's result unchanged. The SQL text runs exactly as given, with
            // values bound only through sqlParameters.
            return RmsSqlHelper.ExcuteNonQuery(sql, sqlParameters);
        }
    }
}
