/*
 * Maps rows from a caller-supplied query, run through MySql_Helper.GetDataTable, onto ResultRange
 * objects holding a target and an SD. GetResultRanges drives the loop, and DataRowToModel copies
 * six columns by name.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class ResultRangeDal
    {
        /// <summary>
        /// target and sd are unboxed as double, so they must come back from the query as doubles. A
        /// null value, or a decimal or float value, throws instead of converting.
        /// </summary>
        private ResultRange DataRowToModel(DataRow row)
        {
            ResultRange ResultRange = new ResultRange();

            ResultRange.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            ResultRange.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            ResultRange.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            ResultRange.Target = (double)(MySql_Helper.FromDbValue(row["target"]));
            ResultRange.SD = (double)(MySql_Helper.FromDbValue(row["sd"]));
            // Convert.ToBoolean maps 0 or null to false and any other number to true.
            ResultRange.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            return ResultRange;
        }

        public List<ResultRange> GetResultRanges(String sql, params MySqlParameter[] parameters)
        {
            List<ResultRange> ResultRanges = new List<ResultRange>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ResultRanges.Add(DataRowToModel(dt.Rows[i]));
                }
                return ResultRanges;
            }
            // No rows gives null rather than an empty list.
            return null;
        }
    }
}
