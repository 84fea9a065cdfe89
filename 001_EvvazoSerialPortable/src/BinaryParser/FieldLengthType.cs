namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// NoLength, the default, is the same value as ImplicitLength: a field read as its own type.
    /// </summary>
    public enum FieldLengthType
    {
        NoLength,
        ImplicitLength = NoLength,
        FixedLength,
        FillField,
        OneLengthByte,
        TwoLengthBytes,
        ThreeLengthBytes,
        FourLengthBytes,
        ZeroTerminated,
        PropertySpecified
    }
}
