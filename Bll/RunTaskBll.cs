/*
 * Creates a run task through the API. The instrument, QC sample and test program ids arrive as
 * strings and are parsed to integers, so non-numeric input throws FormatException before any
 * request. The task is posted as JSON with the LIS code and run time as given, and the raw
 * response is read into a ReturnJson.
 */
using Bll.APIInfoToClient;
using DBHelper;
using Model.APIModel;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace Bll
{
    public class RunTaskBll
    {

        public ReturnJson APIPostRunTask(string instrumentID, string qcsamplesID, string testprogramID,string liscode,string runTime ,params Dictionary<string, string>[] dicHeaders)
        {
            string url = Common.Utils.GetConfig("ApiBaseUrl", "https://smartx.valvoto.com/smartqcApi/") + "/bus/runTask/create";
            var rt = new CreatRunTask();
            rt.sample_code = int.Parse(qcsamplesID);
            rt.instrument_code = int.Parse(instrumentID);
            rt.test_program_code = int.Parse(testprogramID);
            rt.lis_code = liscode;
            rt.run_time = runTime;
            string json = new ModelToJson<CreatRunTask>().ModelDataToJson(rt);
            string response;
            if (dicHeaders.Length != 0)
            {
                response = Common.Utils.PostSubmit(url, json, dicHeaders);
            }
            else
            {
                response = Common.Utils.PostSubmit(url, json);
            }

            // The result of GetJsonBaseFromJson is cast to ReturnJson, so an object of any other
            // type would throw InvalidCastException.
            return (ReturnJson)new JsonToModel<ReturnJson>().GetJsonBaseFromJson(response);
        }
    }
}
