namespace Model.APIModel
{
    /// <summary>
    /// 质控品水平包含的检测项目 (bus/qc/levelTestItem/get)
    /// </summary>
    public class QCLevelTestItem
    {
        public string test_name_id { get; set; }
    }
}
