/*
 * Property bag for one sample record keyed by a long ID, where most fields are nullable so an
 * unset value stays distinct from false or zero.
 */
using System;

namespace MelneRo
{
	public class LbSampleModel
	{
		public long ID { get; set; }
		public string SampleID { get; set; }
		public DateTime? DateTimeLastProcessed { get; set; }
		public bool? IsAliquot { get; set; }
		public string ParentSID { get; set; }
		public int? NumberOfAliquots { get; set; }
		public bool? IsStat { get; set; }
		public bool? IsUnProcessedDownLoadedSample { get; set; }
		public bool? IsAnySampleFamilyMemberOnSystem { get; set; }
		public bool? IsInStockyard { get; set; }
		public bool? IsRackMapped { get; set; }
		/// <summary>
		/// Starts null, and no size or format is enforced here.
		/// </summary>
		public byte[] BlobData { get; set; }
		public DateTime? StorageTime { get; set; }
	}
}
