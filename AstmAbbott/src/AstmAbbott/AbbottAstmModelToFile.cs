/*
 * Builds one outgoing ASTM test request for a QC sample as header, patient, order and terminator
 * records joined by CRLF, with the current time stamped in both the H and O records.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstmAbbott
{
    public class AbbottAstmModelToFile
    {
        /// <summary>
        /// ASTM请求 H/P/O/L, 同AstmBeckman5000.AstmModelToFile.APITestRequest
        /// </summary>
        public string APITestRequest(Model.APIModel.QCSample s, List<Model.RunTask> list, string ActionCode)
        {
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            string no = s.qc_sample_no;
            // Each test becomes ^^^ plus its trimmed LIS code, joined by the \ repeat delimiter:
            // codes 16 and 17 give ^^^16\^^^17. An empty list leaves the field empty.
            string tests = string.Join(@"\", list.Select(x => "^^^" + x.Lis_Code.Trim()));
            return $"H|\\^&|||SMARTQC||||||||1|{now}\r\n" +
                $"P|1||{no}|{no}|{no}||20190611|M{new string('|', 22)}\r\n" +
                $"O|1|{no}||{tests}|{s.priority}||{now}||||{ActionCode}||||{s.sample_type}|||||||\r\nL|1";
        }
    }
}
