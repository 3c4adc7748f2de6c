/*
 * Loads Instrument objects from caller-written SQL queries executed through
 * MySql_Helper.GetDataTable. GetInstruments runs the query and feeds each row to DataRowToModel,
 * which copies nine columns by name. Unlike most of the other readers here, it hands back an empty
 * list when nothing matches.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class InstrumentDal
    {
        /// <summary>
        /// The query must select all nine columns read here, since a missing name throws
        /// ArgumentException. int and DateTime columns are unboxed directly, so null or differently
        /// typed numbers throw.
        /// </summary>
        private Instrument DataRowToModel(DataRow row)
        {
            Instrument Instrument = new Instrument();

            Instrument.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            Instrument.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            Instrument.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            Instrument.Automation_ID = (int)(MySql_Helper.FromDbValue(row["automation_id"]));
            Instrument.Instrument_Name = (String)(MySql_Helper.FromDbValue(row["instrument_name"]));
            Instrument.Instrument_Model_ID = (int)(MySql_Helper.FromDbValue(row["instrument_model_id"]));
            Instrument.Automation_Position = (int)(MySql_Helper.FromDbValue(row["automation_position"]));
            // Unlike the other fields, instrument_code is read as text, so a null value becomes a
            // null string.
            Instrument.Instrument_Code = (string)MySql_Helper.FromDbValue(row["instrument_code"]);
            Instrument.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            return Instrument;
        }

        public List<Instrument> GetInstruments(String sql, params MySqlParameter[] parameters)
        {
            List<Instrument> Instruments = new List<Instrument>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Instruments.Add(DataRowToModel(dt.Rows[i]));
                }
            }
            // Both paths return the same list, so callers get an empty list, never null, when no
            // rows match.
            return Instruments;
        }
    }
}
