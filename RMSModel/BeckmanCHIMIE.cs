/*
 * Maps each row of the beckman.CHIMIE table to an object for FreeSql and Newtonsoft.Json, with
 * every property opted in to serialization. Structure sync is off, so names and types here must
 * follow the existing table. CHIID is a name that also appears in the ANALYSE, CHIMANA and
 * TestProg classes.
 */
using FreeSql.Internal.Model;
using Newtonsoft.Json;

namespace RMSModel
{
    /// <summary>
    /// 机器校验项目
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [FreeSql.DataAnnotations.Table(Name = "beckman.CHIMIE", DisableSyncStructure = true)]
    public class BeckmanCHIMIE
    {
        [JsonProperty]
        public string CHIAFF1 { get; set; }

        [JsonProperty]
        public string CHIAFF2 { get; set; }

        [JsonProperty]
        public string CHIANDOR { get; set; }

        [JsonProperty]
        public string CHICODE { get; set; }

        [JsonProperty]
        public string CHICOND1 { get; set; }

        [JsonProperty]
        public string CHICOND2 { get; set; }

        [JsonProperty]
        public int? CHIDELTA { get; set; }

        [JsonProperty]
        public int? CHIFLUID { get; set; }

        [JsonProperty]
        public int? CHIFORMAT { get; set; }

        [JsonProperty]
        public string CHIFORMULE { get; set; }

        /// <summary>
        /// CHIID is nullable here, while both TestProg classes hold their counterpart as a
        /// non-nullable int.
        /// </summary>
        [JsonProperty]
        public int? CHIID { get; set; }

        /// <summary>
        /// CHIINF, CHISUP, VALNORINF and VALNORSUP are nullable doubles, so they keep fractional
        /// values, and a NULL column loads as null instead of 0.
        /// </summary>
        [JsonProperty]
        public double? CHIINF { get; set; }

        [JsonProperty]
        public string CHILIBELLE { get; set; }

        [JsonProperty]
        public int? CHIMODE { get; set; }

        [JsonProperty]
        public int? CHINATURE { get; set; }

        [JsonProperty]
        public int? CHIORDREDIT { get; set; }

        [JsonProperty]
        public int? CHIORDREIMP { get; set; }

        [JsonProperty]
        public int? CHIRANGE { get; set; }

        [JsonProperty]
        public string CHIRECEPT { get; set; }

        [JsonProperty]
        public string CHIREDUIT { get; set; }

        [JsonProperty]
        public double? CHISUP { get; set; }

        /// <summary>
        /// ChiType is the only property here with a Column attribute. It binds to the lower-camel
        /// column chiType, and the rest map by their own names.
        /// </summary>
        [JsonProperty]
        [FreeSql.DataAnnotations.Column(Name = "chiType")]
        public int? ChiType { get; set; }

        [JsonProperty]
        public int? CHIUPC { get; set; }

        [JsonProperty]
        public string DCHECK { get; set; }

        [JsonProperty]
        public string DCHECKJ { get; set; }

        [JsonProperty]
        public string LOINC { get; set; }

        [JsonProperty]
        public int? UNIID { get; set; }

        [JsonProperty]
        public int? VALNOR { get; set; }

        [JsonProperty]
        public double? VALNORINF { get; set; }

        [JsonProperty]
        public double? VALNORSUP { get; set; }
    }
}
