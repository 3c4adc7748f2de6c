/*
 * Deletes every LbSample row with a given SampleID, binding the ID as a parameter. It returns
 * whatever RalmetecSqlHelper.ExcuteNonQuery returns.
 */
using Common;
using System.Data.SqlClient;


namespace RALMETECDal
{
    public class SampleMatchFixDal
    {
        readonly string sql = @"Delete from LbSample where SampleID = @SampleID";
        /// <summary>
        /// 清除对应样本在lbsample表中的缓存记录
        /// </summary>
        /// <param name="SampleID"></param>
        /// <returns></returns>
        public int DeleteSampleMatchFix(string SampleID)
        {
            SqlParameter sqlParameter = new SqlParameter("@SampleID", SampleID);

            return RalmetecSqlHelper.ExcuteNonQuery(sql,sqlParameter);
        }
    }
}
