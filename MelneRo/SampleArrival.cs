/*
 * A SampleArrival message holds a header, the instrument, analyzer, rack and position, plus a list
 * of SampleArrivalBody entries.
 */
using System.Collections.Generic;

namespace MelneRo
{
	public class SampleArrivalBody
	{
		public string SampleID { get; set; }
		public int ResultStatus { get; set; }
		public byte[] Unused = new byte[18];
	}

	public class SampleArrival
	{
		public MessageHeader MsgHeader { get; set; }
		public int InstrumentType { get; set; }
		public int AnalyzerNumber { get; set; }
		public string RackID { get; set; }
		public int Position { get; set; }
		/// <summary>
		/// Starts null, so assign a list before adding bodies.
		/// </summary>
		public List<SampleArrivalBody> ArrivalBodys { get; set; }
	}
}
