/*
 * Turns the already split fields of an incoming result record into a model object, returning null
 * when fewer than 14 fields arrive. ResultFileToModel keeps most fields as raw strings and falls
 * back to the current time for a bad completion time. ResultFileToModelSimens trims fields and
 * parses numbers and dates strictly, so malformed input throws there.
 */
using static AstmBeckman5000.SimensASTMModel;
using System;
using System.Globalization;
using static AstmBeckman5000.SimensASTMModel.Result;

namespace AstmBeckman5000
{
    public class AstmFileToModel
    {

        public ResultModel ResultFileToModel(string[] results, bool useNowForCompleteTime)
        {
            var result = new ResultModel();
            if (results.Length < 14)
                return null;
            result.RecordIdentifier = results[0];
            result.SequenceNumber = int.Parse(results[1]);
            // Component indexes of the test ID field: for "^^^ALB^1^L7^S9" the '^' split gives
            // index 3 "ALB", 5 "L7" and 6 "S9"; fewer components throw IndexOutOfRangeException.
            result.LocalCode = results[2].Split('^')[3];
            result.ReagentLot = results[2].Split('^')[5];
            result.ReagentSerial = results[2].Split('^')[6];
            // The value is the text before any '^', '(' or ')', with spaces removed, so "3.4 (H)"
            // gives "3.4"; if that is empty, as for "^5.2", the whole field with '^' removed is
            // used instead.
            if (results[3].Split('^', '(', ')')[0].Replace(" ", "") == "")
            {
                result.ResultValue = results[3].Replace("^", "");
            }
            else
            {
                result.ResultValue = results[3].Split('^', '(', ')')[0].Replace(" ", "");
            }
            result.Units = results[4];
            result.ReferenceRanges = results[5];
            result.AbnormalFlags = results[6];
            result.NatureofAbnormalityTesting = results[7];
            result.ResultStatus = results[8];
            result.DateofChange = results[9];
            result.OperatorIdentification = results[10];
            result.DateTimeTestStarted = results[11];
            DateTime dtime;
            if (!DateTime.TryParseExact(results[12], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out dtime))
            {
                dtime = DateTime.Now;
            }
            result.DateTimeTestCompleted = dtime;
            result.InstrumentIdentification = results[13].Trim();
            return result;
        }

        public Result ResultFileToModelSimens(string[] results, bool useNowForCompleteTime)
        {
            var result = new Result();
            if (results.Length < 14)
                return null;
            result.RecordTypeID = results[0].Trim();
            result.SequenceNumber = int.Parse(results[1].Trim());
            result.UniversalTestID = results[2].Trim();
            result.DataValue = double.Parse(results[3].Trim(), CultureInfo.InvariantCulture);
            result.Units = results[4].Trim();
            result.ReferenceRanges = results[5].Trim();
            result.ResultAbnormalFlags = results[6].Trim();
            result.ResultStatus = results[8].Trim();
            if (useNowForCompleteTime) result.DateTest = DateTime.Now;
            else result.DateTest = DateTime.ParseExact(results[12], "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
            // "A-7" gives system "A" and module "7"; a value without '-' makes the module lookup
            // throw.
            result.SystemSerialNumber = results[13].Trim().Split('-')[0];
            result.ModuleSerialNumber = results[13].Trim().Split('-')[1];
            return result;
        }
    }
}
