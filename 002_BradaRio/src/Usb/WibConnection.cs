/*
 * Turns a SerialUsbConnection into a framed message channel for CoordinatorMessage objects.
 * Connect opens the serial link if it is not already open, wraps its streams in an STX/ETX message
 * stream and starts it. Each incoming frame is then parsed and raised as OnCoordinatorMessage.
 * SendMessage serialises any object and sends it. SendRequest sends an object and waits, with a
 * timeout, for the first reply whose payload matches the expected type or is an InvalidRequest.
 * Disconnect, which also runs on Dispose and when the USB link drops, tears down the stream,
 * closes the serial link only if this instance opened it, and raises OnDisconnected.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.BinaryProtocol;
using Evvazo.Serial.Portable.Coordinator.Messages;
using Splat;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;

namespace BradaRio.Usb
{
    public class WibConnection : IDisposable, IEnableLogger
    {
        private readonly SerialUsbConnection _serialUsbConnection;
        private StxEtxBinaryMessageStream _messageStream;
        /// <summary>
        /// Becomes true only when Connect itself opened the serial link. A link opened elsewhere is
        /// left open by Disconnect.
        /// </summary>
        private bool _serialConnectionstartedByMe;

        /// <summary>
        /// The parser and serializer are shared by all instances and know the message types in
        /// CoordinatorMessage's assembly.
        /// </summary>
        private static readonly GenericParser Parser =
           new GenericParser(new[] { typeof(CoordinatorMessage).Assembly });

        private static readonly GenericSerializer Serializer =
            new GenericSerializer(new[] { typeof(CoordinatorMessage).Assembly });

        public event EventHandler OnDisconnected;
        public event EventHandler<WibConnectionCoordinatorMessageEvent> OnCoordinatorMessage;

        /// <summary>
        /// The connection counts as open exactly while a message stream exists. Disconnect sets it
        /// back to null.
        /// </summary>
        public bool IsConnected => _messageStream != null;

        public WibConnection(SerialUsbConnection serialUsbConnection)
        {
            _serialUsbConnection = serialUsbConnection;
        }

        public bool Connect()
        {
            if (!_serialUsbConnection.IsConnected)
            {
                if (!_serialUsbConnection.Connect())
                    return false;
                _serialConnectionstartedByMe = true;
            }

            _serialUsbConnection.OnDisconnected += HandleUsbDisconnected;

            _messageStream = new StxEtxBinaryMessageStream(_serialUsbConnection.InputStream, _serialUsbConnection.OutputStream);
            // The handler is attached before Start, so frames that arrive right after starting are
            // not lost.
            _messageStream.MessageReceived += HandleMessage;
            _messageStream.Start();
            return true;
        }

        private void HandleUsbDisconnected(object sender, EventArgs e)
        {
            Disconnect();
        }

        public void Disconnect()
        {
            if(_messageStream != null)
            {
                _messageStream.MessageReceived -= HandleMessage;
                _messageStream.Dispose();
                _messageStream = null;
            }

            _serialUsbConnection.OnDisconnected -= HandleUsbDisconnected;
            if (_serialConnectionstartedByMe)
            {
                _serialUsbConnection.Disconnect();
            }

            // Raised on every call, including Dispose and repeated calls after the stream is
            // already gone.
            OnDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void HandleMessage(object sender, BinaryMessageReceivedEventArgs args)
        {
            try
            {
                // Frames that cannot be parsed are logged as warnings, and a null parse result
                // raises no event.
                var message = Parser.ParseObject<CoordinatorMessage>(new DeSerializationStream(args.Message));
                if(message != null)
                    OnCoordinatorMessage?.Invoke(this, new WibConnectionCoordinatorMessageEvent(message));
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Could not parse CoordinatorMessage");
            }
        }

        public async Task SendMessage(object message)
        {
            ThrowIfNotConnected();
            var ms = new System.IO.MemoryStream();
            // Serialises using the object's runtime type. A send failure is logged and swallowed,
            // so SendRequest then waits until its timeout.
            Serializer.SerializeObject(message.GetType(), message, new SerializationStream(ms));
            try
            {
                await _messageStream.SendMessage(ms.ToArray()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Could not send message");
            }
        }

        public async Task SendEnquiry()
        {
            try
            {
                // No connection check is made here.
                await _messageStream.Enquiry();
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Could not send enquiry");
            }
        }

        public void ThrowIfNotConnected()
        {
            if (!IsConnected)
                throw new Exception("WibConnection is not connected");
        }

        /// <param name="timeout">in ms</param>
        public async Task<TResult> SendRequest<TResult>(object request, int timeout) where TResult : class
        {
            ThrowIfNotConnected();
            var tcs = new TaskCompletionSource<TResult>();

            // The timeout is in milliseconds. With 500, the token fires after 500 ms, the task is
            // cancelled, and awaiting it throws TaskCanceledException.
            var cts = new CancellationTokenSource(timeout);
            cts.Token.Register(() =>
            {
                tcs.TrySetCanceled();
            });

            // Runs for every frame alongside HandleMessage. Payloads of other types are ignored.
            // The Try methods let only the first matching reply, error or timeout settle the task.
            void GetAnswer(object sender, BinaryMessageReceivedEventArgs args)
            {

                var message = Parser.ParseObject<CoordinatorMessage>(new DeSerializationStream(args.Message));
                if (message.Payload is TResult tResult)
                {
                    tcs.TrySetResult(tResult);
                }
                else if (message.Payload is InvalidRequest)
                {
                    tcs.TrySetException(new Exception("Receiver returned InvalidRequest"));
                }
            }

            // The listener is attached before sending, so a reply that arrives before the send
            // returns is still caught.
            _messageStream.MessageReceived += GetAnswer;
            try
            {
                await SendMessage(request).ConfigureAwait(false);
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                // A disconnect while waiting can null the stream, so the listener is removed only
                // if the stream still exists.
                if (_messageStream != null)
                {
                    _messageStream.MessageReceived -= GetAnswer;
                }
            }
        }
    }

    /// <summary>
    /// Event arguments that carry one parsed coordinator message to OnCoordinatorMessage
    /// subscribers.
    /// </summary>
    public class WibConnectionCoordinatorMessageEvent : EventArgs
    {
        public CoordinatorMessage Message { get; }

        public WibConnectionCoordinatorMessageEvent(CoordinatorMessage message)
        {
            Message = message;
        }
    }
}
