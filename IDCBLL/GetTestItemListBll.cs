/*
 * Reads test item rows through GetTestItemListDal, either with caller-supplied SQL or with a fixed
 * history query for one SampleID ordered oldest event first.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace IDCBLL
{
    /// <summary>
    /// GetTestItemListLL 的摘要说明
    /// </summary>
    public class GetTestItemListBll
    {
        public IEnumerable<TestItem> GetTestList(string sql, params SqlParameter[] parameters)
        {

            return new GetTestItemListDal().GetTestItemList(sql, parameters) as List<TestItem>;
        }

        public IEnumerable<TestItem> GetTestItemModels(string sampleid)
        {
            // Joins a sample's history events to their details and keeps only rows with resource
            // ID 511 and language ID 105, so each row carries one event's Parameters text.
            string sql = @"SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo
                         LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID 
                         LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                         WHERE ETR.LanguageID= 105 and ETD.SHEventResourceID=511 and SH.SampleID=@SampleID ORDER BY ET.ProcessDate";
            List<TestItem> result = new List<TestItem>();
            SqlParameter para1 = new SqlParameter("@SampleID", sampleid);
            // The direct cast throws InvalidCastException if the DAL returns something other than
            // a List; a null result passes through, and the empty list created above is discarded.
            result = (List<TestItem>)new GetTestItemListDal().GetTestItemList(sql, para1);
            return result;
        }
    }
}
