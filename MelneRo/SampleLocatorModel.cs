/*
 * Tracks a sample's current and destination instrument and unit, with a timestamp and a Pending
 * integer whose values are not interpreted here.
 */
using System;

namespace MelneRo
{
	public class SampleLocatorModel
	{
		public long ID { get; set; }
		public string SampleID { get; set; }
		public int CurrentInstrument { get; set; }
		public int CurrentUnit { get; set; }
		public int DestinationInstrument { get; set; }
		public int DestinationUnit { get; set; }
		public DateTime When { get; set; }
		public int Pending { get; set; }
	}
}
