/*
 * Fetches QC sample arrival rows for one SampleID through a new QcSampleArriveDal on each call,
 * returning either the first match or the whole list.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;
using System.Linq;

namespace RALMETECBll
{
    /// <summary>
    /// QCSampleArriveBLL 的摘要说明
    /// </summary>
    public class QcSampleArriveBll
    {
        /// <summary>
        /// 根据SampleID获取质控样本到达模型
        /// </summary>
        /// <param name="sampleid">样本ID</param>
        /// <returns>QC样本到达模型，如果未找到则返回null</returns>
        public QcSampleArrive GetQcSampleArrive(string sampleid)
        {
            // A blank ID returns null without a database call, the same result as finding no rows.
            if (string.IsNullOrWhiteSpace(sampleid))
            {
                return null;
            }

            var qcSampleArrives = new QcSampleArriveDal().GetQcSampleArrives(sampleid);
            
            // 如果查询结果为空，返回null
            if (qcSampleArrives == null || qcSampleArrives.Count == 0)
            {
                return null;
            }

            // 返回第一个结果
            return qcSampleArrives.FirstOrDefault();
        }

        public List<QcSampleArrive> GetSampleArriveModelList(string sampleid) 
        {
            if (string.IsNullOrWhiteSpace(sampleid))
            {
                return new List<QcSampleArrive>();
            }

            // The DAL result is returned unchanged and may be null; only a blank ID is turned into
            // an empty list.
            return new QcSampleArriveDal().GetQcSampleArrives(sampleid);
        }
    }
}
