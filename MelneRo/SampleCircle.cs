/*
 * Pairs a sample ID with an instrument name, in the same shape as QcSampleArrive.
 */
namespace MelneRo
{
	public class SampleCircle
	{
		public string SampleID { get; set; }
		public string InstrumentName { get; set; }
	}
}
