/*
 * Turns the rows of a caller-supplied query, run through MySql_Helper.GetDataTable, into
 * QcSampleLevel objects. DataRowToModel copies eight columns by name for each row that
 * GetQcSampleLevels visits.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class QcSampleLevelDal
    {
        /// <summary>
        /// All eight columns must be in the result set, or the DataRow indexer throws
        /// ArgumentException. qc_material_lot_id and the two timestamps are unboxed, so a null
        /// value there throws. The three text fields pass null through.
        /// </summary>
        private QcSampleLevel DataRowToModel(DataRow row)
        {
            QcSampleLevel QcSampleLevel = new QcSampleLevel();

            QcSampleLevel.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            QcSampleLevel.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            QcSampleLevel.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            QcSampleLevel.QC_Material_Lot_ID = (int)(MySql_Helper.FromDbValue(row["qc_material_lot_id"]));
            QcSampleLevel.Level_Name = (String)(MySql_Helper.FromDbValue(row["level_name"]));
            QcSampleLevel.Level_Lot_Number = (String)(MySql_Helper.FromDbValue(row["level_lot_number"]));
            QcSampleLevel.Comment = (String)(MySql_Helper.FromDbValue(row["comment"]));
            // The flag here comes from an active column, not enable. It becomes true for any
            // non-zero number and false for 0 or null.
            QcSampleLevel.Active = Convert.ToBoolean(MySql_Helper.FromDbValue(row["active"]));
            return QcSampleLevel;
        }

        public List<QcSampleLevel> GetQcSampleLevels(String sql, params MySqlParameter[] parameters)
        {
            List<QcSampleLevel> QcSampleLevels = new List<QcSampleLevel>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    QcSampleLevels.Add(DataRowToModel(dt.Rows[i]));
                }
                return QcSampleLevels;
            }
            // A query returning no rows gives null.
            return null;
        }
    }
}
