/*
 * Forwards an array of SampleIDs to SelectAlertSample.SelectSample and returns the matching
 * LbSample rows.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;

namespace RALMETECBll
{
    /// <summary>
    /// SelectAlertSample 的摘要说明
    /// </summary>
    public class SelectAlertSampleBll
    {
        public List<LbSampleModel> SelectAlertSample(string[] sampleIDs)
        {
            return new SelectAlertSample().SelectSample(sampleIDs);
        }

    }
}
