/*
 * Keeps instrument test results in the local SQLite table result and tracks which ones have been
 * uploaded. Add copies an APIResult into a new row stamped with the current time. Update later
 * sets the upload flag and update time by ID. The list methods read rows back through GetModel,
 * either for one instrument or as today's results not yet uploaded. ClearResult empties the table
 * and restarts its ID counter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;
using Common;
using Model;
using Model.APIModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MySql.Data;
using MySql.Data.MySqlClient;

namespace Bll.LocalSQLite
{
    public class LocalResult
    {
        private string connstr;
        public LocalResult()
        {
            connstr = System.Configuration.ConfigurationManager.ConnectionStrings["localsqliteconnstr"].ToString();
        }


        public int Add(Model.APIResult model)
        {

            string strSql = @"insert into result(sample_no,test_name_code,result,complete_date_time,instrument_code,run_id,range_code,x_count,units,flag,status,reagent_lot,reagent_serial,receive_time,result_sd,is_reject,comment,rule_status,reagent_factory_id,si_result,addTime,updateTime,isUpload) values(@sample_no,@test_name_code,@result,@complete_data_time,@instrument_code,@run_id,@range_code,@x_count,@units,@flag,@status,@reagent_lot,@reagent_serial,@receive_time,@result_sd,@is_reject,@comment,@rule_status,@reagent_factory_id,@si_result,@addTime,@updateTime,@isUpload)";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@sample_no", model.sample_no),
                new SQLiteParameter("@test_name_code", model.test_name_code),
                new SQLiteParameter("@result", model.result),
                new SQLiteParameter("@complete_data_time", model.complete_date_time),
                new SQLiteParameter("@instrument_code", model.instrument_code),
                new SQLiteParameter("@run_id", model.Run_ID),
                new SQLiteParameter("@range_code", model.range_code),
                new SQLiteParameter("@x_count", model.X_Count),
                new SQLiteParameter("@units", model.units),
                new SQLiteParameter("@flag", model.flag),
                new SQLiteParameter("@status", model.status),
                new SQLiteParameter("@reagent_lot", model.reagent_lot),
                new SQLiteParameter("@reagent_serial", model.reagent_serial),
                new SQLiteParameter("@receive_time", model.receive_time),
                new SQLiteParameter("@result_sd", model.result_sd),
                new SQLiteParameter("@is_reject", model.is_reject),
                new SQLiteParameter("@comment", model.comment),
                new SQLiteParameter("@rule_status", model.rule_status),
                new SQLiteParameter("@reagent_factory_id", model.reagent_factory_id),
                new SQLiteParameter("@si_result", model.si_result),
                new SQLiteParameter("@addTime", DateTime.Now),
                new SQLiteParameter("@updateTime", DateTime.Now),
                new SQLiteParameter("@isUpload", DbType.AnsiString ),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters);

        }

        /// <summary>
        /// Takes the local model rather than APIResult because the row ID is needed. Only isUpload
        /// and updateTime change, and true means the helper reported at least one affected row.
        /// </summary>
        public bool Update(Model.APIModel.LocalResult model)
        {
            string strSql = @"update result set isUpload=@isUpload,updateTime=@updateTime where ID=@ID";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@isUpload",model.isUpload),
                new SQLiteParameter("@updateTime",model.updateTime),
                new SQLiteParameter("@ID",model.ID),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters) > 0;
        }

        /// <summary>
        /// Runs two statements in one call. The delete removes every row, and setting the
        /// sqlite_sequence entry for result to 0 makes the next AUTOINCREMENT ID start again at 1.
        /// The return value depends on the count the helper reports for the batch.
        /// </summary>
        public bool ClearResult()
        {
            string strSql = @"delete from result;update sqlite_sequence set seq=0 where name='result';";

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text) > 0;
        }

        /// <summary>
        /// Matches rows on instrument_code; an instrument with no rows gives an empty list.
        /// </summary>
        public List<Model.APIModel.LocalResult> IListResult(int instrumentID)
        {
            string strSql = @"select * from result where instrument_code=@instrument_code";
            SQLiteParameter[] parameters = { new SQLiteParameter("@instrument_code", instrumentID) };

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text,parameters).Tables[0];
            List<Model.APIModel.LocalResult> list = new List<Model.APIModel.LocalResult>();
            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Model.APIModel.LocalResult result = new Model.APIModel.LocalResult();
                    result = (GetModel(dt.Rows[j]));
                    list.Add(result);
                }
            }
            return list;
        }

        public List<Model.APIModel.LocalResult> localNotUploadResults()
        {
            // A row counts as not uploaded when isUpload is null or 0, and only rows with addTime
            // later than midnight today are returned. For example, at 15:00 the parameter is today
            // at 00:00, so a row added yesterday at 23:59 is skipped. SQLite makes the comparison
            // against the stored addTime values.
            string strSql = @"select * from result where (isUpload is null or isUpload=0) and addTime>@addTime";
            SQLiteParameter[] parameters = { new SQLiteParameter("@addTime", DateTime.Now.Date) };

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text, parameters).Tables[0];
            List<Model.APIModel.LocalResult> list = new List<Model.APIModel.LocalResult>();
            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Model.APIModel.LocalResult result = new Model.APIModel.LocalResult();
                    result = (GetModel(dt.Rows[j]));
                    list.Add(result);
                }
            }
            return list;
        }


        /// <summary>
        /// Empty integer and double columns become 0, and empty receive_time, addTime and
        /// updateTime become the current time. Empty is_reject and isUpload become false. For
        /// example, an empty x_count gives X_Count 0, while "3" gives 3. A null row yields a
        /// default model.
        /// </summary>
        private Model.APIModel.LocalResult GetModel(DataRow dr)
        {
            Model.APIModel.LocalResult model = new Model.APIModel.LocalResult();
            if (dr != null)
            {
                model.ID = int.Parse(dr["ID"].ToString());
                model.sample_no = string.IsNullOrEmpty(dr["sample_no"].ToString()) ? 0 : int.Parse(dr["sample_no"].ToString());
                model.test_name_code = string.IsNullOrEmpty(dr["test_name_code"].ToString()) ? 0 : int.Parse(dr["test_name_code"].ToString());
                model.result = dr["result"].ToString();
                // Unlike the other date columns this one has no fallback, so an empty or
                // unparseable complete_date_time makes DateTime.Parse throw and the whole list
                // call fails.
                model.complete_date_time = DateTime.Parse(dr["complete_date_time"].ToString());
                model.instrument_code = string.IsNullOrEmpty(dr["instrument_code"].ToString()) ? 0 : int.Parse(dr["instrument_code"].ToString());
                model.Run_ID = string.IsNullOrEmpty(dr["run_id"].ToString()) ? 0 : int.Parse(dr["run_id"].ToString());
                model.range_code = string.IsNullOrEmpty(dr["range_code"].ToString()) ? 0 : int.Parse(dr["range_code"].ToString());
                model.X_Count = string.IsNullOrEmpty(dr["x_count"].ToString()) ? 0 : int.Parse(dr["x_count"].ToString());
                model.units = dr["units"].ToString();
                model.flag = dr["flag"].ToString();
                model.status = dr["status"].ToString();
                model.reagent_lot = dr["reagent_lot"].ToString();
                model.reagent_serial = dr["reagent_serial"].ToString();
                model.receive_time = string.IsNullOrEmpty(dr["receive_time"].ToString()) ? DateTime.Now : DateTime.Parse(dr["receive_time"].ToString());
                model.result_sd = string.IsNullOrEmpty(dr["result_sd"].ToString()) ? 0.0 : double.Parse(dr["result_sd"].ToString());
                // bool.Parse accepts only True or False in any letter case, so text such as "1" or
                // "0" throws; only an empty value maps straight to false.
                model.is_reject =! string.IsNullOrEmpty(dr["is_reject"].ToString())&& bool.Parse(dr["is_reject"].ToString());
                model.comment = dr["comment"].ToString();
                model.rule_status = string.IsNullOrEmpty(dr["rule_status"].ToString()) ? 0 : int.Parse(dr["rule_status"].ToString());
                model.reagent_factory_id = string.IsNullOrEmpty(dr["reagent_factory_id"].ToString()) ? 0 : int.Parse(dr["reagent_factory_id"].ToString());
                model.si_result = string.IsNullOrEmpty(dr["si_result"].ToString()) ? 0.0 : double.Parse(dr["si_result"].ToString());
                model.addTime = string.IsNullOrEmpty(dr["addTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["addTime"].ToString());
                model.updateTime = string.IsNullOrEmpty(dr["updateTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["updateTime"].ToString());
                model.isUpload = !string.IsNullOrEmpty(dr["isUpload"].ToString())&&bool.Parse(dr["isUpload"].ToString());

            }
            return model;
        }
    }
}
