namespace MelneRo
{
	/// <summary>
	/// Class to match C++ InitRequest structure
	/// </summary>
	public  class InitRequest
	{
		public MessageHeader MsgHeader { get; set; }
		public int RequestedBy { get; set; }
		public int AnalyzerNumber { get; set; }
		public byte[] unused = new byte[20];
	}
}
