/*
 * Maps the rows of a caller-supplied query, run through MySql_Helper.GetDataTable, onto
 * QcLevelTestItem objects. Each row goes through DataRowToModel, which copies six columns by name.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class QcLevelTestItemDal
    {
        /// <summary>
        /// The two link columns, qc_sample_level_id and test_name_id, are unboxed as int, so a null
        /// value or a wider integer type throws. Every one of the six names must be present in the
        /// result.
        /// </summary>
        private QcLevelTestItem DataRowToModel(DataRow row)
        {
            QcLevelTestItem QcLevelTestItem = new QcLevelTestItem();

            QcLevelTestItem.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            QcLevelTestItem.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            QcLevelTestItem.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            QcLevelTestItem.QC_Sample_Level_ID = (int)(MySql_Helper.FromDbValue(row["qc_sample_level_id"]));
            QcLevelTestItem.Test_Name_ID = (int)(MySql_Helper.FromDbValue(row["test_name_id"]));
            // Convert.ToBoolean maps 0 or null to false and any other number to true.
            QcLevelTestItem.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            return QcLevelTestItem;
        }

        public List<QcLevelTestItem> GetQcLevelTestItems(String sql, params MySqlParameter[] parameters)
        {
            List<QcLevelTestItem> QcLevelTestItems = new List<QcLevelTestItem>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    QcLevelTestItems.Add(DataRowToModel(dt.Rows[i]));
                }
                return QcLevelTestItems;
            }
            // When nothing matches, callers receive null instead of an empty list.
            return null;
        }
    }
}
