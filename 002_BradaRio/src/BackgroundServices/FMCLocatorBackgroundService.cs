/*
 * Runs an Android service that keeps a USB serial radio stick connected and turns the pings it
 * receives into in-process broadcasts. A connection attempt first asks for USB permission. The
 * permission broadcast then opens the serial port, wraps it in a WibConnection, stops the stick,
 * checks its firmware and replaces it from packed assets if needed, writes the locator
 * configuration and starts it. Incoming coordinator messages are parsed, and each ping becomes an
 * FmcPingAction broadcast carrying MAC address, LQI and TX power. The _usbConnection and
 * _wibConnection fields are shared by all these steps: while either is set a new attempt returns
 * early, and Disconnect clears both at once before tearing down in the background.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.Coordinator.Messages;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.OS;
using Android.Widget;
using AndroidX.LocalBroadcastManager.Content;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Usb;
using BradaRio.Utilities;
using Newtonsoft.Json;
using Splat;
using UsbSerial.Android;
using Xamarin.Essentials;

namespace BradaRio.BackgroundServices
{
    /// <summary>
    /// Clients bind to get this instance through FmcLocatorBackgroundServiceBinder and call
    /// Reconnect, UpdateFirmware, GetDeviceInfoAsync, SendKeepAlive and Disconnect directly; state
    /// goes back to them through local broadcasts with the action names below.
    /// </summary>
    [Service]
    public class FmcLocatorBackgroundService : Service, IEnableLogger
    {
        /// <summary>
        /// Action strings for the local broadcasts the service sends, except UsbPermissionAction,
        /// which travels through the PendingIntent given to UsbManager and reaches
        /// UsbPermissionBroadcastRecevier.
        /// </summary>
        public const string StartAction = "nl.evvazo.bradario.fmclocatorbackgroundservice.start";
        public const string StopAction = "nl.evvazo.bradario.fmclocatorbackgroundservice.stop";
        public const string UsbPermissionAction = "nl.evvazo.bradario.fmclocatorbackgroundservice.usbpermission";
        public const string FmcPingAction = "nl.evvazo.bradario.fmclocatorbackgroundservice.fmcping";
        public const string ConnectedAction = "nl.evvazo.bradario.fmclocatorbackgroundservice.connected";
        public const string DisconnectedAction = "nl.evvazo.bradario.fmclocatorbackgroundservice.disconnected";
        public const string FirmwareUpdateStarted = "nl.evvazo.bradario.fmclocatorbackgroundservice.firmwareUpdateStarted";
        public const string FirmwareUpdateProgress = "nl.evvazo.bradario.fmclocatorbackgroundservice.firmwareUpdateProgress";
        public const string FirmwareUpdateEnded = "nl.evvazo.bradario.fmclocatorbackgroundservice.firmwareUpdateEnded";

        /// <summary>
        /// Extra keys paired with the actions above: MAC address, LQI and TX power ride on
        /// FmcPingAction, ProgressExtra on FirmwareUpdateProgress and SuccessExtra on
        /// FirmwareUpdateEnded.
        /// </summary>
        public const string LqiExtra = "nl.evvazo.bradario.fmclocatorbackgroundservice.lqi";
        public const string MacAddressExtra = "nl.evvazo.bradario.fmclocatorbackgroundservice.macaddress";
        public const string PowerTxLevelExtra = "nl.evvazo.bradario.fmclocatorbackgroundservice.powertxlevel";
        public const string ProgressExtra = "nl.evvazo.bradario.fmclocatorbackgroundservice.progress";
        public const string SuccessExtra = "nl.evvazo.bradario.fmclocatorbackgroundservice.success";

        /// <summary>
        /// Shared by all instances; it resolves message types from the assembly that holds
        /// CwsMessage, which HandleDataIndication relies on to decode the bytes inside a
        /// DataIndication.
        /// </summary>
        static readonly GenericParser Parser = new GenericParser(new[] { typeof(Evvazo.Serial.Portable.Cws.Messages.CwsMessage).Assembly });

        /// <summary>
        /// Shape of the packed JSON manifest; only its Version is read, and its Major and Minor are
        /// compared with the software version the device reports.
        /// </summary>
        private class FirmwareJson
        {
            public Version Version { get; set; }
        }
        /// <summary>
        /// Draws log-uniform values in the range given to the constructor, so each factor-of-ten
        /// band is equally likely; with 1 and 100 a value is as likely to fall in 1–10 as in
        /// 10–100.
        /// </summary>
        public class InvertedLogScaleGenerator
        {
            private readonly double minValue;
            private readonly double maxValue;
            private readonly double logMin;
            private readonly double scale;
            private readonly Random random = new Random();

            public InvertedLogScaleGenerator(double minValue, double maxValue)
            {
                // Both bounds must be positive for Math.Log to be finite, and minValue below
                // maxValue keeps scale positive; equal or reversed bounds throw.
                if (minValue <= 0 || maxValue <= 0 || minValue >= maxValue)
                    throw new ArgumentException("Values must be greater than 0 and minValue must be less than maxValue");

                this.minValue = minValue;
                this.maxValue = maxValue;
                this.logMin = Math.Log(minValue);
                // scale is the width of the range in log space; with 1 and 100 it is ln 100 ≈
                // 4.605, and logMin is 0.
                this.scale = Math.Log(maxValue) - logMin;
            }

            /// <summary>
            /// Maps u from [0,1) to 1−u in (0,1], so results lie in (minValue, maxValue]; with 1
            /// and 100, u = 0.5 gives exp(0.5 × 4.605) = 10, and u = 0 gives exactly 100.
            /// </summary>
            public double Generate()
            {
                double u = random.NextDouble(); // Uniform random value between 0 and 1
                double result = Math.Exp(logMin + scale * (1 - u)); // Inverted logarithmic distribution
                return result;
            }
        }

        private UsbManager _usbManager;
        private LocalUsbBroadcastReceiver _usbBroadcastReceiver;
        private SerialUsbConnection _usbConnection;
        private WibConnection _wibConnection;
        private UsbPermissionBroadcastRecevier _usbReceiver;
        private bool _shouldBeActive;
        /// <summary>
        /// Carries the skipRetry flag from the permission request to
        /// UsbPermissionBroadcastRecevier, because the permission broadcast only brings back the
        /// device; it holds the value from the latest request.
        /// </summary>
        private bool _skipRetry;

        public override void OnCreate()
        {
            base.OnCreate();

            _shouldBeActive = true;

            _usbManager = (UsbManager)this.GetSystemService(Context.UsbService);
            _usbBroadcastReceiver = new LocalUsbBroadcastReceiver(this);
            // Listens for USB attach events so that plugging in the stick starts a new permission
            // request.
            _usbBroadcastReceiver.Register(this);

            this._usbReceiver = new UsbPermissionBroadcastRecevier
            {
                Parent = this
            };
            var intentPermissionFilter = new IntentFilter(UsbPermissionAction);
            // Receives the answer to the permission request built in TryReconnectAsync; it is
            // registered before the first request below so that answer is not missed.
            this.RegisterReceiver(this._usbReceiver, intentPermissionFilter, ReceiverFlags.NotExported);

            // Not awaited: this overload only queues the permission request, and the actual
            // connect runs later from the permission receiver.
            TryReconnectAsync(false);

            this.Log().Debug("Service created");
        }

        private void SimulateInputs()
        {
            var random = new Random();

            var lqiPerId = new InvertedLogScaleGenerator(1, 100);
            for (int i = 0; i < 40; i++)
            {
                string macAddress = $"DEADBEEF00{i:X2}";
                int initialLQI = (int)lqiPerId.Generate();
                Task.Run(async () =>
                {
                    while (_shouldBeActive)
                    {
                        // Send three bursts of messages
                        for (int i = 0; i < 3; i++)
                        {
                            if (random.NextDouble() > 0.95)
                                initialLQI = (int)lqiPerId.Generate();

                            if (random.NextDouble() > 0.3)
                            {
                                int lqi = Math.Max(0, initialLQI + random.Next(-10, 11));
                                SendFmcPingMessage(macAddress, lqi, 0);
                            }
                            await Task.Delay(1000 / 3);
                        }
                    }
                });
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Receivers are unregistered before Disconnect, so an attach or permission broadcast
            // arriving during teardown cannot start a new connection.
            _shouldBeActive = false;
            this.UnregisterReceiver(this._usbReceiver);
            _usbBroadcastReceiver.Unregister(this);

            // Not awaited; Disconnect clears the fields now and finishes stopping and disposing on
            // a background task, which still broadcasts DisconnectedAction.
            Disconnect();

            this.Log().Debug("Service destroyed");
        }

        public override StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId)
        {
            this.Log().Debug("Service started");

            // Sticky asks Android to recreate the service after it is killed; the incoming intent
            // and its action are ignored here.
            return StartCommandResult.Sticky;
        }

        public override IBinder? OnBind(Intent? intent)
        {
            this.Log().Debug("Service bound");

            // Each bind gets a new binder wrapping this instance, so bound clients call its public
            // methods directly.
            return new FmcLocatorBackgroundServiceBinder(this);
        }


        /// <summary>
        /// Sent through LocalBroadcastManager, so only receivers registered in this process for
        /// FmcPingAction see it.
        /// </summary>
        private void SendFmcPingMessage(string macAddress, int lqi, int powerTxLevel)
        {
            Intent intent = new Intent(FmcPingAction);
            intent.PutExtra(MacAddressExtra, macAddress);
            intent.PutExtra(LqiExtra, lqi);
            intent.PutExtra(PowerTxLevelExtra, powerTxLevel);
            LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
        }

        private void SendDisconnectedMessage()
        {
            Intent intent = new Intent(DisconnectedAction);
            var result = LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);

            this.Log().Debug($"Sending disconnected message ({result})");
        }

        private void SendConnectedMessage()
        {
            Intent intent = new Intent(ConnectedAction);
            var result = LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
            this.Log().Debug($"Sending connected message ({result})");
        }

        /// <summary>
        /// Starts a connection attempt with one retry allowed; it does nothing while either
        /// connection field is set.
        /// </summary>
        public void Reconnect()
        {
            TryReconnectAsync(false);
        }

        /// <summary>
        /// Only requests permission for the first driver found. The connect itself happens in the
        /// overload taking a UsbDevice, reached through UsbPermissionBroadcastRecevier. It returns
        /// early while a connection exists, so repeated attach broadcasts do not stack attempts.
        /// </summary>
        private void TryReconnectAsync(bool skipRetry)
        {
            if (_usbConnection != null || _wibConnection != null)
            {
                return;
            }

            var availableDrivers = UsbSerialProber.GetDefaultProber().FindAllDrivers(_usbManager);
            var driver = availableDrivers.FirstOrDefault();

            // Both fields are null here, so Disconnect only broadcasts DisconnectedAction, and
            // listeners see the stick as absent.
            if (driver == null)
            {
                Disconnect();
                return;
            }

            // Stored in a field because the permission broadcast carries only the device; the
            // receiver reads it back.
            _skipRetry = skipRetry;
            var usbPermissionIntent = new Intent(UsbPermissionAction);
            // The device rides in the intent so the receiver connects to exactly this device.
            usbPermissionIntent.PutExtra("device", (IParcelable)driver.GetDevice());
            // SetPackage keeps the broadcast inside this app, where the not-exported receiver is
            // registered.
            usbPermissionIntent.SetPackage(BaseContext.PackageName);
            // Mutable so the system can add the permission result extra to the intent before
            // broadcasting it.
            var permissionIntent = PendingIntent.GetBroadcast(this, 0, usbPermissionIntent, PendingIntentFlags.Mutable);

            var accessories = _usbManager.GetAccessoryList();
            _usbManager.RequestPermission(driver.GetDevice(), permissionIntent);
            
        }

        /// <summary>
        /// Returns null when there is no connection; otherwise it waits for the device information
        /// response, with 5000 as the request timeout.
        /// </summary>
        public async Task<GetDeviceInformationV2Response> GetDeviceInfoAsync()
        {
            if (_wibConnection == null)
            {
                return null;
            }
            var response = await _wibConnection.SendRequest<GetDeviceInformationV2Response>(new GetDeviceInformationV2Request(), 5000).ConfigureAwait(false);
            return response;
        }


        /// <summary>
        /// Sends a descriptor, then the image in chunks, asks the stick to verify, resets it and
        /// waits 3 seconds. Any exception in those steps is swallowed and reported as failure. Once
        /// the early checks pass, FirmwareUpdateStarted and FirmwareUpdateEnded are always sent as
        /// a pair.
        /// </summary>
        public async Task<bool> UpdateFirmware(byte[] firmware, Version version)
        {
            if (_wibConnection == null)
            {
                return false;
            }

            if (firmware.Length == 0)
            {
                this.Log().Warn("Firmware binary has length of 0");
                return false;
            }

            bool success = false;
            var intent = new Intent(FirmwareUpdateStarted);
            LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);

            try
            {
                this.Log().Info("Sending new descriptor");
                // The descriptor gives the stick the size and CRC of the image to expect; the
                // version parts are cast to byte, so only their low eight bits are sent.
                await _wibConnection.SendRequest<SetOtapDescriptorResponse>(new SetOtapDescriptorRequest()
                {
                    Descriptor = new OtapDescriptor()
                    {
                        BinarySize = (uint)firmware.Length,
                        Crc = CrcHelper.CalculateCrc(firmware),
                        ImageWriteType = Evvazo.Serial.Portable.Cws.Messages.OtapImageWriteType.RC_WriteType_WIB900,
                        MajorVersion = (byte)version.Major,
                        MinorVersion = (byte)version.Minor
                    }
                }, 5000).ConfigureAwait(false);

                // Offset steps by MaxDataLength, and the last chunk is whatever remains; a
                // 250-byte image with chunks of 100 gives offsets 0, 100 and 200, the last sending
                // 50 bytes.
                for (uint offset = 0; offset < firmware.Length; offset += SetOtapDataLongRequest.MaxDataLength)
                {
                    this.Log().Info($"Uploading firmware {(int)((offset / (double)firmware.Length) * 100)}%");
                    await _wibConnection.SendRequest<SetOtapDataLongResponse>(new SetOtapDataLongRequest()
                    {
                        Offset = offset,
                        Data = firmware.Skip((int)offset).Take(SetOtapDataLongRequest.MaxDataLength).ToArray()
                    }, 5000).ConfigureAwait(false);

                    intent = new Intent(FirmwareUpdateProgress);
                    // Progress is the fraction before this chunk, so the example above broadcasts
                    // 0, 0.4 and 0.8; completion is signalled by FirmwareUpdateEnded, not by a
                    // progress of 1.
                    intent.PutExtra(ProgressExtra, offset / (double)firmware.Length);
                    LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
                }

                this.Log().Info("Sending verification request");

                var verifyResponse = await _wibConnection.SendRequest<VerifyOtapDataResponse>(new VerifyOtapDataRequest(), 5000).ConfigureAwait(false);
                this.Log().Info($"Verification status was: {verifyResponse.Status}");
                // Any status but 0 is a failed verification: the stick is not reset into the
                // image, and the update ends as failed.
                if (verifyResponse.Status != 0)
                {
                    throw new InvalidOperationException($"Firmware verification failed with status {verifyResponse.Status}");
                }

                // Unlike the earlier calls, no response type or timeout is given for the reset;
                // the fixed 3-second delay comes before success is reported.
                await _wibConnection.SendMessage(new ResetRequest()).ConfigureAwait(false);
                this.Log().Info("Waiting for reboot");
                await Task.Delay(3000).ConfigureAwait(false);
                success = true;
            }
            catch
            {
            }

            // Sent on success and on failure; listeners read SuccessExtra to tell them apart.
            intent = new Intent(FirmwareUpdateEnded);
            intent.PutExtra(SuccessExtra, success);
            LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);

            return success;
        }

        /// <summary>
        /// Builds the connection for a permitted device and brings the stick into a working state:
        /// stop, firmware check, configuration, then start when the app is in the foreground. On
        /// failure it disconnects. Unless skipRetry is set, it then waits 0.5 s and calls the
        /// permission-request overload with true. That answer comes back here with skipRetry set,
        /// so a second failure ends the chain.
        /// </summary>
        private async Task TryReconnectAsync(UsbDevice device, bool skipRetry)
        {
            var driver = UsbSerialProber.GetDefaultProber().ProbeDevice(device);
            _usbConnection = new SerialUsbConnection(driver);
            _wibConnection = new WibConnection(_usbConnection);
            // Handlers are attached before connecting; Disconnect detaches them again.
            _wibConnection.OnCoordinatorMessage += HandleCoordinatorMessage;
            _wibConnection.OnDisconnected += HandleCooridnatorDisconnected;

            if (_wibConnection.IsConnected)
            {
                return;
            }

            if (!_wibConnection.Connect())
            {
                // Awaited so teardown and the DisconnectedAction broadcast finish before any retry
                // starts.
                await Disconnect().ConfigureAwait(false);
                if (!skipRetry)
                {
                    // Sometimes the first connect attempt fails... retry asynchronously
                    await Task.Delay(TimeSpan.FromSeconds(0.5)).ConfigureAwait(false);
                    TryReconnectAsync(true);
                }
                return;
            }

            var company = Locator.Current.GetService<IAuthenticationService>().CurrentCompany;
            // Parsed as hex, so "1A2B" gives 0x1A2B; this runs before the try, so a null or
            // malformed PanId ends the attempt without the disconnect and retry in the catch.
            var panId = ushort.Parse(company.PanId, System.Globalization.NumberStyles.HexNumber);

            try
            {
                try
                {
                    // Errors from this stop are ignored so setup continues.
                    await _wibConnection.SendMessage(new StopRequest()).ConfigureAwait(false);
                }
                catch
                {
                }

                await Task.Delay(TimeSpan.FromSeconds(0.5)).ConfigureAwait(false);
                // Runs before the configuration read, so the read sees the stick as it is after
                // any update and reset.
                await CheckFirmwareAndUploadNewerAsync().ConfigureAwait(false);

                var configResponse = await _wibConnection.SendRequest<GetConfigurationResponse>(new GetConfigurationRequest(), 500).ConfigureAwait(false);
                // The configuration is written, and the stick reset, only when any of these five
                // values differs from the expected locator setup; a matching stick skips both.
                if (configResponse.Role != DeviceRole.Locator ||
                    configResponse.LogicalChannel != 16 ||
                    configResponse.NwkAddress != 0xEFFF ||
                    configResponse.PanId != panId ||
                    configResponse.TxPower != 0)
                {
                    await _wibConnection.SendRequest<SetConfigurationResponse>(new SetConfigurationRequest()
                    {
                        Role = DeviceRole.Locator,
                        NwkAddress = 0xEFFF,
                        Channel = Evvazo.Serial.Portable.Coordinator.Messages.MacChannel.Channel16,
                        PanID = panId,
                        TxPower = 0
                    }, 500).ConfigureAwait(false);
                    await _wibConnection.SendMessage(new ResetRequest()).ConfigureAwait(false);
                }

                await Task.Delay(TimeSpan.FromSeconds(0.5)).ConfigureAwait(false);

                // Fills in this process's importance, which decides whether the stick is started
                // or the connection is released.
                var appProcessInfo = new ActivityManager.RunningAppProcessInfo();
                ActivityManager.GetMyMemoryState(appProcessInfo);

                if (appProcessInfo.Importance == Importance.Foreground) // 100 when app is in foreground
                {
                    await _wibConnection.SendRequest<StartResponse>(new StartRequest(), 500).ConfigureAwait(false);
                }
                else
                {
                    // In the background the connection is released; a later Reconnect call repeats
                    // the whole setup.
                    await Disconnect();
                }
                SendConnectedMessage();
            }
            catch (Exception e)
            {
                this.Log().Warn(e, "Exception in TryReconnectAsync.");
                await Disconnect().ConfigureAwait(false);
                if (!skipRetry)
                {
                    // Sometimes the connect attempt fails for unexplained reason... retry asynchronously
                    await Task.Delay(TimeSpan.FromSeconds(0.5)).ConfigureAwait(false);
                    TryReconnectAsync(true);
                }
            }
        }

        /// <summary>
        /// Compares the firmware version packed in the app assets with the one the stick reports.
        /// It uploads the packed image only when major or minor differ and the hardware is 9.30 or
        /// later. Because the test is inequality, an older packed version also replaces a newer one
        /// on the stick.
        /// </summary>
        private async Task CheckFirmwareAndUploadNewerAsync()
        {
            this.Log().Info("Start firmware check");
            Stream manifestInputStream = Resources.Assets.Open("LOCATOR300_OTAP.json");
            var Otapjson = new StreamReader(manifestInputStream).ReadToEnd();
            var firmwareDescriptor = JsonConvert.DeserializeObject<FirmwareJson>(Otapjson);
            this.Log().Info($"Packed firmware is {firmwareDescriptor.Version}");
            // GetDeviceInfoAsync returns null without a connection; here the caller has just
            // connected.
            var deviceInfo = await GetDeviceInfoAsync().ConfigureAwait(false);
            // Hardware 9.29 is rejected, while 9.30 and 10.0 are accepted.
            var upgradePossible = (deviceInfo.MajorHardwareVersion == 9 && deviceInfo.MinorHardwareVersion >= 30) ||
                deviceInfo.MajorHardwareVersion > 9;
            this.Log().Info("Device firmware is " + deviceInfo.SoftwareVersion);
            if (deviceInfo.MajorSoftwareVersion != firmwareDescriptor.Version.Major ||
                deviceInfo.MinorSoftwareVersion != firmwareDescriptor.Version.Minor)
            {
                if (upgradePossible)
                {
                    this.Log().Info("Firmware upgrade is needed");
                    byte[] imageBinary;
                    using (Stream inputStream = Resources.Assets.Open("LOCATOR300_OTAP.bin"))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            // totalBytesRead stays 0, so each read fills the buffer from its
                            // start, and the bytes read are appended in order until Read returns
                            // 0.
                            byte[] buffer = new byte[1024];
                            int bytesRead, totalBytesRead = 0;

                            while ((bytesRead = inputStream.Read(buffer, totalBytesRead, buffer.Length)) > 0)
                            {
                                memoryStream.Write(buffer, 0, bytesRead);
                            }
                            imageBinary = memoryStream.ToArray();
                        }
                    }
                    // The result is ignored; setup goes on to the configuration step whether or
                    // not the update succeeded.
                    await UpdateFirmware(imageBinary, firmwareDescriptor.Version).ConfigureAwait(false);
                }
                else
                {
                    this.Log().Info("Firmware is not upgraded because hardware version is lower than 9.30");
                }
            }
            else
            {
                this.Log().Info("Firmware upgrade is not needed");
            }
        }

        /// <summary>
        /// Sends an enquiry over the current connection; all errors, including those from a null
        /// connection, are swallowed.
        /// </summary>
        public async Task SendKeepAlive()
        {
            try
            {
                await _wibConnection.SendEnquiry();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Detaches the handlers and clears the fields synchronously, so a new attempt can start at
        /// once. It returns a task that stops, disconnects and disposes the captured objects. That
        /// task sends DisconnectedAction every time, even when nothing was connected.
        /// </summary>
        public Task Disconnect()
        {
            if (_wibConnection != null)
            {
                _wibConnection.OnCoordinatorMessage -= HandleCoordinatorMessage;
                _wibConnection.OnDisconnected -= HandleCooridnatorDisconnected;
            }
            var wibConnection = _wibConnection;
            _wibConnection = null;
            var usbConnection = _usbConnection;
            _usbConnection = null;

            return Task.Run(async () =>
            {
                if (wibConnection != null)
                {
                    if (wibConnection.IsConnected)
                    {
                        try
                        {
                            // A stop is sent only to a connected stick; failures are ignored so
                            // that disposal still happens.
                            await wibConnection.SendRequest<StopResponse>(new StopRequest(), 500).ConfigureAwait(false);
                        }
                        catch
                        {
                        }
                    }

                    wibConnection.Disconnect();
                    wibConnection.OnCoordinatorMessage -= HandleCoordinatorMessage;
                    wibConnection.Dispose();
                    wibConnection = null;
                }
                if (usbConnection != null)
                {
                    usbConnection.Dispose();
                    usbConnection = null;
                }
                SendDisconnectedMessage();
            });
        }

        /// <summary>
        /// Raised by the connection when the link drops; the teardown task is not awaited.
        /// </summary>
        private void HandleCooridnatorDisconnected(object sender, EventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// A ping arrives either inside a DataIndication, whose bytes must be parsed, or directly
        /// as the payload; both paths end in HandleCwsPingMessage.
        /// </summary>
        private void HandleCoordinatorMessage(object sender, WibConnectionCoordinatorMessageEvent args)
        {
            var payload = args.Message.Payload;

            if (payload is DataIndication dataIndication)
            {
                HandleDataIndication(dataIndication);
            }

            if (payload is CwsPingMessage cwsPingMessage)
            {
                HandleCwsPingMessage(cwsPingMessage);
            }
        }

        private void HandleDataIndication(DataIndication dataIndication)
        {
            Evvazo.Serial.Portable.Cws.Messages.CwsMessage cwsMessage;
            try
            {
                // Both the parse and the debug log line can throw; either way the message is
                // logged and dropped.
                cwsMessage = Parser.ParseObject<Evvazo.Serial.Portable.Cws.Messages.CwsMessage>(new DeSerializationStream(dataIndication.Data));

                this.Log().Debug("Message received: DataIndication from:{0:X4} to:{1:X4} via:{2:X4} LQI:{3} {4}",
                    cwsMessage.SrcAddress, cwsMessage.DstAddress, dataIndication.ReceivedFromAddress, dataIndication.LQI, cwsMessage.Payload.ToString());
            }
            catch (Exception e)
            {
                this.Log().Warn(e, "Could not parse CWS message");
                return;
            }

            // Only ping payloads are forwarded; other CWS messages are logged and ignored.
            if (cwsMessage.Payload is CwsPingMessage ping)
            {
                HandleCwsPingMessage(ping);
            }
        }

        private void HandleCwsPingMessage(CwsPingMessage ping)
        {
            // The IEEE address becomes 16 upper-case hex digits with leading zeros, so 0x1234
            // gives 0000000000001234.
            SendFmcPingMessage(string.Format("{0:X16}", ping.IeeeAddress), ping.Lqi, ping.PowerTxLevel);
        }

        /// <summary>
        /// Reacts to USB attach broadcasts by starting a new permission request through the parent
        /// service.
        /// </summary>
        [BroadcastReceiver(Exported = false)]
        private class LocalUsbBroadcastReceiver : BroadcastReceiver
        {
            private readonly FmcLocatorBackgroundService _parent;

            /// <summary>
            /// Leaves _parent null.
            /// </summary>
            public LocalUsbBroadcastReceiver()
            {
            }

            public LocalUsbBroadcastReceiver(FmcLocatorBackgroundService parent)
            {
                _parent = parent;
            }

            public void Register(Context context)
            {
                var filter = new IntentFilter("android.hardware.usb.action.USB_DEVICE_ATTACHED");
                context.RegisterReceiver(this, filter, ReceiverFlags.NotExported);
            }

            public void Unregister(Context context)
            {
                context.UnregisterReceiver(this);
            }

            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Action == "android.hardware.usb.action.USB_DEVICE_ATTACHED")
                {
                    // Passes false so one retry is allowed; the guard in that overload ignores
                    // attaches while a connection exists.
                    _parent.TryReconnectAsync(false);
                }
            }

        }

        /// <summary>
        /// Receives the answer to the USB permission request and, when it is granted, starts the
        /// connect on a thread-pool task so the broadcast callback returns quickly.
        /// </summary>
        [BroadcastReceiver(Exported = false)]
        private class UsbPermissionBroadcastRecevier : BroadcastReceiver
        {
            public FmcLocatorBackgroundService Parent { get; set; }
            public override void OnReceive(Context context, Intent intent)
            {
                if (FmcLocatorBackgroundService.UsbPermissionAction.Equals(intent.Action))
                {
                    // Locks this receiver so overlapping deliveries are handled one at a time; the
                    // lock covers only scheduling, not the connect itself.
                    lock (this)
                    {
                        var device = (UsbDevice)intent.GetParcelableExtra("device");
                        // A missing permission extra counts as granted.
                        if (intent.GetBooleanExtra("permission", true))
                        {
                            // Read from the parent at delivery, so it reflects the latest
                            // TryReconnectAsync(bool) call.
                            var skipRetryRetry = Parent._skipRetry;
                            var cc = intent.GetIntExtra("CONNECT_COUNT", -1);
                            var keys = intent.Extras.KeySet().ToList();
                            if (device != null)
                            {

                                Task.Run(async () =>
                                {
                                    await Parent.TryReconnectAsync(device, skipRetryRetry).ConfigureAwait(false);
                                });
                            }
                        }
                        else
                        {
                            // A refusal shows a short toast and starts nothing.
                            Toast.MakeText(context, Translations.Translations.FindMyCowRequiresUsbPermission, ToastLength.Short).Show();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returned from OnBind so that clients in the same process can reach the service instance.
    /// </summary>
    public class FmcLocatorBackgroundServiceBinder : Android.OS.Binder
    {
        public FmcLocatorBackgroundService Service { get; }

        public FmcLocatorBackgroundServiceBinder(FmcLocatorBackgroundService service)
        {
            Service = service;
        }
    }
}
