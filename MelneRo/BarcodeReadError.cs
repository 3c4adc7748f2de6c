/*
 * Holds a sample identifier with a read error count and a deletion flag.
 */
namespace MelneRo
{
	public class BarcodeReadError
	{
		public string SampleID { get; set; }
		public int ErrorCount { get; set; }
		public bool IsDelete { get; set; }
	}
}
