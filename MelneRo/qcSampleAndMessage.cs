/*
 * Pairs a sample ID with a message text and a TrackTimes counter.
 */
namespace MelneRo
{
	public class qcSampleAndMessage
	{
		public string SampleID { get; set; }
		public string Message { get; set; }
		public int TrackTimes { get; set; }
	}
}
