/*
 * Retrieves one customer by customer code from the web API and caches it in files for 30 days. The
 * cache key is the code plus the first header dictionary's pairs in key order, so a lookup made
 * under one set of headers is not served to another. A cache hit returns immediately, and a null
 * API result is returned without being cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bll.APIInfoToClient;

namespace Bll
{
    /// <summary>
    /// Holds no state; each call creates its own request dictionary and client.
    /// </summary>
    public class Customer
    {
        /// <summary>
        /// 获取Customer接口实体类
        /// </summary>
        /// <param name="customerCode"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.APIModel.Customer APIGetCustomer(string customerCode, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存键
            string cacheKey = GenerateCacheKey(customerCode, dicHeaders);
            
            // 先从缓存中读取
            Model.APIModel.Customer cachedResult = Common.FileCacheHelper.Get<Model.APIModel.Customer>(cacheKey);
            if (cachedResult != null)
            {
                return cachedResult;
            }

            var apiAddress = Common.Utils.GetConfig("ApiBaseUrl", "https://smartqc.example/smartqcApi/") + "/customer/get";
            // This instance is discarded once the API call assigns its result.
            Model.APIModel.Customer model = new Model.APIModel.Customer();

            // 生成Dictionary集合
            Dictionary<string, string> reqParamsDic = new Dictionary<string, string>();

            // Only the customer code is sent as a request parameter.
            reqParamsDic.Add("customer_code", customerCode);

            //调用API
            if (dicHeaders.Length > 0)
            {
                // Header dictionaries beyond the first are ignored.
                var apiToClient = new GetModelFromJson<Model.APIModel.Customer>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic, dicHeaders[0]).Data;
            }
            else
            {
                var apiToClient = new GetModelFromJson<Model.APIModel.Customer>();
                model = apiToClient.GetJsonData(apiAddress, reqParamsDic).Data;
            }

            // 缓存结果（只有非空结果才缓存）
            if (model != null)
            {
                Common.FileCacheHelper.Set<Model.APIModel.Customer>(cacheKey, model, TimeSpan.FromDays(30));
            }

            return model;
        }

        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="customerCode">客户编码</param>
        /// <param name="dicHeaders">请求头</param>
        /// <returns>缓存键</returns>
        private string GenerateCacheKey(string customerCode, Dictionary<string, string>[] dicHeaders)
        {
            // Example: code "C9" with no headers gives "APIGetCustomer_C9"; a null code gives
            // "APIGetCustomer_".
            var keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetCustomer_");
            keyBuilder.Append(customerCode ?? "");
            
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
