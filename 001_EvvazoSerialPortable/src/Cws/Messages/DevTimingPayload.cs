/*
 * Lays out a timing payload as a FillField array of DevTiming records, each holding a timer id, a
 * timestamp and a raw duration.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.DevTimingsMessage)]
	public class DevTimingPayload
	{
		[Field(0, FieldLengthType = FieldLengthType.FillField)]
		public DevTiming[] Timings { get; set; }
	}

	[ParsableClass]
	public class DevTiming
	{
		[Field(0)]
		public DevTimerId TimerId { get; set; }

		[Field(1)]
		public ushort Timestamp { get; set; }

		[Field(2)]
		public ushort RawDuration { get; set; }

		/// <summary>
		/// Divides RawDuration by ten as a float, so 25 gives 2.5.
		/// </summary>
		public float DurationMs
		{
			get { return this.RawDuration / 10.0f; }
		}
	}
}
