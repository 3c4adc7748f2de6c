/*
 * Fetches instrument status rows through a new GetInstrumentStatusDal, binding the given unit to
 * @Unit in the caller's SQL.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RALMETECBll
{
    /// <summary>
    /// GetInstrumentStatusBLL 的摘要说明
    /// </summary>
    public class GetInstrumentStatusBll
    {
        public List<InstrumentStatus> GetInstrumentStatusList(string sql, int unit)
        {
            // The SQL must use @Unit; a result that is not a List becomes null.
            return new GetInstrumentStatusDal().GetInstrumentStatus(sql, new SqlParameter("@Unit", unit)) as List<InstrumentStatus>;

        }
    }
}
