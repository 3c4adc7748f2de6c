/*
 * Deletes the SampleMatchFix entry for a SampleID through a new SampleMatchFixDal and returns its
 * result.
 */
using RALMETECDal;

namespace RALMETECBll
{
    /// <summary>
    /// SampleMatchFix 的摘要说明
    /// </summary>
    public class SampleMatchFix
    {
        public int DeleteSampleMatchFix(string SampleID)
        {
            return new SampleMatchFixDal().DeleteSampleMatchFix(SampleID);
        }
    }
}
