/*
 * Three-integer header referenced by message classes such as KeepAlive, SampleArrival and
 * TestDone.
 */
namespace MelneRo
{
	public class MessageHeader
	{
		public int MessageLength { get; set; }
		public int MessageID { get; set; }
		public int TransactionID { get; set; }
	}
}
