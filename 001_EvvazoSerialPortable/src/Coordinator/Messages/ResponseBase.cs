/*
 * Abstract base storing a CoordinatorCommand given at construction, readable but not settable
 * afterwards.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    public abstract class ResponseBase
    {
        protected ResponseBase(CoordinatorCommand command)
        {
            Command = command;
        }

        public CoordinatorCommand Command { get; private set; }
    }
}
