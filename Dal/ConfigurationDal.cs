/*
 * Reads configuration rows through MySql_Helper.GetDataTable and writes them through
 * MySql_Helper.ExecuteNonQuery. In both directions the caller supplies the SQL text and
 * parameters. GetConfigurations maps each row with DataRowToModel, which copies forty-two named
 * columns into one Configuration object. AddConfigration and UpdateConfigration both hand their
 * SQL to the same helper call.
 */
using Common;
using Model;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dal
{
    public class ConfigurationDal
    {
        /// <summary>
        /// The query must return every column read below; any absent name makes the DataRow indexer
        /// throw ArgumentException. Casts to int and DateTime unbox, so a null value, or a number
        /// boxed as another type such as long, throws instead of converting. A string cast passes
        /// null through unchanged.
        /// </summary>
        private Configuration DataRowToModel(DataRow row)
        {
            Configuration Configuration = new Configuration();

            Configuration.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            Configuration.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            Configuration.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            Configuration.Automation_ID = (int)(MySql_Helper.FromDbValue(row["automation_id"]));
            // These column names are mixed-case while the first few are lowercase. The
            // DataColumnCollection name lookup falls back to a case-insensitive match, so either
            // spelling finds a column that exists once.
            Configuration.Virtual_Instrument_ID = (int)(MySql_Helper.FromDbValue(row["Virtual_Instrument_ID"]));
            Configuration.Virtual_Test_Name = (string)(MySql_Helper.FromDbValue(row["Virtual_Test_Name"]));
            Configuration.Cnx_Vir_Instrument_Port = (int)(MySql_Helper.FromDbValue(row["Cnx_Vir_Instrument_Port"]));
            Configuration.Watch_File_Path = (string)(MySql_Helper.FromDbValue(row["Watch_File_Path"]));
            Configuration.File_ExtendName = (string)(MySql_Helper.FromDbValue(row["File_ExtendName"]));
            Configuration.Order_File_Path = (string)(MySql_Helper.FromDbValue(row["Order_File_Path"]));
            Configuration.Order_File_Prefix = (string)(MySql_Helper.FromDbValue(row["Order_File_Prefix"]));
            Configuration.Order_File_ExtendName = (string)(MySql_Helper.FromDbValue(row["Order_File_ExtendName"]));
            Configuration.Order_Priority = (string)(MySql_Helper.FromDbValue(row["Order_Priority"]));
            Configuration.Order_ActionCode = (string)(MySql_Helper.FromDbValue(row["Order_ActionCode"]));
            // Each flag goes through Convert.ToBoolean, so a numeric column gives false for 0 and
            // true for any other value. A null value gives false.
            Configuration.Up_Cloud = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Up_Cloud"]));
            Configuration.Result_Complete_DateTime = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Result_Complete_DateTime"]));
            Configuration.Result_File_Path = (string)(MySql_Helper.FromDbValue(row["Result_File_Path"]));
            Configuration.Result_File_ExtendName = (string)(MySql_Helper.FromDbValue(row["Result_File_ExtendName"]));
            Configuration.Okfile_ExtendName = (string)(MySql_Helper.FromDbValue(row["Okfile_ExtendName"]));
            Configuration.Result_AutoCopy_ToLis = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Result_AutoCopy_ToLis"]));
            Configuration.LisResult_File_Path = (string)(MySql_Helper.FromDbValue(row["LisResult_File_Path"]));
            Configuration.Query_Instrument_Status = (string)(MySql_Helper.FromDbValue(row["Query_Instrument_Status"]));
            Configuration.Qc_Instrument_List = (string)(MySql_Helper.FromDbValue(row["Qc_Instrument_List"]));
            Configuration.Connect_Cnx = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Connect_Cnx"]));
            // A port stored as an unsigned or 64-bit integer would arrive as a different boxed
            // type, and this direct cast would then throw InvalidCastException.
            Configuration.Cnx_Port = (int)(MySql_Helper.FromDbValue(row["Cnx_Port"]));
            Configuration.Auto_Retrive = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Auto_Retrive"]));
            Configuration.Auto_Retrive_Code = (string)(MySql_Helper.FromDbValue(row["Auto_Retrive_Code"]));
            Configuration.Send_Cancel_Order = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Send_Cancel_Order"]));
            Configuration.Send_Donemessage_Bytrackmessage = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Send_Donemessage_Bytrackmessage"]));
            Configuration.Donemessage_And_Sample = (string)(MySql_Helper.FromDbValue(row["Donemessage_And_Sample"]));
            Configuration.Off_Line_Test = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Off_Line_Test"]));
            Configuration.Off_Line_Test_Str = (string)(MySql_Helper.FromDbValue(row["Off_Line_Test_Str"]));
            Configuration.Query_Offline_Testcode = (string)(MySql_Helper.FromDbValue(row["Query_Offline_Testcode"]));
            Configuration.Circle_Sample = Convert.ToBoolean(MySql_Helper.FromDbValue(row["Circle_Sample"]));
            Configuration.Circle_Trackmessage = (string)(MySql_Helper.FromDbValue(row["Circle_Trackmessage"]));
            // Max_Circle, Font_Size and the four coordinates below are unboxed the same way as the
            // other int columns, so each must come back from the query as a 32-bit integer.
            Configuration.Max_Circle = (int)(MySql_Helper.FromDbValue(row["Max_Circle"]));
            Configuration.Font_Size = (int)(MySql_Helper.FromDbValue(row["Font_Size"]));
            Configuration.Barcode_X = (int)(MySql_Helper.FromDbValue(row["Barcode_X"]));
            Configuration.Barcode_Y = (int)(MySql_Helper.FromDbValue(row["Barcode_Y"]));
            Configuration.Infor_X = (int)(MySql_Helper.FromDbValue(row["Infor_X"]));
            Configuration.Infor_Y = (int)(MySql_Helper.FromDbValue(row["Infor_Y"]));
            Configuration.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            return Configuration;
        }

        public List<Configuration> GetConfigurations(String sql, params MySqlParameter[] parameters)
        {
            List<Configuration> Configurations = new List<Configuration>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Configurations.Add(DataRowToModel(dt.Rows[i]));
                }
                return Configurations;
            }
            return null;
        }

        /// <summary>
        /// Runs caller-supplied SQL text and returns the helper's result. The SQL alone decides
        /// what row change happens.
        /// </summary>
        public int AddConfigration(String sql, params MySqlParameter[] parameters)
        {
            return MySql_Helper.ExecuteNonQuery(System.Data.CommandType.Text, sql, parameters);
        }

        /// <summary>
        /// Identical to AddConfigration apart from its name. The caller's SQL and parameters
        /// determine which rows change.
        /// </summary>
        public int UpdateConfigration(String sql, params MySqlParameter[] parameters)
        {
            return MySql_Helper.ExecuteNonQuery(System.Data.CommandType.Text, sql, parameters);
        }
    }
}
