/*
 * Looks up LbSample rows through one LbSampleDal and derives a patient last name from a sample's
 * BLOB. GetPatientLastNameBySampleID takes the first row for the SampleID, turns its BlobData into
 * ISO-8859-1 text, writes that text to ParsedData under the application base directory, and asks
 * HexBlobParser for the PatientLastName field. Every failure, from a blank ID to an exception,
 * falls back to returning the SampleID itself. File writing errors are swallowed, so they never
 * change the result.
 */
using RALMETECDal;
using System;
using System.Collections.Generic;
using MelneRo;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.IO;
using Common;

namespace RALMETECBll
{
    /// <summary>
    /// LbSampleBLL 的摘要说明
    /// </summary>
    public class LbSampleBll
    {
        private readonly LbSampleDal dal = new LbSampleDal();

        /// <summary>
        /// 获取LbSample数据列表
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数</param>
        /// <returns>LbSampleModel列表</returns>
        public List<LbSampleModel> GetLbSampleList(string sql, params SqlParameter[] parameters)
        {
            // as yields null when the DAL result is not a List<LbSampleModel>;
            // GetPatientLastNameBySampleID treats null the same as no rows.
            return dal.GetLbSampleList(sql, parameters) as List<LbSampleModel>;
        }

        /// <summary>
        /// 根据SampleID查询LbSample数据
        /// </summary>
        /// <param name="sampleID">样本ID</param>
        /// <returns>LbSampleModel列表，SampleID为空时返回空列表</returns>
        public List<LbSampleModel> GetLbSampleBySampleID(string sampleID)
        {
            // A blank ID returns an empty list without a database call.
            if (string.IsNullOrWhiteSpace(sampleID))
            {
                return new List<LbSampleModel>();
            }
            
            string sql = "SELECT * FROM LbSample WHERE SampleID = @SampleID";
            SqlParameter para = new SqlParameter("@SampleID", sampleID);
            return GetLbSampleList(sql, para);
        }
        
        /// <summary>
        /// 获取所有LbSample数据
        /// </summary>
        /// <returns>LbSampleModel列表</returns>
        public List<LbSampleModel> GetAllLbSampleList()
        {
            // No parameters are bound, so every LbSample row is loaded.
            string sql = "SELECT * FROM LbSample";
            return GetLbSampleList(sql);
        }

        /// <summary>
        /// 根据SampleID查询PatientLastName
        /// </summary>
        /// <param name="sampleID">样本ID</param>
        /// <returns>PatientLastName，如果找不到则返回SampleID</returns>
        public string GetPatientLastNameBySampleID(string sampleID)
        {
            // ISO-8859-1 maps each byte 0–255 to exactly one char, so the text keeps the bytes one
            // to one; for example byte 0xC3 becomes 'Ã' instead of starting a UTF-8 sequence.
            try
            {
                var lbSamples = GetLbSampleBySampleID(sampleID);
                if (lbSamples == null || lbSamples.Count == 0)
                {
                    return sampleID; // 如果没有找到，返回原始SampleID
                }

                // Only the first row is used when several share the SampleID; SELECT * has no
                // ORDER BY, so the database decides which row comes first.
                var lbSample = lbSamples[0];
                if (lbSample.BlobData == null || lbSample.BlobData.Length == 0)
                {
                    return sampleID; // 如果BLOB数据为空，返回原始SampleID
                }

                // 使用ISO-8859-1保持字节一致性
                string blobText = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(lbSample.BlobData);
                
                // 保存解析数据到文本文件
                SaveParsedDataToFile(blobText, sampleID);
                
                // 使用HexBlobParser解析BLOB中的十六进制数据，提取PatientLastName
                string patientLastName = ExtractPatientLastNameFromBlob(lbSample.BlobData, sampleID);
                
                // 如果解析失败或返回空值，返回原始SampleID
                if (string.IsNullOrEmpty(patientLastName))
                {
                    patientLastName = sampleID;
                }

                return patientLastName;
            }
            catch (Exception)
            {
                // 如果发生异常，返回原始SampleID
                return sampleID;
            }
        }
        
        /// <summary>
        /// 从BLOB数据中提取PatientLastName
        /// </summary>
        /// <param name="blobData">BLOB数据</param>
        /// <param name="sampleID">样本ID（用于生成文件名）</param>
        /// <returns>PatientLastName，如果解析失败返回空字符串</returns>
        public string ExtractPatientLastNameFromBlob(byte[] blobData, string sampleID)
        {
            // Null or empty input returns string.Empty, which GetPatientLastNameBySampleID turns
            // back into the SampleID.
            if (blobData == null || blobData.Length == 0)
            {
                return string.Empty;
            }

            try
            {
                // 将BLOB数据转换为十六进制字符串（使用ISO-8859-1编码）
                string blobText = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(blobData);
                
                // 保存解析数据到文本文件
                SaveParsedDataToFile(blobText, sampleID);
                
                // The text goes to HexBlobParser.FromHexString, and ExtractFieldValue searches
                // that result for the PatientLastName field; any exception from either ends in
                // string.Empty.
                return Common.HexBlobParser.ExtractFieldValue(Common.HexBlobParser.FromHexString(blobText), HexBlobParser.FieldName.PatientLastName);
            }
            catch (Exception)
            {
                // 发生异常时返回空字符串
                return string.Empty;
            }
        }
        
        /// <summary>
        /// 将解析的数据保存到文本文件
        /// </summary>
        /// <param name="parsedData">解析的数据</param>
        /// <param name="sampleID">样本ID（用于生成文件名）</param>
        private void SaveParsedDataToFile(string parsedData, string sampleID)
        {
            try
            {
                // 创建保存目录（如果不存在）
                string saveDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParsedData");
                // The folder sits beside the running application, so it must be writable; any
                // failure to create it falls into the empty catch below.
                if (!System.IO.Directory.Exists(saveDirectory))
                {
                    System.IO.Directory.CreateDirectory(saveDirectory);
                }

                // 生成文件名：使用SampleID作为文件名，如果没有SampleID则使用时间戳
                string fileName;
                if (!string.IsNullOrWhiteSpace(sampleID))
                {
                    // 清理文件名中的非法字符
                    string safeSampleID = string.Join("_", sampleID.Split(System.IO.Path.GetInvalidFileNameChars()));
                    // Each invalid file name character becomes an underscore, so "A/B" turns into
                    // "A_B", and the same SampleID always maps to the same file name.
                    fileName = $"{safeSampleID}.txt";
                }
                else
                {
                    // The yyyyMMddHHmmssfff stamp has 17 digits down to the millisecond, which
                    // keeps names from blank IDs apart.
                    fileName = $"ParsedData_{DateTime.Now:yyyyMMddHHmmssfff}.txt";
                }

                string filePath = System.IO.Path.Combine(saveDirectory, fileName);

                // 保存解析数据到文本文件
                FileHelper.WriteTextFile(filePath, parsedData, System.Text.Encoding.GetEncoding("ISO-8859-1"));
            }
            catch (Exception)
            {
                // 保存失败不影响主流程
            }
        }

    }
}
