/*
 * Records, per instrument, which sample numbers have been taken out of the box, in the local
 * SQLite table sampleOutBox. Most queries only see rows whose addTime falls on today's local date.
 * AddIfNotExists is the main path: it checks for today's row with IsExist, then either loads that
 * row with GetModel and rewrites its isOutBox flag through Update, or inserts a new row through
 * Add. It logs the outcome through the class's static NLog logger.
 */
using Common;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using Logger = NLog.Logger;

namespace Bll.LocalSQLite
{
    public class LocalSamplesOutBox
    {
        private string connstr;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public LocalSamplesOutBox()
        {
            connstr = System.Configuration.ConfigurationManager.ConnectionStrings["localsqliteconnstr"].ToString();
        }

        public bool IsExist(int instrumentCode, string sampleNo)
        {
            // The date filter compares the calendar date of addTime with today in local time, so a
            // row from yesterday does not count. strftime gives null for an addTime that SQLite
            // cannot read as a date, and such a row never matches. A non-null scalar is taken as a
            // match.
            string strSql = @"select * from sampleOutBox where instrumentCode=@instrumentCode and sampleNo=@sampleNo  and strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')";//sqllite

            SQLiteParameter[] sqlparas = new SQLiteParameter[2];
            sqlparas[0] = new SQLiteParameter("@instrumentCode", instrumentCode);
            sqlparas[1] = new SQLiteParameter("@sampleNo", sampleNo);

            return SQLiteHelper.ExecuteScalar(connstr, strSql, CommandType.Text, sqlparas) !=null;
        }

        public bool HasSampleNotOutBox(int instrumentCode, string sampleNo)
        {
            // Like IsExist, but also requires isOutBox=0, so a row from today whose isOutBox is
            // null or 1 gives false.
            string strSql = @"select * from sampleOutBox where instrumentCode=@instrumentCode and sampleNo=@sampleNo and isOutBox=0 and strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')";//sqllite

            SQLiteParameter[] sqlparas = new SQLiteParameter[2];
            sqlparas[0] = new SQLiteParameter("@instrumentCode", instrumentCode);
            sqlparas[1] = new SQLiteParameter("@sampleNo", sampleNo);

            return SQLiteHelper.ExecuteScalar(connstr, strSql, CommandType.Text, sqlparas) != null;
        }

        /// <summary>
        /// Stores the model's own addTime, which later decides whether the date-limited queries see
        /// the row.
        /// </summary>
        public int Add(Model.APIModel.LocalOutBoxSamples model)
        {
            string strSql = @"insert into sampleOutBox(instrumentCode,sampleNo,addTime,updateTime,isOutBox) values(@instrumentCode,@sampleNo,@addTime,@updateTime,@isOutBox)";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@instrumentCode",model.instrumentCode),
                new SQLiteParameter("@sampleNo",model.sampleNo),
                new SQLiteParameter("@addTime",model.addTime),
                new SQLiteParameter("@updateTime",model.updateTime),
                new SQLiteParameter("@isOutBox",model.isOutBox),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters);
        }

        /// <summary>
        /// Rewrites every column from the model, keyed by ID. The date check uses the stored
        /// addTime, so only a row added today can be updated, and for any other row this returns
        /// false.
        /// </summary>
        public bool Update(Model.APIModel.LocalOutBoxSamples model)
        {
            string strSql = @"update sampleOutBox set instrumentCode=@instrumentCode,sampleNo=@sampleNo,addTime=@addTime,updateTime=@updateTime,isOutBox=@isOutBox where ID=@ID and strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@instrumentCode",model.instrumentCode),
                new SQLiteParameter("@sampleNo",model.sampleNo),
                new SQLiteParameter("@addTime",model.addTime),
                new SQLiteParameter("@updateTime",model.updateTime),
                new SQLiteParameter("@isOutBox",model.isOutBox),
                new SQLiteParameter("@ID",model.ID),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters) > 0;
        }

        /// <summary>
        /// Not limited to today. An unknown ID returns a new model with default values, not null.
        /// </summary>
        public Model.APIModel.LocalOutBoxSamples GetModel(int ID)
        {
            string strSql = @"select ID,instrumentCode,sampleNo,addTime,updateTime,isOutBox from sampleOutBox where ID=@ID";
            SQLiteParameter[] parameters = {
                    new SQLiteParameter("@ID", ID)
                };

            DataTable dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text, parameters).Tables[0];
            Model.APIModel.LocalOutBoxSamples model = new Model.APIModel.LocalOutBoxSamples();
            if (dt.Rows.Count > 0)
            {
                model = DataRowToModel(dt.Rows[0]);
            }

            return model;
        }

        /// <summary>
        /// Returns the first of today's matching rows, or a new default model when there is none.
        /// </summary>
        public Model.APIModel.LocalOutBoxSamples GetModel(int instrumentCode, string sampleNo)
        {
            string strSql = @"select ID,instrumentCode,sampleNo,addTime,updateTime,isOutBox from sampleOutBox where instrumentCode=@instrumentCode and sampleNo=@sampleNo and strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')";
            SQLiteParameter[] parameters = {
                    new SQLiteParameter("@instrumentCode", instrumentCode),
                    new SQLiteParameter("@sampleNo", sampleNo)
                };

            DataTable dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text, parameters).Tables[0];
            Model.APIModel.LocalOutBoxSamples model = new Model.APIModel.LocalOutBoxSamples();
            if (dt.Rows.Count > 0)
            {
                model = DataRowToModel(dt.Rows[0]);
            }

            return model;
        }

        public List<Model.APIModel.LocalOutBoxSamples> GetModelList()
        {
            string strSql = @"select ID,instrumentCode,sampleNo,addTime,updateTime,isOutBox from sampleOutBox where strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')";
            List<Model.APIModel.LocalOutBoxSamples> models = new List<Model.APIModel.LocalOutBoxSamples>();
            DataTable dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text).Tables[0];
            if (dt.Rows.Count > 0)
            {
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    models.Add(DataRowToModel(dt.Rows[i]));
                }
            }

            return models;
        }

        /// <summary>
        /// Defaults isOutBox to false.
        /// </summary>
        public bool AddIfNotExists(int instrumentCode,string sampleNo)
        {
            return AddIfNotExists(instrumentCode, sampleNo, false);
        }

        /// <summary>
        /// The update path keeps the loaded addTime and changes only isOutBox and updateTime, so
        /// the row stays inside today's date filter. The insert path stamps both times with now.
        /// Returns the Update result, or whether Add reported a positive count.
        /// </summary>
        public bool AddIfNotExists(int instrumentCode, string sampleNo,bool isOutBox)
        {
            if(IsExist(instrumentCode, sampleNo))
            {
                var model= GetModel(instrumentCode, sampleNo);
                model.isOutBox = isOutBox;
                model.updateTime = DateTime.Now;
                var b = Update(model);

                if (b)
                {
                    logger.Info($"当天本地质控条码{sampleNo}已经获取，状态更新为{isOutBox}");
                    return b;
                }
                else
                {
                    logger.Info($"当天本地质控条码{sampleNo}获取状态更新失败");
                    return b;
                }
            }

            Model.APIModel.LocalOutBoxSamples localOutBoxSamples = new Model.APIModel.LocalOutBoxSamples();
            localOutBoxSamples.sampleNo = sampleNo;
            localOutBoxSamples.instrumentCode = instrumentCode;
            localOutBoxSamples.addTime = System.DateTime.Now;
            localOutBoxSamples.updateTime = System.DateTime.Now;
            localOutBoxSamples.isOutBox = isOutBox;

            var i = Add(localOutBoxSamples);
            if (i > 0)
            {
                string ts = isOutBox ? "成功,并且已经获取成功" : "成功";
                logger.Info("添加从冰箱自动获取质控：" + sampleNo + ts);
                return true;
            }
            else
            {
                logger.Info("添加从冰箱自动获取质控：" + sampleNo + "失败");
                return false;
            }
        }

        private Model.APIModel.LocalOutBoxSamples DataRowToModel(DataRow dr)
        {
            Model.APIModel.LocalOutBoxSamples model = new Model.APIModel.LocalOutBoxSamples();
            if (dr != null)
            {
                model.ID = !string.IsNullOrEmpty(dr["ID"].ToString()) ? int.Parse(dr["ID"].ToString()) : 0;
                model.instrumentCode = !string.IsNullOrEmpty(dr["instrumentCode"].ToString()) ? int.Parse(dr["instrumentCode"].ToString()) : 0;
                model.sampleNo = dr["sampleNo"].ToString();
                model.addTime = !string.IsNullOrEmpty(dr["addTime"].ToString()) ? DateTime.Parse(dr["addTime"].ToString()) : DateTime.Now;
                model.updateTime = !string.IsNullOrEmpty(dr["updateTime"].ToString()) ? DateTime.Parse(dr["updateTime"].ToString()) : DateTime.Now;
                // An empty isOutBox reads as true, "1" reads as true, and any other text reads as
                // false; for example, "0" gives false.
                model.isOutBox = !string.IsNullOrEmpty(dr["isOutBox"].ToString()) ? dr["isOutBox"].ToString() == "1" ? true : false : true;
            }
            return model;
        }
    }
}
