/*
 * Abstract base for coordinator requests: each subclass passes its CoordinatorCommand, which
 * becomes field 0 and is fixed after construction; ToString returns the runtime class name.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public abstract class RequestBase
    {
        protected RequestBase(CoordinatorCommand command)
        {
            Command = command;
        }

        [Field(0)]
        public CoordinatorCommand Command { get; private set; }

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
