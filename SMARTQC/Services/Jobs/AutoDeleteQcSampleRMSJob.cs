/*
 * Quartz job that deletes QC tube data from RMS. It logs the automation code, customer ID and
 * version from the job data, but only the version affects what is deleted. Each distinct QC
 * barcode held in AppData is deleted with the V8 or V12 statement, one at a time.
 */
using NLog;
using Quartz;
using RMSBll;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services.Jobs
{
    /// <summary>
    /// 定时删除RMS(Remisol)中质控试管的数据，Version(RmsV)选择V8或V12的删除语句
    /// </summary>
    public class AutoDeleteQcSampleRMSJob : IJob
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public Task Execute(IJobExecutionContext context)
        {
            // In Quartz, the merged map combines the job's data with the trigger's data, and
            // trigger values win on duplicate keys.
            var map = context.MergedJobDataMap;
            logger.Info("自动删除RMS质控样本开始,流水线:{id},客户:{customer},RMS版本:{v}",
                map.GetString("automationCode"), map.GetString("customerid"), map.GetString("Version"));
            DeleteQcSamples(map.GetString("Version"));
            return Task.CompletedTask;
        }

        /// <summary>
        /// 按版本删除AppData中每个质控条码(qc_sample_no)的RMS试管数据，返回删除的行数
        /// </summary>
        public static int DeleteQcSamples(string version)
        {
            // Blanks and leading V/v are stripped, so " V12 " gives "12" and "v8" gives "8". Any
            // other value, including null, falls into the early return below.
            string v = (version ?? "").Trim().TrimStart('V', 'v');
            if (v != "8" && v != "12")
            {
                logger.Error("RMS版本{version}不是V8或V12，不删除RMS数据", version);
                return 0;
            }
            int total = 0;
            var bll = new DeleteQcSampleBll();
            // Empty barcodes are skipped and duplicates are deleted only once.
            foreach (var sampleNo in AppData.Instance.QcSamples.Select(x => x.qc_sample_no).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList())
            {
                try
                {
                    // A failure on one barcode is logged and the loop moves on. The total counts
                    // only rows from calls that succeeded.
                    int rows = v == "8" ? bll.DeleteQcSampleV8(sampleNo) : bll.DeleteQcSampleV12(sampleNo);
                    total += rows;
                    logger.Info("删除RMS质控样本{sample}数据{rows}行", sampleNo, rows);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "删除RMS质控样本{sample}数据出错", sampleNo);
                }
            }
            return total;
        }
    }
}
