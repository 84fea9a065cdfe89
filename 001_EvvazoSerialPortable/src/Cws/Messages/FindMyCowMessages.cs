#pragma warning disable 1591

using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	public class FindMyCowSettings
	{
		[Field(0)]
		public ulong IeeeAddress { get; set; }

		[Field(1)]
		public FindMyCowStatus Status { get; set; }

		[Field(2)]
		public uint StartTimeSeconds { get; set; }

		/// <summary>
		/// Settings carry the duration as a 16-bit ushort, while FindMyCowConfirmMessage declares
		/// durationSeconds as a 32-bit uint, so the two layouts differ in size at this field.
		/// </summary>
		[Field(3)]
		public ushort DurationSeconds { get; set; }

		[Field(4)]
		public byte burstFrequency { get; set; }

		[Field(5)]
		public uint PALevelsMask { get; set; }
	}

	[ParsableClass]
	[Implements(CwsCommand.FindMyCowConfirmData)]
	public class FindMyCowConfirmMessage
	{
		[Field(0)]
		public ushort parentAddress { get; set; }
		[Field(1)]
		public ulong IeeeAddress { get; set; }
		[Field(2)]
		public uint startTimeSeconds { get; set; }
		[Field(3)]
		public uint durationSeconds { get; set; }
		[Field(4)]
		public uint Timestamp { get; set; }
		[Field(5)]
		public FindMyCowStatus Status { get; set; }
	}

	[ParsableClass]
	[Implements(CwsCommand.FindMyCowPing)]
	public class FindMyCowPingMessage
	{
		[Field(0)]
		public ushort parentAddress { get; set; }
		[Field(1)]
		public ulong IeeeAddress { get; set; }
		[Field(2)]
		public byte PowerLvl { get; set; }
	}
}
#pragma warning restore 1591
