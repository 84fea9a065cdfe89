/*
 * Tests two parts of the serial library. One is `GenericParser`'s handling of an optional
 * fixed-length enum array. The other is a full round trip of a `SetConfigurationRequest`: it is
 * serialised, framed by one `StxEtxBinaryMessageStream`, carried over crossed anonymous pipes,
 * received by a second stream, and parsed again.
 */
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.BinaryProtocol;
using Evvazo.Serial.Portable.Coordinator.Messages;
using Xunit;

namespace BradaRio.Tests
{
    public class SerialProtocolTests
    {
        /// <summary>
        /// `GenericParser` finds this class through the assembly it is given.
        /// </summary>
        [ParsableClass]
        public class OptionalRolesMessage
        {
            [Field(0)]
            public byte Count { get; set; }

            /// <summary>
            /// Optional with a fixed length of 2, so two roles are read when the bytes exist.
            /// </summary>
            [Field(1, Optional = true, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 2)]
            public DeviceRole[] Roles { get; set; }
        }

        [Fact]
        public void AnOptionalFixedArrayOfEnumsIsReadWhenItsBytesAreThereAndSkippedWhenNot()
        {
            var parser = new GenericParser(new[] { typeof(OptionalRolesMessage).Assembly });
            // The bytes 2, 2, 3 give Count = 2, then the roles Router and Locator.
            Assert.Equal(new[] { DeviceRole.Router, DeviceRole.Locator },
                parser.ParseObject<OptionalRolesMessage>(new DeSerializationStream(new byte[] { 2, 2, 3 })).Roles);
            // With only the Count byte present, the optional array is left null.
            Assert.Null(parser.ParseObject<OptionalRolesMessage>(new DeSerializationStream(new byte[] { 0 })).Roles);
        }

        [Fact]
        public async Task LocatorConfigurationRequestCrossesTheLinkIntact()
        {
            var assemblies = new[] { typeof(CoordinatorMessage).Assembly };
            // As FmcLocatorBackgroundService configures the locator; the PAN ID's bytes are ETX and STX.
            var request = new SetConfigurationRequest
            {
                Role = DeviceRole.Locator,
                NwkAddress = 0xEFFF,
                Channel = MacChannel.Channel16,
                PanID = 0x0203,
                TxPower = 0
            };

            // Closing the write ends at the end lets both readers see the end of their stream.
            using (var toLocator = new AnonymousPipeServerStream(PipeDirection.Out))
            using (var toApp = new AnonymousPipeServerStream(PipeDirection.Out))
            {
                // The pipes cross over. The app reads what the locator writes and writes to what
                // the locator reads.
                var app = new StxEtxBinaryMessageStream(
                    new AnonymousPipeClientStream(PipeDirection.In, toApp.ClientSafePipeHandle), toLocator);
                var locator = new StxEtxBinaryMessageStream(
                    new AnonymousPipeClientStream(PipeDirection.In, toLocator.ClientSafePipeHandle), toApp);
                // `TrySetResult` means a second message cannot throw after the first has completed
                // the task.
                var received = new TaskCompletionSource<byte[]>();
                locator.MessageReceived += (sender, args) =>
                {
                    received.TrySetResult(args.Message);
                    toApp.WriteByte(0x06); // the locator's ACK, which SendMessage waits for
                };
                // Both readers start before the send, so the app can see the ACK its send waits
                // for.
                app.Start();
                locator.Start();

                // As WibConnection.SendMessage sends it.
                var ms = new MemoryStream();
                new GenericSerializer(assemblies).SerializeObject(request.GetType(), request, new SerializationStream(ms));
                // `SendMessage` is expected to report true once the locator's ACK byte arrives.
                Assert.True(await app.SendMessage(ms.ToArray()));

                // The request's PAN ID bytes equal the frame markers, so an intact parse shows
                // they did not end or start a frame early.
                var parsed = new GenericParser(assemblies).ParseObject<SetConfigurationRequest>(
                    new DeSerializationStream(await received.Task));
                // The fields are compared as arrays, so one assertion reports every field that
                // differs.
                Assert.Equal(
                    new object[] { request.Command, request.Role, request.NwkAddress, request.PanID, request.Channel, request.TxPower },
                    new object[] { parsed.Command, parsed.Role, parsed.NwkAddress, parsed.PanID, parsed.Channel, parsed.TxPower });
            }
        }
    }
}
