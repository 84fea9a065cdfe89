/*
 * Exchanges framed messages over a pair of streams, where each frame is a start byte, a one-byte
 * length, the payload and a stop byte. Start launches three long-running tasks. One copies input
 * bytes into a MessageBuffer, one extracts frames and handles single ENQ and ACK bytes, and one
 * raises MessageReceived from a blocking queue. SendMessage and Enquiry write under a shared lock
 * and then wait for the next ACK, up to AckTimeout milliseconds. Start creates the buffer that the
 * tasks and Close use, so it must run before them. Close and Dispose stop the loops and raise
 * StreamClosed, and leave both streams open.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Splat;

namespace Evvazo.Serial.Portable.BinaryProtocol
{
    public class StxEtxBinaryMessageStream : IBinaryMessageStream, Splat.IEnableLogger
    {
        /// <summary>
        /// Raised on the dispatch task's thread, one message at a time in arrival order.
        /// </summary>
        public event EventHandler<BinaryMessageReceivedEventArgs> MessageReceived;
        /// <summary>
        /// Raised on whichever thread calls Close, once per call.
        /// </summary>
        public event EventHandler StreamClosed;
        
        const byte Stx = 0x02;
        const byte Etx = 0x03;
        /// <summary>
        /// Unlike the delimiters, ENQ and ACK are fixed and cannot be reconfigured.
        /// </summary>
        const byte Enq = 0x05;
        const byte Ack = 0x06;
        
        readonly Stream _inputStream;
        readonly Stream _outputStream;
        /// <summary>
        /// Passes parsed messages from the parse task to the dispatch task in FIFO order, so slow
        /// handlers do not stall parsing.
        /// </summary>
        readonly BlockingCollection<BinaryMessageReceivedEventArgs> _messageQueue = 
            new BlockingCollection<BinaryMessageReceivedEventArgs>(new ConcurrentQueue<BinaryMessageReceivedEventArgs>());
        /// <summary>
        /// Set by Close. Every loop and both send methods check it.
        /// </summary>
        bool _closed;
        MessageBuffer _messageBuffer;
        /// <summary>
        /// SendAck runs on the parse task while SendMessage and Enquiry run on callers, and this
        /// lock keeps their bytes from interleaving on the output stream.
        /// </summary>
        readonly object _sendLock = new object();
        
        /// <summary>
        /// Each incoming ACK byte pushes a Unit here. Close disposes it and sets it to null.
        /// </summary>
        Subject<Unit> _ackReceived = new Subject<Unit>();
        
        Task _parseMessagesThread;
        Task _readStreamThread;
        Task _dispatchMessagesThread;
        
        /// <summary>
        /// In milliseconds, so the default wait is 10 seconds.
        /// </summary>
        public const int DefaultAckTimeout = 10000;
        
        public StxEtxBinaryMessageStream(Stream inputStream, Stream outputStream)
        {
            AckTimeout = DefaultAckTimeout;
            _inputStream = inputStream;
            _outputStream = outputStream;

            StartDelimiter = Stx;
            StopDelimiter = Etx;
        }

        public void Start()
        {
            this.Log().Debug("Starting StxEtxBinaryProtocol");
            // A new buffer is created on each Start, since Close disposes the previous one.
            _messageBuffer = new MessageBuffer(1048576);
            _closed = false;
            // LongRunning suits these blocking loops because it hints that each task should get
            // its own thread.
            _parseMessagesThread  = new Task(ParseMessagesThread,  TaskCreationOptions.LongRunning);
            _readStreamThread     = new Task(ReadStreamThread,     TaskCreationOptions.LongRunning);
            _dispatchMessagesThread = new Task(DispatchMessagesThread, TaskCreationOptions.LongRunning);
            _parseMessagesThread.Start(TaskScheduler.Current);
            _readStreamThread.Start(TaskScheduler.Current);
            _dispatchMessagesThread.Start(TaskScheduler.Current);
        }

        /// <summary>
        /// Set these before Start. SendMessage frames outgoing data with them as well.
        /// </summary>
        public byte StartDelimiter { get; set; }
        
        public byte StopDelimiter { get; set; }
        
        void ReadStreamThread()
        {
            try
            {
                while (!_closed)
                {
                    // A fresh array each pass means the array handed to Add is never overwritten
                    // by a later read.
                    var buffer = new byte[1024];
                    int bytesRead = _inputStream.Read(buffer, 0, buffer.Length);  // This is a blocking call...will return when something can be read or the port is closed
                    if (bytesRead > 0) 
                    {
                        _messageBuffer.Add(buffer, bytesRead);
                    }
                    else
                    {
                        this.Log().Debug("End of stream reached, closing");
                        // A zero-byte read means the end of the stream. Close sets the flag that
                        // ends this loop.
                        Close();
                    }
                };
            }
            catch (IOException e)
            {
                // After Close, the exception is dropped; only one raised while still open is
                // logged and closes the stream.
                if (!_closed)//Triggered by Close
                {
                    this.Log().Warn("Error reading stream: {0}", e.Message);
                    Close();    
                }
            }
            catch (Exception e)
            {
                this.Log().Warn("Unhandled exception in ReadStream thread: {0}", e, e.Message);
                Close();
            }
        }
        
        void ParseMessagesThread()
        {
            try
            {
                while (!_closed)
                {
                    // Blocks until the buffer signals new bytes, then drains every complete frame
                    // before waiting again.
                    _messageBuffer.BytesAvailable.WaitOne();
                    while (ProcessMessageBuffer())
                    {
                        
                    }
                }
                
                // Only reached when the loop exits normally. Marking the queue complete lets the
                // dispatch loop end once it is empty.
                _messageQueue.CompleteAdding();
            }
            catch (Exception e)
            {
                this.Log().Warn("Unhandled exception in ParseMessages thread: {0}", e, e.Message);
                Close();
            }
        }

        void RaiseStreamClosed()
        {
            var handler = StreamClosed;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns true when another pass could make progress right away. Example: 02 03 41 42 43
        /// 03 has length 3 and needs 3 + 3 = 6 bytes, and the stop byte sits at offset 5, so the
        /// payload is 41 42 43.
        /// </summary>
        bool ProcessMessageBuffer()
        {
            if (_messageBuffer.NumBytesAvailable <= 0) return false;
            
            int startIndex = 0;
            // Resynchronizes by skipping noise up to the first start delimiter, ENQ or ACK.
            while (startIndex < _messageBuffer.NumBytesAvailable && 
                   (_messageBuffer.Peek(startIndex) != StartDelimiter && 
                    _messageBuffer.Peek(startIndex) != Enq && 
                    _messageBuffer.Peek(startIndex) != Ack))
                startIndex++;

            if (startIndex > 0)
            {
                this.Log().Warn("No STX or ENQ at start, discarding {0} bytes", startIndex);
                _messageBuffer.Remove(startIndex);
            }

            if (_messageBuffer.NumBytesAvailable > 0)
            {
                byte next = _messageBuffer.Peek(0);
                if (next == Ack)
                {
                    // Completes any SendMessage or Enquiry currently waiting, whichever frame the
                    // ACK answers.
                    _ackReceived.OnNext(Unit.Default);
                    
                    _messageBuffer.Remove(1);
                    return _messageBuffer.NumBytesAvailable > 0;
                }
                if (next == Enq)
                {
                    // Answers the peer's ENQ from the parse task; the reply goes under the send
                    // lock.
                    SendAck();
                    
                    _messageBuffer.Remove(1);
                    return _messageBuffer.NumBytesAvailable > 0;
                }
            }

            // An empty frame is still three bytes: start, length and stop.
            if (_messageBuffer.NumBytesAvailable < 3) return false;
            // A single byte, so payloads range from 0 to 255, which matches SendMessage's limit.
            int length = _messageBuffer.Peek(1);

            if (_messageBuffer.NumBytesAvailable < length + 3) return false;

            // Only the start byte is dropped, so a real start delimiter inside the rejected bytes
            // can still be found on the next pass.
            if (_messageBuffer.Peek(length + 2) != StopDelimiter)
            {
                this.Log().Warn("ETX is not at expected location, discarding 1 byte");
                _messageBuffer.Remove(1);
                return true;
            }

            // Drops the start and length bytes, takes the payload, then drops the stop byte. A
            // zero length yields an empty array.
            _messageBuffer.Remove(2);
            var data = length>0 ? _messageBuffer.FetchAndRemove(length) : new byte[0];
            _messageBuffer.Remove(1);
            OnMessageReceived(data);
            return _messageBuffer.NumBytesAvailable > 0;
        }
        
        void OnMessageReceived(byte[] message)
        {
            // Timestamped in UTC when parsed, not when dispatched.
            var args = new BinaryMessageReceivedEventArgs(message, DateTime.UtcNow);
            _messageQueue.Add(args);
        }

        void DispatchMessagesThread()
        {
            try
            {
                while (!_messageQueue.IsCompleted)
                {
                    BinaryMessageReceivedEventArgs args = null;
                    try
                    {
                        // A timeout of -1 waits indefinitely. If the take fails, args stays null
                        // and no handler runs.
                        _messageQueue.TryTake(out args, -1);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (InvalidOperationException e)
                    {
                        this.Log().Info("Error dequeing message: {0}", e, e.Message);
                    }
                    
                    var handler = MessageReceived;
                    if (handler != null && args != null)
                    {
                        try
                        {
                            // Handler exceptions are logged, so one failing subscriber does not
                            // end dispatching.
                            handler.Invoke(this, args);
                        }
                        catch (Exception e)
                        {
                            this.Log().Error("Error in MessageReceived event: {0}", e, e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.Log().Warn("Unhandled exception in DispatchMessages thread: {0}", e, e.Message);
                Close();
            }
        }

        public int AckTimeout { get; set; }
            
        public async Task<bool> SendMessage(byte[] bytes)
        {
            if (_closed) throw new Exception("Connection is closed");
            
            // Larger payloads cannot be expressed in the single length byte.
            if (bytes.Length > 255) throw new Exception("Message to long to send");
            
            // A 4-byte payload becomes a 7-byte frame: start, 4, the four bytes, stop.
            byte[] dataToSend = new byte[bytes.Length + 3];
            dataToSend[0] = StartDelimiter;
            dataToSend[1] = (byte)bytes.Length;
            dataToSend[dataToSend.Length - 1] = StopDelimiter;
            Buffer.BlockCopy(bytes, 0, dataToSend, 2, bytes.Length);
            
            // Subscribed before writing so that an ACK arriving right after the write is not
            // missed, because a Subject does not replay past values. A timeout surfaces as
            // TimeoutException, which returns false.
            var ackObservable =
                _ackReceived.Timeout(TimeSpan.FromMilliseconds(AckTimeout)).FirstOrDefaultAsync().ToTask();

            lock (_sendLock)
            {
                _outputStream.Write(dataToSend, 0, dataToSend.Length);
            }
            this.Log().Debug("{0} byte(s) sent, expecting ACK", dataToSend.Length);
            
            try
            {
                await ackObservable;
                this.Log().Debug("ACK received");
                return true;
            }
            catch (TimeoutException)
            {
                this.Log().Debug("ACK not received, timed out");
                return false;    
            }
        }

        void SendAck()
        {
            lock (_sendLock)
            {
                _outputStream.Write(new byte[]{Ack}, 0, 1);
            }
        }
        
        /// <summary>
        /// Sends a bare ENQ, with no frame, and waits for any ACK, as this class itself sends in
        /// answer to an ENQ.
        /// </summary>
        public async Task<bool> Enquiry()
        {
            if (_closed) throw new Exception("Connection is closed");
            
            var ackObservable =
                _ackReceived.Timeout(TimeSpan.FromMilliseconds(AckTimeout)).FirstOrDefaultAsync().ToTask();
            
            this.Log().Debug("Sending ENQ");
            lock (_sendLock)
            {
                _outputStream.Write(new byte[]{Enq}, 0, 1);
            }
            
            try
            {
                await ackObservable;
                this.Log().Debug("ACK received");
                return true;
            }
            catch (TimeoutException)
            {
                this.Log().Debug("ACK not received, timed out");
                return false;    
            }
        }

        void Close()
        {
            _closed = true;
            // Only the buffer and subject are released; the caller still owns the input and output
            // streams.
            _messageBuffer.Dispose();
            if (_ackReceived != null)
            {
                _ackReceived.Dispose();
                _ackReceived = null;
            }
            
            RaiseStreamClosed();
        }
        
        public void Dispose()
        {
            Close();
        }
    }
}
