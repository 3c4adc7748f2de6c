/*
 * Reads RunTask rows from caller-written queries through MySql_Helper.GetDataTable and sends
 * caller-written non-query SQL through MySql_Helper.ExecuteNonQuery. GetRunTasks maps each row
 * with DataRowToModel, which fills nine fields by column name.
 */
using Common;
using Model;
using System;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class RunTaskDal
    {
        /// <summary>
        /// The query must return all nine columns, or the DataRow indexer throws ArgumentException.
        /// The int and DateTime casts unbox, so a null value there throws.
        /// </summary>
        private RunTask DataRowToModel(DataRow row)
        {
            RunTask RunTask = new RunTask();

            RunTask.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            RunTask.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            RunTask.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            // Both code fields, instrument_code and sample_code, are unboxed as int, so each
            // column must come back as a 32-bit integer.
            RunTask.Instrument_Code = (int)(MySql_Helper.FromDbValue(row["instrument_code"]));
            RunTask.Sample_Code = (int)(MySql_Helper.FromDbValue(row["sample_code"]));
            RunTask.Is_Run = Convert.ToBoolean(MySql_Helper.FromDbValue(row["is_run"]));
            // The lookup name test_program_Code differs in case from the others. The
            // DataColumnCollection name lookup falls back to a case-insensitive match, so it still
            // finds a single column spelled in lowercase.
            RunTask.Test_Program_Code = (int)(MySql_Helper.FromDbValue(row["test_program_Code"]));
            RunTask.Lis_Code = (String)(MySql_Helper.FromDbValue(row["lis_code"]));
            RunTask.Run_Time = (DateTime)(MySql_Helper.FromDbValue(row["run_time"]));
            return RunTask;
        }

        public List<RunTask> GetRunTasks(String sql, params MySqlParameter[] parameters)
        {
            List<RunTask> RunTasks = new List<RunTask>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    RunTasks.Add(DataRowToModel(dt.Rows[i]));
                }
                return RunTasks;
            }
            // An empty result returns null, so callers must null-check the result before iterating
            // it.
            return null;
        }

        /// <summary>
        /// This parameter has no params keyword, so callers must pass an array, or null, explicitly
        /// instead of listing parameters.
        /// </summary>
        public int ExecuteNonQuery(string sql, MySqlParameter[] parameters)
        {
            return MySql_Helper.ExecuteNonQuery(CommandType.Text, sql, parameters);
        }
    }
}
