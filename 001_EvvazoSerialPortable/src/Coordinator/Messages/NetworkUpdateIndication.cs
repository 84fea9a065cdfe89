/*
 * Two parsable indications: one reports a parent and a child network address with an UpdateType,
 * the other a single address for PollIndication. ToString prints addresses as four hex digits,
 * e.g. 10 as 000A.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    [Implements(CoordinatorCommand.NetworkUpdateIndication)]
    public class NetworkUpdateIndication : IHasCustomToString
    {
        [Field(0)]
        public ushort ParentNwkAddress { get; set; }

        [Field(1)]
        public ushort ChildNwkAddress { get; set; }

        /// <summary>
        /// Type prints as its enum member name, or as the number when no member matches.
        /// </summary>
        [Field(2)]
        public UpdateType Type { get; set; }

        public override string ToString()
        {
            return $"NetworkUpdateIndication parent:{ParentNwkAddress:X4} child:{ChildNwkAddress:X4} type:{Type}";
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.PollIndication)]
    public class PollIndication : IHasCustomToString
    {
        [Field(0)]
        public ushort NwkAddress { get; set; }

        public override string ToString()
        {
            return $"PollIndication nwk:{NwkAddress:X4}";
        }
    }
}
