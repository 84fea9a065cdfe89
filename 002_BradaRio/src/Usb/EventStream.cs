/*
 * Turns writes into events: a write-only stream that hands each Write call's buffer, offset and
 * count to whoever subscribes to OnWrite, keeping no data of its own. Length, Position, Seek,
 * SetLength, Read and even Flush throw, so callers may only write.
 */
using System;
using System.IO;

namespace BradaRio.Usb
{
    public class EventStream : Stream
    {
        public event Action<byte[], int, int> OnWrite;

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotImplementedException (); } }
        public override long Position
        {
            get { throw new NotImplementedException (); }
            set { throw new NotImplementedException (); }
        }

        public override void Flush ()
        {
            throw new NotImplementedException ();
        }

        public override long Seek (long offset, SeekOrigin origin)
        {
            throw new NotImplementedException ();
        }

        public override void SetLength (long value)
        {
            throw new NotImplementedException ();
        }

        public override int Read (byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException ();
        }

        public override void Write (byte[] buffer, int offset, int count)
        {
            // With no subscriber the bytes are dropped. The array is passed by reference, so a
            // handler that keeps it must copy it first.
            if (OnWrite != null)
                OnWrite (buffer, offset, count);
        }
    }
}
