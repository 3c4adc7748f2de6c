/*
 * Holds three shapes of preprocessing data. BeckmanProgrammation maps the beckman.Programmation
 * table for FreeSql and opt-in JSON. ProgrammationModel and TestProg are plain classes with
 * non-nullable fields and no mapping attributes. They repeat some of the same fields, so copying a
 * table row into them needs each nullable value to be present or given a default, because reading
 * Value from an empty int? throws.
 */
using FreeSql.Internal.Model;
using Newtonsoft.Json;
using System;

namespace RMSModel
{
    /// <summary>
    /// 标本信息预处理表,试管外部信息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [FreeSql.DataAnnotations.Table(Name = "beckman.Programmation", DisableSyncStructure = true)]
    public class BeckmanProgrammation
    {
        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "aliquotid")]
        public string Aliquotid { get; set; }

        [JsonProperty]
        public int? AnalyseurID { get; set; }

        [JsonProperty]
        public int? HQAnswer { get; set; }

        /// <summary>
        /// Both DateTime columns are typed datetime2, the SQL Server type with a wider range and
        /// finer precision than datetime. This lets DateTime.MinValue and sub-millisecond ticks
        /// survive a round trip.
        /// </summary>
        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "lastdatetime" , DbType = "datetime2")]
        public DateTime? Lastdatetime { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(DbType = "datetime2")]
        public DateTime? ProgDateTime { get; set; }

        [JsonProperty]
        public int? ProgID { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "progstatus")]
        public int? Progstatus { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "progtype")]
        public int? Progtype { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "sampleid")]
        public string Sampleid { get; set; }

        [JsonProperty]
        public string SourceModuleId { get; set; }

        [JsonProperty]
        public int? Tubid { get; set; }
    }
    /// <summary>
    /// 标本信息预处理表,试管外部信息
    /// </summary>
    public class ProgrammationModel{
        /// <summary>
        /// These fields are non-nullable, so a new object starts with zeros and DateTime.MinValue.
        /// </summary>
        public int ProgID { get; set; }
        public int Tubid { get; set; }
        public int AnalyseurID { get; set; }
        public DateTime ProgDateTime { get; set; }
        /// <summary>
        /// 样本号进样样本ID
        /// </summary>
        public string sampleid { get; set; }
    }


    /// <summary>
    /// 生成项目表
    /// </summary>
    public class TestProg
    {
        public int AnaID { get; set; }
        public int ChiilID { get; set; }
        public int ProgID { get; set; }
        public int TestProgStatus { get; set; }
        public int orderID { get; set; }

    }
}
