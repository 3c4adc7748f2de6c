/*
 * A TestAvailabilityUpdate message carries a header, the instrument, analyzer and test count, and
 * a list of TestAvaUpdateBody entries whose fields are raw byte arrays.
 */
using System.Collections.Generic;

namespace MelneRo
{
	public class TestAvaUpdateBody
	{
		/// <summary>
		/// These four arrays start null and their lengths are not fixed here, unlike Unused.
		/// </summary>
		public byte[] ChemID { get; set; }
		public byte[] MaterialType { get; set; }
		public byte[] Enabled { get; set; }
		public byte[] TestState { get; set; }
		public byte[] Unused = new byte[4];
	}

	public class TestAvailabilityUpdate
	{
		public MessageHeader MsgHeader { get; set; }
		public int InstrumentType { get; set; }
		public int AnalyzerNumber { get; set; }
		public int testsNumber;
		/// <summary>
		/// Reads and writes the public testsNumber field directly, so either one can be set, and
		/// nothing ties the count to ListTestBodys.Count.
		/// </summary>
		public int TestsNumber
		{
			get { return this.testsNumber; }
			set { this.testsNumber = value; }
		}

		public List<TestAvaUpdateBody> ListTestBodys { get; set; }

		public byte[] unused = new byte[4];


	}
}
