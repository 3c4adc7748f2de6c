/*
 * Reads the configuration for an automation code from the web API, with a file cache in front of
 * the call. The first header dictionary, sorted by key, is folded into the cache key next to the
 * code. A non-null result is stored for 30 days. Cache hits never reach the API, and null results
 * are not stored, so they are requested again each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bll.APIInfoToClient;

namespace Bll
{
    /// <summary>
    /// Has no fields; each call builds its own request dictionary and client, so instances carry no
    /// state between calls.
    /// </summary>
    public class ConfigurationBll
    {
        /// <summary>
        /// 获取Configuration接口实体类
        /// </summary>
        /// <param name="automation_code"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.Configuration APIGetConfiguration(string automation_code, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存键
            string cacheKey = GenerateCacheKey(automation_code, dicHeaders);
            
            // 先从缓存中读取
            Model.Configuration cachedResult = Common.FileCacheHelper.Get<Model.Configuration>(cacheKey);
            if (cachedResult != null)
            {
                return cachedResult;
            }

            var apiAddress = Common.Utils.GetConfig("ApiBaseUrl", "https://smartqc.example/smartqcApi/") + "/automationConfiguration/get";
            // This placeholder is overwritten by the API result, which may be null.
            Model.Configuration model = new Model.Configuration();

            // 生成Dictionary集合
            Dictionary<string, string> reqParamsDic = new Dictionary<string, string>();

            // The code is sent unchanged, while the cache key below writes a null code as an empty
            // string.
            reqParamsDic.Add("automation_code", automation_code);

            //调用API
            if (dicHeaders.Length > 0)
            {
                // Only the first header dictionary is forwarded to the request.
                var apiToClient = new GetModelFromJson<Model.Configuration>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic, dicHeaders[0]).Data;
            }
            else
            {
                var apiToClient = new GetModelFromJson<Model.Configuration>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic).Data;
            }

            // 缓存结果（只有非空结果才缓存）
            if (model != null)
            {
                Common.FileCacheHelper.Set<Model.Configuration>(cacheKey, model, TimeSpan.FromDays(30));
            }

            return model;
        }

        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="automation_code">自动化编码</param>
        /// <param name="dicHeaders">请求头</param>
        /// <returns>缓存键</returns>
        private string GenerateCacheKey(string automation_code, Dictionary<string, string>[] dicHeaders)
        {
            // Example: code "C01" with headers {token:"t", sign:"s"} gives
            // "APIGetConfiguration_C01_sign:s_token:t", because the pairs are sorted by key.
            var keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetConfiguration_");
            keyBuilder.Append(automation_code ?? "");
            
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
    }
}
