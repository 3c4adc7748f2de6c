/*
 * Converts the rows of a caller-supplied query, run through MySql_Helper.GetDataTable, into
 * InstrumentModel objects. DataRowToModel copies six columns by name for each row that
 * GetInstrumentModels iterates.
 */
using Common;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Dal
{
    public class InstrumentModelDal
    {
        /// <summary>
        /// All six columns must be in the result set, or the DataRow indexer throws
        /// ArgumentException. Integer and date columns are unboxed, so their values must already be
        /// an int and a DateTime.
        /// </summary>
        private InstrumentModel DataRowToModel(DataRow row)
        {
            InstrumentModel instrumentModel = new InstrumentModel();

            instrumentModel.ID = (int)(MySql_Helper.FromDbValue(row["id"]));
            instrumentModel.Create_Time = (DateTime)(MySql_Helper.FromDbValue(row["create_time"]));
            instrumentModel.Update_Time = (DateTime)(MySql_Helper.FromDbValue(row["update_time"]));
            instrumentModel.Instrument_Model_Name = (String)(MySql_Helper.FromDbValue(row["instrument_model_name"]));
            instrumentModel.Instrument_Type_ID = (int)(MySql_Helper.FromDbValue(row["instrument_type_id"]));
            // A non-zero numeric enable value becomes true; 0 or null becomes false.
            instrumentModel.Enable = Convert.ToBoolean(MySql_Helper.FromDbValue(row["enable"]));
            return instrumentModel;
        }

        public List<InstrumentModel> GetInstrumentModels(String sql, params MySqlParameter[] parameters)
        {
            List<InstrumentModel> instrumentModels = new List<InstrumentModel>();
            DataTable dt = MySql_Helper.GetDataTable(CommandType.Text, sql, parameters);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    instrumentModels.Add(DataRowToModel(dt.Rows[i]));
                }
                return instrumentModels;
            }
            // A query with no rows produces null, so callers must null-check the result.
            return null;
        }
    }
}
