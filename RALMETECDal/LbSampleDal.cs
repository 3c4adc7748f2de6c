/*
 * Loads LbSample rows from caller-built queries. GetLbSampleList executes the SQL with its
 * parameters through RalmetecSqlHelper and converts each row to an LbSampleModel with RowToModel.
 * It returns null when no row matches.
 */
using System;
using System.Collections.Generic;
using MelneRo;
using Common;
using System.Data.SqlClient;
using System.Data;

namespace RALMETECDal
{
    public class LbSampleDal
    {
        /// <summary>
        /// 将一行数据（一个DataRow）转换为实体
        /// </summary>
        /// <param name="row">DataRow对象</param>
        /// <returns></returns>
        private LbSampleModel RowToModel(DataRow row)
        {
            return new LbSampleModel
            {
                ID = (long)RalmetecSqlHelper.FromDbValue(row["ID"]),
                SampleID = (string)RalmetecSqlHelper.FromDbValue(row["SampleID"]),
                DateTimeLastProcessed = (DateTime?)RalmetecSqlHelper.FromDbValue(row["DateTimeLastProcessed"]),
                IsAliquot = (bool?)RalmetecSqlHelper.FromDbValue(row["IsAliquot"]),
                ParentSID = (string)RalmetecSqlHelper.FromDbValue(row["ParentSID"]),
                NumberOfAliquots = (int?)RalmetecSqlHelper.FromDbValue(row["NumberOfAliquots"]),
                IsStat = (bool?)RalmetecSqlHelper.FromDbValue(row["IsStat"]),
                IsUnProcessedDownLoadedSample = (bool?)RalmetecSqlHelper.FromDbValue(row["IsUnProcessedDownLoadedSample"]),
                IsAnySampleFamilyMemberOnSystem = (bool?)RalmetecSqlHelper.FromDbValue(row["IsAnySampleFamilyMemberOnSystem"]),
                IsInStockyard = (bool?)RalmetecSqlHelper.FromDbValue(row["IsInStockyard"]),
                IsRackMapped = (bool?)RalmetecSqlHelper.FromDbValue(row["IsRackMapped"]),
                BlobData = (byte[])RalmetecSqlHelper.FromDbValue(row["BlobData"]),
                StorageTime = (DateTime?)RalmetecSqlHelper.FromDbValue(row["StorageTime"])
            };
        }

        /// <summary>
        ///  获取 LbSamle 表的列表
        /// </summary>
        /// <param name="sql">sql语句，sql字段为LbSample表的所有字段</param>
        /// <returns></returns>
        public IEnumerable<LbSampleModel> GetLbSampleList(string sql, params SqlParameter[] parameters)
        {
            List<LbSampleModel> lbSamples = new List<LbSampleModel>();

            DataTable dataTable = RalmetecSqlHelper.ExcuteDataTable(sql, parameters);
            // An empty table returns null rather than an empty list, so callers must test for null
            // before iterating the result.
            if (dataTable.Rows.Count > 0)
            {
                // Rows are enumerated as object here, so each one is cast back to DataRow before
                // mapping.
                foreach (var row in dataTable.Rows)
                {
                    lbSamples.Add(RowToModel((DataRow)row));
                }
            }
            else
            {
                lbSamples = null;
            }

            return lbSamples;
        }

    }
}
