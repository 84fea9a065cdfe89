/*
 * Declares the byte layouts of the messages exchanged with the coordinator, each property marked
 * with a Field index that places it in the frame. CoordinatorMessage is the envelope. Its Command
 * value is named as the type selector for Payload, so Payload is filled with the class whose
 * Implements(CoordinatorCommand...) tag matches that value. Request classes declare no fields of
 * their own and only pass their command code to RequestBase, and a response class uses the same
 * code in its Implements tag. Most classes here implement IHasCustomToString and override ToString
 * to give one-line log text, and a few add read-only properties computed from the parsed fields.
 */
using System.Runtime.InteropServices;
using Evvazo.Serial.Portable.Cws.Messages;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages {

    /// <summary>
    /// Indication of a device joining. Its fields are an 8-byte IEEE address, a 2-byte network
    /// address and a status byte, in that order.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.AssociationIndication)]
    public class AssociationIndication : IHasCustomToString
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ulong IeeeAddress { get; set; }

        [Field(1)]
        public ushort NwkAddress { get; set; }

        [Field(2)]
        public byte Status { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// Tests only bit 0 of Status and ignores the other bits. For example, Status 0x03 gives
        /// true and Status 0x02 gives false.
        /// </summary>
        public bool AwaitStatusMessage
        {
            get { return (Status & 0x01) == 0x01; }
        }

        public override string ToString()
        {
            // X16 and X4 pad the addresses to full hex width, so NwkAddress 0x1A prints as 001A.
            return $"AssociationIndication mac:{IeeeAddress:X16}, nwk:{NwkAddress:X4}, status:{Status}";
        }
    };

    /// <summary>
    /// Names a rejected device by its IEEE address and carries its software version as two separate
    /// bytes, shown as major.minor.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.AssociationRejectedIndication)]
    public class AssociationRejectedIndication : IHasCustomToString 
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ulong IeeeAddress { get; set; }

        [Field(1)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(2)]
        public byte MinorSoftwareVersion { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"AssociationRejectedIndication mac:{IeeeAddress:X16}, SW version: {MajorSoftwareVersion}.{MinorSoftwareVersion}";
        }
    };

    [ParsableClass, Implements(CoordinatorCommand.CommandSentIndication)]
    public class CommandSentIndication : IHasCustomToString
    {
        #region Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// Item is a nested QueueItem read in place, so its own field layout decides where Result
        /// starts.
        /// </summary>
        [Field(0)]
        public QueueItem Item { get; set; }

        [Field(1)]
        public byte Result { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// Although it sits outside the structure region, this is still Field 2. It is marked
        /// Optional and FillField to take any bytes that follow Result.
        /// </summary>
        [Field(2, FieldLengthType = FieldLengthType.FillField, Optional = true)]
        public byte[] PaddingBytes { get; set; }

        public override string ToString()
        {
            // Result is cast to MACMessageStatus only for display, and a value with no enum member
            // prints as its number. Every part reads Item's members, so Item must be set before
            // this is called.
            return $"CommandSentIndication cmd:{Item.CwsQCommand} " +
                $"dst:{Item.DstAddress:X4} {Item.IeeeAddress:X16}"
                + $" action:{Item.Action} status:{(MACMessageStatus)Result}";
        }
    }

    [ParsableClass]
    public class CoordinatorMessage
    {
        [Field(0)]
        public CoordinatorCommand Command { get; set; }

        /// <summary>
        /// TypeFieldSelector refers to the Command property by its name as a string. Renaming
        /// Command without updating this string breaks the payload type lookup.
        /// </summary>
        [Field(1, TypeFieldSelector = "Command")]
        public object Payload { get; set; }
    }

    [ParsableClass, Implements(CoordinatorCommand.CwsPingMessage)]
    public class CwsPingMessage : IHasCustomToString
    {
        [Field(0)]
        public ushort NwkAddress { get; set; }

        [Field(1)]
        public ulong IeeeAddress { get; set; }

        /// <summary>
        /// Transmission power. In this message represented as signed char(as opposed as in sendData frame, where it is unsigned)
        /// </summary>
        [Field(2)]
        public sbyte PowerTxLevel { get; set; }

        /// <summary>
        /// Lqi and SequenceNumber are raw single bytes; no scaling is applied to them here or in
        /// ToString.
        /// </summary>
        [Field(3)]
        public byte Lqi { get; set; }

        [Field(4)]
        public byte SequenceNumber { get; set; }

        [Field(5)]
        public byte IsSlowPing { get; set; }

        public override string ToString()
        {
            // The ",3" pads PowerTxLevel and Lqi to a width of three, so -5 prints as " -5".
            // SequenceNumber prints as two hex digits.
            return $"Ping {NwkAddress:X4} {IeeeAddress:X16} {PowerTxLevel,3} {Lqi,3} {SequenceNumber:X2} {IsSlowPing}";
        }
    }

    /// <summary>
    /// Carries received data together with the sender's network address and the link quality. It
    /// has no ToString override, and its header fields have private setters.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.DataIndication)]
    public class DataIndication
    {
        #region Defenition of Message Structure - Used by BinaryParser
        [Field(0)]
        public ushort ReceivedFromAddress { get; private set; }

        [Field(1)]
        public byte LQI { get; private set; }

        /// <summary>
        /// Data is declared OneLengthByte, unlike the FillField arrays elsewhere in this file.
        /// </summary>
        [Field(2, FieldLengthType = FieldLengthType.OneLengthByte)]
        public byte[] Data { get; set; }
        #endregion // Defenition of Message Structure - Used by BinaryParser
    }

    [ParsableClass, Implements(CoordinatorCommand.DebugIndication)]
    public class DebugIndication : IHasCustomToString
    {
        #region Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// The debug text is declared FillField with ASCII encoding.
        /// </summary>
        [Field(0, FieldLengthType = FieldLengthType.FillField, StringEncoding = "ASCII")]
        public string Message { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString()
        {
            return $"DebugIndication msg:{Message}";
        }
    }

    [ParsableClass]
    public class GetConfigurationRequest : RequestBase
    {
        /// <summary>
        /// The request has no fields; RequestBase receives only the command code it is sent under.
        /// </summary>
        public GetConfigurationRequest() : base(CoordinatorCommand.GetConfiguration) { }
    }


    /// <summary>
    /// Shares the GetConfiguration code with GetConfigurationRequest, so this class is the one
    /// chosen for that command's reply payload.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.GetConfiguration)]
    public class GetConfigurationResponse : IHasCustomToString
    {
        [Field(0)]
        public DeviceRole Role { get; set; }

        [Field(1)]
        public ushort NwkAddress { get; set; }

        [Field(2)]
        public ushort PanId { get; set; }

        [Field(3)]
        public byte LogicalChannel { get; set; }

        /// <summary>
        /// TxPower and TuvMode are nullable and marked Optional. ToString prints an empty text for
        /// a null TxPower and leaves TuvMode out entirely.
        /// </summary>
        [Field(4, Optional = true)]
        public byte? TxPower { get; set; }

        [Field(5, Optional = true)]
        public byte? TuvMode { get; set; }

        public override string ToString()
        {
            return $"GetConfigurationResponse: nwk:{NwkAddress:X4}, pan:{PanId:X4}, " +
                $"channel:{LogicalChannel}, role:{Role}, txPower:{TxPower}";
        }
    };

    /// <summary>
    /// Holds two complete PAN configurations in sequence, the first four fields for the first PAN
    /// and the _PAN1 fields for the second. Its channels use MacChannel rather than a plain byte.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.GetConfigurationDualPan)]
    public class GetConfigurationDualPanResponse : IHasCustomToString
    {
        [Field(0)]
        public byte IsCoordinator { get; set; }

        [Field(1)]
        public ushort NwkAddress { get; set; }

        [Field(2)]
        public ushort PanId { get; set; }

        [Field(3)]
        public MacChannel LogicalChannel { get; set; }

        [Field(4)]
        public byte IsCoordinator_PAN1 { get; set; }

        [Field(5)]
        public ushort NwkAddress_PAN1 { get; set; }

        [Field(6)]
        public ushort PanID_PAN1 { get; set; }

        [Field(7)]
        public MacChannel LogicalChannel_PAN1 { get; set; }

        public override string ToString()
        {
            return $"GetConfigurationDualPanResponse: nwk1:{NwkAddress:X4}, pan1:{PanId:X4}, " +
                $"channel1:{LogicalChannel}, coordinator1:{IsCoordinator}, nwk2:{NwkAddress_PAN1:X4}, " +
                $"pan2{PanID_PAN1:X4}, channel2:{LogicalChannel_PAN1}, coordinator2:{IsCoordinator_PAN1}";
        }
    }

    [ParsableClass]
    public class GetDeviceInformationRequest : RequestBase
    {
        /// <summary>
        /// Like GetConfigurationRequest, this request carries only its command code.
        /// </summary>
        public GetDeviceInformationRequest() : base(CoordinatorCommand.GetDeviceInformation) { }
    }

    [ParsableClass]
    public class GetDeviceInformationV2Request : RequestBase
    {
        /// <summary>
        /// This is the V2 form of the request, and its reply is GetDeviceInformationV2Response.
        /// </summary>
        public GetDeviceInformationV2Request() : base(CoordinatorCommand.GetDeviceInformationV2) { }
    }

    [ParsableClass, Implements(CoordinatorCommand.GetDeviceInformation)]
    public class GetDeviceInformationResponse : IHasCustomToString
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(1)]
        public byte MinorSoftwareVersion { get; set; }

        [Field(2)]
        public ulong IeeeAddress { get; set; }

        /// <summary>
        /// CompileDate and CompileTime are ZeroTerminated strings, so each one ends at its own
        /// terminator rather than at a fixed length.
        /// </summary>
        [Field(3, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileDate { get; set; }

        [Field(4, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileTime { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// Neither part is zero-padded, so versions 2 and 5 give "2.5".
        /// </summary>
        public string SoftwareVersion => $"{MajorSoftwareVersion}.{MinorSoftwareVersion}";

        public override string ToString()
        {
            return $"{GetType().Name} from:{IeeeAddress:X16} sw:{MajorSoftwareVersion}.{MinorSoftwareVersion} " +
                $"compile date:{CompileDate} {CompileTime}";
        }
    }


    /// <summary>
    /// Extends GetDeviceInformationResponse's layout with hardware version bytes placed before the
    /// IEEE address, and adds a trailing PayloadExtension.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.GetDeviceInformationV2)]
    public class GetDeviceInformationV2Response : IHasCustomToString
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(1)]
        public byte MinorSoftwareVersion { get; set; }

        [Field(2)]
        public byte MajorHardwareVersion { get; set; }

        [Field(3)]
        public byte MinorHardwareVersion { get; set; }

        [Field(4)]
        public ulong IeeeAddress { get; set; }

        [Field(5, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileDate { get; set; }

        [Field(6, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileTime { get; set; }

        [Field(7, FieldLengthType = FieldLengthType.FillField)]
        public byte[] PayloadExtension { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        /// <summary>
        /// Returns null when PayloadExtension is empty, and otherwise returns its first byte as a
        /// character, so 0x41 gives 'A'. This getter needs PayloadExtension to be non-null.
        /// </summary>
        public char? HardwareRevision
        {
            get
            {
                if (PayloadExtension.Length < 1)
                {
                    return null;
                }
                return char.ConvertFromUtf32(PayloadExtension[0])[0];
            }
        }
        /// <summary>
        /// For hardware 1.2 with revision 'A' this gives "1.2A"; a null revision gives "1.2".
        /// </summary>
        public string HardwareVersion => $"{MajorHardwareVersion}.{MinorHardwareVersion}{HardwareRevision}";

        public string SoftwareVersion => $"{MajorSoftwareVersion}.{MinorSoftwareVersion}";

        public override string ToString()
        {
            // Unlike HardwareVersion, ToString puts a space in place of a missing revision.
            return $"{GetType().Name} from:{IeeeAddress:X16} sw:{MajorSoftwareVersion}.{MinorSoftwareVersion} " +
                $"hw:{MajorHardwareVersion}.{MinorHardwareVersion}{HardwareRevision ?? ' '} " +
                $"compile date:{CompileDate} {CompileTime}";
        }
        
    }

    /// <summary>
    /// Has no fields and only links the InvalidCommand code to a type, so such a reply parses to an
    /// empty object.
    /// </summary>
    [ParsableClass, Implements(CoordinatorCommand.InvalidCommand)]
    public class InvalidRequest
    {
    }
}
