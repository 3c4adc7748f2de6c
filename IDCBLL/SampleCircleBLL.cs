/*
 * Decides whether a sample has been scheduled onto instruments more times than allowed by counting
 * its history events. Two fixed queries run for the same SampleID. sql returns resource 132 events
 * whose Parameters contain AU and |401^1, and sqlExcept returns resource 78 events, whose count is
 * subtracted. GetSampleCircleModels returns the rows of the first query, newest first.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;

namespace RALMETECBll
{
    /// <summary>
    /// SampleCircleBLL 的摘要说明
    /// </summary>
    public class SampleCircleBll
    {
        /// <summary>
        /// The NOT IN subquery checks the same SampleID, so a single resource 94 event whose
        /// Parameters start with 1^1 removes every row and the count drops to zero.
        /// </summary>
        string sql = @"SELECT SH.SampleID, ETD.Parameters as InstrumentName FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo = ET.SampleNo
                        LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
                        LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                        WHERE
                        ETR.LanguageID = 105 and
                        ETD.SHEventResourceID = 132 AND
                        ETD.Parameters like '%AU%' and
                        SH.SampleID = @SampleID and 
                        ETD.Parameters like '%|401^1%' and 
                        SH.SampleID not in (
                        SELECT SH.SampleID FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo = ET.SampleNo
                        LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
                        LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                        WHERE
                        ETR.LanguageID = 105 and
                        ETD.SHEventResourceID = 94
                        and left(ETD.Parameters,3) = '1^1'
                        and SH.SampleID = @SampleID) 
                        order by ET.ProcessDate desc";
        string sqlExcept = @"SELECT SH.SampleID,ETD.Parameters as InstrumentName FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo = ET.SampleNo
                        LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
                        LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                        WHERE
                        ETR.LanguageID = 105 and
                        ETD.SHEventResourceID = 78 
                        and SH.SampleID= @SampleID";

        /// <summary>
        /// Example: 5 rows from sql and 2 from sqlExcept with maxcircle 2 gives 3 &gt; 2, so true;
        /// with maxcircle 3 it is false. A null sql result gives false, and a null sqlExcept result
        /// compares the raw count alone.
        /// </summary>
        public bool IsCircleSample(string sampleid, int maxcircle)
        {
            var list = new List<SampleCircle>();
            var exceptList = new List<SampleCircle>();
            // Both queries go through one DAL instance, and the lists created above are replaced
            // by its results.
            var dal = new SampleCircleDal();
            list = dal.GetSampleCircleModels(sampleid, sql);
            exceptList = dal.GetSampleCircleModels(sampleid, sqlExcept);
            if (list == null)
            {
                return false;
            }
            else
            {
                if (exceptList != null)
                {
                    if (list.Count - exceptList.Count > maxcircle)
                    {
                        return true;
                    }
                }
                else
                {
                    if (exceptList == null && list.Count > maxcircle)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取Sample排机记录
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public List<SampleCircle> GetSampleCircleModels(string sampleid)
        {
            // Uses the same sql as IsCircleSample, so a sample that is excluded there also yields
            // no rows here.
            var list = new List<SampleCircle>();
            var dal = new SampleCircleDal();
            list = dal.GetSampleCircleModels(sampleid, sql);
            return list;
        }
    }
}
