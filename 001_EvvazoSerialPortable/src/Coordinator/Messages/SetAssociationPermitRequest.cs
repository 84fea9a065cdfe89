/*
 * Request for the SetAssocationPermit command with an allow flag and the next new address, plus
 * its empty response class.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class SetAssociationPermitRequest : RequestBase
    {
        public SetAssociationPermitRequest()
            : base(CoordinatorCommand.SetAssocationPermit)
        {
            AllowPermit = 0;
        }

        public SetAssociationPermitRequest(bool allow, ushort nextNewAddress)
            : base(CoordinatorCommand.SetAssocationPermit)
        {
            // The flag goes out as a byte, 1 for allow and 0 otherwise; the parameterless
            // constructor leaves both fields at 0.
            AllowPermit = allow ? (byte)1 : (byte)0;
            NextNewAddress = nextNewAddress;
        }

        [Field(0)]
        public byte AllowPermit { get; private set; }

        [Field(1)]
        public ushort NextNewAddress { get; private set; }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.SetAssocationPermit)]
    public class SetAssocationPermitResponse
    {
        public SetAssocationPermitResponse()
        {
        }
    }
}
