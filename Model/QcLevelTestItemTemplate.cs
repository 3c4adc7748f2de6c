/*
 * Links one QC sample level ID to one test name ID.
 */
namespace Model
{
    public class QcLevelTestItem : BaseModel
    {
        public int QC_Sample_Level_ID { get; set; }
        public int Test_Name_ID { get; set; }
        public bool Enable { get; set; }
    }
}
