/*
 * Loads the Westgard control rule for a test program, either from the local westgard table through
 * the DAL or from the QC web API, and applies it to one incoming quality-control result from an
 * instrument driver. Each evaluation method first copies the driver's result model into a QcResult
 * or APIResult. It then walks a fixed ladder: missing rule, missing SD, within ±2 SD, then 1_3s,
 * 2_2s on the same level and across levels, R_4s, 4_1s and 10x, each gated by a flag on the rule.
 * The first check that fires sets comment, rule status and reject flag and returns at once; if
 * none fires, the result is a non-rejecting 1_2s warning. The rule object and the prior-result
 * list come from the caller, so a caller fetches the rule first and then passes it, with the
 * history, to the evaluator for its instrument type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bll.APIInfoToClient;
using Model;
using Model.APIModel;

namespace Bll
{
    /// <summary>
    /// The only state is the DAL instance below. The evaluators read their arguments and build new
    /// result objects on each call, so their verdicts do not depend on earlier calls on the same
    /// instance.
    /// </summary>
    public class WestgardBll
    {
        /// <summary>
        /// Created with each WestgardBll instance and used only by the database lookup of rules.
        /// The API lookup and the evaluators do not touch it.
        /// </summary>
        Dal.WestgardDal dal = new Dal.WestgardDal();

        /// <summary>
        /// 按照testProgramID获取测试项目Westgard判控规则
        /// </summary>
        /// <param name="testprogramid"></param>
        /// <returns></returns>
        public Model.Westgard GetWestgardByProgramID(int testprogramid)
        {
            // Only rows with enable=true are returned. The program id is bound through the
            // @testprogramid parameter rather than spliced into the SQL text, so the interpolated
            // verbatim string contains no runtime values.
            string str = $@"select id,create_time,update_time,enable,ins_id,sample_id,test_program_id,r1,r2,r3,r4,r5,r6,r7,r8,r9,msg1,msg2,msg3,
                    msg4,msg5,msg6,msg7,msg8,msg9,auto_rerun from westgard where enable=true and test_program_id=@testprogramid";
            // The parameter name must match the placeholder in the query text exactly, or the DAL
            // call will not bind the program id.
            MySql.Data.MySqlClient.MySqlParameter testprogramidpa = new MySql.Data.MySqlClient.MySqlParameter("@testprogramid", testprogramid);
            // The DAL runs the query and maps the rows to Westgard objects. The list may be null,
            // which the next check treats the same as an empty result.
            List<Westgard> l_wg = dal.GetWestgards(str, testprogramidpa);
            // Zero rows and more than one enabled row both produce null, so a program with
            // duplicate enabled rules is handled like a program with none. Every evaluator then
            // reports "RULE is null" as a non-rejecting warning.
            if (l_wg == null || l_wg.Count != 1)
            {
                return null;
            }
            else
            {
                // Reached only with exactly one enabled row, so the returned rule is unambiguous
                // for this program.
                return l_wg[0];
            }
        }
        /// <summary>
        /// 获取项目对应的判控规则
        /// </summary>
        /// <param name="testProgramID"></param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.Westgard APIGetWestgard(string testProgramID, params Dictionary<string, string>[] dicHeaders)
        {
            // Initialized here, but both branches below overwrite it, so the method's result comes
            // from the API response or from a new blank Westgard.
            Westgard wd = new Westgard();
            // The endpoint is built by appending the rule-fetch path to the ApiBaseUrl
            // configuration value. Any change to that setting changes where rules are read from.
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://qc.example/smartqcApi/") + "/bus/qc/rule/get";

            Dictionary<string, string> parms = new Dictionary<string, string>();
            // The program id is sent as the caller's string, unparsed. The enable=true parameter
            // mirrors the enable filter of the database query.
            parms.Add("test_program_id", testProgramID);//示例参数
            parms.Add("enable", "true");


            // The header dictionaries arrive through params, but only the first one is forwarded.
            // Any further dictionaries are accepted and ignored.
            if (dicHeaders.Length > 0)//有header的请求带入header
            {
                //获取josn字符串
                var l = new Bll.APIInfoToClient.GetModelFromJson<List<Model.Westgard>>().GetJsonData(url, parms, dicHeaders[0]);
                // Data holds the deserialized list of rules. Both a missing list and an empty list
                // lead to a blank Westgard instead of null.
                var li = l.Data;
                if (li != null && li.Count > 0)
                {
                    // When the API answers with several rules, only the first in the returned
                    // order is used. This differs from the database lookup, which refuses more
                    // than one row.
                    wd = li[0];
                }
                else
                {
                    wd = new Westgard();
                }
            }
            else
            {
                //获取josn字符串
                var l = new Bll.APIInfoToClient.GetModelFromJson<List<Model.Westgard>>().GetJsonData(url, parms);
                // Same handling as the header branch, but the request is sent without extra
                // headers.
                var li = l.Data;
                if (li != null && li.Count > 0)
                {
                    wd = li[0];
                }
                else
                {
                    wd = new Westgard();
                }
            }


            // Unlike GetWestgardByProgramID, an empty API answer yields a new Westgard rather than
            // null. The evaluators' null check therefore does not catch it, and the verdict
            // depends on that object's default rule flags.
            return wd;
        }
        /// <summary>
        /// Beckman PE结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="ListQCSample">所有的样本信息</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="listQCResult">质控品结果集</param>
        public Model.QcResult GetAPIResult(AstmBeckmanPE.ResultModel rm, Model.APIModel.Instrument instrument, List<Model.APIModel.QCSample> ListQCSample, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<QcResult> listQCResult)
        {
            // The result record is filled from the driver model before any rule runs. That way
            // every return path, the early ones included, carries the full measurement data along
            // with its verdict.
            Model.QcResult qc = new Model.QcResult();
            // Formatting and then reparsing with the same pattern cuts the timestamp to whole
            // seconds. For example, 10:15:30.750 becomes 10:15:30. Both steps use the current
            // culture, so the round trip matches itself.
            qc.Complete_Date_Time = DateTime.ParseExact(rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss"), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            qc.Flag = rm.AbnormalFlags;
            // instrument_code must be a numeric string. int.Parse throws FormatException
            // otherwise, and it does so before any rule is evaluated.
            qc.Instrument_ID = int.Parse(instrument.instrument_code);//仪器ID
            qc.Range_ID = testProgram.Range_ID;//项目范围ID
            qc.Reagent_Lot = rm.ReagentLot; //试剂批号
            qc.Reagent_Serial = rm.ReagentSerial;// 试剂瓶号
            qc.Result = rm.ResultValue;  //质控品结果
            qc.Result_SD = rm.Result_SD; //结果SD
            // ListQCSample must contain at least one element, because its first entry is taken as
            // the sample this result belongs to. An empty code is stored as 0, and a non-numeric
            // code throws.
            qc.Sample_ID = string.IsNullOrEmpty(ListQCSample[0].qc_sample_code) ? 0 : int.Parse(ListQCSample[0].qc_sample_code);//质控品ID
            // test_name_id must be numeric here. The same string also keys the history lookups
            // below, where it is compared with Test_Name_ID converted back to text.
            qc.Test_Name_ID = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            qc.Units = rm.Units; //单位
            qc.Status = rm.ResultStatus;//质控状态 基本都为Final
            qc.Reagent_Factory_ID = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            qc.SI_Result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            List<Model.QcResult> listQcResult = null;//质控结果的列表
            // With no rule there is nothing to judge against, so the result is stored as a warning
            // without rejection. No history is read on this path.
            if (westgard == null)//检查是否能获取到判控规则
            {
                qc.Comment = "RULE is null";
                qc.Rule_Status = (int)RuleStatus.WESTGARD_WARN;
                qc.Is_Reject = false;
                return qc;
            }
            // This must stay ahead of every .Value access below. A result without an SD is
            // rejected as a system error rather than judged.
            if (!qc.Result_SD.HasValue)//检查SD是否存在
            {
                qc.Comment = "SD is null";
                qc.Rule_Status = (int)RuleStatus.SYSTEM_ERROR;
                qc.Is_Reject = true;
                return qc;
            }

            // The bound is inclusive: an SD of exactly 2.00 or -2.00 counts as OK. Every check
            // after this point therefore sees only values with magnitude above 2, such as 2.4 or
            // -2.7.
            if (Math.Abs(qc.Result_SD.Value) <= 2.00)//检查是否小于2S
            {
                qc.Comment = "QC OK";
                qc.Rule_Status = (int)RuleStatus.WESTGARD_OK;
                qc.Is_Reject = false;
                return qc;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // The 1_3s check is switched by the R2 flag. Example: SD -3.2 gives a magnitude of
                // 3.2, which is above 3, so the result is rejected as O1_3S. SD 2.8 with R2 on
                // falls through to the next rules.
                if (Math.Abs(qc.Result_SD.Value) > 3.00)//当前质控结果超过3S
                {
                    qc.Comment = "O:1_3s";
                    qc.Rule_Status = (int)RuleStatus.O1_3S;
                    qc.Is_Reject = true;
                    return qc;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // The same-level history is the set of entries whose instrument, sample and test
                // ids, converted to strings, equal the current codes. The match is textual, so a
                // code such as "05" does not match an id of 5. The list is kept for the 4_1s and
                // 10x checks further down.
                listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == ListQCSample[0].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Index 0 is read as this level's previous result, so the outcome depends on the
                // order of listQCResult. A positive product means both SDs lie on the same side of
                // the mean. Example: current 2.5 and previous 2.3 give 5.75 > 0, and 2.3 > 2, so
                // the result is rejected as O2_2S. A previous entry with a null SD makes .Value
                // throw.
                if (listQcResult != null && listQcResult.Count > 0 && qc.Result_SD.Value * listQcResult[0].Result_SD.Value > 0 && Math.Abs(listQcResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                {
                    qc.Comment = "O:2_2s";
                    qc.Rule_Status = (int)RuleStatus.O2_2S;
                    qc.Is_Reject = true;
                    return qc;
                }
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code)).ToList();
                // ToList returns a list even when nothing matches. An instrument with no
                // registered samples simply skips the loop.
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // For each candidate level, this builds that level's history for the same
                        // test on the same instrument. Only the entry at index 0 is compared.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Same-side test as the 2_2s check above, but against the candidate level.
                        // The first level in list order that matches decides the outcome and is
                        // reported as O2_2S_CROSS_LEVEL.
                        if (listLevelResult != null && listLevelResult.Count > 0 && qc.Result_SD.Value * listLevelResult[0].Result_SD.Value > 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            qc.Comment = "O:2_2s";
                            qc.Rule_Status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            qc.Is_Reject = true;
                            return qc;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code)).ToList();
                // The R_4s check runs over the same instrument-wide sample list, rebuilt here so
                // that it also works when R3 is off.
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each level's history is filtered exactly as in the 2_2s loop, and only
                        // its first entry is used.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Opposite sides show up as a negative product, combined with the other
                        // result lying beyond 2 SD. Example: current 2.5 and other level -2.4 give
                        // -6.0 < 0, and 2.4 > 2, so the result is rejected as OR_4S. Because the
                        // list includes every level, the current level's own previous result can
                        // also trigger this check.
                        if (listLevelResult != null && listLevelResult.Count > 0 && qc.Result_SD.Value * listLevelResult[0].Result_SD.Value < 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            qc.Comment = "O:R_4s";
                            qc.Rule_Status = (int)RuleStatus.OR_4S;
                            qc.Is_Reject = true;
                            return qc;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                // When the 2_2s check has already built the same-level history, it is reused.
                // Otherwise it is built now, so the 4_1s check still works with R3 off.
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == ListQCSample[0].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Count > 2 ensures indices 0 to 2 exist, which gives four points with the current
                // one. Since the current magnitude is already above 2 here, its half of each test
                // only fixes the side. Example: current 2.4 with history 1.5, 1.2, 1.8 is all
                // above 1, so the result is rejected as OR_41S; history 1.5, 0.9, 1.8 falls
                // through. A null history SD makes its lifted comparison false.
                if (listQcResult != null && listQcResult.Count > 2 && (qc.Result_SD < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 || (qc.Result_SD > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1)))
                {
                    qc.Comment = "O:R_41s";
                    qc.Rule_Status = (int)RuleStatus.OR_41S;
                    qc.Is_Reject = true;
                    return qc;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                // Same lazy reuse of the same-level history as in the 4_1s check.
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == ListQCSample[0].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Count > 9 makes indices 0 to 9 safe, so the current value and ten earlier ones,
                // eleven points in all, are compared against the band beyond ±1 on one side.
                // Example: current 2.2 with ten history values all above 1 is rejected as OR_10S;
                // a single value of 0.8 among them lets it pass.
                if (listQcResult != null && listQcResult.Count > 9 && (qc.Result_SD < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 && listQcResult[3].Result_SD < -1 && listQcResult[4].Result_SD < -1 && listQcResult[5].Result_SD < -1 && listQcResult[6].Result_SD < -1 && listQcResult[7].Result_SD < -1 && listQcResult[8].Result_SD < -1 && listQcResult[9].Result_SD < -1 || (qc.Result_SD > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1 && listQcResult[3].Result_SD > 1 && listQcResult[4].Result_SD > 1 && listQcResult[5].Result_SD > 1 && listQcResult[6].Result_SD > 1 && listQcResult[7].Result_SD > 1 && listQcResult[8].Result_SD > 1 && listQcResult[9].Result_SD > 1)))
                {
                    qc.Comment = "O:R_10s";
                    qc.Rule_Status = (int)RuleStatus.OR_10S;
                    qc.Is_Reject = true;
                    return qc;
                }
            }
            // Reached when the magnitude is above 2 and no enabled rule fired, including the case
            // where every flag is off. The result is recorded as a 1_2s warning and not rejected.
            qc.Comment = "W:1 2s";
            qc.Rule_Status = (int)RuleStatus.WESTGARD_WARN;
            qc.Is_Reject = false;//1_2s不拒绝
            return qc;
        }
        /// <summary>
        /// Abbott结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="ListQCSample">所有的样本信息</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="listQCResult">质控品结果集</param>
        public Model.QcResult GetAPIResult(AstmAbbott.AbbottResultModel rm, Model.APIModel.Instrument instrument, List<Model.APIModel.QCSample> ListQCSample, Model.TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<QcResult> listQCResult)
        {
            // This evaluation matches the Beckman PE overload step for step; only the source model
            // type differs. Both overloads must be changed together to keep the verdicts
            // consistent across instruments.
            Model.QcResult qc = new Model.QcResult();
            // The same whole-second truncation by round trip as in the other overload.
            qc.Complete_Date_Time = DateTime.ParseExact(rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss"), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            qc.Flag = rm.AbnormalFlags;
            qc.Instrument_ID = int.Parse(instrument.instrument_code);//仪器ID
            qc.Range_ID = testProgram.Range_ID;//项目范围ID
            qc.Reagent_Lot = rm.ReagentLot; //试剂批号
            qc.Reagent_Serial = rm.ReagentSerial;// 试剂瓶号
            qc.Result = rm.ResultValue;  //质控品结果
            qc.Result_SD = rm.Result_SD; //结果SD
            // As in the other overload, the first entry of ListQCSample is assumed to be this
            // result's sample. An empty list throws here.
            qc.Sample_ID = string.IsNullOrEmpty(ListQCSample[0].qc_sample_code) ? 0 : int.Parse(ListQCSample[0].qc_sample_code);//质控品ID
            qc.Test_Name_ID = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            qc.Units = rm.Units; //单位
            qc.Status = rm.ResultStatus;//质控状态 基本都为Final
            qc.Reagent_Factory_ID = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            qc.SI_Result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            List<Model.QcResult> listQcResult = null;//质控结果的列表
            // A missing rule ends evaluation with a non-rejecting warning before the SD is even
            // inspected. The order matters: a result with both no rule and no SD is reported as a
            // rule problem.
            if (westgard == null)//检查是否能获取到判控规则
            {
                qc.Comment = "RULE is null";
                qc.Rule_Status = (int)RuleStatus.WESTGARD_WARN;
                qc.Is_Reject = false;
                return qc;
            }
            if (!qc.Result_SD.HasValue)//检查SD是否存在
            {
                qc.Comment = "SD is null";
                qc.Rule_Status = (int)RuleStatus.SYSTEM_ERROR;
                qc.Is_Reject = true;
                return qc;
            }

            // Results within ±2 SD, bounds included, are accepted without consulting any rule
            // flags or history.
            if (Math.Abs(qc.Result_SD.Value) <= 2.00)//检查是否小于2S
            {
                qc.Comment = "QC OK";
                qc.Rule_Status = (int)RuleStatus.WESTGARD_OK;
                qc.Is_Reject = false;
                return qc;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // As before, the 1_3s check depends on the R2 flag and uses a strict bound, so an
                // SD of exactly 3.00 does not trigger it.
                if (Math.Abs(qc.Result_SD.Value) > 3.00)//当前质控结果超过3S
                {
                    qc.Comment = "O:1_3s";
                    qc.Rule_Status = (int)RuleStatus.O1_3S;
                    qc.Is_Reject = true;
                    return qc;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // Same-level history is matched on the three ids as text against the first
                // sample's code. An unmatched code leaves the list empty and the same-level checks
                // silent.
                listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == ListQCSample[0].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                if (listQcResult != null && listQcResult.Count > 0 && qc.Result_SD.Value * listQcResult[0].Result_SD.Value > 0 && Math.Abs(listQcResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                {
                    qc.Comment = "O:2_2s";
                    qc.Rule_Status = (int)RuleStatus.O2_2S;
                    qc.Is_Reject = true;
                    return qc;
                }
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each pass re-filters the full listQCResult. The cost grows with the
                        // number of samples times the size of the history.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Example: current -2.6 and other level -2.1 give a product of 5.46 > 0
                        // with 2.1 > 2, so the result is rejected as a cross-level 2_2s. Other
                        // level -1.9 fails the beyond-2 test and the loop moves on.
                        if (listLevelResult != null && listLevelResult.Count > 0 && qc.Result_SD.Value * listLevelResult[0].Result_SD.Value > 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            qc.Comment = "O:2_2s";
                            qc.Rule_Status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            qc.Is_Reject = true;
                            return qc;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // A zero SD on the other level gives a product of 0, which is neither
                        // below nor above zero, so it triggers neither R_4s nor 2_2s.
                        if (listLevelResult != null && listLevelResult.Count > 0 && qc.Result_SD.Value * listLevelResult[0].Result_SD.Value < 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            qc.Comment = "O:R_4s";
                            qc.Rule_Status = (int)RuleStatus.OR_4S;
                            qc.Is_Reject = true;
                            return qc;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                // The history may already exist from the R3 block. Building it here only when it
                // is null avoids filtering twice.
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == ListQCSample[0].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }

                // Operator precedence groups the negative-side conjunction first, then ORs it with
                // the parenthesized positive side. Four points on one side trigger the check;
                // mixed sides do not.
                if (listQcResult != null && listQcResult.Count > 2 && (qc.Result_SD < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 || (qc.Result_SD > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1)))
                {
                    qc.Comment = "O:R_41s";
                    qc.Rule_Status = (int)RuleStatus.OR_41S;
                    qc.Is_Reject = true;
                    return qc;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == ListQCSample[0].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Needs at least ten history entries. With nine or fewer the check is skipped even
                // when every available point lies beyond 1 SD on one side.
                if (listQcResult != null && listQcResult.Count > 9 && (qc.Result_SD < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 && listQcResult[3].Result_SD < -1 && listQcResult[4].Result_SD < -1 && listQcResult[5].Result_SD < -1 && listQcResult[6].Result_SD < -1 && listQcResult[7].Result_SD < -1 && listQcResult[8].Result_SD < -1 && listQcResult[9].Result_SD < -1 || (qc.Result_SD > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1 && listQcResult[3].Result_SD > 1 && listQcResult[4].Result_SD > 1 && listQcResult[5].Result_SD > 1 && listQcResult[6].Result_SD > 1 && listQcResult[7].Result_SD > 1 && listQcResult[8].Result_SD > 1 && listQcResult[9].Result_SD > 1)))
                {
                    qc.Comment = "O:R_10s";
                    qc.Rule_Status = (int)RuleStatus.OR_10S;
                    qc.Is_Reject = true;
                    return qc;
                }
            }
            // Default outcome after every enabled rule has passed: the result is kept as a warning
            // and is not rejected.
            qc.Comment = "W:1 2s";
            qc.Rule_Status = (int)RuleStatus.WESTGARD_WARN;
            qc.Is_Reject = false;//1_2s不拒绝
            return qc;
        }
        /// <summary>
        /// Beckman PE结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="ListQCSample">所有的样本信息</param>
        /// <param name="sampleno">结果的样本号</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="listQCResult">质控品结果集</param>
        public APIResult APIAddResult(AstmBeckmanPE.ResultModel rm, Model.APIModel.Instrument instrument, List<QCSample> ListQCSample, string sampleno, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<QcResult> listQCResult)
        {
            // Looks up this result's QC sample by instrument, sample number and enabled flag. The
            // first match is used, and null means no enabled sample has that number on this
            // instrument.
            var thisqcSample = ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList().Count > 0 ? ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList()[0] : null;
            
            Model.APIResult apiResult = new APIResult();
            // Kept as a formatted string, with no reparse, so the stored value has whole-second
            // precision in the current culture's rendering.
            apiResult.complete_date_time= rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            apiResult.flag = rm.AbnormalFlags;
            // instrument_code must parse as an integer. A non-numeric code throws before the rule
            // ladder starts.
            apiResult.instrument_code = int.Parse(instrument.instrument_code);//仪器ID
            apiResult.range_code = testProgram.Range_ID;//项目范围ID
            apiResult.reagent_lot = rm.ReagentLot; //试剂批号
            apiResult.reagent_serial = rm.ReagentSerial;// 试剂瓶号
            apiResult.result = rm.ResultValue;  //质控品结果
            apiResult.result_sd = rm.Result_SD; //结果SD
            // 0 when no enabled sample matched. A matched sample must have a numeric code, or
            // int.Parse throws.
            apiResult.sample_no = thisqcSample != null ? int.Parse(thisqcSample.qc_sample_code) : 0;
            apiResult.test_name_code = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            apiResult.units = rm.Units; //单位
            apiResult.status = rm.ResultStatus;//质控状态 基本都为Final
            apiResult.reagent_factory_id = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            apiResult.si_result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            List<Model.QcResult> listQcResult = null;//质控结果的列表
            if (westgard == null)//检查是否能获取到判控规则
            {
                apiResult.comment = "RULE is null";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
                apiResult.is_reject = false;
                return apiResult;
            }
            // Must precede the .Value uses below. A missing SD is rejected as a system error.
            if (!apiResult.result_sd.HasValue)//检查SD是否存在
            {
                apiResult.comment = "SD is null";
                apiResult.rule_status = (int)RuleStatus.SYSTEM_ERROR;//数据处理问题
                apiResult.is_reject = true;
                return apiResult;
            }

            // Inclusive ±2 bound, so 2.00 is OK and 2.01 goes on to the rule checks.
            if (Math.Abs(apiResult.result_sd.Value) <= 2.00)//检查是否小于2S
            {
                apiResult.comment = "QC OK";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_OK;//复合Westgard质控
                apiResult.is_reject = false;
                return apiResult;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // The 1_3s check is gated by R2. Example: 3.5 is rejected as O1_3S, while 2.9
                // continues down the ladder.
                if (Math.Abs(apiResult.result_sd.Value) > 3.00)//当前质控结果超过3S
                {
                    apiResult.comment = "O:1_3s";
                    apiResult.rule_status = (int)RuleStatus.O1_3S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // When no enabled sample matched, ?. yields null, and no id converted to text
                // equals null. The same-level history is then empty, so the same-level 2_2s, 4_1s
                // and 10x checks cannot fire.
                listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Index 0 is taken as the previous result at this level. Example: current 2.4 and
                // previous 2.2 give 5.28 > 0, which is rejected as O2_2S.
                if (listQcResult != null && listQcResult.Count > 0 && apiResult.result_sd.Value * listQcResult[0].Result_SD.Value > 0 && Math.Abs(listQcResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                {
                    apiResult.comment = "O:2_2s";
                    apiResult.rule_status = (int)RuleStatus.O2_2S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
                //2_2s:不同水平的相邻的质控结果 需要自动重测
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each other level's history for this test on this instrument. Only its
                        // first entry counts.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Example: current 2.3 and another level's latest 2.8 lie on the same side
                        // and both exceed 2, so the result is rejected as O2_2S_CROSS_LEVEL. The
                        // first qualifying level in list order stops the loop.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value > 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:2_2s";
                            apiResult.rule_status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // A negative product means opposite sides. Example: current -2.5 and other
                        // level 2.2 give -5.5, which with 2.2 > 2 is rejected as OR_4S.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value < 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:R_4s";
                            apiResult.rule_status = (int)RuleStatus.OR_4S;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                // The same-level history is reused if R3 built it; otherwise it is built here with
                // the same possibly-null sample code.
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Four points in total: the current one plus indices 0 to 2, all below -1 or all
                // above 1. Example: current -2.2 with history -1.4, -1.1, -1.6 is rejected as
                // OR_41S.
                if (listQcResult != null && listQcResult.Count > 2 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_41s";
                    apiResult.rule_status = (int)RuleStatus.OR_41S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Eleven points, the current one plus indices 0 to 9, must all sit beyond the same
                // ±1 bound. Ten or fewer history entries skip the check.
                if (listQcResult != null && listQcResult.Count > 9 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 && listQcResult[3].Result_SD < -1 && listQcResult[4].Result_SD < -1 && listQcResult[5].Result_SD < -1 && listQcResult[6].Result_SD < -1 && listQcResult[7].Result_SD < -1 && listQcResult[8].Result_SD < -1 && listQcResult[9].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1 && listQcResult[3].Result_SD > 1 && listQcResult[4].Result_SD > 1 && listQcResult[5].Result_SD > 1 && listQcResult[6].Result_SD > 1 && listQcResult[7].Result_SD > 1 && listQcResult[8].Result_SD > 1 && listQcResult[9].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_10s";
                    apiResult.rule_status = (int)RuleStatus.OR_10S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            // No enabled rule fired for a value beyond 2 SD, so the result is flagged as a 1_2s
            // warning that is not rejected.
            apiResult.comment = "W:1 2s";
            apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
            apiResult.is_reject = false;//1_2s不拒绝
            return apiResult;
        }
        /// <summary>
        /// Beckman 5000结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="ListQCSample">所有的样本信息</param>
        /// <param name="sampleno">结果的样本号</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="listQCResult">质控品结果集</param>
        public APIResult APIAddResultDXA5000(AstmBeckman5000.ResultModel rm, Model.APIModel.Instrument instrument, List<QCSample> ListQCSample, string sampleno, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<QcResult> listQCResult)
        {
            // The evaluation here repeats APIAddResult line for line, with the Beckman 5000 model
            // as input. A change to the rule ladder must be mirrored in both methods.
            var thisqcSample = ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList().Count > 0 ? ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList()[0] : null;

            Model.APIResult apiResult = new APIResult();
            // Stored as a formatted string, like the PE variant. Seconds are kept and fractions
            // dropped.
            apiResult.complete_date_time = rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            apiResult.flag = rm.AbnormalFlags;
            apiResult.instrument_code = int.Parse(instrument.instrument_code);//仪器ID
            apiResult.range_code = testProgram.Range_ID;//项目范围ID
            apiResult.reagent_lot = rm.ReagentLot; //试剂批号
            apiResult.reagent_serial = rm.ReagentSerial;// 试剂瓶号
            apiResult.result = rm.ResultValue;  //质控品结果
            apiResult.result_sd = rm.Result_SD; //结果SD
            // An unmatched sample number leaves sample_no at 0. The same-level lookups below then
            // compare against a null code and find nothing.
            apiResult.sample_no = thisqcSample != null ? int.Parse(thisqcSample.qc_sample_code) : 0;
            apiResult.test_name_code = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            apiResult.units = rm.Units; //单位
            apiResult.status = rm.ResultStatus;//质控状态 基本都为Final
            apiResult.reagent_factory_id = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            apiResult.si_result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            List<Model.QcResult> listQcResult = null;//质控结果的列表
            // A missing rule yields a warning, not a rejection, so results are still recorded for
            // programs without a configured rule.
            if (westgard == null)//检查是否能获取到判控规则
            {
                apiResult.comment = "RULE is null";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
                apiResult.is_reject = false;
                return apiResult;
            }
            if (!apiResult.result_sd.HasValue)//检查SD是否存在
            {
                apiResult.comment = "SD is null";
                apiResult.rule_status = (int)RuleStatus.SYSTEM_ERROR;//数据处理问题
                apiResult.is_reject = true;
                return apiResult;
            }

            // Only values beyond ±2 SD go on to the rule checks. The rest are accepted here.
            if (Math.Abs(apiResult.result_sd.Value) <= 2.00)//检查是否小于2S
            {
                apiResult.comment = "QC OK";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_OK;
                apiResult.is_reject = false;
                return apiResult;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // Example: an SD of -3.01 exceeds 3 in magnitude, so with R2 on it is rejected as
                // O1_3S.
                if (Math.Abs(apiResult.result_sd.Value) > 3.00)//当前质控结果超过3S
                {
                    apiResult.comment = "O:1_3s";
                    apiResult.rule_status = (int)RuleStatus.O1_3S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // Same-level history, keyed on this result's sample code. The code is null when no
                // enabled sample matched.
                listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Same-side test against the previous same-level value. A null SD on that entry
                // throws through .Value.
                if (listQcResult != null && listQcResult.Count > 0 && apiResult.result_sd.Value * listQcResult[0].Result_SD.Value > 0 && Math.Abs(listQcResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                {
                    apiResult.comment = "O:2_2s";
                    apiResult.rule_status = (int)RuleStatus.O2_2S;
                    apiResult.is_reject = true;
                    return apiResult;
                }

                //2_2s:不同水平的相邻的质控结果 需要自动重测
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each level's history is rebuilt from the full listQCResult on every pass
                        // of the loop.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // The first level whose latest value is beyond 2 SD on the same side
                        // rejects the result as a cross-level 2_2s.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value > 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:2_2s";
                            apiResult.rule_status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Example: current 2.7 and other level -2.3 give -6.21 < 0, which is
                        // rejected as OR_4S. Other level -1.8 does not qualify.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value < 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:R_4s";
                            apiResult.rule_status = (int)RuleStatus.OR_4S;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                if (listQcResult == null)
                {
                    // Lazily built only when R3 was off. Otherwise the list filtered for 2_2s is
                    // reused.
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }

                // Needs at least three history entries. With current 2.1 and history 1.3, 1.7, 1.2
                // all above 1, the result is rejected as OR_41S.
                if (listQcResult != null && listQcResult.Count > 2 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_41s";
                    apiResult.rule_status = (int)RuleStatus.OR_41S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Requires ten history entries beyond 1 SD on the current value's side, eleven
                // points with the current one.
                if (listQcResult != null && listQcResult.Count > 9 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 && listQcResult[3].Result_SD < -1 && listQcResult[4].Result_SD < -1 && listQcResult[5].Result_SD < -1 && listQcResult[6].Result_SD < -1 && listQcResult[7].Result_SD < -1 && listQcResult[8].Result_SD < -1 && listQcResult[9].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1 && listQcResult[3].Result_SD > 1 && listQcResult[4].Result_SD > 1 && listQcResult[5].Result_SD > 1 && listQcResult[6].Result_SD > 1 && listQcResult[7].Result_SD > 1 && listQcResult[8].Result_SD > 1 && listQcResult[9].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_10s";
                    apiResult.rule_status = (int)RuleStatus.OR_10S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            // Fallback verdict for a value beyond 2 SD with no rule triggered: warn, do not
            // reject.
            apiResult.comment = "W:1 2s";
            apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
            apiResult.is_reject = false;//1_2s不拒绝
            return apiResult;
        }
        /// <summary>
        /// Abbott结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="qcSamples">所有的样本信息</param>
        /// <param name="sampleno">结果的样本号</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="qcResults">质控品结果集</param>
        public APIResult APIAddResultAbbott(AstmAbbott.AbbottResultModel rm, Model.APIModel.Instrument instrument, List<QCSample> qcSamples, string sampleno, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<APIResult> qcResults)
        {
            // When no sample matches, this variant uses an empty placeholder instead of null. The
            // code below reads thisqcSample's members directly without null checks.
            Model.APIModel.QCSample thisqcSample = new Model.APIModel.QCSample();
            // Enabled samples on this instrument with the given sample number. The first match, if
            // any, replaces the placeholder.
            List<Model.APIModel.QCSample> tempqcs = qcSamples.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList();
            if (tempqcs.Count > 0)
            {
                thisqcSample = tempqcs[0];
            }
            Model.APIResult apiResult = new APIResult();
            // Formatted string with whole seconds, as in the other API variants.
            apiResult.complete_date_time = rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            apiResult.flag = rm.AbnormalFlags;
            apiResult.instrument_code = int.Parse(instrument.instrument_code);//仪器ID
            apiResult.range_code = testProgram.Range_ID;//项目范围ID
            apiResult.reagent_lot = rm.ReagentLot; //试剂批号
            apiResult.reagent_serial = rm.ReagentSerial;// 试剂瓶号
            apiResult.result = rm.ResultValue;  //质控品结果
            apiResult.result_sd = rm.Result_SD; //结果SD
            // IsNullOrEmpty covers whatever code the placeholder carries, so an unmatched sample
            // gives 0. A matched sample must have a numeric code.
            apiResult.sample_no = string.IsNullOrEmpty(thisqcSample.qc_sample_code) ? 0 : int.Parse(thisqcSample.qc_sample_code);
            apiResult.test_name_code = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            apiResult.units = rm.Units; //单位
            apiResult.status = rm.ResultStatus;//质控状态 基本都为Final
            apiResult.reagent_factory_id = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            apiResult.si_result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            // The history here is a list of APIResult rather than QcResult. The lookups below
            // therefore use the lowercase instrument_code, sample_no, test_name_code and result_sd
            // members.
            List<Model.APIResult> listQcResult = null;//质控结果的列表
            // A null rule yields a non-rejecting warning, so the result is still reported.
            if (westgard == null)//检查是否能获取到判控规则
            {
                apiResult.comment = "RULE is null";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
                apiResult.is_reject = false;
                return apiResult;
            }
            if (!apiResult.result_sd.HasValue)//检查SD是否存在
            {
                apiResult.comment = "SD is null";
                apiResult.rule_status = (int)RuleStatus.SYSTEM_ERROR;
                apiResult.is_reject = true;
                return apiResult;
            }

            // Inclusive ±2 bound. Example: 1.99 and -2.00 are both OK; 2.05 goes on.
            if (Math.Abs(apiResult.result_sd.Value) <= 2.00)//检查是否小于2S
            {
                apiResult.comment = "QC OK";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_OK;
                apiResult.is_reject = false;
                return apiResult;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // 1_3s gated by R2, with a strict bound of 3.
                if (Math.Abs(apiResult.result_sd.Value) > 3.00)//当前质控结果超过3S
                {
                    apiResult.comment = "O:1_3s";
                    apiResult.rule_status = (int)RuleStatus.O1_3S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // Same-level history is matched by converting the numeric fields of each APIResult
                // to text and comparing them with the current codes. The sample code comes from
                // the matched sample or the placeholder.
                listQcResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == thisqcSample.qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Index 0 is the previous same-level value. Example: current -2.4 and previous
                // -2.5 give 6.0 > 0, which is rejected as O2_2S. A null result_sd on that entry
                // throws via .Value.
                if (listQcResult != null && listQcResult.Count > 0 && apiResult.result_sd.Value * listQcResult[0].result_sd.Value > 0 && Math.Abs(listQcResult[0].result_sd.Value) > 2.00)//当前质控结果超过2S
                {
                    apiResult.comment = "O:2_2s";
                    apiResult.rule_status = (int)RuleStatus.O2_2S;
                    apiResult.is_reject = true;
                    return apiResult;
                }


                //2_2s:不同水平的相邻的质控结果 需要自动重测
                List<Model.APIModel.QCSample> listQCsample = qcSamples.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each candidate level's history of this test, drawn from qcResults.
                        var listLevelResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == listQCsample[i].qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Same-side test against the candidate level's latest value beyond 2 SD.
                        // The first match stops the method with O2_2S_CROSS_LEVEL.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].result_sd.Value > 0 && Math.Abs(listLevelResult[0].result_sd.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:2_2s";
                            apiResult.rule_status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = qcSamples.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == listQCsample[i].qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Example: current 2.2 and other level -3.0 give -6.6 < 0 with 3.0 > 2, so
                        // the result is rejected as OR_4S.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].result_sd.Value < 0 && Math.Abs(listLevelResult[0].result_sd.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:R_4s";
                            apiResult.rule_status = (int)RuleStatus.OR_4S;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                if (listQcResult == null)
                {
                    // The history from the R3 block is reused when available; otherwise it is
                    // filtered now, with the same key fields.
                    listQcResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == thisqcSample.qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }

                // result_sd comparisons are lifted over nullable values, so a missing SD on any of
                // the three history entries makes that side's test false.
                if (listQcResult != null && listQcResult.Count > 2 && (apiResult.result_sd < -1 && listQcResult[0].result_sd < -1 && listQcResult[1].result_sd < -1 && listQcResult[2].result_sd < -1 || (apiResult.result_sd > 1 && listQcResult[0].result_sd > 1 && listQcResult[1].result_sd > 1 && listQcResult[2].result_sd > 1)))
                {
                    apiResult.comment = "O:R_41s";
                    apiResult.rule_status = (int)RuleStatus.OR_41S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == thisqcSample.qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Count > 9 guards indices 0 to 9. Example: ten earlier values and the current one
                // all below -1 reject as OR_10S.
                if (listQcResult != null && listQcResult.Count > 9 && (apiResult.result_sd < -1 && listQcResult[0].result_sd < -1 && listQcResult[1].result_sd < -1 && listQcResult[2].result_sd < -1 && listQcResult[3].result_sd < -1 && listQcResult[4].result_sd < -1 && listQcResult[5].result_sd < -1 && listQcResult[6].result_sd < -1 && listQcResult[7].result_sd < -1 && listQcResult[8].result_sd < -1 && listQcResult[9].result_sd < -1 || (apiResult.result_sd > 1 && listQcResult[0].result_sd > 1 && listQcResult[1].result_sd > 1 && listQcResult[2].result_sd > 1 && listQcResult[3].result_sd > 1 && listQcResult[4].result_sd > 1 && listQcResult[5].result_sd > 1 && listQcResult[6].result_sd > 1 && listQcResult[7].result_sd > 1 && listQcResult[8].result_sd > 1 && listQcResult[9].result_sd > 1)))
                {
                    apiResult.comment = "O:R_10s";
                    apiResult.rule_status = (int)RuleStatus.OR_10S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            // No enabled rule fired for a value beyond 2 SD, so this 1_2s warning is returned
            // without rejection.
            apiResult.comment = "W:1 2s";
            apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
            apiResult.is_reject = false;//1_2s不拒绝
            return apiResult;
        }
        /// <summary>
        /// Abbott AlinIQ AMS结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="qcSamples">所有的样本信息</param>
        /// <param name="sampleno">结果的样本号</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="qcResults">质控品结果集</param>
        public APIResult APIAddResultAbbottAlinIQAMS(AstmAbbottAlinIQAMS.AbbottResultModel rm, Model.APIModel.Instrument instrument, List<QCSample> qcSamples, string sampleno, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<APIResult> qcResults)
        {
            // Structurally the same as APIAddResultAbbott, but fed by the AlinIQ AMS model. The
            // placeholder sample again stands in when no enabled sample matches.
            Model.APIModel.QCSample thisqcSample = new Model.APIModel.QCSample();
            // Match on instrument code, sample number and the enabled flag. Only the first hit is
            // used.
            List<Model.APIModel.QCSample> tempqcs = qcSamples.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList();
            if (tempqcs.Count > 0)
            {
                thisqcSample = tempqcs[0];
            }
            Model.APIResult apiResult = new APIResult();
            // The completion time is copied as a string with seconds precision.
            apiResult.complete_date_time = rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            apiResult.flag = rm.AbnormalFlags;
            apiResult.instrument_code = int.Parse(instrument.instrument_code);//仪器ID
            apiResult.range_code = testProgram.Range_ID;//项目范围ID
            apiResult.reagent_lot = rm.ReagentLot; //试剂批号
            apiResult.reagent_serial = rm.ReagentSerial;// 试剂瓶号
            apiResult.result = rm.ResultValue;  //质控品结果
            apiResult.result_sd = rm.Result_SD; //结果SD
            // An unmatched or code-less sample maps to 0. Otherwise the code must parse as an
            // integer.
            apiResult.sample_no = string.IsNullOrEmpty(thisqcSample.qc_sample_code) ? 0 : int.Parse(thisqcSample.qc_sample_code);
            apiResult.test_name_code = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            apiResult.units = rm.Units; //单位
            apiResult.status = rm.ResultStatus;//质控状态 基本都为Final
            apiResult.reagent_factory_id = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            apiResult.si_result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            // Holds APIResult history, matching the type of qcResults.
            List<Model.APIResult> listQcResult = null;//质控结果的列表
            if (westgard == null)//检查是否能获取到判控规则
            {
                apiResult.comment = "RULE is null";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
                apiResult.is_reject = false;
                return apiResult;
            }
            if (!apiResult.result_sd.HasValue)//检查SD是否存在
            {
                apiResult.comment = "SD is null";
                apiResult.rule_status = (int)RuleStatus.SYSTEM_ERROR;
                apiResult.is_reject = true;
                return apiResult;
            }

            // Values within ±2 SD are accepted immediately and skip all history lookups.
            if (Math.Abs(apiResult.result_sd.Value) <= 2.00)//检查是否小于2S
            {
                apiResult.comment = "QC OK";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_OK;
                apiResult.is_reject = false;
                return apiResult;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // Gated by R2. SD 3.4 is rejected as O1_3S; SD 2.6 continues down the ladder.
                if (Math.Abs(apiResult.result_sd.Value) > 3.00)//当前质控结果超过3S
                {
                    apiResult.comment = "O:1_3s";
                    apiResult.rule_status = (int)RuleStatus.O1_3S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // Same-level history from qcResults, matched by stringified instrument, sample and
                // test codes.
                listQcResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == thisqcSample.qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Example: current 2.3 and previous same-level 2.1 give 4.83 > 0 with 2.1 > 2, so
                // the result is rejected as O2_2S.
                if (listQcResult != null && listQcResult.Count > 0 && apiResult.result_sd.Value * listQcResult[0].result_sd.Value > 0 && Math.Abs(listQcResult[0].result_sd.Value) > 2.00)//当前质控结果超过2S
                {
                    apiResult.comment = "O:2_2s";
                    apiResult.rule_status = (int)RuleStatus.O2_2S;
                    apiResult.is_reject = true;
                    return apiResult;
                }


                //2_2s:不同水平的相邻的质控结果 需要自动重测
                List<Model.APIModel.QCSample> listQCsample = qcSamples.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Only the first entry of each level's history is examined in the check
                        // that follows.
                        var listLevelResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == listQCsample[i].qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // The first other level beyond 2 SD on the same side rejects the result as
                        // O2_2S_CROSS_LEVEL.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].result_sd.Value > 0 && Math.Abs(listLevelResult[0].result_sd.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:2_2s";
                            apiResult.rule_status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = qcSamples.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == listQCsample[i].qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Opposite-side test: a negative product with the other value's magnitude
                        // above 2 rejects as OR_4S.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].result_sd.Value < 0 && Math.Abs(listLevelResult[0].result_sd.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:R_4s";
                            apiResult.rule_status = (int)RuleStatus.OR_4S;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                if (listQcResult == null)
                {
                    // Built only if R3 did not already build it.
                    listQcResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == thisqcSample.qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }

                // Four points on one side beyond 1 SD. Example: current -2.3 with history -1.2,
                // -0.8, -1.5 fails because of -0.8.
                if (listQcResult != null && listQcResult.Count > 2 && (apiResult.result_sd < -1 && listQcResult[0].result_sd < -1 && listQcResult[1].result_sd < -1 && listQcResult[2].result_sd < -1 || (apiResult.result_sd > 1 && listQcResult[0].result_sd > 1 && listQcResult[1].result_sd > 1 && listQcResult[2].result_sd > 1)))
                {
                    apiResult.comment = "O:R_41s";
                    apiResult.rule_status = (int)RuleStatus.OR_41S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = qcResults.Where(x => (x.instrument_code.ToString() == instrument.instrument_code && x.sample_no.ToString() == thisqcSample.qc_sample_code && x.test_name_code.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Eleven points on one side beyond 1 SD, the current value plus indices 0 to 9,
                // reject as OR_10S.
                if (listQcResult != null && listQcResult.Count > 9 && (apiResult.result_sd < -1 && listQcResult[0].result_sd < -1 && listQcResult[1].result_sd < -1 && listQcResult[2].result_sd < -1 && listQcResult[3].result_sd < -1 && listQcResult[4].result_sd < -1 && listQcResult[5].result_sd < -1 && listQcResult[6].result_sd < -1 && listQcResult[7].result_sd < -1 && listQcResult[8].result_sd < -1 && listQcResult[9].result_sd < -1 || (apiResult.result_sd > 1 && listQcResult[0].result_sd > 1 && listQcResult[1].result_sd > 1 && listQcResult[2].result_sd > 1 && listQcResult[3].result_sd > 1 && listQcResult[4].result_sd > 1 && listQcResult[5].result_sd > 1 && listQcResult[6].result_sd > 1 && listQcResult[7].result_sd > 1 && listQcResult[8].result_sd > 1 && listQcResult[9].result_sd > 1)))
                {
                    apiResult.comment = "O:R_10s";
                    apiResult.rule_status = (int)RuleStatus.OR_10S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            // The fallback warning, not rejected.
            apiResult.comment = "W:1 2s";
            apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
            apiResult.is_reject = false;//1_2s不拒绝
            return apiResult;
        }
        /// <summary>
        /// Siemens结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="ListQCSample">所有的样本信息</param>
        /// <param name="sampleno">结果的样本号</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="listQCResult">质控品结果集</param>
        public APIResult APIAddResultSimens(AstmBeckmanPE.SimensASTMModel.Result rm, Model.APIModel.Instrument instrument, List<QCSample> ListQCSample, string sampleno, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<QcResult> listQCResult)
        {
            // The sample is resolved as in APIAddResult: the first enabled match, or null when
            // none.
            var thisqcSample = ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList().Count > 0 ? ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList()[0] : null;

            Model.APIResult apiResult = new APIResult();
            // This model exposes its completion time as DateTest. It is formatted to seconds like
            // the other variants.
            apiResult.complete_date_time = rm.DateTest.ToString("yyyy-MM-dd HH:mm:ss");
            // Flags come from ResultAbnormalFlags on this model.
            apiResult.flag = rm.ResultAbnormalFlags;
            apiResult.instrument_code = int.Parse(instrument.instrument_code);//仪器ID
            apiResult.range_code = testProgram.Range_ID;//项目范围ID
            // This model carries no reagent lot or serial, so both fields are sent as null. The
            // collection-workstation variant below sends empty strings instead.
            apiResult.reagent_lot = null; //试剂批号
            apiResult.reagent_serial = null;// 试剂瓶号
            // The measured value is converted to text with ToString, so its rendering follows that
            // type's default formatting.
            apiResult.result = rm.DataValue.ToString();  //质控品结果
            apiResult.result_sd = rm.Result_SD; //结果SD
            // 0 when no enabled sample matched. A match must carry a numeric code.
            apiResult.sample_no = thisqcSample != null ? int.Parse(thisqcSample.qc_sample_code) : 0;
            apiResult.test_name_code = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            apiResult.units = rm.Units; //单位
            apiResult.status = rm.ResultStatus;//质控状态 基本都为Final
            apiResult.reagent_factory_id = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            apiResult.si_result = rm.SI_Result; //SI结果单位转换用	

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            List<Model.QcResult> listQcResult = null;//质控结果的列表
            // A null rule yields a non-rejecting warning that still carries the measurement.
            if (westgard == null)//检查是否能获取到判控规则
            {
                apiResult.comment = "RULE is null";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
                apiResult.is_reject = false;
                return apiResult;
            }
            // A missing SD is rejected as a system error before any arithmetic on it.
            if (!apiResult.result_sd.HasValue)//检查SD是否存在
            {
                apiResult.comment = "SD is null";
                apiResult.rule_status = (int)RuleStatus.SYSTEM_ERROR;//数据处理问题
                apiResult.is_reject = true;
                return apiResult;
            }

            // Inclusive ±2 bound for acceptance.
            if (Math.Abs(apiResult.result_sd.Value) <= 2.00)//检查是否小于2S
            {
                apiResult.comment = "QC OK";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_OK;
                apiResult.is_reject = false;
                return apiResult;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // Gated by R2, strict bound: an SD of exactly 3.00 passes this check.
                if (Math.Abs(apiResult.result_sd.Value) > 3.00)//当前质控结果超过3S
                {
                    apiResult.comment = "O:1_3s";
                    apiResult.rule_status = (int)RuleStatus.O1_3S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // A null sample code here, with no enabled match, yields an empty history and
                // silences the same-level checks.
                listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Previous same-level value on the same side and beyond 2 SD rejects as O2_2S.
                // Example: 2.2 after 2.9.
                if (listQcResult != null && listQcResult.Count > 0 && apiResult.result_sd.Value * listQcResult[0].Result_SD.Value > 0 && Math.Abs(listQcResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                {
                    apiResult.comment = "O:2_2s";
                    apiResult.rule_status = (int)RuleStatus.O2_2S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
                //2_2s:不同水平的相邻的质控结果 需要自动重测
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each candidate level's history of this test, taken from listQCResult.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // The first level in list order that meets the same-side, beyond-2 test
                        // decides the cross-level rejection.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value > 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:2_2s";
                            apiResult.rule_status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Example: current -2.1 and other level 2.5 give -5.25 < 0, which rejects
                        // as OR_4S.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value < 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:R_4s";
                            apiResult.rule_status = (int)RuleStatus.OR_4S;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                if (listQcResult == null)
                {
                    // Filtered here only when R3 was off; otherwise the earlier list is reused.
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }

                // Needs three earlier same-level values, all beyond 1 SD on the current value's
                // side.
                if (listQcResult != null && listQcResult.Count > 2 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_41s";
                    apiResult.rule_status = (int)RuleStatus.OR_41S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Needs ten earlier same-level values beyond 1 SD on the same side. With fewer
                // entries the check is skipped.
                if (listQcResult != null && listQcResult.Count > 9 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 && listQcResult[3].Result_SD < -1 && listQcResult[4].Result_SD < -1 && listQcResult[5].Result_SD < -1 && listQcResult[6].Result_SD < -1 && listQcResult[7].Result_SD < -1 && listQcResult[8].Result_SD < -1 && listQcResult[9].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1 && listQcResult[3].Result_SD > 1 && listQcResult[4].Result_SD > 1 && listQcResult[5].Result_SD > 1 && listQcResult[6].Result_SD > 1 && listQcResult[7].Result_SD > 1 && listQcResult[8].Result_SD > 1 && listQcResult[9].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_10s";
                    apiResult.rule_status = (int)RuleStatus.OR_10S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            // Fallback: a 1_2s warning that does not reject.
            apiResult.comment = "W:1 2s";
            apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
            apiResult.is_reject = false;//1_2s不拒绝
            return apiResult;
        }
        /// <summary>
        ///采集工作站结果处理
        /// </summary>
        /// <param name="rm">上传结果模型</param>
        /// <param name="instrument">当前仪器</param>
        /// <param name="ListQCSample">所有的样本信息</param>
        /// <param name="sampleno">结果的样本号</param>
        /// <param name="testProgram">结果对应项目</param>
        /// <param name="qcLevelTestItem">质控品水平包含的检测项目</param>
        /// <param name="westgard">质控品对应的检测项目的Westgard对象</param>
        /// <param name="listQCResult">质控品结果集</param>
        public APIResult APIAddResultSolraVel(Model.SolraVel.ResultRecord rm, Model.APIModel.Instrument instrument, List<QCSample> ListQCSample, string sampleno, TestProgram testProgram, QCLevelTestItem qcLevelTestItem, Westgard westgard, List<QcResult> listQCResult)
        {
            // First enabled sample with this instrument and sample number, or null.
            var thisqcSample = ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList().Count > 0 ? ListQCSample.Where(x => x.instrument_code == instrument.instrument_code && x.qc_sample_no == sampleno && x.enable).ToList()[0] : null;

            Model.APIResult apiResult = new APIResult();
            // A default DateTime means the record had no completion time. The current local time
            // is substituted, formatted to seconds.
            apiResult.complete_date_time = rm.DateTimeTestCompleted == new DateTime() ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : rm.DateTimeTestCompleted.ToString("yyyy-MM-dd HH:mm:ss");
            // An empty or null flag is sent as "N", so the field is never blank in the output.
            apiResult.flag = string.IsNullOrEmpty(rm.ResultAbnormalFlags) ? "N" : rm.ResultAbnormalFlags;
            apiResult.instrument_code = int.Parse(instrument.instrument_code);//仪器ID
            apiResult.range_code = testProgram.Range_ID;//项目范围ID
            // Reagent lot and serial are sent as empty strings here, not null.
            apiResult.reagent_lot = ""; //试剂批号
            apiResult.reagent_serial = "";// 试剂瓶号
            // The measurement is taken as it arrives in the record, without conversion.
            apiResult.result = rm.DataorMeasurementValue;  //质控品结果
            apiResult.result_sd = rm.Result_SD; //结果SD
            apiResult.sample_no = thisqcSample != null ? int.Parse(thisqcSample.qc_sample_code) : 0;
            apiResult.test_name_code = int.Parse(qcLevelTestItem.test_name_id);//检测项目字典（检测项目对应仪器的通道）ID
            // An empty or null unit is replaced with ng/mL. Any unit the record does carry is
            // passed through unchanged.
            apiResult.units = string.IsNullOrEmpty(rm.Units) ? "ng/mL" : rm.Units; //单位,要求当前为空时返回ng/mL
            apiResult.status = rm.ResultStatus;//质控状态 基本都为Final
            apiResult.reagent_factory_id = testProgram.Reagent_Factory_ID;//试剂该厂商ID          
            apiResult.si_result = rm.SI_Result; //SI结果单位转换用	
            // Only the time of day is kept here. It is taken from the completion time or, when
            // that is the default value, from the current clock, like complete_date_time above.
            apiResult.receive_time = rm.DateTimeTestCompleted == new DateTime() ? DateTime.Now.ToString("HH:mm:ss") : rm.DateTimeTestCompleted.ToString("HH:mm:ss");

            //验证质控结果所属规则
            QcResultBll qr_bll = new QcResultBll();//生成结果质控的BLL
            QcSampleBll qs_bll = new QcSampleBll();//质控品的BLL
            List<Model.QcResult> listQcResult = null;//质控结果的列表
            // A null rule yields a non-rejecting warning, after all the defaults above have been
            // applied.
            if (westgard == null)//检查是否能获取到判控规则
            {
                apiResult.comment = "RULE is null";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
                apiResult.is_reject = false;
                return apiResult;
            }
            // Rejected as a system error when the record has no SD.
            if (!apiResult.result_sd.HasValue)//检查SD是否存在
            {
                apiResult.comment = "SD is null";
                apiResult.rule_status = (int)RuleStatus.SYSTEM_ERROR;//数据处理问题
                apiResult.is_reject = true;
                return apiResult;
            }

            // Within ±2 SD, bounds included, the result is OK and no history is read.
            if (Math.Abs(apiResult.result_sd.Value) <= 2.00)//检查是否小于2S
            {
                apiResult.comment = "QC OK";
                apiResult.rule_status = (int)RuleStatus.WESTGARD_OK;
                apiResult.is_reject = false;
                return apiResult;
            }
            //进入这里说明有报警需要判控规则
            ///R1:过程仿真值,检测是否大于3S
            if (westgard.R2 == true)
            {
                // Gated by R2. Example: an SD of 4.0 is rejected as O1_3S.
                if (Math.Abs(apiResult.result_sd.Value) > 3.00)//当前质控结果超过3S
                {
                    apiResult.comment = "O:1_3s";
                    apiResult.rule_status = (int)RuleStatus.O1_3S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R2:判断当前样本前一个值
            ///2_2s:同一水平的相邻两个质控品值超过2s
            if (westgard.R3 == true)
            {
                // Same-level history; empty when no enabled sample matched, because the code
                // compared is then null.
                listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                // Previous same-level value on the same side beyond 2 SD rejects as O2_2S. The
                // product test also rejects two negatives, such as -2.4 after -2.2.
                if (listQcResult != null && listQcResult.Count > 0 && apiResult.result_sd.Value * listQcResult[0].Result_SD.Value > 0 && Math.Abs(listQcResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                {
                    apiResult.comment = "O:2_2s";
                    apiResult.rule_status = (int)RuleStatus.O2_2S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
                //2_2s:不同水平的相邻的质控结果 需要自动重测
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        // Each level's history for this test on this instrument. Only its latest
                        // entry by list order is used.
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // The first qualifying other level rejects the result as a cross-level
                        // 2_2s.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value > 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:2_2s";
                            apiResult.rule_status = (int)RuleStatus.O2_2S_CROSS_LEVEL;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R4:R_4s,相邻的质控结果分别在mean的两侧且超过2s。
            if (westgard.R4 == true)
            {
                //不同水平的相邻的质控结果
                List<Model.APIModel.QCSample> listQCsample = ListQCSample.Where(x => (x.instrument_code == instrument.instrument_code && x.qc_sample_no != sampleno)).ToList();
                if (listQCsample != null)
                {
                    for (int i = 0; i < listQCsample.Count; i++)
                    {
                        var listLevelResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == listQCsample[i].qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                        // Opposite-side test. Example: current 2.4 and other level -2.9 give -6.96
                        // < 0, which rejects as OR_4S.
                        if (listLevelResult != null && listLevelResult.Count > 0 && apiResult.result_sd.Value * listLevelResult[0].Result_SD.Value < 0 && Math.Abs(listLevelResult[0].Result_SD.Value) > 2.00)//当前质控结果超过2S
                        {
                            apiResult.comment = "O:R_4s";
                            apiResult.rule_status = (int)RuleStatus.OR_4S;
                            apiResult.is_reject = true;
                            return apiResult;
                        }
                    }
                }
            }
            ///R5:4_1s,出现连续4个点在mean的同一侧且超过1s。
            if (westgard.R5 == true)
            {
                if (listQcResult == null)
                {
                    // Built here when R3 was off; otherwise the earlier same-level list is reused.
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }

                // Four points beyond 1 SD on one side. Example: current 2.5 with history 1.1, 1.4,
                // 1.9 rejects as OR_41S.
                if (listQcResult != null && listQcResult.Count > 2 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_41s";
                    apiResult.rule_status = (int)RuleStatus.OR_41S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            ///R6:10x,出现连续10个点在mean的一侧。
            if (westgard.R6 == true)
            {
                if (listQcResult == null)
                {
                    listQcResult = listQCResult.Where(x => (x.Instrument_ID.ToString() == instrument.instrument_code && x.Sample_ID.ToString() == thisqcSample?.qc_sample_code && x.Test_Name_ID.ToString() == qcLevelTestItem.test_name_id)).ToList();
                }
                // Eleven points beyond 1 SD on one side reject as OR_10S. The check is skipped
                // when fewer than ten history entries exist.
                if (listQcResult != null && listQcResult.Count > 9 && (apiResult.result_sd < -1 && listQcResult[0].Result_SD < -1 && listQcResult[1].Result_SD < -1 && listQcResult[2].Result_SD < -1 && listQcResult[3].Result_SD < -1 && listQcResult[4].Result_SD < -1 && listQcResult[5].Result_SD < -1 && listQcResult[6].Result_SD < -1 && listQcResult[7].Result_SD < -1 && listQcResult[8].Result_SD < -1 && listQcResult[9].Result_SD < -1 || (apiResult.result_sd > 1 && listQcResult[0].Result_SD > 1 && listQcResult[1].Result_SD > 1 && listQcResult[2].Result_SD > 1 && listQcResult[3].Result_SD > 1 && listQcResult[4].Result_SD > 1 && listQcResult[5].Result_SD > 1 && listQcResult[6].Result_SD > 1 && listQcResult[7].Result_SD > 1 && listQcResult[8].Result_SD > 1 && listQcResult[9].Result_SD > 1)))
                {
                    apiResult.comment = "O:R_10s";
                    apiResult.rule_status = (int)RuleStatus.OR_10S;
                    apiResult.is_reject = true;
                    return apiResult;
                }
            }
            // No enabled rule fired for a value beyond 2 SD, so the result is returned as a
            // non-rejecting 1_2s warning.
            apiResult.comment = "W:1 2s";
            apiResult.rule_status = (int)RuleStatus.WESTGARD_WARN;
            apiResult.is_reject = false;//1_2s不拒绝
            return apiResult;
        }
    }
}
