/*
 * Builds Model.Westgard objects from the rows of a caller-supplied query. GetWestgards runs the
 * SQL through MySql_Helper and converts each row in table order with DataRowToModel, returning
 * null when the table has no rows. Each row carries a test_program_id and nine boolean columns r1
 * to r9. It also holds nine text columns msg1 to msg9, plus enable and auto_rerun flags.
 */
using Common;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class WestgardDal
    {
        #region 数据行 -> 模型
        /// <summary>
        /// 数据行 -> 模型
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Model.Westgard DataRowToModel(DataRow row)
        {
            Model.Westgard model = new Model.Westgard();
            model.ID = (int)MySql_Helper.FromDbValue(row["id"]);
            model.Create_Time = (DateTime)MySql_Helper.FromDbValue(row["create_time"]);
            model.Update_Time = (DateTime)MySql_Helper.FromDbValue(row["update_time"]);
            // The (int) cast unboxes, so test_program_id must come back boxed as int; a null from
            // FromDbValue throws NullReferenceException.
            model.Test_Program_ID = (int)MySql_Helper.FromDbValue(row["test_program_id"]);
            // Each rN column goes through Convert.ToBoolean, so a null from FromDbValue reads as
            // false and any nonzero tinyint as true. A string such as "1" would throw
            // FormatException.
            model.R1 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r1"]));
            model.R2 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r2"]));
            model.R3 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r3"]));
            model.R4 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r4"]));
            model.R5 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r5"]));
            model.R6 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r6"]));
            model.R7 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r7"]));
            model.R8 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r8"]));
            model.R9 = Convert.ToBoolean(MySql_Helper.FromDbValue(row["r9"]));
            // String casts accept null, so a message that FromDbValue returns as null passes
            // through as null without error.
            model.Msg1 = (string)MySql_Helper.FromDbValue(row["msg1"]);
            model.Msg2 = (string)MySql_Helper.FromDbValue(row["msg2"]);
            model.Msg3 = (string)MySql_Helper.FromDbValue(row["msg3"]);
            model.Msg4 = (string)MySql_Helper.FromDbValue(row["msg4"]);
            model.Msg5 = (string)MySql_Helper.FromDbValue(row["msg5"]);
            model.Msg6 = (string)MySql_Helper.FromDbValue(row["msg6"]);
            model.Msg7 = (string)MySql_Helper.FromDbValue(row["msg7"]);
            model.Msg8 = (string)MySql_Helper.FromDbValue(row["msg8"]);
            model.Msg9 = (string)MySql_Helper.FromDbValue(row["msg9"]);
            model.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            model.Auto_Rerun = Convert.ToBoolean(MySql_Helper.FromDbValue(row["auto_rerun"]));

            return model;
        }
        #endregion

        #region 多行查询
        /// <summary>
        /// 多行查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public List<Model.Westgard> GetWestgards(string sql, params MySqlParameter[] parameters)
        {
            List<Model.Westgard> list = new List<Model.Westgard>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            // As in the other row-mapping classes, no rows gives null rather than an empty list.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    list.Add(DataRowToModel(dt.Rows[i]));
                }
                return list;
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
