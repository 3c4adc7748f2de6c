/*
 * Maps the beckman.TestProg table for FreeSql and opt-in JSON, with structure sync off. Anaid is a
 * long, and Chiid and ProgID are non-nullable, so only TestProgStatus can hold null.
 */
using FreeSql.Internal.Model;
using Newtonsoft.Json;

namespace RMSModel
{
    /// <summary>
    /// 生成项目表
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [FreeSql.DataAnnotations.Table(Name = "beckman.TestProg", DisableSyncStructure = true)]
    public class BeckmanTestProg
    {
        [JsonProperty]
        public long Anaid { get; set; }

        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "chiid")]
        public int Chiid { get; set; }

        [JsonProperty]
        public int ProgID { get; set; }

        [JsonProperty]
        public int? TestProgStatus { get; set; }
    }
}
