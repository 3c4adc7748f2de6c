/*
 * Gives the AlinIQ AMS interface its own result type, with no added members, and parses it by
 * reusing the Abbott field mapping through Parse<T>.
 */
namespace AstmAbbottAlinIQAMS
{
    /// <summary>
    /// Abbott AlinIQ AMS结果模型, 字段同AstmAbbott.AbbottResultModel
    /// </summary>
    public class AbbottResultModel : AstmAbbott.AbbottResultModel
    {
    }

    public class AbbottAstmFileToModel
    {
        /// <summary>
        /// R记录格式同AstmAbbott.AbbottAstmFileToModel.ResultFileToModel
        /// </summary>
        public AbbottResultModel ResultFileToModel(string[] results, bool useNowForCompleteTime)
        {
            // A new parser is created on each call; the parser holds no state.
            return new AstmAbbott.AbbottAstmFileToModel().Parse<AbbottResultModel>(results);
        }
    }
}
