/*
 * Runs caller-supplied SQL through a shared SampleLocatorDal; any time window comes only from that
 * SQL.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RALMETECBll
{
    /// <summary>
    /// SampleLocatorBLL 的摘要说明
    /// </summary>
    public class SampleLocatorBll
    {
        readonly SampleLocatorDal dal = new SampleLocatorDal();
        public List<SampleLocatorModel> GetSampleLocatorsForHalfHour(string sql)
        {
            // Returns null if the result is not a List<SampleLocatorModel>.
            return  dal.GetSampleLocators(sql) as List<SampleLocatorModel>;           
        } 

    }
}
