/*
 * Converts one result record, already split into an array of fields, into a ResultRecord by
 * copying each field from a fixed index. It also parses the completion time.
 */
using System;
using System.Globalization;
using Model.APIModel;
using Model.SolraVel;

namespace AstmBeckmanPE.SolraVel
{
    public class AstmStrToModel
    {
        #region ASTM solravel
        public ResultRecord ResultFileToModel(string[] results, bool useNowForCompleteTime)
        {
            ResultRecord result = new ResultRecord();
            // With fewer than 14 fields the method returns null instead of a partial record, so
            // callers must check for null.
            if (results.Length < 14)
            {
                return null;
            }
            result.ResultUploadtoLIS = results[0];
            result.SequenceNumber = results[1];
            // Keeps only the fourth "^" component, so "^^^GLU" yields "GLU". Fewer than four
            // components throws IndexOutOfRangeException.
            result.UniversalTestID = results[2].Split('^')[3];
            result.DataorMeasurementValue = results[3];
            result.Units = results[4];
            result.ReferenceRanges = results[5];
            result.ResultAbnormalFlags = results[6];
            result.NatureofAbnormalityTesting = results[7];
            result.ResultStatus = results[8];
            result.DataofChangeinInstrumentNormativeValuesorUnits = results[9];
            result.OperatorIdentification = results[10];
            result.DateTimeTestStarted = results[11];

            // A completion time that doesn't match the 14-digit pattern, including an empty one,
            // falls back to the current local time instead of failing.
            if (!DateTime.TryParseExact(results[12], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime endTime))
            {
                endTime = DateTime.Now;
            }
            result.DateTimeTestCompleted = endTime;

            result.InstrumentIdentification = results[13];
            return result;
        }

        #endregion
    }
}
