/*
 * Wraps a USB serial device as a pair of streams. Connect opens the driver's device and first port
 * and starts a SerialInputOutputManager, then creates a SlidingStream for input and an EventStream
 * for output. Received bytes are appended to the input stream for blocking reads, and bytes
 * written to the output stream go out through the manager's WriteAsync. Disconnect closes
 * everything and raises OnDisconnected; Dispose, a manager run error, and Connect all call it when
 * the port is missing or will not open.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Splat;
using UsbSerial.Android;

namespace BradaRio.Usb
{
    public class SerialUsbConnection : IEnableLogger, IDisposable
    {
        readonly Context _context;
        readonly IUsbSerialDriver _driver;

        UsbSerialPort _port;
        SerialInputOutputManager _serialIoManager;
        SlidingStream _inputStream;
        EventStream _outputStream;
        UsbDeviceConnection _connection;

        public event EventHandler OnDisconnected;

        public Stream InputStream
        {
            get { return _inputStream ?? throw new Exception ("Not connected yet"); }
        }

        public Stream OutputStream
        {
            get { return _outputStream ?? throw new Exception ("Not connected yet"); }
        }

        /// <summary>
        /// Both streams exist only after Connect has fully succeeded, and Disconnect nulls them
        /// again.
        /// </summary>
        public bool IsConnected { get { return _inputStream != null && _outputStream != null; } }

        public SerialUsbConnection (IUsbSerialDriver driver)
        {
            // The Android Context comes from the Splat service locator, so it must be registered
            // before any instance is built.
            _context = Locator.Current.GetService<Context>();
            _driver = driver;
        }

        public bool Connect ()
        {
            var m = (UsbManager)_context.GetSystemService (Context.UsbService);
            // Opens the device that belongs to the driver; with none, reports failure.
            var dev = _driver.GetDevice ();
            if (dev == null)
                return false;
            _connection = m.OpenDevice (dev);
            if (_connection == null)
                return false;

            _port = _driver.GetPorts ().FirstOrDefault ();
            if (_port == null) {
                Disconnect ();
                return false;
            }
            try {
                _port.Open (_connection);
                _port.SetParameters (345600, 8, 1, 0);
                // This starts the I/O manager before the streams exist, so bytes received in that
                // short gap are dropped by the null check in HandleNewData.
                DeviceStateChange ();
            } catch (Exception e) {
                this.Log().Warn (e, "Could not open");
                Disconnect ();
                return false;
            }

            _inputStream = new SlidingStream();
            _outputStream = new EventStream();
            _outputStream.OnWrite += OnWriteData;

            return true;
        }

        void OnWriteData (byte[] buffer, int offset, int count)
        {
            _serialIoManager.WriteAsync (buffer, offset, count);
        }

        public void Disconnect ()
        {
            // The manager is stopped first so no further received data or writes reach the streams
            // and port while they are being closed.
            StopIoManager ();

            if (_outputStream != null) {
                _outputStream.Close ();
                _outputStream.Dispose ();
                _outputStream = null;
            }
            if (_inputStream != null) {
                _inputStream.Close ();
                _inputStream.Dispose ();
                _inputStream = null;
            }
            if (_port != null) {
                _port.Close ();
                _port = null;
            }
            if (_connection != null) {
                _connection.Close ();
                _connection = null;
            }

            // Raised on every call, even when nothing was open, so a Connect that fails after
            // opening the device also notifies subscribers.
            if (OnDisconnected != null)
                OnDisconnected (this, EventArgs.Empty);
        }

        void DeviceStateChange ()
        {
            StopIoManager ();
            StartIoManager ();
        }

        void StopIoManager ()
        {
            if (_serialIoManager != null) {
                _serialIoManager.Stop ();
                _serialIoManager = null;
            }
        }

        void StartIoManager ()
        {
            if (_port != null) {
                _serialIoManager = new SerialInputOutputManager (_port);
                _serialIoManager.OnNewData += HandleNewData;
                _serialIoManager.OnRunError += HandleRunError;
                _serialIoManager.Run ();
            }
        }

        /// <summary>
        /// A failure of the background read loop closes the whole connection, and subscribers learn
        /// of it through OnDisconnected.
        /// </summary>
        void HandleRunError (Exception obj)
        {
            Disconnect ();
        }

        void HandleNewData (byte[] obj)
        {
            _inputStream?.Write(obj, 0, obj.Length);
        }

        public void Dispose ()
        {
            Disconnect ();
        }
    }
}
