/*
 * Records one processing event for a sample: its number, ID, date, parameter string and event
 * resource ID.
 */
using System;

namespace MelneRo
{
	public class SampleHistory
	{
		public int SampleNo { get; set; }
		public string SampleID { get; set; }
		public DateTime ProcessDate { get; set; }
		public string Parameters { get; set; }
		public int SHEventResourceID { get; set; }
	}
}
