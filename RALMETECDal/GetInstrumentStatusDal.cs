/*
 * Loads instrument status rows. GetInstrumentStatus runs caller-built SQL through
 * RalmetecSqlHelper.ExcuteDataTable and maps each row to an InstrumentStatus with RowToModel. It
 * returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using Common;
using MelneRo;
using System.Data.SqlClient;
using System.Data;

namespace RALMETECDal
{
    public class GetInstrumentStatusDal
    {
        /// <summary>
        /// 将row转换为实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private InstrumentStatus RowToModel(DataRow row)
        {
            return new InstrumentStatus
            {
                Unit =(int) row["Unit"],
                TimeStatusReached=(DateTime) row["TimeStatusReached"],
                Auto =(int) row["Auto"],
                CannotRunTestsDisable = (int)row["CannotRunTestsDisable"],
                Disable = (int)row["Disable"],
                DxCRunModeDisable = (int)row["DxCRunModeDisable"],
                Lane = (int)row["Lane"],
                LaneThru = (int)row["LaneThru"],
                LossOfCommsDisable = (int)row["LossOfCommsDisable"],
                PausesLoadingDisable = (int)row["PausesLoadingDisable"]
            };
        }


        /// <summary>
        /// 获取InstrumentStatus仪器列表
        /// </summary>
        /// <param name="sql">拼接的SQL语句</param>
        /// <param name="parameters">sql参数</param>
        /// <returns></returns>
        public IEnumerable<InstrumentStatus> GetInstrumentStatus(string sql,params SqlParameter[] parameters)
        {
            List<InstrumentStatus> list = new List<InstrumentStatus>();

            DataTable dt = RalmetecSqlHelper.ExcuteDataTable(sql,parameters);

            // No rows gives null, not an empty list, so callers must handle that case.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(RowToModel(row));
                }
            }
            else
            {
                list = null;
            }

            return list;
        }
    }
}
