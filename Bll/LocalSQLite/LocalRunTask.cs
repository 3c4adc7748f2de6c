/*
 * Mirrors run tasks in the local SQLite table runtask. Updates find a row by its runtaskID column,
 * which holds the task's own ID and is separate from the table's ID column. Rows are read in two
 * shapes. LocalRunTask keeps both IDs and keeps run_time as text. RunTask uses runtaskID as its ID
 * and parses run_time to a date. IListRunTask with a list argument converts the first shape into
 * the second. Update has two overloads over the same statement, and ClearRuntask empties the table
 * and restarts its counter.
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

namespace Bll.LocalSQLite
{
    public class LocalRunTask
    {
        string connstr;

        public LocalRunTask()
        {
            connstr = System.Configuration.ConfigurationManager.ConnectionStrings["localsqliteconnstr"].ToString();
        }
        /// <summary>
        /// The RunTask's ID is stored in runtaskID and its Create_Time becomes addTime, while
        /// updateTime is the moment of insert. The row's own ID is not part of the insert.
        /// </summary>
        public int Add(Model.RunTask model)
        {
            string strSql = @"insert into runtask(runtaskID,instrument_code,sample_code,test_program_code,lis_code,run_time,is_run,addTime,updateTime) values(@runtaskID,@instrument_code,@sample_code,@test_program_code,@lis_code,@run_time,@is_run,@addTime,@updateTime)";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@runtaskID",model.ID),
                new SQLiteParameter("@instrument_code",model.Instrument_Code),
                new SQLiteParameter("@sample_code",model.Sample_Code),
                new SQLiteParameter("@test_program_code",model.Test_Program_Code),
                new SQLiteParameter("@lis_code",model.Lis_Code),
                new SQLiteParameter("@run_time",model.Run_Time),
                new SQLiteParameter("@is_run",model.Is_Run),
                new SQLiteParameter("@addTime",model.Create_Time),
                new SQLiteParameter("@updateTime",DateTime.Now),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters);

        }

        /// <summary>
        /// Uses the update time carried on the model, while the RunTask overload below stamps
        /// DateTime.Now. Both match on runtaskID, so every local row with that runtaskID changes.
        /// True means at least one row was reported as affected.
        /// </summary>
        public bool Update(Model.APIModel.LocalRunTask model)
        {
            string strSql = @"update runtask set is_run=@is_run,updateTime=@updateTime where runtaskID=@runtaskID";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@is_run",model.is_run),
                new SQLiteParameter("@updateTime",model.updateTime),
                new SQLiteParameter("@runtaskID",model.runtaskID),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters) > 0;
        }


        /// <summary>
        /// Same statement as the overload above, fed from a RunTask: its ID is the runtaskID to
        /// match.
        /// </summary>
        public bool Update(Model.RunTask model)
        {
            string strSql = @"update runtask set is_run=@is_run,updateTime=@updateTime where runtaskID=@runtaskID";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@is_run",model.Is_Run),
                new SQLiteParameter("@updateTime",DateTime.Now),
                new SQLiteParameter("@runtaskID",model.ID),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters) > 0;
        }

        /// <summary>
        /// Deletes all rows, then sets the sqlite_sequence entry for runtask to 0 so the next
        /// AUTOINCREMENT ID is 1 again.
        /// </summary>
        public bool ClearRuntask()
        {
            string strSql = @"delete from runtask;update sqlite_sequence set seq=0 where name='runtask';";

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text) > 0;
        }

        /// <summary>
        /// Filters on instrument_code and returns rows in the LocalRunTask shape; no match gives an
        /// empty list.
        /// </summary>
        public List<Model.APIModel.LocalRunTask> IListRunTask(int instrumentID)
        {
            string strSql = @"select * from runtask where  instrument_code=@instrument_code";
            SQLiteParameter[] parameters = { new SQLiteParameter("@instrument_code", instrumentID) };

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text, parameters).Tables[0];
            List<Model.APIModel.LocalRunTask> list = new List<Model.APIModel.LocalRunTask>();
            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Model.APIModel.LocalRunTask result = new Model.APIModel.LocalRunTask();
                    result = (GetLocalModel(dt.Rows[j]));
                    list.Add(result);
                }
            }
            return list;
        }

        /// <summary>
        /// Only rows whose is_run equals 0 are returned. A row with a null is_run is left out here,
        /// although GetLocalModel would read it as not run.
        /// </summary>
        public List<Model.APIModel.LocalRunTask> ILocalListRunTask()
        {
            string strSql = @"select * from runtask where is_run=0 ";

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text).Tables[0];
            List<Model.APIModel.LocalRunTask> list = new List<Model.APIModel.LocalRunTask>();
            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Model.APIModel.LocalRunTask result = new Model.APIModel.LocalRunTask();
                    result = (GetLocalModel(dt.Rows[j]));
                    list.Add(result);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns every row in the RunTask shape, so the table's own ID is not carried and
        /// runtaskID becomes each task's ID.
        /// </summary>
        public List<Model.RunTask> IListRunTask()
        {
            string strSql = @"select * from runtask";

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text).Tables[0];
            List<Model.RunTask> list = new List<Model.RunTask>();
            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Model.RunTask result = new Model.RunTask();
                    result = (GetModel(dt.Rows[j]));
                    list.Add(result);
                }
            }
            return list;
        }
        /// <summary>
        /// is_run is true for any non-empty text other than "0", so "1" and "True" both count as
        /// run, and empty becomes false. ID and runtaskID have no empty fallback and must hold
        /// integers. run_time stays as the stored text.
        /// </summary>
        private Model.APIModel.LocalRunTask GetLocalModel(DataRow dr)
        {
            Model.APIModel.LocalRunTask model = new Model.APIModel.LocalRunTask();
            if (dr != null)
            {
                model.ID = int.Parse(dr["ID"].ToString());
                model.runtaskID=int.Parse(dr["runtaskID"].ToString());
                model.instrument_code = string.IsNullOrEmpty(dr["instrument_code"].ToString()) ? 0 : int.Parse(dr["instrument_code"].ToString());
                model.sample_code = string.IsNullOrEmpty(dr["sample_code"].ToString()) ? 0 : int.Parse(dr["sample_code"].ToString());
                model.test_program_code = string.IsNullOrEmpty(dr["test_program_code"].ToString()) ? 0 : int.Parse(dr["test_program_code"].ToString());
                model.lis_code = dr["lis_code"].ToString();
                model.run_time = dr["run_time"].ToString();
                model.addTime = string.IsNullOrEmpty(dr["addTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["addTime"].ToString());
                model.updateTime = string.IsNullOrEmpty(dr["updateTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["updateTime"].ToString());
                model.is_run = !string.IsNullOrEmpty(dr["is_run"].ToString()) && dr["is_run"].ToString() != "0";

            }
            return model;
        }
        /// <summary>
        /// Follows the same column rules as GetLocalModel, but parses run_time to a date, using the
        /// current time when it is empty.
        /// </summary>
        private Model.RunTask GetModel(DataRow dr)
        {
            Model.RunTask model = new Model.RunTask();
            if (dr != null)
            {
                model.ID = int.Parse(dr["runtaskID"].ToString());
                model.Instrument_Code = string.IsNullOrEmpty(dr["instrument_code"].ToString()) ? 0 : int.Parse(dr["instrument_code"].ToString());
                model.Sample_Code = string.IsNullOrEmpty(dr["sample_code"].ToString()) ? 0 : int.Parse(dr["sample_code"].ToString());
                model.Test_Program_Code = string.IsNullOrEmpty(dr["test_program_code"].ToString()) ? 0 : int.Parse(dr["test_program_code"].ToString());
                model.Lis_Code = dr["lis_code"].ToString();
                model.Run_Time = string.IsNullOrEmpty(dr["run_time"].ToString()) ? DateTime.Now : DateTime.Parse(dr["run_time"].ToString());
                model.Update_Time = string.IsNullOrEmpty(dr["updateTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["updateTime"].ToString());
                model.Is_Run = !string.IsNullOrEmpty(dr["is_run"].ToString()) && dr["is_run"].ToString() != "0";
                model.Create_Time = string.IsNullOrEmpty(dr["addTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["addTime"].ToString());

            }
            return model;
        }

        /// <summary>
        /// localRunTasks must not be null, because its Count is read first. The table ID on each
        /// local task is not carried over. For example, a task with run_time "" gets Run_Time set
        /// to now, and one with a parseable run_time keeps that date; unparseable text makes
        /// DateTime.Parse throw.
        /// </summary>
        public List<Model.RunTask> IListRunTask(List<Model.APIModel.LocalRunTask> localRunTasks)
        {
            var retList = new List<Model.RunTask>();
            if (localRunTasks.Count > 0)
            {
                for (int j = 0; j < localRunTasks.Count; j++)
                {
                    Model.RunTask runTask = new Model.RunTask();
                    runTask.ID = localRunTasks[j].runtaskID;
                    runTask.Sample_Code = localRunTasks[j].sample_code;
                    runTask.Lis_Code = localRunTasks[j].lis_code;
                    runTask.Instrument_Code= localRunTasks[j].instrument_code;
                    runTask.Is_Run = localRunTasks[j].is_run;
                    runTask.Run_Time = string.IsNullOrEmpty(localRunTasks[j].run_time) ? DateTime.Now : DateTime.Parse(localRunTasks[j].run_time);
                    runTask.Test_Program_Code = localRunTasks[j].test_program_code;
                    runTask.Update_Time = localRunTasks[j].updateTime;
                    runTask.Create_Time = localRunTasks[j].addTime;

                    retList.Add(runTask);
                }
            }
            return retList;
        }

    }
}
