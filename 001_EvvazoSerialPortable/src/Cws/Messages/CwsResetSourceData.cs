/*
 * Reset source diagnostic holding two reset status register bytes and optional padding; ToString
 * turns each set bit into an enum name.
 */
using Evvazo.Serial.Portable.BinaryParser;
using System.Text;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.ResetSource)]
    public class CwsResetSourceData
    {
        [Field(0)]
        public byte ResetStatusReg0 { get; set; } 

        [Field(1)]
        public byte ResetStatusReg1 { get; set; }

        [Field(2, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 3, Optional = true)]
        public byte[] OptionalPaddingBytes { get; set; } = null;

        public override string ToString()
        {
            var causes = new StringBuilder();
            var n = 0;
            // Walks bits 0x80 down to 0x01; after 0x01 the byte shifts to 0, which ends the loop.
            for (byte i = 0x80; i > 0; i >>= 1)
            {
                if ((ResetStatusReg0 & i) > 0)
                {
                    if (n > 0)
                        causes.Append(", ");
                    causes.Append(System.Enum.GetName(typeof(ResetCodeSRS0), ResetStatusReg0 & i));
                    ++n;
                }
                // Both registers are checked for each bit, so names interleave by bit position,
                // e.g. Reg0 0x82 and Reg1 0x01 list the SRS0 0x80 name, the SRS0 0x02 name, then
                // the SRS1 0x01 name.
                if ((ResetStatusReg1 & i) > 0)
                {
                    if (n > 0)
                        causes.Append(", ");
                    causes.Append(System.Enum.GetName(typeof(ResetCodeSRS1), ResetStatusReg1 & i));
                    ++n;
                }
            }

            // With no bit set in either register the output is causes:[None].
            if (n == 0)
                causes.Append("None");

            return $"causes:[{causes}]";
        }
    }
}
