/*
 * Fetches one quality-control level test item by id from the REST API and keeps the results in
 * FileCacheHelper for 30 days under the QcLevelTestItemCache.json file name. The static
 * constructor loads that file once, before the class is first used. Each lookup reads the cache
 * first, only a miss calls the API, and only a non-null result is written back.
 */
using Bll.APIInfoToClient;
using Common;
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bll
{
    public class QcLevelTestItemBll
    {
        private static readonly string CacheFileName;
        private static readonly TimeSpan CacheExpiration;

        static QcLevelTestItemBll()
        {
            CacheFileName = "QcLevelTestItemCache.json";
            CacheExpiration = TimeSpan.FromDays(30);
            FileCacheHelper.LoadFromFile(CacheFileName);
        }

        /// <summary>
        /// Only the first header dictionary is forwarded to the API and used in the key. An empty
        /// API list yields null, which is not cached, so later calls for that id hit the API again.
        /// </summary>
        public QCLevelTestItem APIGetQCLevelTestItem(int qcLevelTestItemID, params Dictionary<string, string>[] dicHeaders)
        {
            // 生成缓存key
            string cacheKey = GenerateCacheKey(qcLevelTestItemID, dicHeaders);
            
            // 先尝试从缓存获取
            var cachedItem = FileCacheHelper.Get<QCLevelTestItem>(cacheKey);
            if (cachedItem != null)
            {
                return cachedItem;
            }

            // 缓存未命中，调用API
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/qc/levelTestItem/get";
            List<QCLevelTestItem> qC_Level_Test_Items = new List<QCLevelTestItem>();
            Dictionary<string, string> dicModel = new Dictionary<string, string>();
            dicModel.Add("qc_level_test_item_id", qcLevelTestItemID.ToString());

            if (dicHeaders.Length != 0)
            {
                qC_Level_Test_Items = new GetModelFromJson<List<QCLevelTestItem>>().GetJsonData(url, dicModel, dicHeaders[0]).Data;
            }
            else
            {
                qC_Level_Test_Items = new GetModelFromJson<List<QCLevelTestItem>>().GetJsonData(url, dicModel).Data;
            }

            var result = qC_Level_Test_Items.Count > 0 ? qC_Level_Test_Items[0] : null;
            
            // 将结果存入缓存
            if (result != null)
            {
                FileCacheHelper.Set(cacheKey, result, CacheExpiration, CacheFileName);
            }

            return result;
        }

        /// <summary>
        /// Headers are sorted by key so their insertion order doesn't matter. For example, id 42
        /// with {b=2, a=1} gives QCLevelTestItem_42_Headers_a=1;b=2;, and with no headers the key
        /// is just QCLevelTestItem_42.
        /// </summary>
        private string GenerateCacheKey(int qcLevelTestItemID, Dictionary<string, string>[] dicHeaders)
        {
            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder.Append("QCLevelTestItem_");
            keyBuilder.Append(qcLevelTestItemID);

            if (dicHeaders != null && dicHeaders.Length > 0 && dicHeaders[0] != null)
            {
                keyBuilder.Append("_Headers_");
                var sortedHeaders = dicHeaders[0].OrderBy(x => x.Key);
                foreach (var header in sortedHeaders)
                {
                    keyBuilder.Append(header.Key);
                    keyBuilder.Append("=");
                    keyBuilder.Append(header.Value);
                    keyBuilder.Append(";");
                }
            }

            return keyBuilder.ToString();
        }

    }
}
