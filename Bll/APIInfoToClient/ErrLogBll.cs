/*
 * Records error-log entries in one of two ways. The first writes each entry as a row of the MySQL
 * table pe_errlog through the DAL. The second hands a ready JSON string to a RabbitMQ queue.
 */
using System.Collections.Generic;
using Model.APIModel;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Common;
using Dal;
using Bll.APIInfoToClient;

namespace Bll
{
    public class ErrLogBll
    {
        /// <summary>
        /// Each ErrLogBll gets one DAL instance, which is reused for every insert.
        /// </summary>
        private readonly ErrLogDal dal = new ErrLogDal();
        public int InsertIntoErrLog(List<Model.ErrLog> list)
        {
            // Create_Time and Update_Time are filled by the database's Now(), not by the caller.
            string sqlInsertErrLog = "" +
                "INSERT INTO pe_errlog(Automation_id,SEQ,Event_DateTime,Unit_Name,Message,Error_Code,Create_Time,Update_Time) " +
                "VALUES (@Automation_id,@SEQ,@Event_DateTime,@Unit_Name,@Message,@Error_Code,Now(),Now())";
            // Each entry runs as its own ExcuteNonQuery call; an empty list makes no call and
            // returns 0.
            for (int i = 0; i < list.Count; i++)
            {
                MySqlParameter[] mySqlParametersInsertErrLog =
                        {
                    new MySqlParameter("@Automation_id",list[i].automation_id),
                    new MySqlParameter("@SEQ",list[i].SEQ),
                    new MySqlParameter("@Event_DateTime",list[i].Event_DateTime),
                    new MySqlParameter("@Unit_Name",list[i].Unit_Name),
                    new MySqlParameter("@Message",list[i].Message),
                    new MySqlParameter("@Error_Code",list[i].Error_Code)
                };
                this.dal.ExcuteNonQuery(sqlInsertErrLog, mySqlParametersInsertErrLog);
            }
            // The count returned is the number of entries passed in, not a row count reported by
            // the database.
            return list.Count;
        }

        /// <summary>
        /// 把数据用mq发送到aps
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="mqName"></param>
        /// <param name="jsonStr"></param>
        public void InsertIntoErrLog(RabbitMQ.Client.IConnection connection, string mqName, string jsonStr)
        {
            // The caller supplies and keeps the connection, and a new MyRabbitMQ is created for
            // each call.
            MyRabbitMQ myRabbitMQ = new MyRabbitMQ();
            myRabbitMQ.SendJson(connection, mqName, jsonStr);
        }
    }
}
