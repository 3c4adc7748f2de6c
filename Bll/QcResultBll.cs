/*
 * Queries quality-control results from the REST API's result/get endpoint by instrument, sample,
 * test name and completion time. The result comes back as a QcResult list, a single APIResult or
 * an APIResult list, depending on the method. All three send the same four query fields and, when
 * headers are given, forward only the first header dictionary. ConvertLocalResultToAPIResult maps
 * a local result record to the API shape without any call.
 */
using Bll.APIInfoToClient;
using DBHelper;
using Model;
using Model.APIModel;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace Bll
{
    public class QcResultBll
    {
        public List<QcResult> APIGetResultList(string instruentID,string sampleID,string testnameID,string completetime, params Dictionary<string, string>[] dicHeaders)
        {
            // The base URL comes from the ApiBaseUrl setting, with a built-in default when that
            // setting is absent; the endpoint path is appended to it.
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/qc/result/get";
            Dictionary<string, string> dicModel = new Dictionary<string, string>();
            dicModel.Add("instrument_id", instruentID.ToString());
            dicModel.Add("sample_id", sampleID.ToString());
            dicModel.Add("test_name_id", testnameID.ToString());
            // completetime is sent exactly as the caller gives it; no date parsing or reformatting
            // happens here.
            dicModel.Add("completetime", completetime);
            List<QcResult> resultList;
            if (dicHeaders.Length != 0)
            {     
                resultList = new GetModelFromJson<List<QcResult>>().GetJsonData(url, dicModel, dicHeaders[0]).Data;
            }
            else
            {
                resultList = new GetModelFromJson<List<QcResult>>().GetJsonData(url, dicModel).Data;
            }
            // Whatever the JSON wrapper holds in Data is returned as is, so callers see the API's
            // list directly.
            return resultList;
        }
        /// <summary>
        /// 获取单个结果
        /// </summary>
        public APIResult GetAPIResultModel(string instruentID, string sampleID,string testnameID, string completetime, params Dictionary<string, string>[] dicHeaders)
        {
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/qc/result/get";
            Dictionary<string, string> dicModel = new Dictionary<string, string>();
            dicModel.Add("instrument_id", instruentID.ToString());
            dicModel.Add("sample_id", sampleID.ToString());
            dicModel.Add("test_name_id", testnameID.ToString());
            dicModel.Add("completetime", completetime);
            APIResult apiResult;
            if (dicHeaders.Length != 0)
            {
                apiResult = new APIInfoToClient.GetModelFromJson<APIResult>().GetJsonData(url, dicModel, dicHeaders[0]).Data;
            }
            else
            {
                apiResult = new APIInfoToClient.GetModelFromJson<APIResult>().GetJsonData(url, dicModel).Data;
            }
            return apiResult;
        }
        /// <summary>
        /// Same request again, with Data read as a list of APIResult.
        /// </summary>
        public List<APIResult> APIGetResultModelList(string instruentID, string sampleID, string testnameID, string completetime, params Dictionary<string, string>[] dicHeaders)
        {
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/qc/result/get";
            Dictionary<string, string> dicModel = new Dictionary<string, string>();
            dicModel.Add("instrument_id", instruentID.ToString());
            dicModel.Add("sample_id", sampleID.ToString());
            dicModel.Add("test_name_id", testnameID.ToString());
            dicModel.Add("completetime", completetime);
            List<APIResult> apiResult;
            if (dicHeaders.Length != 0)
            {
                apiResult = new APIInfoToClient.GetModelFromJson<List<APIResult>>().GetJsonData(url, dicModel, dicHeaders[0]).Data;
            }
            else
            {
                apiResult = new APIInfoToClient.GetModelFromJson<List<APIResult>>().GetJsonData(url, dicModel).Data;
            }
            return apiResult;
        }

        /// <summary>
        /// Fields copy across by name. The date and time fields, including addTime, which fills
        /// create_time, are turned into strings through their default ToString, so their text
        /// format is not fixed here.
        /// </summary>
        public APIResult ConvertLocalResultToAPIResult(LocalResult result)
        {
            return new APIResult
            {
                sample_no = result.sample_no,
                test_name_code = result.test_name_code,
                result = result.result,
                complete_date_time = result.complete_date_time.ToString(),
                instrument_code = result.instrument_code,
                Run_ID = result.Run_ID,
                range_code = result.range_code,
                X_Count = result.X_Count,
                units = result.units,
                flag = result.flag,
                status = result.status,
                reagent_lot = result.reagent_lot,
                reagent_serial = result.reagent_serial,
                receive_time = result.receive_time.ToString(),
                result_sd = result.result_sd,
                is_reject = result.is_reject,
                comment = result.comment,
                rule_status = result.rule_status,
                reagent_factory_id = result.reagent_factory_id,
                si_result = result.si_result,
                create_time = result.addTime.ToString()
            };
        }
    }
}
