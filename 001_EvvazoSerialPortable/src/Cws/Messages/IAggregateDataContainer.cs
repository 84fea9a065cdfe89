/*
 * Contract with one read-only member: a uint FirstTimestamp.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public interface IAggregateDataContainer
	{
		uint FirstTimestamp { get; }
    }
}
