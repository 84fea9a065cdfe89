/*
 * Each member's value equals its channel number, 11 through 26, so a cast of the raw byte gives
 * the channel directly.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum MacChannel : byte
	{
		Channel11 = 11,
		Channel12 = 12,
		Channel13 = 13,
		Channel14 = 14,
		Channel15 = 15,
		Channel16 = 16,
		Channel17 = 17,
		Channel18 = 18,
		Channel19 = 19,
		Channel20 = 20,
		Channel21 = 21,
		Channel22 = 22,
		Channel23 = 23,
		Channel24 = 24,
		Channel25 = 25,
		Channel26 = 26,
	}
}
