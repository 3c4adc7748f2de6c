/*
 * A Quartz job that, on each run, reads the automation model, instruments and QC samples held in
 * the AppData singleton and asks the backend to create run tasks. For each instrument it keeps the
 * QC samples whose instrument_code matches and fetches that instrument's test programs through
 * TestProgramBll. It then posts one run task through RunTaskBll for each pairing of a sample with
 * a test program whose Sample_ID text equals the sample code. Failures are caught and logged per
 * task and per instrument, so one bad entry does not halt the rest. The constructor only checks
 * whether AppData holds its data and logs the result.
 */
using Bll;
using NLog;
using Quartz;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services.Jobs
{
    public class LocalQCJob : IJob
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returning early here leaves a usable job object, so Execute repeats its own null checks
        /// instead of relying on this one.
        /// </summary>
        public LocalQCJob()
        {
            try
            {
                var automationModel = AppData.Instance.AutomationModel;
                var configuration = AppData.Instance.Configuration;

                if (automationModel == null)
                {
                    logger.Error("从AppData获取的AutomationModel为空，请检查数据初始化");
                    return;
                }

                if (configuration == null)
                {
                    logger.Error($"未找到{automationModel.automation_name}的配置信息，请检查配置是否存在");
                    return;
                }

                logger.Info($"从AppData成功获取automation model and configuration model");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "从AppData获取数据时发生错误");
            }
        }


        /// <summary>
        /// Work is done synchronously and a completed task is returned; a missing model, instrument
        /// list or sample list ends the run before any instrument is touched.
        /// </summary>
        public Task Execute(IJobExecutionContext context)
        {
            logger.Info("质控任务开始执行");

            var automationModel = AppData.Instance.AutomationModel;
            var instruments = AppData.Instance.Instruments;
            var qcSamples = AppData.Instance.QcSamples;

            if (automationModel == null)
            {
                logger.Error("AutomationModel为空，无法执行任务");
                return Task.CompletedTask;
            }

            if (instruments == null || instruments.Count == 0)
            {
                logger.Warn("仪器列表为空，无法执行任务");
                return Task.CompletedTask;
            }

            if (qcSamples == null || qcSamples.Count == 0)
            {
                logger.Warn("质控样本列表为空，无法执行任务");
                return Task.CompletedTask;
            }

            foreach (var instrument in instruments)
            {
                // If instrument_code is not numeric, int.Parse throws inside this block, and the
                // catch below skips only that instrument.
                try
                {
                    // 获取当前仪器对应的质控样本
                    var instrumentSamples = qcSamples.Where(s =>
                        s.instrument_code == instrument.instrument_code).ToList();

                    if (instrumentSamples == null || instrumentSamples.Count == 0)
                    {
                        logger.Warn($"仪器{instrument.instrument_name}下没有质控样本，跳过");
                        continue;
                    }

                    // 获取仪器专属测试项目
                    var testPrograms = new TestProgramBll().APIGetListTestProgram(int.Parse(instrument.instrument_code), "", AppData.Instance.DicGetHeaders);

                    if (testPrograms == null || testPrograms.Count == 0)
                    {
                        logger.Warn($"仪器{instrument.instrument_name}下没有测试项目，跳过");
                        continue;
                    }

                    foreach (var sample in instrumentSamples)
                    {
                        // Sample_ID is compared as text, so Sample_ID 12 matches qc_sample_code
                        // "12" but not "012".
                        foreach (var testProgram in testPrograms.Where(t => t.Sample_ID.ToString() == sample.qc_sample_code))
                        {
                            // A failed post is logged and the loop continues with the next test
                            // program.
                            try
                            {
                                new RunTaskBll().APIPostRunTask(instrument.instrument_code, sample.qc_sample_code, testProgram.test_program_code, testProgram.Lis_Code, testProgram.First_Run_Time.ToString(), AppData.Instance.DicGetHeaders);

                                logger.Info($"任务创建成功 - 仪器：{instrument.instrument_name}，样本：{sample.qc_sample_name}，测试：{testProgram.Test_Code}");
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex, $"创建任务失败 - 仪器：{instrument.instrument_name}，样本：{sample.qc_sample_name}，测试：{testProgram.Test_Code}");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"处理仪器{instrument.instrument_name}时发生错误");
                }
            }
            logger.Info("质控任务执行完成");
            return Task.CompletedTask;
        }
    }
}
