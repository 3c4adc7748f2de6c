/*
 * Fetches one automation type by its ID through the web API and keeps the result in the file cache
 * for 30 days. The cache key joins the ID with the sorted pairs of the first header dictionary, so
 * the same ID under different headers is cached separately. A cached object skips the call
 * entirely. A null API result is returned but not stored, so it is fetched again on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bll.APIInfoToClient;

namespace Bll
{
    /// <summary>
    /// 获取AutomationType模型数据业务类（单例）
    /// </summary>
    public class AutomationTypeBll
    {
        /// <summary>
        /// 获取AutoMationType接口实体类
        /// </summary>
        /// <param name="automationTypeID"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.APIModel.AutoMationType APIGetAutomationType(int automationTypeID, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存键
            string cacheKey = GenerateCacheKey(automationTypeID, dicHeaders);
            
            // 先从缓存中读取
            Model.APIModel.AutoMationType cachedResult = Common.FileCacheHelper.Get<Model.APIModel.AutoMationType>(cacheKey);
            if (cachedResult != null)
            {
                return cachedResult;
            }

            var apiAddress = Common.Utils.GetConfig("ApiBaseUrl", "https://smartqc.example/smartqcApi/") + "/autoType/get";
            // This new instance is replaced by whatever the API call yields, so the method can
            // still return null.
            Model.APIModel.AutoMationType model = new Model.APIModel.AutoMationType();

            // 生成Dictionary集合
            Dictionary<string, string> reqParamsDic = new Dictionary<string, string>();

            // The ID is sent in its decimal string form; for example, 7 becomes "7".
            reqParamsDic.Add("automation_type_id", automationTypeID.ToString());

            //调用API
            if (dicHeaders.Length > 0)
            {
                // With headers, only dicHeaders[0] is forwarded; without them, the two-argument
                // overload is used.
                var apiToClient = new GetModelFromJson<Model.APIModel.AutoMationType>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic, dicHeaders[0]).Data;
            }
            else
            {
                var apiToClient = new GetModelFromJson<Model.APIModel.AutoMationType>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic).Data;
            }

            // 缓存结果（只有非空结果才缓存）
            if (model != null)
            {
                Common.FileCacheHelper.Set<Model.APIModel.AutoMationType>(cacheKey, model, TimeSpan.FromDays(30));
            }

            return model;
        }

        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="automationTypeID">自动化类型ID</param>
        /// <param name="dicHeaders">请求头</param>
        /// <returns>缓存键</returns>
        private string GenerateCacheKey(int automationTypeID, Dictionary<string, string>[] dicHeaders)
        {
            // Example: ID 7 with headers {token:"t"} gives "APIGetAutomationType_7_token:t"; with
            // no headers the key is just "APIGetAutomationType_7".
            var keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetAutomationType_");
            keyBuilder.Append(automationTypeID);
            
            // 如果有请求头，也加入缓存键（确保不同的token/SMART-APPKEY/SMART-SIGN产生不同的缓存）
            if (dicHeaders != null && dicHeaders.Length > 0 && dicHeaders[0] != null)
            {
                // Sorting by key makes the result independent of insertion order, and a null
                // header value is written as an empty string.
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
    }
}
