/*
 * Stores track messages in a local SQLite table named trackmessage and reads them back as
 * Model.APIModel.LocalTrackMessage objects. All SQL goes through SQLiteHelper with named
 * parameters and uses the connection string read once in the constructor. Update and GetModelList
 * only touch rows whose addTime falls on today's local calendar day; Add and GetModel have no such
 * limit. DataRowToModel is the mapper shared by both read methods and substitutes defaults for
 * empty columns.
 */
using Common;
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Bll.LocalSQLite
{
    public class LocalTrackMessage
    {
        string connstr;
        public LocalTrackMessage()
        {
            // The ConnectionStrings indexer returns null for an unknown name, so construction
            // throws NullReferenceException when localsqliteconnstr is not configured.
            connstr = System.Configuration.ConfigurationManager.ConnectionStrings["localsqliteconnstr"].ToString();
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Model.APIModel.LocalTrackMessage model)
        {
            // ID is not in the column list, so the database assigns it. The return value is the
            // affected-row count reported by ExecuteNonQuery.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into trackmessage(");
            strSql.Append("msgId,automationCode,");
            strSql.Append("trackmessage,addTime,updateTime,isUpload)");
            strSql.Append(" values(");
            strSql.Append("@msgId,@automationCode,");
            strSql.Append("@trackmessage,@addTime,@updateTime,@isUpload)");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@msgId", model.msgId),       
                    new SQLiteParameter("@automationCode", model.automationCode),
					new SQLiteParameter("@trackmessage", model.trackmessage),      
                    new SQLiteParameter("@addTime", model.addTime),      
                    new SQLiteParameter("@updateTime", model.updateTime),
                    new SQLiteParameter("@isUpload", model.isUpload)};
            return SQLiteHelper.ExecuteNonQuery(connstr, strSql.ToString(), CommandType.Text, parameters);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Model.APIModel.LocalTrackMessage model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update trackmessage set ");
            strSql.Append("msgId=@msgId,");
            strSql.Append("automationCode=@automationCode,");
            strSql.Append("trackmessage=@trackmessage,");
            strSql.Append("addTime=@addTime,");
            strSql.Append("updateTime=@updateTime,");
            strSql.Append("isUpload=@isUpload");
            // Only the yyyy-mm-dd part of addTime is compared with today's local date. A row added
            // on an earlier day is never matched, and Update returns false even though the ID
            // exists. The new addTime is also written, which changes whether later updates match.
            strSql.Append(" where ID=@ID and strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@msgId", model.msgId),       
                    new SQLiteParameter("@automationCode", model.automationCode),
					new SQLiteParameter("@trackmessage", model.trackmessage),      
                    new SQLiteParameter("@addTime", model.addTime),      
                    new SQLiteParameter("@updateTime", model.updateTime),
                    new SQLiteParameter("@isUpload", model.isUpload),
                    new SQLiteParameter("@ID", model.ID)};

            // True when at least one row changed.
            return SQLiteHelper.ExecuteNonQuery(connstr, strSql.ToString(), CommandType.Text, parameters) > 0;
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Model.APIModel.LocalTrackMessage GetModel(int ID)
        {


            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID,msgId,automationCode,trackmessage,addTime,updateTime,isUpload");
            strSql.Append(" from trackmessage");
            strSql.Append(" where ID=@ID");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@ID", ID)			};

            // Tables[0] is taken directly. An unknown ID gives an empty table rather than no
            // table.
            DataTable dt = SQLiteHelper.ExecuteDataSet(connstr, strSql.ToString(), CommandType.Text, parameters).Tables[0];
            Model.APIModel.LocalTrackMessage model = new Model.APIModel.LocalTrackMessage();
            // When no row matches, a fresh model with ID 0 and default values is returned instead
            // of null, so callers should test ID rather than null.
            if (dt.Rows.Count > 0)
            {
                model = DataRowToModel(dt.Rows[0]);
            }
            return model;
        }

        /// <summary>
        /// 获得数据列表,获取当天采集的数据信息
        /// </summary>
        public List<Model.APIModel.LocalTrackMessage> GetModelList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID,msgId,automationCode,trackmessage,addTime,updateTime,isUpload ");
            strSql.Append(" from trackmessage ");
            // The 'localtime' modifier shifts 'now' from UTC to local time before the day is
            // taken, so the list covers rows since local midnight.
            strSql.Append(" where strftime('%Y-%m-%d', addTime) = strftime('%Y-%m-%d', 'now', 'localtime')");
            List<Model.APIModel.LocalTrackMessage> list = new List<Model.APIModel.LocalTrackMessage>();
            System.Data.DataTable dt = Common.SQLiteHelper.ExecuteDataSet(connstr, strSql.ToString(), CommandType.Text).Tables[0];
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    list.Add(DataRowToModel(dt.Rows[i]));
                }
            }
            return list;
        }


        /// <summary>
        /// 可以通过该方法扩展，将DataRow转换为实体类对象
        /// </summary>
        private Model.APIModel.LocalTrackMessage DataRowToModel(DataRow dr)
        {
            Model.APIModel.LocalTrackMessage model = new Model.APIModel.LocalTrackMessage();
            if (dr != null)
            {
                // A DBNull column becomes an empty string through ToString, so a null integer
                // column maps to 0 here.
                model.ID = string.IsNullOrEmpty(dr["ID"].ToString()) ? 0 : int.Parse(dr["ID"].ToString());
                model.msgId = string.IsNullOrEmpty(dr["msgId"].ToString()) ? 0 : int.Parse(dr["msgId"].ToString());
                model.automationCode = string.IsNullOrEmpty(dr["automationCode"].ToString()) ? 0 : int.Parse(dr["automationCode"].ToString());
                model.trackmessage = dr["trackmessage"].ToString();
                // An empty timestamp falls back to the current time, so such a row reads as
                // freshly added.
                model.addTime = string.IsNullOrEmpty(dr["addTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["addTime"].ToString());
                model.updateTime = string.IsNullOrEmpty(dr["updateTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["updateTime"].ToString());
                // isUpload is true for an empty column or the text 1, and false for any other text
                // such as 0.
                model.isUpload = string.IsNullOrEmpty(dr["isUpload"].ToString()) ? true : (dr["isUpload"].ToString() == "1" ? true : false);
            }
            return model;
        }
    }
}
