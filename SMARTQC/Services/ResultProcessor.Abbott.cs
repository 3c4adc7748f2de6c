/*
 * Writes Abbott QC results (Accelerator A3600 and AlinIQ AMS). Both public methods call one
 * generic pipeline and pass two delegates: one parses the result lines and the other stores the
 * result through the matching WestgardBll method. The pipeline matches the result to an
 * instrument, then to an enabled QC sample, then to a test program and its level test item, and
 * stops silently with a log line at the first miss. It then computes the z score, evaluates the
 * Westgard rules against the history of all levels, sets the test program status or requests a
 * rerun, and saves and publishes the result.
 */
using Bll;
using Bll.APIInfoToClient;
using Model;
using Model.APIModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Instrument = Model.APIModel.Instrument;

namespace SMARTQC.Services
{
    public partial class ResultProcessor
    {
        /// <summary>
        /// Abbott Accelerator A3600结果写入
        /// </summary>
        public void WriteResultToDataAbbott(string[] temp, string sampleno)
        {
            // The parse delegate passes Result_Complete_DateTime to the parser, and the store
            // delegate passes the current QcSamples and the barcode to the Abbott Westgard method.
            WriteResultAbbott(temp, sampleno,
                () => new AstmAbbott.AbbottAstmFileToModel().ResultFileToModel(temp, AppData.Instance.Configuration.Result_Complete_DateTime),
                (rm, ins, tp, item, wg, history) => new WestgardBll().APIAddResultAbbott(rm, ins, AppData.Instance.QcSamples, sampleno, tp, item, wg, history));
        }

        /// <summary>
        /// Abbott AlinIQ AMS结果写入
        /// </summary>
        public void APIWriteResultToDataAbbottAlinIQAMS(string[] temp, string sampleno)
        {
            WriteResultAbbott(temp, sampleno,
                () => new AstmAbbottAlinIQAMS.AbbottAstmFileToModel().ResultFileToModel(temp, AppData.Instance.Configuration.Result_Complete_DateTime),
                (rm, ins, tp, item, wg, history) => new WestgardBll().APIAddResultAbbottAlinIQAMS(rm, ins, AppData.Instance.QcSamples, sampleno, tp, item, wg, history));
        }

        /// <summary>
        /// 同APIWriteResultToDataBeckman：匹配仪器/质控/项目，计算z分数，判控，失控重做，更新状态，写本地并发MQ
        /// </summary>
        private void WriteResultAbbott<T>(string[] temp, string sampleno, Func<T> parse,
            Func<T, Instrument, TestProgram, QCLevelTestItem, Westgard, List<APIResult>, APIResult> addResult) where T : AstmAbbott.AbbottResultModel
        {
            try
            {
                T rm = parse();
                // A parse that yields no model ends processing without logging.
                if (rm == null) return;
                logger.Info("结果行数组为{result}", temp);
                Instrument instrument = AppData.Instance.Instruments.FirstOrDefault(x => x.instrument_no == rm.InstrumentIdentification);
                if (instrument == null)
                {
                    logger.Info("查找automation ID为" + AppData.Instance.AutomationModel.automation_code + "下面的仪器：" + rm.InstrumentIdentification + "-->未找到");
                    return;
                }
                // The sample must belong to the matched instrument, carry this barcode and be
                // enabled.
                QCSample qcsample = AppData.Instance.QcSamples.FirstOrDefault(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable);
                if (qcsample == null)
                {
                    // temp[2] requires at least three result lines; with fewer, the exception goes
                    // to the outer catch.
                    logger.Info("查找instrument ID为" + instrument.instrument_no + "下面的样本：" + sampleno + "-->未找到," + temp[2]);
                    return;
                }
                // Sample and instrument IDs are compared as text against the string codes.
                TestProgram tp = AppData.Instance.ListTestProgram.FirstOrDefault(x => x.Lis_Code == rm.LocalCode &&
                    x.Sample_ID.ToString() == qcsample.qc_sample_code && x.Instrument_ID.ToString() == instrument.instrument_code);
                if (tp == null)
                {
                    logger.Info("查找sample为" + sampleno + "测试：" + rm.TestName + "-->未找到");
                    return;
                }
                QCLevelTestItem item = new QcLevelTestItemBll().APIGetQCLevelTestItem(tp.QC_Level_Test_Item_ID, AppData.Instance.DicGetHeaders);
                if (item == null)
                {
                    logger.Info("查找sample为" + sampleno + "编程项目测试：" + rm.LocalCode + "-->未找到");
                    return;
                }
                //z_sd的结果计算
                if (tp.Range_ID > 0 && double.TryParse(rm.ResultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double resultdata))
                {
                    // The ToString/TryParse round trip rounds the z score to two decimals.
                    double.TryParse(((resultdata - tp.Target) / tp.SD).ToString("0.00"), out double resultsd);
                    rm.Result_SD = resultsd;
                    rm.SI_Result = (resultdata * tp.SI_Ratio - tp.Offset) / tp.Slope;
                }
                else
                {
                    // No range or a non-numeric result leaves no z score, and SI_Result is left
                    // unchanged.
                    rm.Result_SD = null;
                }
                Westgard westgard = new WestgardBll().APIGetWestgard(tp.test_program_code.ToString(), AppData.Instance.DicGetHeaders);
                List<APIResult> history = new QcResultBll().APIGetResultModelList(instrument.instrument_code, qcsample.qc_sample_code,
                    item.test_name_id.ToString(), rm.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders);
                // Adds results from this instrument's other QC levels for the same test, so
                // multi-level rules can be checked. When the first query returns null, these
                // additions are skipped.
                foreach (var other in AppData.Instance.QcSamples.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_code != qcsample.qc_sample_code))//不同水平的质控结果
                    history?.AddRange(new QcResultBll().APIGetResultModelList(instrument.instrument_code, other.qc_sample_code, item.test_name_id.ToString(), rm.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders));
                // A null history is replaced by an empty list before the rules run.
                APIResult apiResult = addResult(rm, instrument, tp, item, westgard, history ?? new List<APIResult>());
                // A rerun is requested only for a rejected result when the sample is not
                // only_send_vir, the test program's Auto_Rerun is false, and the Westgard record
                // exists and has Auto_Rerun set.
                if (apiResult.is_reject && !qcsample.only_send_vir && !tp.Auto_Rerun && westgard != null && westgard.Auto_Rerun)
                {
                    ReturnJson rj = new RunTaskBll().APIPostRunTask(instrument.instrument_code, qcsample.qc_sample_code,
                        tp.test_program_code.ToString(), tp.Lis_Code, tp.First_Run_Time.ToString(), AppData.Instance.DicGetHeaders);
                    logger.Info(rj?.msg);
                    //更改这个testprogram的状态为重做
                    new TestProgramBll().UpdateTestProgramStatus("R", true, tp.test_program_code.ToString(), tp.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                }
                else//已发重做任务时保留重做状态
                {
                    // Rejected gives "O", otherwise a z score above 2 gives "W" and anything else
                    // gives "I". For example, 2.5 gives W and 1.2 gives I.
                    string status = apiResult.is_reject ? "O" : apiResult.result_sd > 2 ? "W" : "I";
                    new TestProgramBll().UpdateTestProgramStatus(status, tp.Auto_Rerun, tp.test_program_code.ToString(), tp.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                    logger.Info("更新TestProgram中" + tp.test_program_code + "," + tp.Sample_ID + "的result_status结果状态为\"" + status + "\"");
                }
                // The result goes to RabbitMQ only when the local insert reports at least one row.
                if (new Bll.LocalSQLite.LocalResult().Add(apiResult) > 0)
                {
                    logger.Info("仪器: " + instrument.instrument_name + "对应质控品ID: " + sampleno + "项目名称：" + rm.TestName + "质控数据，写入数据，结果是：" + rm.ResultValue);
                    new MyRabbitMQ().SendJson(AppData.Instance.MQConn, "lorvivo.smartqc.receive.insert.result.queue",
                        new ModelToJson<APIResult>().ModelDataToJson(apiResult));
                }
            }
            catch (Exception ex)
            {
                // Any exception ends processing for this result and is only logged.
                logger.Error(ex, "WriteResultAbbott:");
            }
        }
    }
}
