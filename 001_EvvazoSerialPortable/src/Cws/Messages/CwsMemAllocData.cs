/*
 * Memory allocation error diagnostic: allocation type and subtype, plus three optional padding
 * bytes that stay null when absent.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.MemAllocError)]
    public class CwsMemAllocData
    {
        [Field(0)]
        public MsgAllocType AllocType { get; set; }
        
        [Field(1)]
        public byte AllocSubType { get; set; }

        [Field(2, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 3, Optional = true)]
        public byte[] OptionalPaddingBytes { get; set; } = null;

        /// <summary>
        /// Padding is not printed, and the subtype shows as two hex digits.
        /// </summary>
        public override string ToString() => 
            $"type:{System.Enum.GetName(typeof(MsgAllocType), AllocType)} sub:0x{AllocSubType:X2}";
    }
}
