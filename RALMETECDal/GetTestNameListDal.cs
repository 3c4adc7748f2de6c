/*
 * Turns the Acronym column of a caller-supplied query into TestDoneBody objects, each with
 * ResultStatus starting at 0.
 */
using Common;
using MelneRo;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RALMETECDal
{
    public class GetTestNameListDal
    {
        private TestDoneBody RowToModel(DataRow row)
        {
            return new TestDoneBody
            {
                ChemID = (string)RalmetecSqlHelper.FromDbValue(row["Acronym"]),
                ResultStatus = 0
            };
        }
        /// <summary>
        /// An empty result returns an empty list rather than null, so callers can iterate the
        /// result directly without a null check.
        /// </summary>
        public IEnumerable<TestDoneBody> GetTestDoneBodyList(string sql,params SqlParameter[] parameters)
        {
            List<TestDoneBody> list = new List<TestDoneBody>();

            DataTable dt = RalmetecSqlHelper.ExcuteDataTable(sql, parameters);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(RowToModel(row));
                }
            }

            return list;
        }
    }
}
