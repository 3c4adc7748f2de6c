namespace RMSDal
{
    /// <summary>
    /// 删除QC位置的样品
    /// </summary>
    public class DeleteQcSampleDal
    {
        /// <summary>
        /// 删除QC位置的样品
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, params System.Data.SqlClient.SqlParameter[] parameters)
        {
            return Common.RmsSqlHelper.ExcuteNonQuery(sql, parameters);
        }
    }
}
