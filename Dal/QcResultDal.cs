/*
 * Reads QcResult rows from caller-written queries through MySql_Helper.GetDataTable and forwards
 * caller-written non-query SQL to MySql_Helper.ExecuteNonQuery. GetQcResults maps each row with
 * DataRowToModel, which fills twenty-three fields by column name. Most numeric fields are unboxed
 * as int, the two measurement fields as nullable doubles, and the reject flag through
 * Convert.ToBoolean.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class QcResultDal
    {
        /// <summary>
        /// Every column name read below must be in the query result, or ArgumentException is
        /// thrown. The int and DateTime casts unbox, so a null value throws rather than defaulting.
        /// String casts pass null through.
        /// </summary>
        private QcResult DataRowToModel(DataRow row)
        {
            QcResult QcResult = new QcResult();

            QcResult.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            QcResult.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            QcResult.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            QcResult.Sample_ID = (int)(MySql_Helper.FromDbValue(row["sample_id"]));
            QcResult.Test_Name_ID = (int)(MySql_Helper.FromDbValue(row["test_name_id"]));
            QcResult.Result = (String)(MySql_Helper.FromDbValue(row["result"]));
            QcResult.Complete_Date_Time = (DateTime)(MySql_Helper.FromDbValue(row["complete_date_time"]));
            QcResult.Instrument_ID = (int)(MySql_Helper.FromDbValue(row["instrument_id"]));
            QcResult.Run_ID = (int)(MySql_Helper.FromDbValue(row["run_id"]));
            QcResult.Range_ID = (int)(MySql_Helper.FromDbValue(row["range_id"]));
            QcResult.X_Count = (int)(MySql_Helper.FromDbValue(row["x_count"]));
            QcResult.Units = (String)(MySql_Helper.FromDbValue(row["units"]));
            QcResult.Flag = (String)(MySql_Helper.FromDbValue(row["flag"]));
            QcResult.Status = (String)(MySql_Helper.FromDbValue(row["status"]));
            QcResult.Reagent_Lot = (String)(MySql_Helper.FromDbValue(row["reagent_lot"]));
            QcResult.Reagent_Serial = (String)(MySql_Helper.FromDbValue(row["reagent_serialt"]));
            QcResult.Receive_Time = (DateTime)(MySql_Helper.FromDbValue(row["receive_time"]));
            // Casting to Double? accepts null, which leaves Result_SD empty, or a boxed double. A
            // value boxed as another type, such as decimal or float, throws InvalidCastException.
            QcResult.Result_SD = (Double?)(MySql_Helper.FromDbValue(row["result_sd"]));
            // A non-zero is_reject becomes true; 0 or null becomes false.
            QcResult.Is_Reject = Convert.ToBoolean(MySql_Helper.FromDbValue(row["is_reject"]));
            QcResult.Comment = (String)(MySql_Helper.FromDbValue(row["comment"]));
            QcResult.Rule_Status = (int)(MySql_Helper.FromDbValue(row["rule_status"]));
            QcResult.Reagent_Factory_ID = (int)(MySql_Helper.FromDbValue(row["reagent_factory_id"]));
            // SI_Result follows the same rule as Result_SD: null stays null, and only a boxed
            // double converts.
            QcResult.SI_Result = (Double?)(MySql_Helper.FromDbValue(row["si_result"]));
            return QcResult;
        }

        public List<QcResult> GetQcResults(String sql, params MySqlParameter[] parameters)
        {
            List<QcResult> QcResults = new List<QcResult>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    QcResults.Add(DataRowToModel(dt.Rows[i]));
                }
                return QcResults;
            }
            // No matching rows gives null rather than an empty list.
            return null;
        }

        /// <summary>
        /// Passes the caller's SQL and parameters straight to the helper as a text command and
        /// returns its result.
        /// </summary>
        public int ExecuteNonQuery(string sql, params MySqlParameter[] parameters)
        {
            return MySql_Helper.ExecuteNonQuery(CommandType.Text, sql, parameters);
        }
    }
}
