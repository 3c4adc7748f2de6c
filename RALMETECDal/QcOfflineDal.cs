/*
 * Reads QcOffline records with RalmetecSqlHelper. GetQcOfflines runs a parameterless SQL string
 * and maps each row, by index, to a QcOffline. It returns null when there are none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Common;
using MelneRo;
namespace RALMETECDal
{
    public class QcOfflineDal
    {
        /// <summary>
        /// datarow对象转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private QcOffline RowToModel(DataRow row)
        {
            return new QcOffline
            {
                ID = (long)RalmetecSqlHelper.FromDbValue(row["ID"]),
                SampleID = (string)RalmetecSqlHelper.FromDbValue(row["SampleID"]),
                RackID=(string)RalmetecSqlHelper.FromDbValue(row["RackID"]),
                Position= (int)RalmetecSqlHelper.FromDbValue(row["Position"]),
                Status = (string)RalmetecSqlHelper.FromDbValue(row["Status"]),
                When = (DateTime)RalmetecSqlHelper.FromDbValue(row["When"])
            };
        }

        /// <summary>
        ///  获取 QcOffline 表的列表
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns></returns>
        public IEnumerable<QcOffline> GetQcOfflines(string sql)
        {
            List<QcOffline> qcOfflines = new List<QcOffline>();

            DataTable dataTable = RalmetecSqlHelper.ExcuteDataTable(sql);
            // No rows yields null, not an empty list.
            if (dataTable.Rows.Count > 0)
            {
                for (int row = 0; row < dataTable.Rows.Count; row++)
                {
                    qcOfflines.Add(RowToModel(dataTable.Rows[row]));
                }
            }
            else
            {
                qcOfflines = null;
            }

            return qcOfflines;
        }

    }
}
