/*
 * Request carrying only GetOtapDescriptorCommand, and a response holding one OtapDescriptor;
 * ToString renders major 1, minor 2, DataPrimary as "Image DataPrimary V1.2".
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class GetOtapDescriptorRequest : RequestBase
    {
        public GetOtapDescriptorRequest()
            : base(CoordinatorCommand.GetOtapDescriptorCommand)
        {
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.GetOtapDescriptorCommand)]
    public class GetOtapDescriptorResponse : IHasCustomToString
    {
        [Field(0)]
        public OtapDescriptor Descriptor { get; set; }

        public override string ToString()
        {
            return $"Image {Descriptor.ImageWriteType} V{Descriptor.MajorVersion}.{Descriptor.MinorVersion}";
        }
    }
}
