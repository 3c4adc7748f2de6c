/*
 * Maps the beckman.CHIMANA table for FreeSql and opt-in JSON, with structure sync off. Every
 * column has its property's name, so no Column attributes are needed.
 */
using FreeSql.Internal.Model;
using Newtonsoft.Json;

namespace RMSModel
{
    /// <summary>
    /// 检验项目合集
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [FreeSql.DataAnnotations.Table(Name = "beckman.CHIMANA", DisableSyncStructure = true)]
    public class BeckmanCHIMANA
    {
        [JsonProperty]
        public int? ANAID { get; set; }

        [JsonProperty]
        public string CHIANACODE { get; set; }

        [JsonProperty]
        public int? CHIID { get; set; }

        [JsonProperty]
        public string CODINGSYSTEM { get; set; }

        [JsonProperty]
        public int? DEFAUT { get; set; }

        [JsonProperty]
        public string STABILITY { get; set; }
    }
}
