/*
 * Forwards caller-supplied SQL text and parameters to MySql_Helper.ExecuteNonQuery as a text
 * command and returns its result.
 */
using Common;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class ErrLogDal
    {
        public int ExcuteNonQuery(string sql, params MySqlParameter[] parameters)
        {
            return MySql_Helper.ExecuteNonQuery(System.Data.CommandType.Text, sql, parameters);
        }
    }
}
