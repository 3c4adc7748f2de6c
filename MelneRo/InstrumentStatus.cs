/*
 * Records one unit's status and the time that status was reached, with each status flag stored as
 * a plain int.
 */
using System;

namespace MelneRo
{
	public class InstrumentStatus
	{
		public int Unit { get; set; }
		/// <summary>
		/// Until it is assigned, this holds DateTime.MinValue.
		/// </summary>
		public DateTime TimeStatusReached { get; set; }
		public int 	Auto { get; set; }
		public int Disable { get; set; }
		public int Lane { get; set; }
		public int LaneThru { get; set; }
		public int PausesLoadingDisable { get; set; }
		public int DxCRunModeDisable { get; set; }
		public int LossOfCommsDisable { get; set; }
		public int CannotRunTestsDisable { get; set; }
	}
}
