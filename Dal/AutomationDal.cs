/*
 * Turns rows of caller-written SQL queries into Automation objects, running each query as a plain
 * text command through MySql_Helper.GetDataTable. GetAutomationModels runs the query and passes
 * each returned row to DataRowToModel, which copies eight columns into a new object by column
 * name.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class AutomationDal
    {
        /// <summary>
        /// Columns are looked up by name, so the query must select all eight of them. A name
        /// missing from the result makes the DataRow indexer throw ArgumentException.
        /// </summary>
        private Automation DataRowToModel(DataRow row)
        {
            Automation Automation = new Automation();

            Automation.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            Automation.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            Automation.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            Automation.Automation_Code = (String)(MySql_Helper.FromDbValue(row["automation_code"]));
            Automation.Automation_Name = (String)(MySql_Helper.FromDbValue(row["automation_name"]));
            Automation.Customer_ID = (int)(MySql_Helper.FromDbValue(row["customer_id"]));
            // Convert.ToBoolean accepts numeric values, so a tinyint column maps 0 to false and
            // any other number to true. A null value gives false.
            Automation.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            Automation.Automation_Type_ID = (int)(MySql_Helper.FromDbValue(row["automation_type_id"]));
            return Automation;
        }

        public List<Automation> GetAutomationModels(String sql, params MySqlParameter[] parameters)
        {
            List<Automation> Automations = new List<Automation>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Automations.Add(DataRowToModel(dt.Rows[i]));
                }
                return Automations;
            }
            // When no rows match, the method returns null instead of an empty list, so callers
            // must check for null before iterating.
            return null;
        }
    }
}
