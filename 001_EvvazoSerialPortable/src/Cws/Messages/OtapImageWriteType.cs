/*
 * Byte enum with implicit values 0 to 4, where 0 is Invalid.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
    public enum OtapImageWriteType : byte
    {
        Invalid,

        HeaderSecondary,

        HeaderPrimary,

        DataSecondary,

        DataPrimary
    }
}
