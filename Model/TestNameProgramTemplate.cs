/*
 * Test program record joined with its test name and test code fields.
 */
namespace Model
{
    /// <summary>
    /// test_name和test_program联合体
    /// </summary>
    public class TestNameProgram : TestProgram
    {
        public string Test_Name { get; set; }
        public string Test_Code { get; set; }
    }
}
