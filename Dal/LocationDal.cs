/*
 * Reads Location rows from caller-written queries through MySql_Helper.GetDataTable and runs
 * caller-written non-query SQL through MySql_Helper.ExecuteNonQuery. GetLocations passes each
 * returned row to DataRowToModel, which fills sixteen fields by column name. The class keeps no
 * state, so each call stands on its own.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class LocationDal
    {
        /// <summary>
        /// The query must select all sixteen columns, because indexing a DataRow by a missing name
        /// throws ArgumentException. Casts to int and DateTime unbox the value, so a null value
        /// throws instead of turning into 0 or a default date. Casts to String let null through.
        /// </summary>
        private Location DataRowToModel(DataRow row)
        {
            Location Location = new Location();

            Location.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            Location.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            Location.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            Location.Automation_ID = (int)(MySql_Helper.FromDbValue(row["automation_id"]));
            Location.Sample_Code = (String)(MySql_Helper.FromDbValue(row["sample_code"]));
            Location.Message_Type = (String)(MySql_Helper.FromDbValue(row["message_type"]));
            // message_dt is unboxed like the other dates, so it must come back from the query as a
            // DateTime.
            Location.Message_DT = (DateTime)(MySql_Helper.FromDbValue(row["message_dt"]));
            Location.Specimen_Status = (int)(MySql_Helper.FromDbValue(row["specimen_status"]));
            Location.Specimen_Error = (int)(MySql_Helper.FromDbValue(row["specimen_error"]));
            Location.Unit = (int)(MySql_Helper.FromDbValue(row["unit"]));
            Location.Model_Name = (String)(MySql_Helper.FromDbValue(row["model_name"]));
            Location.Rack_Status = (int)(MySql_Helper.FromDbValue(row["rack_status"]));
            Location.Rack_ID = (int)(MySql_Helper.FromDbValue(row["rack_id"]));
            Location.Shelf = (int)(MySql_Helper.FromDbValue(row["shelf"]));
            Location.Position = (int)(MySql_Helper.FromDbValue(row["position"]));
            Location.Model_ID = (int)(MySql_Helper.FromDbValue(row["model_id"]));
            return Location;
        }

        public List<Location> GetLocations(String sql, params MySqlParameter[] parameters)
        {
            List<Location> Locations = new List<Location>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Locations.Add(DataRowToModel(dt.Rows[i]));
                }
                return Locations;
            }
            // An empty result gives null, not an empty list.
            return null;
        }

        /// <summary>
        /// Sends the caller's SQL and parameters to MySql_Helper.ExecuteNonQuery as a text command
        /// and returns the helper's result unchanged.
        /// </summary>
        public int ExcuteNonQuery(string sql, params MySqlParameter[] parameters)
        {
            return MySql_Helper.ExecuteNonQuery(System.Data.CommandType.Text, sql, parameters);
        }
    }
}
