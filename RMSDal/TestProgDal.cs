namespace RMSDal
{
    /// <summary>
    /// 使用高优先级插入检测申请
    /// </summary>
    public class TestProgDal
    {
        /// <summary>
        /// 使用高优先级插入检测申请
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
