/*
 * Finds the events recorded for one QC sample after its latest event of another resource type.
 * GetQcSampleArrives runs a fixed parameterised query through RalmetecSqlHelper and maps each row
 * to a QcSampleArrive with DataToModel.
 */
using Common;
using MelneRo;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RALMETECDal
{
    public class QcSampleArriveDal
    {
        private QcSampleArrive DataToModel(DataRow row)
        {
            return new QcSampleArrive
            {
                SampleID= (string)RalmetecSqlHelper.FromDbValue(row["SampleID"]),
                InstrumentName=(string) RalmetecSqlHelper.FromDbValue(row["InstrumentName"]),
            };
        }
        /// <summary>
        /// 查询Samplehistory表中的质控记录，条件为仪器感应后的
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public List<QcSampleArrive> GetQcSampleArrives(string sampleid)
        {
            List<QcSampleArrive> list = new List<QcSampleArrive>();
          // The subquery takes the newest ProcessDate among the sample's events with resource ID
          // 511. The outer query keeps only resource 132 events later than that date, newest
          // first, and returns ETD.Parameters as InstrumentName. If the sample has no 511 event,
          // the subquery is NULL, the comparison is never true and no rows come back. Because the
          // WHERE clause filters on ETD and ETR columns, rows left unmatched by the LEFT JOINs are
          // excluded.
          string sql= "SELECT SH.SampleID,ETD.Parameters as InstrumentName FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo\r\n                 LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID\r\n" +
                        "                 LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID\r\n                 WHERE ETR.LanguageID = 105 and ETD.SHEventResourceID = 132 AND SH.SampleID = @SampleID AND ETD.Parameters like '%AU%401^1|' \r\n" +
                        "                 and ET.ProcessDate>(SELECT  Max(ET.ProcessDate) FROM SampleHistory SH  LEFT JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo\r\n                 LEFT JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID = ETD.HistoryEventID \r\n" +
                        "                 LEFT JOIN SampleHistoryEventResource ETR ON ETD.SHEventResourceID = ETR.SHEventResourceID\r\n                 WHERE ETR.LanguageID= 105 \r\n\t\t\t\t and ETD.SHEventResourceID= 511 \r\n\t\t\t\t AND SH.SampleID=@SampleID )\r\n" +
                        "                 ORDER BY ET.ProcessDate desc";
            SqlParameter parameter = new SqlParameter("@SampleID", sampleid);
             var dt= RalmetecSqlHelper.ExcuteDataTable(sql,parameter);
            // No rows gives an empty list here, not null.
            if (dt.Rows.Count>0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    list.Add(DataToModel(dt.Rows[i]));
                }
                return list;
            }
            else
            {
                return new List<QcSampleArrive>();
            }
        }
    }
}
