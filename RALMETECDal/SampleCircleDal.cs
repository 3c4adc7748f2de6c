/*
 * Looks up SampleCircle rows for one sample ID with caller-supplied SQL, mapping SampleID and
 * InstrumentName from each row.
 */
using Common;
using MelneRo;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RALMETECDal
{
    public class SampleCircleDal
    {
        private SampleCircle RowToModel(DataRow row)
        {
            return new SampleCircle
            {
                SampleID= (string)row["SampleID"],
                InstrumentName= (string)row["InstrumentName"]
            };
        }

        /// <summary>
        /// 在主表未检出到样本号时，调用另外一张表查询样本号，检查该样本号是否在该条质控的获取样本号命令之后检测到？
        /// </summary>
        /// <param name="sampleid">样本号</param>
        /// <param name="sql">sql语句</param>
        /// <returns></returns>
        public List<SampleCircle> GetSampleCircleModels(string sampleid,string sql)
        {
            List<SampleCircle> list = new List<SampleCircle>();

            SqlParameter parameter = new SqlParameter("@SampleID",sampleid);
           var table= RalmetecSqlHelper.ExcuteDataTable(sql, parameter);
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    list.Add(RowToModel(table.Rows[i]));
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
