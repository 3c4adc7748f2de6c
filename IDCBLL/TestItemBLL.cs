/*
 * Answers which test codes a sample's history events mention, using one TestItemDal for most
 * queries and a fresh GetTestItemListDal for the generic lookups. Matching uses string.Split: a
 * code counts as present in an event's Parameters when splitting on it leaves more than one
 * non-empty piece. IsIncludeTestOf limits the search to events after the latest resource 184 event
 * when one exists. GetOffLineTest collects which listed codes appear, and GetTestCode reads codes
 * out of the third |-separated field of the first row.
 */
using RALMETECDal;
using MelneRo;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace RALMETECBll
{
    /// <summary>
    /// TestItemBLL 的摘要说明
    /// </summary>
    public class TestItemBll
    {
        readonly TestItemDal dal = new TestItemDal();

        /// <summary>
        /// True if any resource 511 event's Parameters has any code from strTests with text on both
        /// sides. Example: "a|101^b" split on {"101"} gives ["a|","^b"], length 2, so true; a code
        /// at the very start or end leaves one piece and does not count.
        /// </summary>
        public bool IsIncludeTestOf(string[] strTests, string SampleID)
        {
            bool flag = false;

            string sqlFun = @"SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo
            LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
            LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
            WHERE ETR.LanguageID= 105 
			and ETD.SHEventResourceID= 184
			and SH.SampleID=@SampleID
			order by ProcessDate desc";
            List<TestItem> funTestItem = dal.GetTestItemList(sqlFun, new SqlParameter("@SampleID", SampleID)) as List<TestItem>;//掉结果和重新排机时间

            if (funTestItem != null && funTestItem.Count > 0)
            {
                string sqlT = @"SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo
                                LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
                                LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                                WHERE ETR.LanguageID= 105 and ETD.SHEventResourceID= 511 and SH.SampleID=@SampleID and ET.ProcessDate>@Time";
                // funTestItem is ordered newest first, so [0] is the latest resource 184 event,
                // and only 511 events strictly after its ProcessDate are checked.
                List<TestItem> actionTestItem = dal.GetTestItemList(sqlT, new SqlParameter("@SampleID", SampleID), new SqlParameter("@Time", funTestItem[0].ProcessDate)) as List<TestItem>;

                if (actionTestItem != null && actionTestItem.Count > 0)
                {
                    for (int j = 0; j < actionTestItem.Count; j++)
                    {
                        // A null Parameters value throws NullReferenceException here; the loop
                        // keeps going after a match, so flag only ever changes from false to true.
                        string[] strSplitT = actionTestItem[j].Parameters.Split(strTests, StringSplitOptions.RemoveEmptyEntries);
                        if (strSplitT.Length > 1)
                        {
                            flag = true;
                        }
                    }
                }
            }
            else
            {
                // With no resource 184 event, every resource 511 event of the sample is checked.
                string sqlT = @"SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo
                                LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
                                LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                                WHERE ETR.LanguageID= 105 and ETD.SHEventResourceID= 511 and SH.SampleID=@SampleID";

                List<TestItem> actionTestItem = dal.GetTestItemList(sqlT, new SqlParameter("@SampleID", SampleID)) as List<TestItem>;

                if (actionTestItem != null && actionTestItem.Count > 0)
                {
                    for (int j = 0; j < actionTestItem.Count; j++)
                    {
                        string[] strSplitT = actionTestItem[j].Parameters.Split(strTests, StringSplitOptions.RemoveEmptyEntries);
                        if (strSplitT.Length > 1)
                        {
                            flag = true;
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// 获取当前的OffLine项目
        /// </summary>
        /// <param name="liststr">项目号集合</param>
        /// <param name="SampleID">样本号</param>
        /// <returns></returns>
        public List<string> GetOffLineTest(List<string> liststr, string SampleID)
        {
            // Codes appear in the result in order of first match, scanning events in turn and
            // liststr within each event; a code is added only once. A null DAL result gives null,
            // not an empty list.
            string sqlT = @"SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo
            LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID
            LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
            WHERE ETR.LanguageID= 105 and ETD.SHEventResourceID= 511 and SH.SampleID=@SampleID";

            List<TestItem> actionTestItem = dal.GetTestItemList(sqlT, new SqlParameter("@SampleID", SampleID)) as List<TestItem>;
            List<string> zhiItem = new List<string>();

            if (actionTestItem != null)
            {
                for (int j = 0; j < actionTestItem.Count; j++)
                {
                    for (int i = 0; i < liststr.Count; i++)
                    {
                        string[] strSplitT = actionTestItem[j].Parameters.Split(new string[] { liststr[i] }, StringSplitOptions.RemoveEmptyEntries);
                        // & evaluates both sides, so Contains runs for every pair; the Length test
                        // is the same both-sides rule used in IsIncludeTestOf.
                        if (strSplitT.Length > 1 & zhiItem.Contains(liststr[i]) == false)
                        {
                            zhiItem.Add(liststr[i]);
                        }
                    }
                }
                return zhiItem;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取当前样本的所有项目
        /// </summary>
        /// <param name="sql">返回sql语句</param>
        /// <param name="strSampleID">样本号</param>
        /// <param name="strInsName">仪器名称</param>
        /// <returns></returns>
        public List<string> GetTestCode(string sql, string strSampleID, string strInsName)
        {
            // The caller's SQL must use @SampleID and @InsName. Only the first row is read: an
            // empty list throws ArgumentOutOfRangeException at testItems[0], and fewer than three
            // |-fields throws IndexOutOfRangeException.
            SqlParameter[] pm =
                               {
                            new SqlParameter("@SampleID",strSampleID),
                           new SqlParameter("@InsName",strInsName)
                               };
            var testItems = dal.GetTestItemList(sql, pm) as List<TestItem>;//当前仪器的所有项目号的TestNumberLists
            var reportTestItems = new List<string>();
            if (testItems != null)
            {
                char[] splits = { ',', '^' };
                // Example: "x|y|101,102^103,3" gives the field "101,102^103,3", which splits on
                // ',' and '^' into 101, 102, 103, 3.
                string[] values = testItems[0].Parameters.Split('|')[2].Split(splits, StringSplitOptions.RemoveEmptyEntries);//项目切割成数组，去记录中的数量

                // The loop stops one short of the end, so the last value (3 in the example) is
                // dropped, and a single value yields an empty list.
                for (int k = 0; k < values.Length - 1; k++)
                {
                    reportTestItems.Add(values[k]);
                }
                return reportTestItems;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 通过SQL语句获取检查项目
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IEnumerable<TestItem> GetTestList(string sql, params SqlParameter[] parameters)
        {

            // Builds a new GetTestItemListDal instead of using the dal field; a result that is not
            // a List becomes null.
            return new GetTestItemListDal().GetTestItemList(sql, parameters) as List<TestItem>;
        }

        /// <summary>
        /// 获取试验项目AU1000 和const数据信息
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public List<TestItem> GetTestItems(string sampleid)
        {
            // Same query as GetTestItemListBll.GetTestItemModels, oldest event first, but the as
            // cast returns null instead of throwing when the result is not a List.
            string sql = @"SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo
                         LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID 
                         LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID
                         WHERE ETR.LanguageID= 105 and ETD.SHEventResourceID=511 and SH.SampleID=@SampleID ORDER BY ET.ProcessDate";
            SqlParameter para1 = new SqlParameter("@SampleID", sampleid);
            return new GetTestItemListDal().GetTestItemList(sql, para1) as List<TestItem>;
        }
    }
}
