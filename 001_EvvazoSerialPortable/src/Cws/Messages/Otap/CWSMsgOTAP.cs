/*
 * Declares the over-the-air image update messages, each tagged with the CwsCommand code it
 * implements. CwsOtapDescriptor has no command tag and is used as a nested structure, as is
 * OtapCwsDataRequest; both appear inside OtapCwsStatusResponse. The wib variants derive from
 * ReceiverMessageBase, and the data and descriptor ones add an OtapImageWriteType field after the
 * cws fields they share.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages.Otap
{
    /// <summary>
    /// Structure of the SW image descriptor, shhould always be in the first bytes of the image
    /// </summary>
    [ParsableClass]
    public class CwsOtapDescriptor
    {
        #region Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// Application major version from I-AM Response
        /// </summary>
        [Field(0)]
        public byte MajorVersion { get; set; }

        /// <summary>
        /// Application minor version from I-AM Response
        /// </summary>
        [Field(1)]
        public byte MinorVersion { get; set; }

        /// <summary>
        /// Image total size in Bytes
        /// </summary>
        [Field(2)]
        public uint BinarySize { get; set; }

        /// <summary>
        /// Image CRC
        /// </summary>
        [Field(3)]
        public byte Crc { get; set; }

        /// <summary>
        /// Image write type
        /// </summary>
        [Field(4)]
        public CwsOtapImageWriteType ImageWriteType { get; set; }
        #endregion // Defenition of Message Structure - Used by BinaryParser
    }


    /// <summary>
    /// Carries only the requested packet number. OtapCwsStatusResponse also reuses it to report the
    /// current packet.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.cwsOtapDataRequest)]
    public class OtapCwsDataRequest
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ushort PacketNumber { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"{GetType().Name} packet:{PacketNumber}";
        }
    }


    /// <summary>
    /// Carries the requested image version as two separate bytes, printed as major.minor.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.cwsOtapDescriptorRequest)]
    public class OtapCwsDescriptorRequest
    {
        #region Defenition of Message Structure - Used by BinaryParser
        [Field(0)]
        public byte MajorVersion { get; set; }

        [Field(1)]
        public byte MinorVersion { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"{GetType().Name} version:{MajorVersion}.{MinorVersion}";
        }
    }

    /// <summary>
    /// Carries a single status byte for the image check, printed as a plain number.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.cwsOtapValidatedRequest)]
    public class OtapCwsValidatedRequest
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public byte Status { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"{GetType().Name} status:{Status}";
        }
    }


    /// <summary>
    /// Reports the progress of an update for one node. Its fields are the parent and IEEE
    /// addresses, then the descriptor and data request nested in order, the duration and an error
    /// code.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.cwsOtapStatusResponse)]
    public class OtapCwsStatusResponse
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ushort parentAddress { get; set; }
        [Field(1)]
        public ulong IeeeAddress { get; set; }
        /// <summary>
        /// Both nested objects are read inline, so changing the field order in CwsOtapDescriptor or
        /// OtapCwsDataRequest shifts OtapDuration and OtapStatus.
        /// </summary>
        [Field(2)]
        public CwsOtapDescriptor CurrentOtapDesc { get; set; }
        [Field(3)]
        public OtapCwsDataRequest CurrentOtapDataReq { get; set; }
        [Field(4)]
        public uint OtapDuration { get; set; }
        [Field(5)]
        public OtapErrorCode OtapStatus { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            // This reads fields of both nested objects, so both must be set. parentAddress is not
            // printed.
            return $"{GetType().Name} mac:{IeeeAddress:X16} " +
            $"version:{CurrentOtapDesc.MajorVersion}.{CurrentOtapDesc.MinorVersion} " +
            $"packet:{CurrentOtapDataReq.PacketNumber} " +
            $"duration:{OtapDuration} status:{OtapStatus}";
        }
    }


    /// <summary>
    /// Same packet number as OtapCwsDataRequest, followed by the image type. The
    /// ReceiverMessageBase base class separates it from the cws form.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.wibOtapDataRequest)]
    public class OtapWibDataRequest : ReceiverMessageBase
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ushort PacketNumber { get; set; }

        [Field(1)]
        public OtapImageWriteType ImageType { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"{GetType().Name} packet:{PacketNumber} type:{ImageType}";
        }
    }


    /// <summary>
    /// Version bytes as in OtapCwsDescriptorRequest, followed by the image type it applies to.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.wibOtapDescriptorRequest)]
    public class OtapWibDescriptorRequest : ReceiverMessageBase
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public byte MajorVersion { get; set; }

        [Field(1)]
        public byte MinorVersion { get; set; }

        [Field(2)]
        public OtapImageWriteType ImageType { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"{GetType().Name} version:{MajorVersion}.{MinorVersion} type:{ImageType}";
        }
    }

    /// <summary>
    /// Carries the same single status byte as OtapCwsValidatedRequest, on the ReceiverMessageBase
    /// base class.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.wibOtapValidatedRequest)]
    public class OtapWibValidatedRequest : ReceiverMessageBase
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public byte Status { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"{GetType().Name} status:{Status}";
        }
    }
}
