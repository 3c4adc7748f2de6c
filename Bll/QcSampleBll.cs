/*
 * Returns the quality-control samples for an instrument, from FileCacheHelper when a 30-day entry
 * exists and otherwise from the API's sample/get endpoint. UpdateQCSampleRunCount posts a new run
 * count and then drops that instrument's cached list, so the next APIGetQCSamples call fetches it
 * again. The removal matches only when the instrument code and headers produce the same key as the
 * original lookup.
 */
using Bll.APIInfoToClient;
using Common;
using DBHelper;
using Model;
using Model.APIModel;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bll
{
    public class QcSampleBll
    {
        /// <summary>
        /// A null Data from the API leaves an empty list. Empty lists are not cached, so an
        /// instrument with no samples is requested again on every call.
        /// </summary>
        public List<QCSample> APIGetQCSamples(string instrumentsID,params Dictionary<string,string>[] dicHeaders)
        {
            // 生成缓存key
            string cacheKey = GenerateCacheKey(instrumentsID, dicHeaders);
            
            // 先尝试从缓存获取
            var cachedItem = FileCacheHelper.Get<List<QCSample>>(cacheKey);
            if (cachedItem != null)
            {
                return cachedItem;
            }

            // 缓存未命中，调用API
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/qc/sample/get";
            List<QCSample> qcSamples = new List<QCSample>();
            Dictionary<string, string> dicModel = new Dictionary<string, string>();
            dicModel.Add("instrument_id", instrumentsID);
            List<QCSample> myList = new List<QCSample>();
            if (dicHeaders.Length != 0)
            {
                myList = new GetModelFromJson<List<QCSample>>().GetJsonData(url, dicModel,dicHeaders[0]).Data;
                if (myList != null)
                {
                    qcSamples.AddRange(myList);
                }
            }
            else
            {
                myList = new GetModelFromJson<List<QCSample>>().GetJsonData(url, dicModel).Data;
                if (myList != null)
                {
                    qcSamples.AddRange(myList);
                }
            }

            // 将结果存入缓存
            if (qcSamples != null && qcSamples.Count > 0)
            {
                FileCacheHelper.Set(cacheKey, qcSamples, TimeSpan.FromDays(30));
            }

            return qcSamples;
        }

        /// <summary>
        /// For example, instrument 7 with headers {b=2, a=1} gives APIGetQCSamples_7_a:1_b:2. A
        /// null id or header value becomes empty text.
        /// </summary>
        private string GenerateCacheKey(string instrumentsID, Dictionary<string, string>[] dicHeaders)
        {
            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetQCSamples_");
            keyBuilder.Append(instrumentsID ?? "");
            
            if (dicHeaders != null && dicHeaders.Length > 0 && dicHeaders[0] != null)
            {
                foreach (var header in dicHeaders[0].OrderBy(x => x.Key))
                {
                    keyBuilder.Append("_");
                    keyBuilder.Append(header.Key);
                    keyBuilder.Append(":");
                    keyBuilder.Append(header.Value ?? "");
                }
            }

            return keyBuilder.ToString();
        }
        public string UpdateQCSampleRunCount(QCSample qcSample, params Dictionary<string,string>[] dicHeaders)
        {
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/qc/sample/updateRunCount";
            QCSampleUpdateModel qc = new QCSampleUpdateModel();
            // The sample and instrument codes are strings on QCSample but integers in the update,
            // so non-numeric codes throw FormatException before anything is posted.
            qc.qc_sample_code = int.Parse(qcSample.qc_sample_code);
            qc.instrument_id = int.Parse(qcSample.instrument_code);
            qc.run_count = qcSample.run_count;
            qc.retrive_status = qcSample.retrive_status;
            string json = new ModelToJson<QCSampleUpdateModel>().ModelDataToJson(qc);
            string response;
            if(dicHeaders.Length != 0)
            {
                // Unlike the GET helpers, PostSubmit receives the whole header array.
                response = Common.Utils.PostSubmit(url, json, dicHeaders);
            }
            else
            {
                response = Common.Utils.PostSubmit(url, json);
            }
            // 运行次数已更新，该仪器缓存的质控品列表失效
            FileCacheHelper.Remove(GenerateCacheKey(qcSample.instrument_code, dicHeaders));
            return response;
        }
    }
}
