/*
 * Holds one sample's number, ID, processing date and parameter string, like SampleHistory without
 * the resource ID.
 */
using System;

namespace MelneRo
{
	public class TestItem
	{
		public long SampleNo { get; set; }
		public string SampleID { get; set; }
		public DateTime ProcessDate { get; set; }
		public string Parameters { get; set; }
	}
}
