/*
 * Pairs a sample ID with an instrument name, and both start null.
 */
namespace MelneRo
{
	public class QcSampleArrive
	{
		public string SampleID { get; set; }
		public string InstrumentName { get; set; }
	}
}
