/*
 * Runs caller-supplied SQL through GetTestNameListDal and returns the rows as TestDoneBody items.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RALMETECBll
{
    /// <summary>
    /// GetTestDoneBodyBLL 的摘要说明
    /// </summary>
    public class GetTestDoneBodyBll
    {
        public List<TestDoneBody> GetTestDoneBodyList(string sql, params SqlParameter[] para)
        {
            // Yields null when the DAL result is not a List<TestDoneBody>.
            return new GetTestNameListDal().GetTestDoneBodyList(sql, para) as List<TestDoneBody>;
        }
    }
}
