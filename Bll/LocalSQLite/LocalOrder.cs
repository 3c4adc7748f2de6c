/*
 * Stores orders in the local SQLite table [order] and reads them back, using the connection string
 * named localsqliteconnstr from the application configuration. Add writes a new row with its
 * upload flag. Update later changes only that flag and the update time, matched by ID. IListResult
 * loads every row through GetModel.
 */
using Common;
using Model;
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Security.Cryptography;

namespace Bll.LocalSQLite
{
    public class LocalOrder
    {
        /// <summary>
        /// Read once in the constructor and passed to SQLiteHelper by every method.
        /// </summary>
        string connstr;

        public LocalOrder()
        {
            connstr = System.Configuration.ConfigurationManager.ConnectionStrings["localsqliteconnstr"].ToString();
        }
        /// <summary>
        /// Returns the count that SQLiteHelper.ExecuteNonQuery reports; the model's ID is not part
        /// of the insert.
        /// </summary>
        public int Add(Model.APIModel.LocalOrder model)
        {
            string strSql = @"insert into [order](ordercontent,addTime,updateTime,isUpload) values(@ordercontent,@addTime,@updateTime,@isUpload)";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@ordercontent",model.OrderContent),
                new SQLiteParameter("@addTime",model.addTime),
                new SQLiteParameter("@updateTime",model.updateTime),
                new SQLiteParameter("@isUpload",model.isUpload),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters);
        }

        /// <summary>
        /// ordercontent and addTime keep their stored values. An ID with no matching row gives
        /// false, since true needs the helper to report at least one affected row.
        /// </summary>
        public bool Update(Model.APIModel.LocalOrder model)
        {
            string strSql = @"update [order] set isUpload=@isUpload,updateTime=@updateTime where ID=@ID";

            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@isUpload",model.isUpload),
                new SQLiteParameter("@updateTime",model.updateTime),
                new SQLiteParameter("@ID",model.ID),
            };

            return SQLiteHelper.ExecuteNonQuery(connstr, strSql, CommandType.Text, parameters) > 0;
        }

        /// <summary>
        /// Returns an empty list, not null, when the table has no rows.
        /// </summary>
        public List<Model.APIModel.LocalOrder> IListResult()
        {
            string strSql = @"select * from [order]";

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataSet(connstr, strSql, CommandType.Text).Tables[0];
            List<Model.APIModel.LocalOrder> list = new List<Model.APIModel.LocalOrder>();
            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Model.APIModel.LocalOrder result = new Model.APIModel.LocalOrder();
                    result = (GetModel(dt.Rows[j]));
                    list.Add(result);
                }
            }
            return list;
        }


        /// <summary>
        /// An empty addTime or updateTime becomes the current time, and an empty isUpload becomes
        /// false. A non-empty isUpload must read as True or False for bool.Parse, and ID must hold
        /// an integer, or parsing throws. A null row gives a model with default values.
        /// </summary>
        private Model.APIModel.LocalOrder GetModel(DataRow dr)
        {
            Model.APIModel.LocalOrder model = new Model.APIModel.LocalOrder();
            if (dr != null)
            {
                model.ID = int.Parse(dr["ID"].ToString());
                model.OrderContent = dr["ordercontent"].ToString();
                model.addTime = string.IsNullOrEmpty(dr["addTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["addTime"].ToString());
                model.updateTime = string.IsNullOrEmpty(dr["updateTime"].ToString()) ? DateTime.Now : DateTime.Parse(dr["updateTime"].ToString());
                model.isUpload = !string.IsNullOrEmpty(dr["isUpload"].ToString()) && bool.Parse(dr["isUpload"].ToString());

            }
            return model;
        }
    }
}
