/*
 * Maps rows from a caller-supplied query into Model.TestNameProgram objects. GetTestNamePrograms
 * runs the SQL with its parameters through MySql_Helper. It then passes each DataTable row in
 * order to DataRowToModel, which reads twenty-one named columns. Each of those columns must be
 * present in the result, or the DataRow indexer throws ArgumentException.
 */
using Common;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class TestNameProgramDal
    {
        #region 数据行 -> 模型
        /// <summary>
        /// 数据行 -> 模型
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Model.TestNameProgram DataRowToModel(DataRow row)
        {
            Model.TestNameProgram model = new Model.TestNameProgram();
            // Each (int) cast unboxes, so it needs a value boxed as exactly int. A boxed long
            // throws InvalidCastException, and a null from FromDbValue throws
            // NullReferenceException.
            model.ID = (int)MySql_Helper.FromDbValue(row["id"]);
            model.Create_Time = (DateTime)MySql_Helper.FromDbValue(row["create_time"]);
            model.Update_Time = (DateTime)MySql_Helper.FromDbValue(row["update_time"]);
            model.Sample_ID = (int)MySql_Helper.FromDbValue(row["sample_id"]);
            model.QC_Level_Test_Item_ID = (int)MySql_Helper.FromDbValue(row["qc_level_test_item_id"]);
            model.Lis_Code = (string)MySql_Helper.FromDbValue(row["lis_code"]);
            model.Instrument_Code = (string)MySql_Helper.FromDbValue(row["instrument_code"]);
            model.Instrument_ID = (int)MySql_Helper.FromDbValue(row["instrument_id"]);
            model.Run_Interval = (int)MySql_Helper.FromDbValue(row["run_interval"]);
            model.Range_ID = (int)MySql_Helper.FromDbValue(row["range_id"]);
            // Convert.ToBoolean maps null to false and any nonzero number to true, so 0 gives
            // false and 1 gives true.
            model.Is_Vir_Test = Convert.ToBoolean(MySql_Helper.FromDbValue(row["is_vir_test"]));
            model.Unit = (string)MySql_Helper.FromDbValue(row["unit"]);
            // The (DateTime) cast needs a non-null DateTime, so if FromDbValue yields null for
            // first_run_time this line throws.
            model.First_Run_Time = (DateTime)MySql_Helper.FromDbValue(row["first_run_time"]);
            model.Interval_Type = (int)MySql_Helper.FromDbValue(row["interval_type"]);
            model.Run_Times = (int)MySql_Helper.FromDbValue(row["run_times"]);
            model.Result_Status = (string)MySql_Helper.FromDbValue(row["result_status"]);
            model.Auto_Rerun = Convert.ToBoolean(MySql_Helper.FromDbValue(row["auto_rerun"]));
            model.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            model.Test_Name = (string)MySql_Helper.FromDbValue(row["test_name"]);
            model.Test_Code = (string)MySql_Helper.FromDbValue(row["test_code"]);
            // si_ratio is the only non-string field here read as nullable, so a null from
            // FromDbValue stays null instead of throwing. A non-null value must be boxed as
            // double, because a boxed decimal or float fails to unbox to double?.
            model.SI_Ratio = (double?)MySql_Helper.FromDbValue(row["si_ratio"]);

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
        public List<Model.TestNameProgram> GetTestNamePrograms(string sql, params MySqlParameter[] parameters)
        {
            List<Model.TestNameProgram> list = new List<Model.TestNameProgram>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            // An empty result returns null rather than the empty list created above.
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
