/*
 * VerifyOtapData pair: the request holds only the command, and the response returns one Status
 * byte that ToString prints as a plain number.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class VerifyOtapDataRequest : RequestBase
    {
        public VerifyOtapDataRequest()
            : base(CoordinatorCommand.VerifyOtapData)
        {
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.VerifyOtapData)]
    public class VerifyOtapDataResponse : IHasCustomToString
    {
        [Field(0)]
        public byte Status { get; set; }

        public override string ToString()
        {
            return $"VerifyOtapDataResponse status:{Status}";
        }
    }
}
