/*
 * TestDone models a message that reports a sample's completed tests as a list of TestDoneBody chem
 * ID and status pairs. TestDoneInformation groups the same bodies with sample, rack, position and
 * instrument fields.
 */
using System.Collections.Generic;

namespace MelneRo
{
	public class TestDoneBody
	{
		public string ChemID { get; set; }
		public int ResultStatus { get; set; }
	}

	public class TestDone
	{
		public MessageHeader MsgHeader { get; set; }
		public int InstrumentType { get; set; }
		public int AnalyzerNumber { get; set; }
		public string RackID { get; set; }
		public int SamplePostion { get; set; }
		/// <summary>
		/// Set independently and not checked against ListDoneBodys.Count.
		/// </summary>
		public int NumberOfTests { get; set; }
		public string SampleID { get; set; }
		public int DoneStatus { get; set; }
		public List<TestDoneBody> ListDoneBodys { get; set; }
	}

	public class TestDoneInformation
	{
		public string strSampleid { get; set; }
		public string RackID { get; set; }
		public int Position { get; set; }
		public int InstrumentID { get; set; }
		public int InstrumentType { get; set; }
		/// <summary>
		/// Uses the same TestDoneBody type as TestDone, so one list can be assigned to both.
		/// </summary>
		public List<TestDoneBody> list { get; set; }
	}


}
