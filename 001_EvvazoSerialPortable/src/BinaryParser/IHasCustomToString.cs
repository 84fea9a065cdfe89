namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// Marks a message whose ToString describes its content.
    /// </summary>
    public interface IHasCustomToString
    {
    }
}
