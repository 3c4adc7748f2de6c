/*
 * Reads test program records for quality-control samples and instruments from the local MySQL
 * test_program table, and reads or updates them through the remote QC web API. Each local query
 * appends its own parameterized filter to one shared column list and hands the SQL to the
 * data-access object, whose result may be null and is checked for that. The API methods join the
 * ApiBaseUrl setting (with a built-in fallback) to an endpoint path, send the arguments as named
 * string parameters, and turn the JSON reply into models. Extra header dictionaries are optional
 * and are forwarded only when supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySqlX.XDevAPI.Relational;

namespace Bll
{
    /// <summary>
    /// 测试程序逻辑层
    /// </summary>
    public class TestProgramBll
    {
        readonly Dal.TestProgramDal dal = new Dal.TestProgramDal();
        readonly Dal.TestNameProgramDal namedal = new Dal.TestNameProgramDal();
        /// <summary>
        /// Shared SELECT prefix with no WHERE clause, so each query method adds its own " where
        /// ..." filter after it.
        /// </summary>
        readonly string sqlbase = $@"SELECT id,create_time,update_time,qc_level_test_item_id,lis_code,instrument_code,unit,instrument_id,
                        sample_id,enable,is_vir_test,first_run_time,run_interval,interval_type,run_times,result_status,range_id,
                        auto_rerun,is_statistics,statistics_count,test_value,reagent_factory_id,si_ratio,slope,offset  
                        from test_program";
         /// <summary>
        ///  判断质控品项目组合是否包含LIS未设置的项目
        /// </summary>
        /// <param name="qcSample"></param>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public bool IsCludeNullLisCode(Model.QcSample qcSample, Model.Instrument instrument)
        {
            // Matches enabled rows for this sample and instrument whose lis_code is NULL or an
            // empty string. is_vir_test is not filtered, so virtual tests count as well.
            string sql = sqlbase + $@" where (ISNULL(lis_code) or lis_code='') and sample_id=@SampleID and instrument_id=@InstrumentID and enable=true";
            MySql.Data.MySqlClient.MySqlParameter[] param = new MySql.Data.MySqlClient.MySqlParameter[]
            {
                new MySql.Data.MySqlClient.MySqlParameter("@SampleID",qcSample.ID),
                new MySql.Data.MySqlClient.MySqlParameter("@InstrumentID",instrument.ID)
            };
            List<Model.TestProgram> testPrograms = dal.GetTestPrograms(sql, param);
            // A null result from the data layer is treated like an empty list, so the answer is
            // false. It is true as soon as one matching row exists.
            if (testPrograms == null)
            {
                return false;
            }
            else
            {
                if (testPrograms.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取仪器的测试程序
        /// </summary>
        /// <param name="automationid"></param>
        /// <returns></returns>
        public List<Model.TestProgram> GetTestProgram(int automationid)
        {
            // The subquery collects every instrument belonging to the automation line. Only
            // enabled, non-virtual programs on those instruments are returned.
            string sql = $@"{sqlbase} where instrument_id in (select id from instrument where automation_id = @automation_id) and is_vir_test=false and enable = true";
            MySql.Data.MySqlClient.MySqlParameter param = new MySql.Data.MySqlClient.MySqlParameter("@automation_id", automationid);
            List<Model.TestProgram> testPrograms = dal.GetTestPrograms(sql, param);

            // Both branches return the list unchanged, so a null from the data layer reaches the
            // caller, who must check for it.
            if (testPrograms == null)
                return null;
            else
                return testPrograms;
        }


        /// <summary>
        ///  根据质控品和仪器获取虚拟测试
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="qcSample"></param>
        /// <returns></returns>
        public Model.TestProgram GetVirTestProgram(Model.Instrument instrument, Model.QcSample qcSample)
        {
            string sql = sqlbase + $@" where sample_id=@SampleID and instrument_id=@InstrumentID and enable=true and is_vir_test=true";
            MySql.Data.MySqlClient.MySqlParameter[] param = new MySql.Data.MySqlClient.MySqlParameter[]
            {
                new MySql.Data.MySqlClient.MySqlParameter("@SampleID",qcSample.ID),
                new MySql.Data.MySqlClient.MySqlParameter("@InstrumentID",instrument.ID)
            };

            // The virtual test is returned only when exactly one row matches. With zero rows, or
            // two or more for the same sample and instrument, the result is null, so duplicates
            // look the same as no match.
            List<Model.TestProgram> lvt = dal.GetTestPrograms(sql, param);
            if (lvt == null)
            {
                return null;
            }
            else if (lvt.Count == 1)
            {

                return lvt[0];
            }
            else
                return null;
        }

        #region API

        /// <summary>
        /// 根据仪器ID获取测试项目组合信息
        /// </summary>
        /// <param name="instrumentID"></param>
        /// <param name="type">1：检验项目；2：自动维护；3：试剂更换@仪器消毒@液路维护@光度计保护；4：切换</param>
        /// <returns></returns>
        public List<Model.TestProgram> APIGetListTestProgram(int instrumentID, string type,
            params Dictionary<string, string>[] dicHeaders)
        {
            // 质控状态(result_status)随结果变化，不缓存
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://qc-api.example/smartqcApi/") + "/bus/qc/testProgram/get";
            List<Model.TestProgram> Programs = new List<Model.TestProgram>();
            Dictionary<string, string> dicParas = new Dictionary<string, string>();
            dicParas.Add("instrument_id", instrumentID.ToString());
            dicParas.Add("type", type);

            Model.APIModel.JsonBaseData<List<Model.TestProgram>> jsonBaseData;
            // Only the first header dictionary is forwarded; any further ones are ignored here.
            if (dicHeaders.Length > 0)
                jsonBaseData = new Bll.APIInfoToClient.GetModelFromJson<List<Model.TestProgram>>().GetJsonData(url, dicParas, dicHeaders[0]);
            else
                jsonBaseData = new Bll.APIInfoToClient.GetModelFromJson<List<Model.TestProgram>>().GetJsonData(url, dicParas);

            // The reply's data is copied into a fresh list, so the caller does not hold the
            // deserialized object's own list.
            Programs.AddRange(jsonBaseData.Data);
            return Programs;
        }

        /// <summary>
        /// 操作测试程序状态
        /// </summary>
        /// <param name="resultStatus">执行结果：1:通过，2:未通过</param>
        /// <param name="autoRerun">是否可以重测</param>
        /// <param name="testProgramID">测试程序编号</param>
        /// <param name="sampleID">质控品编号</param>
        /// <param name="dicHeaders"></param>
        /// <returns></returns>
        public Model.APIModel.ReturnJson UpdateTestProgramStatus(
    string resultStatus,
    bool autoRerun,
    string testProgramID,
    string sampleID,
    params Dictionary<string, string>[] dicHeaders)
        {
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://qc-api.example/smartqcApi/") + "/bus/qc/testProgram/updateTestProgramStatus";

            // The parameter names differ from the argument names: sampleID goes out as sample_code
            // and testProgramID as test_program_code. autoRerun is encoded as "1" for true and "0"
            // for false, e.g. false sends auto_rerun=0. resultStatus is passed through unchecked.
            var dicParas = new Dictionary<string, string>
    {
        { "result_status", resultStatus },
        { "auto_rerun", autoRerun ? "1" : "0" },
        { "sample_code", sampleID },
        { "test_program_code", testProgramID }
    };

            // Unlike the GET method above, every supplied header dictionary is passed on. When
            // none are given, an explicit empty array is sent.
            string json = dicHeaders.Length > 0
                ? Common.Utils.Post(url, dicParas, dicHeaders)
                : Common.Utils.Post(url, dicParas, Array.Empty<Dictionary<string, string>>());

            // The reply text is parsed into the base JSON type and then cast to ReturnJson. The
            // cast throws InvalidCastException if the parser returns an object of another type.
            return (Model.APIModel.ReturnJson)new Bll.APIInfoToClient.JsonToModel<Model.APIModel.ReturnJson>().GetJsonBaseFromJson(json);
        }

        #endregion
    }
}
