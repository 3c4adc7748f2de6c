/*
 * Named test type row with the shared ID and timestamps.
 */
namespace Model
{
    public class TestType : BaseModel
    {
        /// <summary>
        /// project名
        /// </summary>
        public string Test_Type_Name { get; set; }
    }
}
