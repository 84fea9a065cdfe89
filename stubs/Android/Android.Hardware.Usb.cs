// Stand-in for Mono.Android's Android.Hardware.Usb: the USB host (devices attached to the phone,
// the user's permission for each, opening one) and Android.Locations. The device attaches USB
// devices (the locator) through AndroidHost.Device.Usb.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidHost.Device;

namespace Android.Hardware.Usb
{
    public class UsbDevice : Java.Lang.Object, IParcelable
    {
        internal UsbDevice(string deviceName, int vendorId, int productId, string productName, Stream port)
        {
            DeviceName = deviceName;
            VendorId = vendorId;
            ProductId = productId;
            ProductName = productName;
            Port = port;
        }

        public string DeviceName { get; }

        public int VendorId { get; }

        public int ProductId { get; }

        public string ProductName { get; }

        /// <summary>The device's serial data: what is written goes to the device, what is read comes from it.</summary>
        internal Stream Port { get; }

        /// <summary>
        /// Gives only the product and device names, unlike Android's UsbDevice, which lists all the
        /// device's fields. OpenDevice puts this text into its SecurityException message.
        /// </summary>
        public override string ToString() => $"{ProductName} ({DeviceName})";
    }

    public class UsbAccessory : Java.Lang.Object
    {
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        internal UsbDeviceConnection(UsbDevice device) => Device = device;

        internal UsbDevice Device { get; }

        internal bool IsClosed { get; private set; }

        /// <summary>
        /// Close only marks the connection as closed, and the device's port stream stays open until
        /// the device is detached. Android's close releases the device's resources.
        /// </summary>
        public void Close() => IsClosed = true;
    }

    public class UsbManager : Java.Lang.Object
    {
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";

        internal static readonly UsbManager Instance = new UsbManager();
        readonly Dictionary<string, UsbDevice> _devices = new Dictionary<string, UsbDevice>();
        readonly HashSet<UsbDevice> _permitted = new HashSet<UsbDevice>();

        UsbManager()
        {
        }

        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                lock (_devices)
                {
                    return new Dictionary<string, UsbDevice>(_devices);
                }
            }
        }

        public UsbAccessory[] GetAccessoryList() => null;

        public bool HasPermission(UsbDevice device)
        {
            lock (_devices)
            {
                return _permitted.Contains(device);
            }
        }

        /// <summary>Asks the user (unless already allowed), then sends the pending intent with the
        /// device and the answer as extras.</summary>
        public void RequestPermission(UsbDevice device, PendingIntent pi)
        {
            void Reply(bool granted)
            {
                var extras = new Intent();
                extras.PutExtra(ExtraDevice, device);
                extras.PutExtra(ExtraPermissionGranted, granted);
                pi.Send(extras);
            }
            if (HasPermission(device))
            {
                Reply(true);
                return;
            }
            var dialog = new DeviceDialog { Title = $"Allow {ActivityThread.Package.Label} to access {device.ProductName}?" };
            dialog.Buttons.AddRange(new[] { "OK", "Cancel" });
            dialog.Answered = answer =>
            {
                bool granted = answer == "OK";
                if (granted)
                {
                    lock (_devices)
                    {
                        _permitted.Add(device);
                    }
                }
                Reply(granted);
            };
            DeviceScreen.Show(dialog);
        }

        public UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            if (device == null)
            {
                throw new NullReferenceException();
            }
            if (!HasPermission(device))
            {
                throw new Java.Lang.SecurityException($"User has not given permission to device {device}");
            }
            return DeviceList.ContainsKey(device.DeviceName) ? new UsbDeviceConnection(device) : null;
        }

        internal void Attach(UsbDevice device)
        {
            lock (_devices)
            {
                _devices[device.DeviceName] = device;
            }
            var intent = new Intent(ActionUsbDeviceAttached);
            intent.PutExtra(ExtraDevice, device);
            ActivityThread.SendBroadcast(intent);
        }

        internal void Detach(UsbDevice device)
        {
            lock (_devices)
            {
                _devices.Remove(device.DeviceName);
                _permitted.Remove(device);
            }
            device.Port.Dispose();
            var intent = new Intent(ActionUsbDeviceDetached);
            intent.PutExtra(ExtraDevice, device);
            ActivityThread.SendBroadcast(intent);
        }
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
    }
}

namespace AndroidHost.Device
{
    /// <summary>The phone's USB port: the device plugs USB devices in and out here.</summary>
    public static class Usb
    {
        static int _next = 2;

        /// <summary>Plugs in a USB device whose serial data flows through the port stream (its ReadAsync
        /// must honour cancellation: the serial driver reads with a timeout).</summary>
        public static Android.Hardware.Usb.UsbDevice Attach(int vendorId, int productId, string productName, Stream port)
        {
            var device = new Android.Hardware.Usb.UsbDevice($"/dev/bus/usb/001/{_next++:D3}", vendorId, productId, productName, port);
            Android.Hardware.Usb.UsbManager.Instance.Attach(device);
            return device;
        }

        public static void Detach(Android.Hardware.Usb.UsbDevice device) => Android.Hardware.Usb.UsbManager.Instance.Detach(device);
    }
}
