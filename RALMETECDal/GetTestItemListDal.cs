/*
 * Maps test item rows from a caller-supplied query into TestItem objects. GetTestItemList executes
 * the SQL with its parameters through RalmetecSqlHelper and converts each row with RowToModel. It
 * returns null when the query returns no rows.
 */
using System;
using System.Collections.Generic;
using Common;
using MelneRo;
using System.Data.SqlClient;
using System.Data;


namespace RALMETECDal
{
    public class GetTestItemListDal
    {
        /// <summary>
        /// 将一行数据转换为TestItem实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private TestItem RowToModel(DataRow row)
        {
            return new TestItem
            {
                SampleID = (string)RalmetecSqlHelper.FromDbValue(row["SampleID"]),               //IDCMETA数据库SampleID
                SampleNo = (long)RalmetecSqlHelper.FromDbValue(row["SampleNo"]),                 //IDCMETA数据库样本号                               
                ProcessDate = (DateTime)RalmetecSqlHelper.FromDbValue(row["ProcessDate"]),     //IDCMETA数据库处理时间
                Parameters = (string)RalmetecSqlHelper.FromDbValue(row["Parameters"])                //IDCMETA数据库项目编号
            };
        }

        /// <summary>
        /// 根据一用于样本查询TestItem表，获取用于样本集合
        /// </summary>
        /// <param name="sql">sql语句（对应TestItem表）</param>
        /// <param name="parameters">参数</param>
        /// <returns></returns>
        public IEnumerable<TestItem> GetTestItemList(string sql, params SqlParameter[] parameters)
        {
            List<TestItem> list = new List<TestItem>();

            DataTable dt = RalmetecSqlHelper.ExcuteDataTable(sql,parameters);

            // Callers must handle null for an empty result.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(RowToModel(row));
                }
            }
            else
            {
                list = null;
            }

            return list;
        }    
    }
}
