// Stand-in for the Find My Cow locator: the USB radio stick that the app configures and that hears the
// sensors' pings. It speaks the 001 protocol (STX/ETX frames of coordinator messages, each frame the app
// sends answered with ACK) through the project's own message classes, over the phone's USB port.
using System;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Utilities;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.BinaryProtocol;
using Evvazo.Serial.Portable.Coordinator.Messages;

namespace AndroidHost.Device
{
    public class Locator
    {
        static readonly GenericParser Parser = new GenericParser(new[] { typeof(CoordinatorMessage).Assembly });
        static readonly GenericSerializer Serializer = new GenericSerializer(new[] { typeof(CoordinatorMessage).Assembly });

        /// <summary>The locator at hand (one stick; it keeps its firmware and configuration while unplugged).</summary>
        public static Locator Stick { get; } = new Locator();

        readonly object _gate = new object();
        Android.Hardware.Usb.UsbDevice _device;
        StxEtxBinaryMessageStream _stream;
        Stream _ack;
        byte _sequence;
        bool _receiving;

        /// <summary>The firmware it runs: older than the image the app ships, on hardware 9.30, which takes updates.</summary>
        public byte MajorSoftwareVersion { get; private set; } = 2;
        public byte MinorSoftwareVersion { get; private set; } = 0;
        public GetConfigurationResponse Configuration { get; private set; } =
            new GetConfigurationResponse { Role = DeviceRole.Coordinator, NwkAddress = 0x0000, PanId = 0xFFFF, LogicalChannel = 11, TxPower = 0, TuvMode = 0 };
        OtapDescriptor _descriptor;
        byte[] _image;
        bool _verified;

        public bool Attached => _device != null;

        /// <summary>Plugs the stick into the phone.</summary>
        public void Attach()
        {
            lock (_gate)
            {
                if (_device != null)
                {
                    return;
                }
                var toApp = new Pipe();
                var toLocator = new Pipe();
                _ack = new End(toLocator, toApp);
                _stream = new StxEtxBinaryMessageStream(_ack, _ack);
                _stream.MessageReceived += (sender, args) => Answer(args.Message);
                _stream.Start();
                _receiving = false;
                _device = Usb.Attach(0x0403, 0x6015, "Locator", new End(toApp, toLocator));
            }
        }

        public void Detach()
        {
            lock (_gate)
            {
                if (_device != null)
                {
                    Usb.Detach(_device);
                    _device = null;
                    _receiving = false;
                }
            }
        }

        /// <summary>A sensor's ping heard at the given LQI, passed on to the app while the stick receives.</summary>
        public bool Ping(ulong ieeeAddress, byte lqi)
        {
            lock (_gate)
            {
                if (!_receiving)
                {
                    return false;
                }
                Send(CoordinatorCommand.CwsPingMessage, new CwsPingMessage { NwkAddress = 0xFFFE, IeeeAddress = ieeeAddress, Lqi = lqi, SequenceNumber = _sequence++ });
                return true;
            }
        }

        void Answer(byte[] frame)
        {
            lock (_gate)
            {
                _ack.Write(new byte[] { 0x06 }, 0, 1);
                var command = (CoordinatorCommand)frame[0];
                DeviceScreen.Log("locator", command.ToString());
                switch (command)
                {
                    case CoordinatorCommand.GetDeviceInformationV2:
                        Send(command, new GetDeviceInformationV2Response
                        {
                            MajorSoftwareVersion = MajorSoftwareVersion,
                            MinorSoftwareVersion = MinorSoftwareVersion,
                            MajorHardwareVersion = 9,
                            MinorHardwareVersion = 30,
                            IeeeAddress = 0x00158D00000E0001,
                            CompileDate = "Jan  1 2026",
                            CompileTime = "12:00:00",
                        });
                        break;
                    case CoordinatorCommand.GetConfiguration:
                        Send(command, Configuration);
                        break;
                    case CoordinatorCommand.SetConfiguration:
                        var set = Parse<SetConfigurationRequest>(frame);
                        Configuration = new GetConfigurationResponse
                        {
                            Role = set.Role, NwkAddress = set.NwkAddress, PanId = set.PanID, LogicalChannel = (byte)set.Channel, TxPower = set.TxPower, TuvMode = 0,
                        };
                        Send(command, new SetConfigurationResponse());
                        break;
                    case CoordinatorCommand.Start:
                        _receiving = Configuration.Role == DeviceRole.Locator;
                        Send(command, new StartResponse());
                        break;
                    case CoordinatorCommand.Stop:
                        _receiving = false;
                        Send(command, new StopResponse());
                        break;
                    case CoordinatorCommand.SetOtapDescriptor:
                        _descriptor = Parse<SetOtapDescriptorRequest>(frame).Descriptor;
                        _image = new byte[_descriptor.BinarySize];
                        _verified = false;
                        Send(command, new SetOtapDescriptorResponse());
                        break;
                    case CoordinatorCommand.SetOtapDataLong when _image != null:
                        var data = Parse<SetOtapDataLongRequest>(frame);
                        Array.Copy(data.Data, 0, _image, data.Offset, Math.Min(data.Data.Length, _image.Length - (int)data.Offset));
                        Send(command, new SetOtapDataLongResponse());
                        break;
                    case CoordinatorCommand.VerifyOtapData when _image != null:
                        _verified = CrcHelper.CalculateCrc(_image) == _descriptor.Crc;
                        Send(command, new VerifyOtapDataResponse { Status = (byte)(_verified ? 0 : 1) });
                        break;
                    case CoordinatorCommand.GetOtapDescriptorCommand when _descriptor != null:
                        Send(command, new GetOtapDescriptorResponse { Descriptor = _descriptor });
                        break;
                    case CoordinatorCommand.Reset:
                        // Reboots: reception stops, and a verified image becomes the firmware it runs.
                        _receiving = false;
                        if (_verified)
                        {
                            MajorSoftwareVersion = _descriptor.MajorVersion;
                            MinorSoftwareVersion = _descriptor.MinorVersion;
                            _verified = false;
                            _image = null;
                        }
                        Send(command, new ResetResponse());
                        break;
                    default:
                        Send(CoordinatorCommand.InvalidCommand, new InvalidRequest());
                        break;
                }
            }
        }

        static T Parse<T>(byte[] frame) => Parser.ParseObject<T>(new DeSerializationStream(frame));

        /// <summary>Sends a message; the app does not acknowledge the locator's frames, so no ACK is awaited.</summary>
        void Send(CoordinatorCommand command, object payload)
        {
            var ms = new MemoryStream();
            Serializer.SerializeObject(typeof(CoordinatorMessage), new CoordinatorMessage { Command = command, Payload = payload }, new SerializationStream(ms));
            _ = _stream.SendMessage(ms.ToArray());
        }

        /// <summary>One end of the serial line: reads what the other end writes (a read can be cancelled).</summary>
        sealed class End : Stream
        {
            readonly Pipe _from;
            readonly Stream _in;
            readonly Stream _out;
            bool _disposed;

            public End(Pipe from, Pipe to)
            {
                _from = from;
                _in = from.Reader.AsStream();
                _out = to.Writer.AsStream();
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count) =>
                _disposed ? throw new ObjectDisposedException("USB port") : _in.Read(buffer, offset, count);

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
                _disposed ? throw new ObjectDisposedException("USB port") : _in.ReadAsync(buffer, offset, count, cancellationToken);

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (_out)
                {
                    _out.Write(buffer, offset, count);
                }
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            /// <summary>Unplugged: the other end reads the end of the line, a read waiting here ends.</summary>
            protected override void Dispose(bool disposing)
            {
                _disposed = true;
                _out.Dispose();
                _from.Reader.CancelPendingRead();
            }
        }
    }
}
