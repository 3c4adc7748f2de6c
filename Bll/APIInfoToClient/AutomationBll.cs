/*
 * Looks up one automation record for a customer, reading a file cache first and calling the web
 * API only on a miss. The cache key is built from the customer ID, the automation code and the
 * first header dictionary, so callers with different headers never share an entry. The API returns
 * every automation of the customer. The code keeps the one whose automation_no equals the given
 * code and caches it for 30 days. When nothing matches, nothing is cached, so the next call asks
 * the API again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Bll.APIInfoToClient;


namespace Bll
{
    /// <summary>
    /// 获取Automation模型数据业务类，目前只有单例
    /// </summary>
    public class AutomationBll
    {
        /// <summary>
        /// 获取Automation接口实体类
        /// </summary>
        /// <param name="customerID"></param>
        /// <param name="automationCode"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.APIModel.Automation APIGetAutomation(int customerID, string automationCode, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存键
            string cacheKey = GenerateCacheKey(customerID, automationCode, dicHeaders);
            
            // 先从缓存中读取
            Model.APIModel.Automation cachedResult = Common.FileCacheHelper.Get<Model.APIModel.Automation>(cacheKey);
            // Any non-null cached object is returned as is, and no API call is made.
            if (cachedResult != null)
            {
                return cachedResult;
            }

            var apiAddress = Common.Utils.GetConfig("ApiBaseUrl", "https://smartqc.example/smartqcApi/") + "/busAutomation/get";
            Model.APIModel.Automation model = null;

            // 生成Dictionary集合
            Dictionary<string, string> reqParamsDic = new Dictionary<string, string>();

            // Only the customer ID is sent; the automation code never reaches the API and is
            // matched locally below.
            reqParamsDic.Add("customer_id", customerID.ToString());

            List<Model.APIModel.Automation> getAutomationResult;
            // Only the first header dictionary is passed on; any further ones in the params array
            // are ignored, both here and in the cache key.
            if (dicHeaders.Length>0)
            {
                var apiToClient = new GetModelFromJson<List<Model.APIModel.Automation>>();
                getAutomationResult = apiToClient.GetJsonData(apiAddress, reqParamsDic, dicHeaders[0]).Data;
            }
            else
            {
                var apiToClient = new GetModelFromJson<List<Model.APIModel.Automation>>();
                getAutomationResult = apiToClient.GetJsonData(apiAddress, reqParamsDic).Data;
            }

            if (getAutomationResult.Count > 0)
            {
                // The match is an exact string comparison, so a code that differs only in case or
                // spacing finds nothing and model stays null.
                getAutomationResult = getAutomationResult.Where(x => x.automation_no == automationCode).ToList();
                model = getAutomationResult.FirstOrDefault();
            }

            // 缓存结果（只有非空结果才缓存）
            if (model != null)
            {
                Common.FileCacheHelper.Set<Model.APIModel.Automation>(cacheKey, model, TimeSpan.FromDays(30));
            }

            return model;
        }

        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="customerID">客户ID</param>
        /// <param name="automationCode">自动化编码</param>
        /// <param name="dicHeaders">请求头</param>
        /// <returns>缓存键</returns>
        private string GenerateCacheKey(int customerID, string automationCode, Dictionary<string, string>[] dicHeaders)
        {
            // Example: customer 5, code "A1" and headers {token:"x", appkey:"k"} give
            // "APIGetAutomation_5_A1_appkey:k_token:x"; a null code adds nothing after
            // "APIGetAutomation_5_".
            var keyBuilder = new StringBuilder();
            keyBuilder.Append("APIGetAutomation_");
            keyBuilder.Append(customerID);
            keyBuilder.Append("_");
            keyBuilder.Append(automationCode ?? "");
            
            // 如果有请求头，也加入缓存键（确保不同的token/SMART-APPKEY/SMART-SIGN产生不同的缓存）
            if (dicHeaders != null && dicHeaders.Length > 0 && dicHeaders[0] != null)
            {
                // Headers are sorted by key, so the same set added in any order yields the same
                // key.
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
