/*
 * The file-based half of AutoRunQCService. An endless loop reads pending QC run tasks from the
 * local SQLite store every 5 seconds, groups them by instrument and passes each group to the
 * processing method for the configured automation line type. An error on one instrument is
 * reported and the other instruments still run. An error while reading the tasks skips the whole
 * round.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services
{
    public partial class AutoRunQCService
    {
        /// <summary>
        /// 循环读取本地未运行的质控任务，按流水线类型生成编程文件
        /// </summary>
        private void AutoRunQCByFile()
        {
            while (true)
            {
                RunQCOnce();
                // The blocking Wait holds this thread for the whole delay, so the loop needs a
                // thread of its own.
                Task.Delay(5000).Wait();
            }
        }

        /// <summary>
        /// 一轮：本地未运行任务按仪器交给对应流水线的处理方法
        /// </summary>
        public void RunQCOnce()
        {
            try
            {
                var listRunTask = new Bll.LocalSQLite.LocalRunTask().ILocalListRunTask();
                if (listRunTask.Count == 0) return;
                string type = (AppData.Instance.AutomationType.automation_type_name ?? "").Trim();
                // ToList iterates over a copy, so changes to the instrument list during processing
                // do not break the loop.
                foreach (var instrument in AppData.Instance.Instruments.ToList())
                {
                    // The task's instrument code is compared as text against the instrument's
                    // string code.
                    var tasks = listRunTask.Where(x => x.instrument_code.ToString() == instrument.instrument_code).ToList();
                    if (tasks.Count == 0) continue;
                    try
                    {
                        // Automation types other than these three match no case, so their tasks
                        // are left untouched.
                        switch (type)
                        {
                            case "POWER EXPRESS":
                            case "DAX":
                                ProcessPowerExpressQCTask(instrument, tasks);
                                break;
                            case "DxA 5000":
                                ProcessDXA5000QCTask(instrument, tasks);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateMessage($"仪器{instrument.instrument_name}自动质控出错：{ex.Message}");
                        logger.Error(ex, "AutoRunQCByFile:" + instrument.instrument_name);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateMessage("读取本地质控任务出错：" + ex.Message);
                logger.Error(ex, "AutoRunQCByFile:");
            }
        }
    }
}
