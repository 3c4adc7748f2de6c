/*
 * Loads and updates QC sample rows in the qc_sample table. GetQcSamples runs caller-written SQL
 * through MySql_Helper.GetDataTable and maps each row with DataRowToModel. The two
 * UpdateSampleRunCount overloads build their own parameterised UPDATE statements from a QcSample
 * and send them through MySql_Helper.ExecuteNonQuery. The first overload matches rows by sample
 * code within one automation; the second matches a single row by id.
 */
using Common;
using Model;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class QcSampleDal
    {
        /// <summary>
        /// The query must select all twenty columns read here, since a missing name throws
        /// ArgumentException. Casts to int and DateTime unbox, so null values there throw.
        /// </summary>
        private QcSample DataRowToModel(DataRow row)
        {
            QcSample QcSample = new QcSample();

            QcSample.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            QcSample.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            QcSample.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            QcSample.QC_Sample_Code = (String)(MySql_Helper.FromDbValue(row["qc_sample_code"]));
            QcSample.QC_Sample_Name = (String)(MySql_Helper.FromDbValue(row["qc_sample_name"]));
            QcSample.Instrument_ID = (int)(MySql_Helper.FromDbValue(row["instrument_id"]));
            QcSample.Run_Count = (int)(MySql_Helper.FromDbValue(row["run_count"]));
            QcSample.Run_Max = (int)(MySql_Helper.FromDbValue(row["run_max"]));
            QcSample.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            QcSample.Comments = (String)(MySql_Helper.FromDbValue(row["comments"]));
            // Each flag, this one and the two retrive ones, becomes true for any non-zero number
            // and false for 0 or null.
            QcSample.Only_Send_Vir = Convert.ToBoolean(MySql_Helper.FromDbValue(row["only_send_vir"]));
            QcSample.QC_Lot_ID = (int)(MySql_Helper.FromDbValue(row["qc_lot_id"]));
            QcSample.QC_Level_ID = (int)(MySql_Helper.FromDbValue(row["qc_level_id"]));
            QcSample.Priority = (String)(MySql_Helper.FromDbValue(row["priority"]));
            QcSample.Sample_Type = (String)(MySql_Helper.FromDbValue(row["sample_type"]));
            QcSample.Autobox_Time = (DateTime)(MySql_Helper.FromDbValue(row["autobox_time"]));
            QcSample.Auto_Retrive = Convert.ToBoolean(MySql_Helper.FromDbValue(row["auto_retrive"]));
            QcSample.Retrive_Status = Convert.ToBoolean(MySql_Helper.FromDbValue(row["retrive_status"]));
            // Backup_Tube_Id is the only nullable integer: a null value stays null, and otherwise
            // the value must be a boxed int.
            QcSample.Backup_Tube_Id = (int?)(MySql_Helper.FromDbValue(row["backup_tube_id"]));
            QcSample.Retrive_Type = (String)(MySql_Helper.FromDbValue(row["retrive_type"]));            
            return QcSample;
        }

        /// <summary>
        /// Writes Run_Count and Retrive_Status back for the sample, matched by its code rather than
        /// its id.
        /// </summary>
        public int UpdateSampleRunCount(QcSample qcSample, Automation automation)
        {
            // The subquery limits the update to samples on instruments belonging to the given
            // automation. For example, with automation ID 3 and a given sample code, every
            // qc_sample row with that code whose instrument has automation_id 3 is updated. Rows
            // with the same code under other automations are left alone.
            string sql = "Update qc_sample set run_count=@RunCount,retrive_status=@retrivestatus where qc_sample_code=@qc_sample_code and instrument_id in (SELECT id from instrument where automation_id=@automationid)";
            // MySqlParameter binds by name, so the order of this array does not have to follow the
            // placeholders in the SQL text. Each name must match a placeholder exactly.
            MySqlParameter[] parameters = new MySqlParameter[] {
                new MySqlParameter("@automationid",automation.ID),
                new MySqlParameter("@RunCount",qcSample.Run_Count),
                new MySqlParameter("@retrivestatus", qcSample.Retrive_Status),
                new MySqlParameter("@qc_sample_code",qcSample.QC_Sample_Code)
            };
            return MySql_Helper.ExecuteNonQuery(CommandType.Text, sql, parameters);
        }

        /// <summary>
        /// Updates only run_count, for the one row whose id equals qcSample.ID. Retrive_Status is
        /// left untouched, unlike in the overload above.
        /// </summary>
        public int UpdateSampleRunCount(QcSample qcSample)
        {
            string sql = "Update qc_sample set run_count=@RunCount where id=@id";
            MySqlParameter[] parameters = new MySqlParameter[] {
                new MySqlParameter("@id",qcSample.ID),
                new MySqlParameter("@RunCount",qcSample.Run_Count)
            };
            return MySql_Helper.ExecuteNonQuery(CommandType.Text, sql, parameters);
        }        

        public List<QcSample> GetQcSamples(String sql, params MySqlParameter[] parameters)
        {
            List<QcSample> QcSamples = new List<QcSample>();

            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    QcSamples.Add(DataRowToModel(dt.Rows[i]));
                }
                return QcSamples;
            }
            // Both branches return the same list, so no matching rows yields an empty list, never
            // null.
            return QcSamples;
        }
    }
}
