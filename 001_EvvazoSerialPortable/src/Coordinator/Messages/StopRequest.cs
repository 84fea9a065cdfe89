/*
 * Stop command pair: the request holds only CoordinatorCommand.Stop, and the response, tagged with
 * that command, carries no fields.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class StopRequest : RequestBase
    {
        public StopRequest()
            : base(CoordinatorCommand.Stop)
        {
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.Stop)]
    public class StopResponse
    {
        public StopResponse()
        {
        }
    }
}
