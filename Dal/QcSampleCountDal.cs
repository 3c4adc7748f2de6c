/*
 * Reads a per-code count from a caller-written query, for example one that groups qc_sample rows.
 * MySql_Helper.GetDataTable runs the query, and each row becomes a QcSamplesCount holding the code
 * and its count.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class QcSampleCountDal
    {
        private QcSamplesCount DataRowToModel(DataRow row)
        {
            // The count goes through ToString and int.Parse, so it converts whatever numeric type
            // the database returns. For example, a boxed long 3 becomes "3" and then 3. A count
            // beyond the int range throws OverflowException. The query must name its count column
            // SamplesCount.
            return new QcSamplesCount() { Qc_sample_code = (String)(MySql_Helper.FromDbValue(row["qc_sample_code"])), Samples_Count = int.Parse((MySql_Helper.FromDbValue(row["SamplesCount"]).ToString())) };
        }

        public List<QcSamplesCount> GetQcSamples(String sql, params MySqlParameter[] parameters)
        {
            List<QcSamplesCount> QcSamples = new List<QcSamplesCount>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    QcSamples.Add(DataRowToModel(dt.Rows[i]));
                }
                return QcSamples;
            }
            // An empty result returns null.
            return null;
        }
    }
}
