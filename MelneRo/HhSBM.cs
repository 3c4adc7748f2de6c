/*
 * Holds one barcode record: the from_lo, to_lo and track_to_lo strings, a receive time and an
 * is_track flag.
 */
using System;

namespace MelneRo
{
	public class HhSBM
	{
		public int Id { get; set; }
		public string barcode { get; set; }
		public string from_lo { get; set; }
		public string to_lo { get; set; }
		public string track_to_lo { get; set; }
		public DateTime receive_dt { get; set; }
		public bool is_track { get; set; }
	}
}
