/*
 * Reset command pair: the request carries only CoordinatorCommand.Reset, and the response, tagged
 * with the same command, has no fields.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class ResetRequest : RequestBase
    {
        public ResetRequest()
            : base(CoordinatorCommand.Reset)
        {
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.Reset)]
    public class ResetResponse
    {
        public ResetResponse()
        {
        }
    }
}
