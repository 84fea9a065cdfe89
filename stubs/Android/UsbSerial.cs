// Stand-in for UsbSerial.Android (the USB serial driver library): probing attached USB devices for
// known serial chips, their ports, and the I/O manager that reads a port on a background thread.
// A port carries the bytes of the USB device's serial data stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Hardware.Usb;

namespace UsbSerial.Android
{
    public interface IUsbSerialDriver
    {
        UsbDevice GetDevice();

        IList<UsbSerialPort> GetPorts();
    }

    public class UsbSerialProber
    {
        /// <summary>Vendor ids of the serial chips the default prober knows: FTDI, Silicon Labs CP210x, Prolific, WCH CH34x.</summary>
        static readonly int[] SerialVendors = { 0x0403, 0x10C4, 0x067B, 0x1A86 };

        public static UsbSerialProber GetDefaultProber() => new UsbSerialProber();

        public IList<IUsbSerialDriver> FindAllDrivers(UsbManager usbManager) =>
            usbManager.DeviceList.Values.Select(ProbeDevice).Where(d => d != null).ToList();

        public IUsbSerialDriver ProbeDevice(UsbDevice usbDevice) =>
            SerialVendors.Contains(usbDevice.VendorId) ? new Driver(usbDevice) : null;

        class Driver : IUsbSerialDriver
        {
            readonly UsbDevice _device;
            readonly List<UsbSerialPort> _ports;

            public Driver(UsbDevice device)
            {
                _device = device;
                _ports = new List<UsbSerialPort> { new UsbSerialPort(device) };
            }

            public UsbDevice GetDevice() => _device;

            public IList<UsbSerialPort> GetPorts() => _ports;
        }
    }

    public class UsbSerialPort
    {
        readonly UsbDevice _device;
        UsbDeviceConnection _connection;

        internal UsbSerialPort(UsbDevice device) => _device = device;

        public int BaudRate { get; private set; }

        Stream Port => _connection == null || _connection.IsClosed
            ? throw new IOException("Port not open")
            : _device.Port;

        public void Open(UsbDeviceConnection connection)
        {
            if (_connection != null)
            {
                throw new IOException("Already open");
            }
            _connection = connection;
        }

        /// <summary>
        /// Only the baud rate is kept here, and data bits, stop bits and parity are ignored. The
        /// library's drivers send all four settings to the chip.
        /// </summary>
        public void SetParameters(int baudRate, int dataBits, int stopBits, int parity) => BaudRate = baudRate;

        /// <summary>Reads what the device has sent, waiting at most the timeout; 0 when nothing came.</summary>
        public int Read(byte[] dest, int timeoutMillis)
        {
            using var timeout = new CancellationTokenSource(timeoutMillis);
            try
            {
                return Port.ReadAsync(dest, 0, dest.Length, timeout.Token).GetAwaiter().GetResult();
            }
            catch (OperationCanceledException)
            {
                return 0;
            }
        }

        public int Write(byte[] src, int timeoutMillis)
        {
            // timeoutMillis is ignored in this stub, while the library passes it to the USB bulk
            // transfer.
            Port.Write(src, 0, src.Length);
            Port.Flush();
            return src.Length;
        }

        public void Close()
        {
            _connection?.Close();
            _connection = null;
        }
    }

    /// <summary>Reads the port on a background thread, handing each chunk to OnNewData.</summary>
    public class SerialInputOutputManager
    {
        readonly UsbSerialPort _port;
        readonly object _writeGate = new object();
        volatile bool _running;

        public SerialInputOutputManager(UsbSerialPort port) => _port = port;

        public event Action<byte[]> OnNewData;

        public event Action<Exception> OnRunError;

        public void Run()
        {
            _running = true;
            Task.Run(() =>
            {
                var buffer = new byte[4096];
                try
                {
                    while (_running)
                    {
                        int count = _port.Read(buffer, 200);
                        if (count > 0 && _running)
                        {
                            OnNewData?.Invoke(buffer.Take(count).ToArray());
                        }
                    }
                }
                catch (Exception e)
                {
                    if (_running)
                    {
                        _running = false;
                        OnRunError?.Invoke(e);
                    }
                }
            });
        }

        public void Stop() => _running = false;

        public Task WriteAsync(byte[] buffer, int offset, int count)
        {
            if (!_running)
            {
                throw new InvalidOperationException("I/O manager stopped");
            }
            var data = buffer.Skip(offset).Take(count).ToArray();
            return Task.Run(() =>
            {
                lock (_writeGate)
                {
                    _port.Write(data, 1000);
                }
            });
        }
    }

    public static class UsbController
    {
    }
}

namespace UsbSerial.Extensions
{
    public static class UsbManagerExtensions
    {
    }
}
