/*
 * Reads and writes barcode read-error records through RalmetecSqlHelper. Callers supply the full
 * SQL text and its parameters. UpdateInsertBarcodeError passes both straight to ExcuteNonQuery.
 * GetBarcodeErrorList turns each returned row into a BarcodeReadError with RowToModel.
 */
using Common;
using MelneRo;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RALMETECDal
{
    public  class BarcodeReadErrorDal
    {
        /// <summary>
        /// Uses direct casts, so the query must return SampleID and ErrorCount as a non-null string
        /// and a 32-bit integer. A DBNull or any other column type throws InvalidCastException.
        /// </summary>
        private BarcodeReadError RowToModel(DataRow row)
        {
            return new BarcodeReadError
            {
                 SampleID= (string)row["SampleID"],
                 ErrorCount= (int)row["ErrorCount"],
            };
        }

        /// <summary>
        /// 添加修改BarcodeErrorLog表的记录
        /// </summary>
        /// <param name="sql">拼接的SQL语句</param>
        /// <param name="parameters">sql参数</param>
        /// <returns></returns>
        public  int UpdateInsertBarcodeError(string sql,params SqlParameter[] parameters)
        {
            return RalmetecSqlHelper.ExcuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 获取BarcodeErrorLog表中的数据并转换为实体返回
        /// </summary>
        /// <param name="sql">拼接的SQL语句</param>
        /// <returns></returns>
        public  IEnumerable<BarcodeReadError> GetBarcodeErrorList(string sql, params SqlParameter[] parameters)
        {
            List<BarcodeReadError> barcodeReadErrors = new List<BarcodeReadError>();

            DataTable dataTable = RalmetecSqlHelper.ExcuteDataTable(sql, parameters);
            // An empty result yields null rather than an empty list, so callers must check for
            // null before iterating.
            if (dataTable.Rows.Count > 0)
            { 
                foreach (DataRow row in dataTable.Rows)
                {
                    barcodeReadErrors.Add(RowToModel(row));
                }
            }
            else
            {
                barcodeReadErrors = null;
            }
            return barcodeReadErrors;
        }
    }
}
