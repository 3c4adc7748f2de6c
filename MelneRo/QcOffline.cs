/*
 * Records a sample's rack and position, together with a status string and a When timestamp.
 */
using System;

namespace MelneRo
{
	public class QcOffline
	{
		public long ID { get; set; }
		public string SampleID { get; set; }
		public string RackID { get; set; }
		public int Position { get; set; }
		public string Status { get; set; }
		public DateTime When { get; set; }
	}
}
