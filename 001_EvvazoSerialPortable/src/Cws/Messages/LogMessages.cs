/*
 * Lays out a log payload as a FillField array of entries, each a uint time and a zero-terminated
 * string, and renders them as text.
 */
using System.Linq;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.LogMessage)]
	public class LogMessagePayload
	{
		[Field(0, FieldLengthType = FieldLengthType.FillField)]
		public LogEntry[] Entries { get; set; }

		public override string ToString()
		{
			// Starts from "Log:" and appends each entry on its own indented line as time:text. One
			// entry (5, "boot") yields "Log:\n    5:boot", and no entries leave just "Log:".
			return this.Entries.Aggregate("Log:", (current, entry) => current + $"\n    {entry.Time}:{entry.Text}");
		}
	}

	[ParsableClass]
	public class LogEntry
	{
		[Field(0)]
		public uint Time { get; set; }

		[Field(1, FieldLengthType = FieldLengthType.ZeroTerminated)]
		public string Text { get; set; }
	}
}
