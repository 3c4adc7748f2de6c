/*
 * Reads sample locator rows from a caller-built query. GetSampleLocators executes it with its
 * parameters through RalmetecSqlHelper and maps each row to a SampleLocatorModel. It returns null
 * when no row is found.
 */
using System;
using System.Collections.Generic;
using Common;
using MelneRo;
using System.Data.SqlClient;
using System.Data;

namespace RALMETECDal
{
    public class SampleLocatorDal
    {

        /// <summary>
        /// datarow对象转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private SampleLocatorModel RowToModel(DataRow row)
        {
            return new SampleLocatorModel
            {
                ID = (long)RalmetecSqlHelper.FromDbValue(row["ID"]),
                SampleID = (string)RalmetecSqlHelper.FromDbValue(row["SampleID"]),
                CurrentInstrument = (int)RalmetecSqlHelper.FromDbValue(row["CurrentInstrument"]),
                CurrentUnit = (int)RalmetecSqlHelper.FromDbValue(row["CurrentUnit"]),
                DestinationInstrument = (int)RalmetecSqlHelper.FromDbValue(row["DestinationInstrument"]),
                DestinationUnit = (int)RalmetecSqlHelper.FromDbValue(row["DestinationUnit"]),
                When = (DateTime)RalmetecSqlHelper.FromDbValue(row["When"]),
                Pending =(int) RalmetecSqlHelper.FromDbValue(row["Pending"])
            };
        }

        /// <summary>
        ///  获取 SampleLocator 表的列表
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns></returns>
        public IEnumerable<SampleLocatorModel> GetSampleLocators(string sql, params SqlParameter[] parameters)
        {
            List<SampleLocatorModel> sampleLocators = new List<SampleLocatorModel>();

            DataTable dataTable = RalmetecSqlHelper.ExcuteDataTable(sql, parameters);
            if (dataTable.Rows.Count > 0)
            {
                // Rows come out of the collection as object and are cast to DataRow before
                // mapping.
                foreach (var row in dataTable.Rows)
                {
                    sampleLocators.Add(RowToModel((DataRow)row));
                }
            }
            else
            {
                sampleLocators = null;
            }

            return sampleLocators;
        }

    }
}
