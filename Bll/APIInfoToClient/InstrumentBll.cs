/*
 * Resolves instruments and instrument models for an automation and sends heartbeats.
 * GetInstruments narrows a given instrument list to those named in the sample-arrival records of a
 * sample, matching on the part of each recorded name before the first '^'. APIGetInstruments and
 * APIGetInstrumentModel follow one pattern: build a cache key from the ID and the first header
 * dictionary, return a file-cache hit, otherwise call the web API and store any non-null result
 * for 30 days. SubmitHeartbeat posts a JSON heartbeat with machine and version data on every call
 * and caches nothing.
 */
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using NLog;
using Bll.APIInfoToClient;
using static Common.Utils;

namespace Bll
{
    public class InstrumentBll
    {
        /// <summary>
        /// 由SampleID过滤Dictionarry
        /// </summary>
        /// <param name="SampleID"></param>
        /// <param name="instruments"></param>
        /// <returns></returns>
        public List<Model.APIModel.Instrument> GetInstruments(string SampleID, List<Model.APIModel.Instrument> instruments)
        {
            // A blank sample ID or an empty instrument list gives an empty list, never null,
            // before any lookup runs.
            if (string.IsNullOrWhiteSpace(SampleID))
        {
            return new List<Model.APIModel.Instrument>();
        }

        if (instruments == null || instruments.Count == 0)
        {
            return new List<Model.APIModel.Instrument>();
        }

        // 1. 获取同一批次的所有样本记录
        var model = new RALMETECBll.QcSampleArriveBll().GetSampleArriveModelList(SampleID);

        // A sample with no arrival records also yields an empty list.
        if (model == null || model.Count == 0)
        {
            return new List<Model.APIModel.Instrument>();
        }

        // 性能优化：将 instruments 转为 Dictionary，后续用 O(1) 查询替代 O(n) 遍历
        var instrumentDict = instruments
            .Where(x => !string.IsNullOrWhiteSpace(x.instrument_name))
            .GroupBy(x => x.instrument_name)
            .ToDictionary(g => g.Key, g => g.First()); // 如果有重复名称，取第一个

        // 性能优化：用 HashSet 替代 List.Contains 进行去重检查
        var uniqueInstrumentIds = new HashSet<int>();
        // Instruments with blank names never match, since they were left out of the dictionary,
        // and the result order follows the arrival records rather than the input list.
        var matchedInstruments = new List<Model.APIModel.Instrument>();

        // 2. 遍历样本记录，提取仪器名称的 Key 进行匹配
        foreach (var dr in model)
        {
            // Records with no instrument name are skipped.
            if (string.IsNullOrWhiteSpace(dr.InstrumentName))
            {
                continue;
            }

            // The name is split on '^' and only the first segment is used as the lookup key:
            // "XA^2" gives "XA", while "^2" gives an empty segment and is skipped.
            string[] splitParts = dr.InstrumentName.Split('^');
            if (splitParts.Length == 0 || string.IsNullOrWhiteSpace(splitParts[0]))
            {
                continue;
            }

            // The key is not trimmed, and the dictionary's default comparer is case-sensitive, so
            // " XA" or "xa" does not match "XA".
            string instrumentKey = splitParts[0];

            // O(1) 查询替代 O(n) FirstOrDefault
            if (instrumentDict.TryGetValue(instrumentKey, out var instrument) && !uniqueInstrumentIds.Contains(instrument.id))
            {
                // Tracking ids means an instrument named by several records, such as "XA^1" and
                // "XA^2", appears only once.
                uniqueInstrumentIds.Add(instrument.id);
                matchedInstruments.Add(instrument);
            }
        }

        return matchedInstruments;
        }

        /// <summary>
        /// 获取Instrument接口实体类
        /// </summary>
        /// <param name="automationID"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public List<Model.APIModel.Instrument> APIGetInstruments(int automationID, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存键
            string cacheKey = GenerateCacheKey(automationID, dicHeaders);

            // 先从缓存中读取
            List<Model.APIModel.Instrument> cachedResult = Common.FileCacheHelper.Get<List<Model.APIModel.Instrument>>(cacheKey);
            // Any non-null list counts as a hit, including an empty one.
            if (cachedResult != null)
            {
                return cachedResult;
            }

            var apiAddress = Common.Utils.GetConfig("ApiBaseUrl", "https://smartqc.example/smartqcApi/") + "/bus/instrument/get";
            List<Model.APIModel.Instrument> model = new List<Model.APIModel.Instrument>();

            // 生成Dictionary集合
            Dictionary<string, string> reqParamsDic = new Dictionary<string, string>();
            // The automation ID is sent as its decimal string.
            reqParamsDic.Add("automation_id", automationID.ToString());
            //調用API
            if (dicHeaders.Length > 0)
            {
                // Only dicHeaders[0] is forwarded; later header dictionaries are ignored here and
                // in the key.
                var apiToClient = new GetModelFromJson<List<Model.APIModel.Instrument>>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic, dicHeaders[0]).Data;
            }
            else
            {
                var apiToClient = new GetModelFromJson<List<Model.APIModel.Instrument>>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic).Data;
            }

            // 缓存结果（只有非空结果才缓存）
            if (model != null)
            {
                // An empty list is not null, so it is cached for 30 days like any other result.
                Common.FileCacheHelper.Set<List<Model.APIModel.Instrument>>(cacheKey, model, TimeSpan.FromDays(30));
            }

            return model;
        }

        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="automationID">自动化ID</param>
        /// <param name="dicHeaders">请求头</param>
        /// <returns>缓存键</returns>
        private string GenerateCacheKey(int automationID, Dictionary<string, string>[] dicHeaders)
        {
            // Example: automation 12 with headers {token:"t"} gives
            // "APIGetInstruments_12_token:t".
            var keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetInstruments_");
            keyBuilder.Append(automationID);

            // 如果有请求头，也加入缓存键（确保不同的token/SMART-APPKEY/SMART-SIGN产生不同的缓存）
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

        /// <summary>
        /// 获取InstrumentModel接口实体类
        /// </summary>
        /// <param name="instrumentModelID"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.InstrumentModel APIGetInstrumentModel(string instrumentModelID, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存键
            string cacheKey = GenerateInstrumentModelCacheKey(instrumentModelID, dicHeaders);

            // 先从缓存中读取
            Model.InstrumentModel cachedResult = Common.FileCacheHelper.Get<Model.InstrumentModel>(cacheKey);
            // A non-null cached model is returned without calling the API.
            if (cachedResult != null)
            {
                return cachedResult;
            }

            var apiAddress = Common.Utils.GetConfig("ApiBaseUrl", "https://smartqc.example/smartqcApi/") + "/instrument-model/get";
            // This placeholder is overwritten by the API result, which can be null.
            Model.InstrumentModel instrumentModel = new Model.InstrumentModel();

            // 生成Dictionary集合
            Dictionary<string, string> reqParamsDic = new Dictionary<string, string>();

            // The ID is already a string and is sent unchanged.
            reqParamsDic.Add("instrument_model_id", instrumentModelID);

            //调用API
            if (dicHeaders.Length > 0)
            {
                var apiToClient = new GetModelFromJson<Model.InstrumentModel>();
                instrumentModel = apiToClient.GetJsonData(apiAddress, reqParamsDic, dicHeaders[0]).Data;
            }
            else
            {
                var apiToClient = new GetModelFromJson<Model.InstrumentModel>();
                instrumentModel = apiToClient.GetJsonData(apiAddress, reqParamsDic).Data;
            }

            // 缓存结果（只有非空结果才缓存）
            if (instrumentModel != null)
            {
                Common.FileCacheHelper.Set<Model.InstrumentModel>(cacheKey, instrumentModel, TimeSpan.FromDays(30));
            }

            return instrumentModel;
        }

        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="instrumentModelID">仪器型号ID</param>
        /// <param name="dicHeaders">请求头</param>
        /// <returns>缓存键</returns>
        private string GenerateInstrumentModelCacheKey(string instrumentModelID, Dictionary<string, string>[] dicHeaders)
        {
            // The separate prefix keeps these keys apart from instrument-list keys for the same
            // number, for example "APIGetInstrumentModel_12" versus "APIGetInstruments_12".
            var keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetInstrumentModel_");
            keyBuilder.Append(instrumentModelID ?? "");

            // 如果有请求头，也加入缓存键（确保不同的token/SMART-APPKEY/SMART-SIGN产生不同的缓存）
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

        /// <summary>
        /// 提交心跳信息
        /// </summary>
        /// <param name="automationCode">调度代码</param>
        /// <returns></returns>
        public Model.APIModel.ReturnJson SubmitHeartbeat(string automationCode)
        {
            // The address is relative and is passed to Common.Utils.PostSubmit as is.
            var address = "/api/instrument/@SubmitHeartbeat";
            SubmitHeartbeat model = new SubmitHeartbeat();
            // A null code is sent as an empty string.
            model.automationCode = automationCode ?? "";
            model.appVersion = Common.Utils.GetAssemblyVersion();
            // The heartbeat time is the local machine time at the moment of the call.
            model.heartbeatTime = DateTime.Now;
            model.computerName = Environment.MachineName;
            model.osInfo = Environment.OSVersion.ToString();

            //json化
            string jsonData = new ModelToJson<SubmitHeartbeat>().ModelDataToJson(model);
            // The raw response text is parsed into ReturnJson; nothing is cached, so every call
            // makes a request.
            string result = Common.Utils.PostSubmit(address, jsonData);
            return (Model.APIModel.ReturnJson)new JsonToModel<Model.APIModel.ReturnJson>().GetJsonBaseFromJson(result);
        }
    }
}
