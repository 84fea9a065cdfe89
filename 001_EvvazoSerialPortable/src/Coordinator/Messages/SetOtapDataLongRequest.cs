/*
 * Messages for OTAP data: SetOtapDataLongRequest sends a chunk of bytes at an offset, and
 * SetOtapDescriptorRequest sends an OtapDescriptor holding version, size, Crc and write type. Both
 * response classes are empty.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.Cws.Messages;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class SetOtapDataLongRequest : RequestBase
    {
        public const int MaxDataLength = 200;

        public SetOtapDataLongRequest()
            : base(CoordinatorCommand.SetOtapDataLong)
        {
        }

        public SetOtapDataLongRequest(uint offset, byte[] data)
            : base(CoordinatorCommand.SetOtapDataLong)
        {
            // Only this constructor enforces MaxDataLength; the parameterless one and the Data
            // setter accept any length. Here 200 bytes passes and 201 throws ArgumentException.
            if (data.Length > MaxDataLength)
            {
                throw new ArgumentException("Maximum length of data exceeded", nameof(data));
            }

            Offset = offset;
            Data = data;
        }

        [Field(0)]
        public uint Offset { get; set; }

        [Field(1, FieldLengthType = FieldLengthType.OneLengthByte)]
        public byte[] Data { get; set; }
    }

    [ParsableClass]
    public class SetOtapDescriptorRequest : RequestBase
    {
        public SetOtapDescriptorRequest()
            : base(CoordinatorCommand.SetOtapDescriptor)
        {
        }

        [Field(0)]
        public OtapDescriptor Descriptor { get; set; }
    }

    /// <summary>
    /// GetOtapDescriptorResponse also carries this type, so sending and reading a descriptor share
    /// these five fields.
    /// </summary>
    [ParsableClass]
    public class OtapDescriptor
    {
        [Field(0)]
        public byte MajorVersion { get; set; }

        [Field(1)]
        public byte MinorVersion { get; set; }

        [Field(2)]
        public uint BinarySize { get; set; }

        [Field(3)]
        public byte Crc { get; set; }

        /// <summary>
        /// A byte enum whose value 0 is Invalid, which is also the value on a new descriptor.
        /// </summary>
        [Field(4)]
        public OtapImageWriteType ImageWriteType { get; set; }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.SetOtapDataLong)]
    public class SetOtapDataLongResponse
    {
        public SetOtapDataLongResponse()
        {
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.SetOtapDescriptor)]
    public class SetOtapDescriptorResponse
    {
        public SetOtapDescriptorResponse()
        {
        }
    }
}
