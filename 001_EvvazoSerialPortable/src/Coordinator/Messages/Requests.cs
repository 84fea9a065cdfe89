/*
 * Byte-sized enums used by SetConfigurationRequest for a device's role and radio channel. Channel
 * members equal their channel numbers, 11 through 26, and 0 is Invalid.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    public enum DeviceRole : byte
    {
        Coordinator = 0,
        Router = 1
    }

    public enum MacChannel : byte
    {
        Invalid = 0,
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
