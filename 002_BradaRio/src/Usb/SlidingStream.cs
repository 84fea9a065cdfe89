/*
 * Provides a thread-safe byte queue as a stream. Write copies each chunk into its own segment at
 * the tail of a linked list. Read blocks until data exists, then drains segments from the head
 * into the caller's buffer. A ManualResetEvent and a Monitor wait on the same lock wake waiting
 * readers, and ReadTimeout bounds both waits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace BradaRio.Usb
{
    public class SlidingStream : Stream
    {
        readonly object _syncRoot = new object ();
        readonly LinkedList<ArraySegment<byte>> _pendingSegments = new LinkedList<ArraySegment<byte>> ();
        readonly ManualResetEvent _dataAvailableResetEvent = new ManualResetEvent (false);

        public SlidingStream ()
        {
            ReadTimeout = Timeout.Infinite;
        }

        /// <summary>
        /// Milliseconds for each of Read's two waits. The constructor sets Timeout.Infinite, so by
        /// default Read blocks until a Write arrives.
        /// </summary>
        public int ReadTimeout
        {
            get;
            set;
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException (); } }
        public override long Position
        {
            get { throw new NotSupportedException (); }
            set { throw new NotSupportedException (); }
        }

        public override int Read (byte[] buffer, int offset, int count)
        {
            // Write sets the event, and the read that empties the list resets it. The Monitor loop
            // below still rechecks under the lock, because another reader can drain the list after
            // this wait returns.
            if (!_dataAvailableResetEvent.WaitOne (ReadTimeout))
                throw new TimeoutException ("No data available");

            lock (_syncRoot) {
                while (_pendingSegments.Count == 0) {
                    if (!Monitor.Wait (_syncRoot, ReadTimeout))
                        throw new TimeoutException ("No data available");
                }
                var bytesRead = 0;

                // Segments are consumed from the front until count bytes are copied. For example,
                // with segments of 3 and 5 bytes and a count of 4, the first segment is used up
                // and one byte comes from the second. The remaining 4 bytes are pushed back to the
                // front as a new segment over the same array.
                while (bytesRead < count) {
                    var segment = _pendingSegments.First.Value;
                    _pendingSegments.RemoveFirst ();

                    var i = segment.Offset;
                    for (; i < segment.Offset + segment.Count && bytesRead < count; ++i) {
                        // Data lands in buffer starting at the offset argument.
                        buffer[offset + bytesRead] = segment.Array[i];
                        ++bytesRead;
                    }
                    if (bytesRead == count && i < segment.Offset + segment.Count) {
                        _pendingSegments.AddFirst (
                            new ArraySegment<byte> (
                                segment.Array,
                                i,
                                segment.Offset + segment.Count - i));
                    }
                    // A read returns as soon as all queued data is copied, so it may return fewer
                    // bytes than count.
                    if (_pendingSegments.Count == 0) {
                        _dataAvailableResetEvent.Reset ();
                        return bytesRead;
                    }
                }

                return bytesRead;
            }
        }

        public override void Flush ()
        {
        }

        public override long Seek (long offset, SeekOrigin origin)
        {
            throw new NotImplementedException ();
        }

        public override void SetLength (long value)
        {
            throw new NotImplementedException ();
        }

        public override void Write (byte[] buffer, int offset, int count)
        {
            lock (_syncRoot) {
                // The copy lets the caller reuse its buffer at once; otherwise the queued segment
                // would still point into it.
                var copy = new byte[count];
                Array.Copy (buffer, offset, copy, 0, count);
                _pendingSegments.AddLast (new ArraySegment<byte> (copy));
                _dataAvailableResetEvent.Set ();
                Monitor.PulseAll (_syncRoot);
            }
        }
    }
}
