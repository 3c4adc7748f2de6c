/*
 * Runs caller-supplied SQL through MySql_Helper.GetDataTable and turns each result row into an
 * AutomationType. GetAutomationTypes owns the query and the loop, and DataRowToModel copies seven
 * named columns into each new object.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class AutomationTypeDal
    {
        /// <summary>
        /// Every one of the seven column names must appear in the query's result, or the DataRow
        /// indexer throws ArgumentException. Values are cast directly, so int and DateTime columns
        /// must arrive already boxed as those exact types.
        /// </summary>
        private AutomationType DataRowToModel(DataRow row)
        {
            AutomationType AutomationType = new AutomationType();

            AutomationType.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            AutomationType.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            AutomationType.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            AutomationType.Automation_Name = (String)(MySql_Helper.FromDbValue(row["automation_name"]));
            AutomationType.Manufactory = (String)(MySql_Helper.FromDbValue(row["manufactory"]));
            // Convert.ToBoolean turns any non-zero number into true and a null value into false.
            AutomationType.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            AutomationType.Comments = (String)(MySql_Helper.FromDbValue(row["comments"]));
            return AutomationType;
        }

        public List<AutomationType> GetAutomationTypes(String sql, params MySqlParameter[] parameters)
        {
            List<AutomationType> AutomationTypes = new List<AutomationType>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AutomationTypes.Add(DataRowToModel(dt.Rows[i]));
                }
                return AutomationTypes;
            }
            // An empty result returns null, not an empty list.
            return null;
        }
    }
}
