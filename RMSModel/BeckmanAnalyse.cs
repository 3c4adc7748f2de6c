/*
 * Maps rows of the beckman.ANALYSE table to objects for FreeSql and Newtonsoft.Json.
 * DisableSyncStructure stops FreeSql from creating or altering this table, so property names and
 * types must match the existing schema. Under opt-in serialization only members marked
 * JsonProperty are written or read, and here that is every property.
 */
using FreeSql.Internal.Model;
using Newtonsoft.Json;

namespace RMSModel
{
    /// <summary>
    /// 机器待测项目，可启动时生成
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [FreeSql.DataAnnotations.Table(Name = "beckman.ANALYSE", DisableSyncStructure = true)]
    public class BeckmanANALYSE
    {
        /// <summary>
        /// Properties without a Column attribute map to a column of the same name, and the nullable
        /// types let a NULL column load as null.
        /// </summary>
        [JsonProperty]
        public int? ACHARGER { get; set; }
        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "aliquotid")]
        public string Aliquotid { get; set; }

        [JsonProperty]
        public int? ANAID { get; set; }

        [JsonProperty]
        public string ANTERIO { get; set; }

        [JsonProperty]
        public string BILID { get; set; }

        [JsonProperty]
        public int? CHIID { get; set; }

        [JsonProperty]
        public string DATEANTERIO { get; set; }

        [JsonProperty]
        public int? DOSID { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "lastOrderID")]
        public int? LastOrderID { get; set; }

        /// <summary>
        /// Unlike the other nullable properties here, Method is 0, not null, on an object built
        /// with new.
        /// </summary>
        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "method")]
        public int? Method { get; set; } = 0;

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "moduleID")]
        public int? ModuleID { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "moduleType")]
        public string ModuleType { get; set; }

        [JsonProperty]
        public int? TUBID { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "wosid")]
        public string Wosid { get; set; }
    }
}
