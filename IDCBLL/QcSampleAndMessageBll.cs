/*
 * Passes the caller's string to a shared QcSampleAndMessageDal and returns its list of QC samples
 * with their messages.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;

namespace RALMETECBll
{
    /// <summary>
    /// QcSampleAndMessageBLL 的摘要说明
    /// </summary>
    public class QcSampleAndMessageBll
    {
        private readonly QcSampleAndMessageDal dal = new QcSampleAndMessageDal();

        public List<qcSampleAndMessage> GetDoneMessageAndSamples(string str)
        {
            return dal.GetDoneMessageAndSamples(str);
        }

    }
}
