/*
 * Runs caller-supplied SQL through MySql_Helper and turns each row of the resulting DataTable into
 * a Model.TestName. GetTestNames fetches the table and hands each row in order to DataRowToModel.
 * DataRowToModel reads nine fixed column names, so the query must return all of them or the
 * DataRow indexer throws ArgumentException.
 */
using Common;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class TestNameDal
    {
        #region 数据行 -> 模型
        /// <summary>
        /// 数据行 -> 模型
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Model.TestName DataRowToModel(DataRow row)
        {
            Model.TestName model = new Model.TestName();
            // A plain (int) cast unboxes, so the value must be boxed as exactly int. A boxed long
            // throws InvalidCastException, and a null from FromDbValue throws
            // NullReferenceException.
            model.ID = (int)MySql_Helper.FromDbValue(row["id"]);
            model.Create_Time = (DateTime)MySql_Helper.FromDbValue(row["create_time"]);
            model.Update_Time = (DateTime)MySql_Helper.FromDbValue(row["update_time"]);
            model.Test_Type_ID = (int)MySql_Helper.FromDbValue(row["test_type_id"]);
            model.Test_Code = (string)MySql_Helper.FromDbValue(row["test_code"]);
            model.Test_Name = (string)MySql_Helper.FromDbValue(row["test_name"]);
            model.Test_Methodology = (string)MySql_Helper.FromDbValue(row["test_metholology"]);
            model.Qc_Base_Unit_ID = (int)MySql_Helper.FromDbValue(row["qc_base_unit_id"]);
            // Convert.ToBoolean turns null into false and any nonzero number into true, so a
            // tinyint 1 gives true.
            model.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));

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
        public List<Model.TestName> GetTestNames(string sql, params MySqlParameter[] parameters)
        {
            List<Model.TestName> list = new List<Model.TestName>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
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
                // Zero rows return null, not the empty list built above, so callers must check for
                // null.
                return null;
            }
        }

        #endregion
    }
}
