/*
 * Converts hex text to bytes and back. It reads a record's fields by splitting the bytes into
 * Latin-1 text runs separated by control bytes, with FieldName giving the index of the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common
{
    /// <summary>
    /// 解析LbSample.BlobData：BLOB内容是十六进制文本，转换为字节后，
    /// 记录字段是由控制字符(小于0x20)分隔的ISO-8859-1文本，FieldName的序号即字段的位置
    /// </summary>
    public static class HexBlobParser
    {
        public enum FieldName
        {
            /// <summary>
            /// Value 0, the first text run.
            /// </summary>
            PatientLastName
        }

        /// <summary>
        /// Latin-1 maps each byte to exactly one character, so bytes of 0x80 and above are kept in
        /// the field text.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        /// 十六进制文本转字节，忽略空白
        /// </summary>
        public static byte[] FromHexString(string hex)
        {
            hex = new string((hex ?? "").Where(c => !char.IsWhiteSpace(c)).ToArray());
            // Throws FormatException for an odd length or for non-hex characters left after
            // whitespace is removed.
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// 取字段值，字段不存在返回空字符串
        /// </summary>
        public static string ExtractFieldValue(byte[] data, FieldName field)
        {
            var fields = new List<string>();
            var current = new StringBuilder();
            // The appended 0 byte flushes the last field. Consecutive control bytes yield no empty
            // field: bytes A, B, two separators, then C give the fields AB and C.
            foreach (byte b in data.Concat(new byte[] { 0 }))
            {
                if (b >= 0x20)
                {
                    current.Append(Latin1.GetString(new[] { b }));
                }
                else if (current.Length > 0)
                {
                    fields.Add(current.ToString());
                    current.Clear();
                }
            }
            return (int)field < fields.Count ? fields[(int)field] : string.Empty;
        }

        /// <summary>
        /// 字节转十六进制文本，len为-1时转换全部
        /// </summary>
        public static string ByteToString(byte[] data, int len)
        {
            // A negative or too-large len converts all bytes; len 2 on four bytes gives four
            // uppercase hex characters.
            int count = len < 0 || len > data.Length ? data.Length : len;
            return Convert.ToHexString(data, 0, count);
        }
    }
}
