/*
 * Request for SetFilteredAssocationPermit that adds a filter type and a major and minor software
 * version to the permit flag and next address; its response class is empty.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class SetFilteredAssociationPermitRequest : RequestBase
    {
        /// <summary>
        /// This is the only constructor, so every field is supplied at creation. allow becomes the
        /// byte 1 or 0, and only the filter and version fields can be set afterwards.
        /// </summary>
        public SetFilteredAssociationPermitRequest(bool allow, ushort nextNewAddress, AssocationFilterType filterType, byte majorSwVersion, byte minorSwVersion)
            : base(CoordinatorCommand.SetFilteredAssocationPermit)
        {
            AssociationPermit = allow ? (byte)1 : (byte)0;
            NextNewAddress = nextNewAddress;
            FilterType = filterType;
            MajorSoftwareVersion = majorSwVersion;
            MinorSoftwareVersion = minorSwVersion;
        }

        [Field(0)]
        public byte AssociationPermit { get; private set; }

        [Field(1)]
        public ushort NextNewAddress { get; private set; }

        [Field(2)]
        public AssocationFilterType FilterType { get; set; }

        [Field(3)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(4)]
        public byte MinorSoftwareVersion { get; set; }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.SetFilteredAssocationPermit)]
    public class SetFilteredAssocationPermitResponse
    {
        public SetFilteredAssocationPermitResponse()
        {
        }
    }
}
