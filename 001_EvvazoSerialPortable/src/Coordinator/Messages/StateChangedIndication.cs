/*
 * Indication tagged with StateChangedIndication carrying the previous and the new DeviceState as
 * fields 0 and 1, which ToString prints as old, then new.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    [Implements(CoordinatorCommand.StateChangedIndication)]
    public class StateChangedIndication : IHasCustomToString
    {
        [Field(0)]
        public DeviceState OldState { get; set; }

        [Field(1)]
        public DeviceState NewState { get; set; }

        public override string ToString()
        {
            return $"StateChangedIndication old:{OldState}, new:{NewState}";
        }
    }
}
