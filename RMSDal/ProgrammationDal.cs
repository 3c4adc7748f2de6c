/*
 * Turns rows from a caller-supplied SQL query into ProgrammationModel objects: GetProgrammations
 * runs the query through RmsSqlHelper and passes each row to RowToModel.
 */
using System;
using System.Collections.Generic;
using RMSModel;

namespace RMSDal
{
    public class ProgrammationDal
    {
        /// <summary>
        /// The result set must contain the ProgID, Tubid, AnalyseurID, ProgDateTime and sampleid
        /// columns, or the DataRow indexer throws; each value goes through FromDbValue before being
        /// cast.
        /// </summary>
        private ProgrammationModel RowToModel(System.Data.DataRow row)
        {
            return new ProgrammationModel
            {
                ProgID = (int)Common.RmsSqlHelper.FromDbValue(row["ProgID"]),
                Tubid = (int)Common.RmsSqlHelper.FromDbValue(row["Tubid"]),
                AnalyseurID = (int)Common.RmsSqlHelper.FromDbValue(row["AnalyseurID"]),
                ProgDateTime = (DateTime)Common.RmsSqlHelper.FromDbValue(row["ProgDateTime"]),
                sampleid = (string)Common.RmsSqlHelper.FromDbValue(row["sampleid"])
            };
        }

        public IEnumerable<ProgrammationModel> GetProgrammations(string sql, params System.Data.SqlClient.SqlParameter[] parameters)
        {
            var programmations = new List<ProgrammationModel>();
            var dt = Common.RmsSqlHelper.ExcuteDataTable(sql, parameters);
            if (dt.Rows.Count > 0)
            {
                foreach (System.Data.DataRow item in dt.Rows)
                {
                    programmations.Add(RowToModel(item));
                }
            }
            else
            {
                // An empty result gives null rather than an empty list, so callers must check for
                // null before enumerating.
                programmations = null;
            }
            return programmations;
        }
    }
}
