/*
 * Start command pair: the request holds only CoordinatorCommand.Start, and the response, tagged
 * with that command, carries no fields.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class StartRequest : RequestBase
    {
        public StartRequest()
            : base(CoordinatorCommand.Start)
        {
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.Start)]
    public class StartResponse
    {
        public StartResponse()
        {
        }
    }
}
