/*
 * Diagnostic envelope tagged CwsCommand.CWS_Diagnostic: parent and IEEE addresses, then a
 * CwsDiagnosticMessageType whose value picks the Payload class with the matching Implements tag.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsCommand.CWS_Diagnostic)]
    public class CwsDiagnosticData
    {
        [Field(0)]
        public ushort ParentAddress { get; set; }
        
        [Field(1)]
        public ulong IeeeAddress { get; set; }

        [Field(2)]
        public CwsDiagnosticMessageType Command { get; set; }

        [Field(3, TypeFieldSelector = "Command")]
        public object Payload { get; set; }

        /// <summary>
        /// Relies on the payload's own ToString.
        /// </summary>
        public override string ToString() => $"{GetType().Name} {Command} {Payload}";
    }
}
