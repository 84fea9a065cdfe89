/*
 * Lays out a device statistics report: parent and IEEE addresses, a timestamp, sample counts and
 * success and failure counters. Nullable optional timing and network fields follow. ToString
 * prints it all on one line.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.Statistics)]
	public class StatisticsPayload
	{
		[Field(0)]
		public ushort ParentAddress { get; set; }
		[Field(1)]
		public ulong IeeeAddress { get; set; }
		[Field(2)]
		public uint Timestamp { get; set; }
		[Field(3)]
		public int TemperatureSampleCount { get; set; }
		[Field(4)]
		public int AccelerometerSampleCount { get; set; }
		[Field(5)]
		public uint ScanCount { get; set; }
		[Field(6)]
		public uint ScanFailCount { get; set; }
		[Field(7)]
		public uint SendCount { get; set; }
		[Field(8)]
		public uint SendFailCount { get; set; }
		[Field(9)]
		public uint PollCount { get; set; }
		[Field(10)]
		public uint PollFailCount { get; set; }
		/// <summary>
		/// Fields 11 onward are marked Optional and nullable. A report may stop before them and
		/// leave them null.
		/// </summary>
		[Field(11, Optional = true)]
		public ushort? MaxDataCollectMs { get; set;}
		[Field(12, Optional = true)]
		public ushort? TotDataCollectCs { get; set; }
		[Field(13, Optional = true)]
		public ushort? MaxCommunicationMs { get; set;}
		[Field(14, Optional = true)]
		public ushort? TotCommunicationCs { get; set; }
		[Field(15, Optional = true)]
		public ushort? MaxTrySleepMs { get; set;}
		[Field(16, Optional = true)]
		public ushort? TotTrySleepCs { get; set; }
		[Field(17, Optional = true)]
		public ushort? NMeasurements { get; set; }
		[Field(18, Optional = true)]
		public ushort? ChannelBusyCount { get; set; }
		[Field(19, Optional = true)]
		public byte? NParentChanges { get; set; }
		[Field(20, Optional = true)]
		public byte? NOutOfRange { get; set; }

		public override string ToString()
		{
			// Multiplies each Cs total by 10 before printing, so TotCommunicationCs 25 prints as
			// 250. A null optional field stays null through the multiplication, and string.Format
			// prints it as an empty string. The timestamp is printed, but the two addresses are
			// not.
			return string.Format("{0} t:{1} #T:{2} #A:{3} Scan:{4} fail:{5} Send:{6} fail:{7} Poll:{8} fail:{9} DataTime:{10};{11} CommTime:{12};{13} Sleep:{14};{15} #Meas:{16} ChanBusy:{17} ParentChanges:{18} OutOfRange:{19}",
				GetType().Name, Timestamp, TemperatureSampleCount, AccelerometerSampleCount, ScanCount, ScanFailCount, SendCount, SendFailCount, PollCount,
				PollFailCount, MaxDataCollectMs, TotDataCollectCs*10, MaxCommunicationMs, TotCommunicationCs*10, MaxTrySleepMs, TotTrySleepCs*10, NMeasurements,
				ChannelBusyCount, NParentChanges, NOutOfRange);
		}

	}
}
