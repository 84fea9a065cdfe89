/*
 * Request for SetConfiguration with five settable fields, Role, NwkAddress, PanID, Channel and
 * TxPower, indexed 0 to 4, plus an empty response class.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class SetConfigurationRequest : RequestBase
    {
        public SetConfigurationRequest()
            : base(CoordinatorCommand.SetConfiguration)
        {
        }

        [Field(0)]
        public DeviceRole Role { get; set; }

        [Field(1)]
        public ushort NwkAddress { get; set; }

        [Field(2)]
        public ushort PanID { get; set; }

        /// <summary>
        /// A new request starts with Channel 0, which is MacChannel.Invalid, and Role 0,
        /// Coordinator, until they are set.
        /// </summary>
        [Field(3)]
        public MacChannel Channel { get; set; }

        [Field(4)]
        public byte TxPower { get; set; }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.SetConfiguration)]
    public class SetConfigurationResponse
    {
        public SetConfigurationResponse()
        {
        }
    }
}
