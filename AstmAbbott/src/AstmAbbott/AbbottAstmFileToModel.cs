/*
 * Turns already-split ASTM record fields into models. Parse maps an R (result) record into any
 * AbbottResultModel type. CommentToModel maps a C (comment) record whose text field is itself a
 * ^-separated list. Both read fields by position and use At, so a short component list yields
 * empty strings instead of throwing.
 */
using System;
using System.Globalization;

namespace AstmAbbott
{
    public class AbbottAstmFileToModel
    {
        /// <summary>
        /// R记录: R|seq|^^^assay no^assay name^dilution^status^reagent lot^reagent serial^control lot^result type|value|units|range|flags|nature|status|change|operator|start|completed|instrument
        /// 例如 R|1|^^^16^TSH^UNDILUTED^^28034LI00^12345^^F|2.51|uIU/mL|0.35 TO 4.94|N||F||ADMIN^ADMIN||20240101120000|i1SR00001
        /// 完成时间无法解析时取当前时间(同AstmBeckman5000, useNow不用)
        /// </summary>
        public AbbottResultModel ResultFileToModel(string[] results, bool useNowForCompleteTime)
        {
            // Gives the same result as Parse with the base type, including null when the record
            // has fewer than 14 fields.
            return Parse<AbbottResultModel>(results);
        }

        /// <summary>
        /// The new() constraint lets callers such as the AlinIQ parser get their own derived type
        /// filled by this same field mapping.
        /// </summary>
        public T Parse<T>(string[] results) where T : AbbottResultModel, new()
        {
            // Fields 0 to 13 are read directly below, so a shorter array returns null rather than
            // indexing past the end.
            if (results.Length < 14)
                return null;
            var result = new T();
            // Field 2 holds the ^-components of the test id. For
            // ^^^16^TSH^UNDILUTED^^28034LI00^12345^^F, index 3 is 16, index 4 is TSH, index 7 is
            // the reagent lot and index 10 is F.
            string[] t = results[2].Split('^');
            result.RecordIdentifier = results[0];
            // int.Parse throws on a missing or non-numeric sequence number, and no fallback is
            // applied.
            result.SequenceNumber = int.Parse(results[1]);
            result.LocalCode = At(t, 3).Trim();
            result.TestName = At(t, 4);
            result.Dilution = At(t, 5);
            result.TestStatus = At(t, 6);
            result.ReagentLot = At(t, 7);
            result.ReagentSerial = At(t, 8);
            result.ControlLot = At(t, 9);
            result.TestType = At(t, 10);
            // Keeps only the text before the first ^, ( or ), with spaces removed, so 3.2 (H)
            // gives 3.2.
            string v = results[3].Split('^', '(', ')')[0].Replace(" ", "");
            // When that leading part is empty, as for ^^5, the whole field minus its ^ characters
            // is used instead, giving 5.
            result.ResultValue = v == "" ? results[3].Replace("^", "") : v;
            result.Units = results[4];
            result.ReferenceRanges = results[5];
            result.AbnormalFlags = results[6];
            result.NatureofAbnormalityTesting = results[7];
            result.ResultStatus = results[8];
            result.DateofChange = results[9];
            result.OperatorIdentification = results[10];
            result.DateTimeTestStarted = results[11];
            DateTime dtime;
            // A missing or malformed completion time (anything other than 14 digits in
            // yyyyMMddHHmmss) falls back to the local current time instead of failing.
            if (!DateTime.TryParseExact(results[12], "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out dtime))
            {
                dtime = DateTime.Now;
            }
            result.DateTimeTestCompleted = dtime;
            // Only the first ^-component of field 13, trimmed, is kept as the instrument id.
            result.InstrumentIdentification = results[13].Split('^')[0].Trim();
            return result;
        }

        /// <summary>
        /// C记录: C|1|I|SS^20240101120000^RSM1^12^5|G
        /// </summary>
        public AbbottCommentModel CommentToModel(string[] results)
        {
            // Field 3 is code^time^refrigerator^rack^position. At keeps a short record from
            // throwing here, though results[0] below still needs a non-empty array.
            string[] t = At(results, 3).Split('^');
            int rack, pos;
            // A missing or non-numeric rack or position stays 0, because TryParse sets the out
            // value to zero on failure. For SS^...^RSM1^12^5 they become 12 and 5.
            int.TryParse(At(t, 3), out rack);
            int.TryParse(At(t, 4), out pos);
            int seq;
            int.TryParse(At(results, 1), out seq);
            return new AbbottCommentModel
            {
                RecordIdentifier = results[0],
                SequenceNumber = seq,
                CommentSource = At(results, 2),
                CommentType = At(results, 4).Trim(),
                CommentText = new CommentText
                {
                    CommentCode = At(t, 0).Trim(),
                    MessageDT = At(t, 1).Trim(),
                    RefrigeratorCode = At(t, 2).Trim(),
                    RackID = rack,
                    Position = pos
                }
            };
        }

        static string At(string[] a, int i)
        {
            // An out-of-range index gives an empty string, so optional trailing components read as
            // blank.
            return i < a.Length ? a[i] : "";
        }
    }
}
