/*
 * Associates an instrument ID and test name with instrument and material type codes.
 */
namespace MelneRo
{
	public class InstrumentAndTestName
	{
		public int InsID { get; set; }
		public string TestName { get; set; }
		public int InstrumentType { get; set; }
		public int MaterialType { get; set; }
	}
}
