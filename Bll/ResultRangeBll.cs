/*
 * Reads one enabled result range by id through ResultRangeDal. A null list from the data layer
 * yields null; otherwise the first row is returned.
 */
using Dal;
using DBHelper;
using Model;
using MySql.Data.MySqlClient;

namespace Bll
{
    public class ResultRangeBll
    {
        ResultRangeDal dal = new ResultRangeDal();
        public ResultRange GetResultRange(int rangeid)
        {
            string sql = @"SELECT id,create_time,update_time,target,sd,enable from result_range where enable = true and id=@id";
            MySqlParameter para = new MySqlParameter("@id", rangeid);
            var ranges = dal.GetResultRanges(sql, para);
            if (ranges == null)
            {
                return null;
            }
            return ranges[0];
        }
    }
}
