/*
 * Carries a message header, the requester and analyzer numbers, and a four-byte unused array.
 */
namespace MelneRo
{
	public class KeepAlive
	{
		public MessageHeader MsgHeader { get; set; }
		public int RequestedBy { get; set; }
		public int AnalyzerNumber { get; set; }
		public byte[] unused = new byte[4];
	}
}
