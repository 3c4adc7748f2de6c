/*
 * Splits a string of sample IDs and messages into qcSampleAndMessage objects, each with TrackTimes
 * starting at 0. No database access takes place.
 */
using System;
using System.Collections.Generic;
using Common;
using MelneRo;
using System.Data.SqlClient;

namespace RALMETECDal
{
    public class QcSampleAndMessageDal
    {
        /// <summary>
        /// 处理字符串，转换为实体对象
        /// 0300000349,22掉瓶;0300098322,293发射器故障 
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public List<qcSampleAndMessage> GetDoneMessageAndSamples(string str)
        {
            List<qcSampleAndMessage> qcSampleAndMessages = new List<qcSampleAndMessage>();
                                                            
            string[] str_Message_Samples = str.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var str_message_sample in str_Message_Samples)
            {
                // Each record needs at least two comma-separated fields, or message_Sample[1]
                // throws IndexOutOfRangeException. Fields after the second are dropped, so a
                // message containing a comma is cut off. For 0300000349,22掉瓶 the SampleID is
                // 0300000349 and the Message is 22掉瓶.
                string[] message_Sample = str_message_sample.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                //qcSampleAndMessage实体
                var qcSample = new qcSampleAndMessage()
                {
                    SampleID = message_Sample[0],
                    Message = message_Sample[1],
                    TrackTimes = 0,
                };

                qcSampleAndMessages.Add(qcSample);
            }
            return qcSampleAndMessages;
        }
    }
}
