/*
 * Turns the rows of a caller-supplied query into Model.Users objects. GetUsers fetches a DataTable
 * through MySql_Helper and passes each row to DataRowToModel, which reads seven named columns. It
 * returns null when no rows come back.
 */
using Common;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class UsersDal
    {
        #region 数据行 -> 模型
        /// <summary>
        /// 数据行 -> 模型
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Model.Users DataRowToModel(DataRow row)
        {
            Model.Users model = new Model.Users();
            // The (int) and (DateTime) casts unbox, so a null from FromDbValue or a differently
            // boxed type throws here.
            model.ID = (int)MySql_Helper.FromDbValue(row["id"]);
            model.Create_Time = (DateTime)MySql_Helper.FromDbValue(row["create_time"]);
            model.Update_Time = (DateTime)MySql_Helper.FromDbValue(row["update_time"]);
            model.UserName = (string)MySql_Helper.FromDbValue(row["username"]);
            model.UserCode = (string)MySql_Helper.FromDbValue(row["user_code"]);
            // The password column is copied into the model exactly as read; no conversion happens
            // in this method.
            model.Password = (string)MySql_Helper.FromDbValue(row["password"]);
            // Convert.ToBoolean makes null false and any nonzero number true.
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
        public List<Model.Users> GetUsers(string sql, params MySqlParameter[] parameters)
        {
            List<Model.Users> list = new List<Model.Users>();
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
                // No rows gives null, not an empty list.
                return null;
            }
        }

        #endregion
    }
}
