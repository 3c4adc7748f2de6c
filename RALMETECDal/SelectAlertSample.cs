/*
 * Fetches LbSample rows for the given sample IDs that also appear in today's Alert entries whose
 * description contains the text in the query. Each row is mapped to an LbSampleModel.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Data.SqlClient;
using System.Data;
using MelneRo;

namespace RALMETECDal
{
    public class SelectAlertSample
    {
        /// <summary>
        /// SelectSample fills {0} with parameter names. The date range runs from midnight of the
        /// server's current date up to, but not including, the next midnight.
        /// </summary>
        readonly string sqlTemplate = @"SELECT * FROM LbSample WHERE SampleID IN (SELECT SampleID FROM Alert WHERE Description LIKE N'%已有样本不一致%' AND AlertDate >= CAST(GETDATE() AS DATE) AND AlertDate < DATEADD(DAY, 1, CAST(GETDATE() AS DATE)) AND SampleID IN ({0}))";

        /// <summary>
        /// SELECT * must supply every column read here. Only ID, cast to non-nullable long, needs a
        /// non-null value.
        /// </summary>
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
        /// 获取缓存数据中当天告警日志含有：已有样本不一致的样本列表
        /// </summary>
        /// <returns></returns>
        public List<LbSampleModel> SelectSample(string[] sampleIDs)
        {
            // An empty list is returned without querying, since an empty IN () list is not valid
            // SQL.
            if (sampleIDs == null || sampleIDs.Length == 0)
            {
                return new List<LbSampleModel>();
            }

            // 构造IN中的多个参数
            var parameterPlaceholders = new List<string>();
            var sqlParams = new List<SqlParameter>();
            // Each ID gets its own named parameter, so the values stay out of the SQL text. For
            // {"A","B"} the placeholders are @sampleID0 and @sampleID1, and the query ends with IN
            // (@sampleID0,@sampleID1)). SQL Server accepts at most 2100 parameters per command,
            // which bounds the array length.
            for (int i = 0; i < sampleIDs.Length; i++)
            {
                var paramName = "@sampleID" + i;
                parameterPlaceholders.Add(paramName);
                sqlParams.Add(new SqlParameter(paramName, sampleIDs[i]));
            }

            // 组装最终SQL，把sqlTemplate里的{0}替换成参数占位符
            string sql = string.Format(sqlTemplate, string.Join(",", parameterPlaceholders));

            // 调用数据库帮助方法
            var datatable = RalmetecSqlHelper.ExcuteDataTable(sql, sqlParams.ToArray());

            var list = new List<LbSampleModel>();
            // A null table and a table with no rows both give an empty list, never null.
            if (datatable != null && datatable.Rows.Count > 0)
            {
                foreach (DataRow row in datatable.Rows)
                {
                    list.Add(RowToModel(row));
                }
            }
            return list;
        }
    }
}
