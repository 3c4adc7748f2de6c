/*
 * Records where a sample is in the track system, either as a row in the location table through
 * LocationDal or as a JSON message published over RabbitMQ to one fixed routing key. InsertInto
 * and APIInsertInto take a message already split into string fields and handle message ids 101 and
 * 103. The remaining methods map parsed comment or result models into the same location shape. The
 * database inserts, except InsertInto101, fill create_time and update_time with the server's
 * NOW(), while the API methods format timestamps as text. Each API method builds fresh JSON and
 * sender objects and needs an open IConnection from the caller.
 */
using Dal;
using MelneRo;
using Model;
using Model.APIModel;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RabbitMQ.Client;
using System;
using System.Globalization;

namespace Bll
{
    public class LocationBll
    {
        /// <summary>
        /// One data-access instance serves every insert of this object, and each insert method
        /// returns the int that ExcuteNonQuery gives back.
        /// </summary>
        private readonly LocationDal dal = new LocationDal();

        /// <summary>
        /// Writes only the six core columns and supplies no create_time or update_time, unlike
        /// InsertIntoM101, which fills both with NOW().
        /// </summary>
        public int InsertInto101(Location m)
        {
            string sql = "INSERT INTO location(AutomationID,SampleCode,MessageType,MessageDT,ModelName,ModelID) VALUES (@AutomationID,@SampleCode,@MessageType,@MessageDT,@ModelName,@ModelID)";
            MySqlParameter[] para =
            {
                        new MySqlParameter("@AutomationID",m.Automation_ID),
                        new MySqlParameter("@SampleCode",m.Sample_Code),
                        new MySqlParameter("@MessageType",m.Message_Type),
                        new MySqlParameter("@MessageDT",m.Message_DT),
                        new MySqlParameter("@ModelName",m.Model_Name),
                        new MySqlParameter("ModelID",m.Model_ID)
            };
            return dal.ExcuteNonQuery(sql, para);
        }

        /// <summary>
        /// Same six fields as InsertInto101, plus server-side NOW() for both timestamps. InsertInto
        /// uses this method for message 101.
        /// </summary>
        public int InsertIntoM101(Location m)
        {
            string sql = "INSERT INTO location(create_time,update_time,automation_id,sample_code,message_type,message_dt,model_name,model_id) VALUES (NOW(),NOW(),@AutomationID,@SampleCode,@MessageType,@MessageDT,@ModelName,@ModelID)";
            MySqlParameter[] para =
            {
                        new MySqlParameter("@AutomationID",m.Automation_ID),
                        new MySqlParameter("@SampleCode",m.Sample_Code),
                        new MySqlParameter("@MessageType",m.Message_Type),
                        new MySqlParameter("@MessageDT",m.Message_DT),
                        new MySqlParameter("@ModelName",m.Model_Name),
                        new MySqlParameter("ModelID",m.Model_ID)
            };
            return dal.ExcuteNonQuery(sql, para);
        }

        /// <summary>
        /// Full row for message 103. Besides the 101 fields it stores specimen status and error,
        /// unit, rack status and id, shelf and position, all taken from the Location that
        /// InsertInto builds.
        /// </summary>
        public int InsertIntoM103(Location m)
        {
            string sql = @"INSERT INTO location (create_time,update_time,automation_id,sample_code,message_type,message_dt,specimen_status,specimen_error,unit,model_name,rack_status,rack_id,shelf,position,model_id) 
                            VALUES (NOW(),NOW(),@AutomationID,@SampleCode,@MessageType,@MessageDT,@SpecimenStatus,@SpecimenError,@Unit,@ModelName,@RackStatus,@RackID,@Shelf,@Position,@ModelID)";
            MySqlParameter[] para =
            {
                        new MySqlParameter("@AutomationID",m.Automation_ID),
                        new MySqlParameter("@SampleCode",m.Sample_Code),
                        new MySqlParameter("@MessageType",m.Message_Type),
                        new MySqlParameter("@MessageDT",m.Message_DT),
                        new MySqlParameter("@SpecimenStatus",m.Specimen_Status),
                        new MySqlParameter("@SpecimenError",m.Specimen_Error),
                        new MySqlParameter("@Unit",m.Unit),
                        new MySqlParameter("@ModelName",m.Model_Name),
                        new MySqlParameter("@RackStatus",m.Rack_Status),
                        new MySqlParameter("@RackID",m.Rack_ID),
                        new MySqlParameter("@Shelf",m.Shelf),
                        new MySqlParameter("@Position",m.Position),
                        new MySqlParameter("@ModelID",m.Model_ID)
            };
            return dal.ExcuteNonQuery(sql, para);
        }

        /// <summary>
        /// Maps a parsed comment record to a location row. The comment code becomes the message
        /// type and the refrigerator code the model name, while rack status and model id are fixed
        /// at 1.
        /// </summary>
        public int InsertIntoAbbottTrackMessage(int automationid, string sampleid, AstmAbbott.AbbottCommentModel m)
        {
            string sql = @"INSERT INTO location (create_time,update_time,automation_id,sample_code,message_type,message_dt,model_name,rack_status,rack_id,position,model_id) 
                            VALUES (NOW(),NOW(),@AutomationID,@SampleCode,@MessageType,@MessageDT,@ModelName,@RackStatus,@RackID,@Position,@ModelID)";
            MySqlParameter[] para =
            {
                        new MySqlParameter("@AutomationID",automationid),
                        new MySqlParameter("@SampleCode",sampleid),
                        new MySqlParameter("@MessageType",m.CommentText.CommentCode),
                        new MySqlParameter("@MessageDT",m.CommentText.MessageDT),
                        new MySqlParameter("@ModelName",m.CommentText.RefrigeratorCode),
                        new MySqlParameter("@RackStatus",1),
                        new MySqlParameter("@RackID",m.CommentText.RackID),
                        new MySqlParameter("@Position",m.CommentText.Position),
                        new MySqlParameter("@ModelID",1)
            };
            return dal.ExcuteNonQuery(sql, para);
        }

        /// <summary>
        /// Publishes the same mapping as InsertIntoAbbottTrackMessage as JSON instead of writing it
        /// to the database.
        /// </summary>
        public void APIInsertIntoAbbottTrackMessage(IConnection connection, int automationid, string sampleid, AstmAbbott.AbbottCommentModel m)
        {
            string rk = "lorvivo.smartqc.receive.insert.orbit.queue";

            var loc = new APILocation();
            loc.automation_code = automationid.ToString();
            loc.sample_no = sampleid;
            loc.message_type = m.CommentText.CommentCode;
            DateTime result;

            // The text form of MessageDT must be a 14-digit stamp in yyyyMMddHHmmss form.
            // Otherwise the current local time is sent, so a bad stamp never stops the message.
            if (DateTime.TryParseExact(m.CommentText.MessageDT.ToString(), "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                loc.message_dt = result.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                loc.message_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            loc.model_name = m.CommentText.RefrigeratorCode;
            loc.rack_status = 1;
            loc.rack_id = m.CommentText.RackID;
            loc.position = m.CommentText.Position;
            loc.model_id = 1;
            string data = new APIInfoToClient.ModelToJson<APILocation>().ModelDataToJson(loc);
            new APIInfoToClient.MyRabbitMQ().SendJson(connection, rk, data);
        }


        /// <summary>
        /// Stores a result record in the location layout: LocalCode as the message type, the
        /// completion time as the message time and the instrument identification as the model name.
        /// ResultValue goes into the rack id column and AbnormalFlags into the position column.
        /// </summary>
        public int InsertIntoTrackMessageWithR(int automationid, string sampleid, AstmAbbott.AbbottResultModel m)
        {
            string sql = @"INSERT INTO location (create_time,update_time,automation_id,sample_code,message_type,message_dt,model_name,rack_status,rack_id,position,model_id) 
                            VALUES (NOW(),NOW(),@AutomationID,@SampleCode,@MessageType,@MessageDT,@ModelName,@RackStatus,@RackID,@Position,@ModelID)";
            MySqlParameter[] para =
            {
                        new MySqlParameter("@AutomationID",automationid),
                        new MySqlParameter("@SampleCode",sampleid),
                        new MySqlParameter("@MessageType",m.LocalCode),
                        new MySqlParameter("@MessageDT",m.DateTimeTestCompleted),
                        new MySqlParameter("@ModelName",m.InstrumentIdentification),
                         new MySqlParameter("@RackStatus",1),
                        new MySqlParameter("@RackID",m.ResultValue),
                        new MySqlParameter("@Position",m.AbnormalFlags),
                        new MySqlParameter("@ModelID",1)
            };
            return dal.ExcuteNonQuery(sql, para);
        }

        /// <summary>
        /// JSON counterpart of InsertIntoTrackMessageWithR. Here ResultValue and AbnormalFlags go
        /// through int.Parse, so a non-numeric value throws FormatException and nothing is
        /// published.
        /// </summary>
        public void APIInsertIntoTrackMessageWithR(IConnection connection, int automationid, string sampleid, AstmAbbott.AbbottResultModel m)
        {
            string rk = "lorvivo.smartqc.receive.insert.orbit.queue";
            var loc = new APILocation();
            loc.automation_code = automationid.ToString();
            loc.sample_no = sampleid;
            loc.message_type = m.LocalCode;
            // The completion time is written straight into the text form the API methods use, so a
            // time of 08:05 is sent as yyyy-MM-dd 08:05:00.
            loc.message_dt = m.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            loc.model_name = m.InstrumentIdentification;
            loc.rack_status = 1;
            loc.rack_id = int.Parse(m.ResultValue);
            loc.position = int.Parse(m.AbnormalFlags);
            loc.model_id = 1;
            string data = new APIInfoToClient.ModelToJson<APILocation>().ModelDataToJson(loc);
            new APIInfoToClient.MyRabbitMQ().SendJson(connection, rk, data);
        }
        /// <summary>
        /// Same mapping as APIInsertIntoTrackMessageWithR, applied to the result model from the
        /// AstmAbbottAlinIQAMS namespace, with the same int.Parse requirements.
        /// </summary>
        public void APIInsertIntoTrackMessageWithAlinIQAMS(IConnection connection, int automationid, string sampleid, AstmAbbottAlinIQAMS.AbbottResultModel m)
        {
            string rk = "lorvivo.smartqc.receive.insert.orbit.queue";

            var loc = new APILocation();
            loc.automation_code = automationid.ToString();
            loc.sample_no = sampleid;
            loc.message_type = m.LocalCode;
            loc.message_dt = m.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            loc.model_name = m.InstrumentIdentification;
            loc.rack_status = 1;
            loc.rack_id = int.Parse(m.ResultValue);
            loc.position = int.Parse(m.AbnormalFlags);
            loc.model_id = 1;

            string data = new APIInfoToClient.ModelToJson<APILocation>().ModelDataToJson(loc);
            new APIInfoToClient.MyRabbitMQ().SendJson(connection, rk, data);
        }

        #region InsertInto

        /// <summary>
        /// Dispatches a split message on msgid. Only 101 and 103 are handled; any other id inserts
        /// nothing and returns 0. Field indexes are fixed, so a shorter array throws
        /// IndexOutOfRangeException, and every exception reaches the caller unchanged through the
        /// rethrow.
        /// </summary>
        public int InsertInto(int msgid, string[] strs, int automationid)
        {
            try
            {
                Location loc = new Location();
                int num = 0;
                switch (msgid)
                {
                    case 101:
                        loc.Automation_ID = automationid;
                        loc.Message_Type = msgid.ToString();
                        // For 101 the sample code is field 3 taken whole, while 103 drops
                        // everything from the first caret on.
                        loc.Sample_Code = strs[3];
                        DateTime result;


                        // A 14-digit stamp in field 4 becomes the message time; anything else
                        // falls back to the current local time rather than failing the insert.
                        if (DateTime.TryParseExact(strs[4], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
                        {
                            loc.Message_DT = result;
                        }
                        else
                        {
                            loc.Message_DT = DateTime.Now;
                        }
                        // Only the first character of field 5 is read, so "3^A" gives model id 3.
                        // An empty field throws, and a non-digit first character throws
                        // FormatException.
                        loc.Model_ID = int.Parse(strs[5][0].ToString());
                        // Message 101 carries no model name, so the fixed name Inlet is stored.
                        loc.Model_Name = "Inlet";
                        num = InsertIntoM101(loc);
                        break;
                    case 103:
                        loc.Automation_ID = automationid;
                        loc.Message_Type = msgid.ToString();
                        // For example, "S123^7" stores S123, and a value without a caret is kept
                        // whole.
                        loc.Sample_Code = strs[3].Split('^')[0];
                        loc.Specimen_Status = int.Parse(strs[5]);
                        loc.Specimen_Error = int.Parse(strs[6]);
                        DateTime result3;
                        if (DateTime.TryParseExact(strs[7], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out result3))
                        {
                            loc.Message_DT = result3;
                        }
                        else
                        {
                            loc.Message_DT = DateTime.Now;
                        }
                        // Fields 9 to 15 map to model id, unit, rack id, position, shelf, model
                        // name and rack status. Position comes from field 12 and shelf from field
                        // 13, not in field order.
                        loc.Model_ID = int.Parse(strs[9]);
                        loc.Unit = int.Parse(strs[10]);
                        loc.Shelf = int.Parse(strs[13]);
                        loc.Position = int.Parse(strs[12]);
                        loc.Rack_ID = int.Parse(strs[11]);
                        loc.Model_Name = strs[14];
                        // As with the 101 model id, only the leading character counts, so "2X"
                        // gives rack status 2.
                        loc.Rack_Status = int.Parse(strs[15][0].ToString());
                        num = InsertIntoM103(loc);
                        break;
                }
                return num;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same field layout and parsing as InsertInto for ids 101 and 103, but publishes
        /// JSON to the routing key instead of inserting. Any other id sends nothing. Field 10 fills
        /// unit_code here rather than Unit.
        /// </summary>
        public void APIInsertInto(IConnection connection, int msgid, string[] strs, int automationid)
        {
            try
            {
                string path = "lorvivo.smartqc.receive.insert.orbit.queue";
                var loc = new APILocation();
                switch (msgid)
                {
                    case 101:
                        loc.automation_code = automationid.ToString();
                        loc.message_type = msgid.ToString();
                        loc.sample_no = strs[3];
                        DateTime m_101_dt;
                        if (DateTime.TryParseExact(strs[4], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out m_101_dt))
                        {
                            loc.message_dt = m_101_dt.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            loc.message_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        // This parse runs before serialization, so a bad model id field means no
                        // message is sent for this 101.
                        loc.model_id = int.Parse(strs[5][0].ToString());
                        loc.model_name = "Inlet";
                        string send101 = new APIInfoToClient.ModelToJson<APILocation>().ModelDataToJson(loc);
                        new APIInfoToClient.MyRabbitMQ().SendJson(connection, path, send101);
                        break;
                    case 103:
                        loc.automation_code = automationid.ToString();
                        loc.message_type = msgid.ToString();
                        loc.sample_no = strs[3].Split('^')[0];
                        loc.specimen_status = int.Parse(strs[5]);
                        loc.specimen_error = int.Parse(strs[6]);
                        DateTime m_103_dt;
                        if (DateTime.TryParseExact(strs[7], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out m_103_dt))
                        {
                            loc.message_dt = m_103_dt.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            loc.message_dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        loc.model_id = int.Parse(strs[9]);
                        loc.unit_code = int.Parse(strs[10]);
                        loc.shelf = int.Parse(strs[13]);
                        loc.position = int.Parse(strs[12]);
                        loc.rack_id = int.Parse(strs[11]);
                        loc.model_name = strs[14];
                        loc.rack_status = int.Parse(strs[15][0].ToString());
                        // Serialization happens only after every field has parsed, so one bad
                        // field in a 103 message publishes nothing.
                        string send103 = new APIInfoToClient.ModelToJson<APILocation>().ModelDataToJson(loc);
                        new APIInfoToClient.MyRabbitMQ().SendJson(connection, path, send103);
                        break;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
