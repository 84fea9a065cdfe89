/*
 * Circular byte store: a producer appends with Add, and a consumer reads with Peek, then drops
 * bytes with Remove or copies and drops them with FetchAndRemove. Head is the write position and
 * tail the read position; these two and the count change only under one lock. Head equals tail
 * both when empty and when full, so the count tells the two apart.
 */
using System;
using System.Threading;
using Splat;

namespace Evvazo.Serial.Portable.BinaryProtocol
{
	internal class MessageBuffer : IDisposable, IEnableLogger
    {
		private readonly byte[] _buffer;
		private readonly AutoResetEvent _bytesAvailable;

		private int _bufferHead;
		private int _bufferTail; 
		private int _numBytesAvailable;

		private readonly object _syncRoot = new object();

        private bool _disposed;

	    public MessageBuffer(int bufferSize)
		{
			_buffer = new byte [bufferSize];

			_bytesAvailable = new AutoResetEvent(false);

			_bufferHead = 0;
			_bufferTail = 0;

			_numBytesAvailable = 0;
		}

		public WaitHandle BytesAvailable { get { return _bytesAvailable; } }

		public void Add(byte[] readBuffer, int numBytes)
		{
            if (_disposed) throw new ObjectDisposedException("MessageBuffer already disposed");
			lock (_syncRoot)
			{
				var bufferHeadAndWrap = (_bufferHead + numBytes) % _buffer.Length;

                // If free space is short, only the first bytes of readBuffer that fit are kept and
                // a warning is logged; e.g. size 10, 7 held and 5 offered keeps 3.
                if (NumBytesAvailable + numBytes > _buffer.Length)  
                {
                    this.Log().Warn("Buffer overflow, discarding {0} bytes", (NumBytesAvailable+numBytes) - _buffer.Length);  
                    numBytes = _buffer.Length - NumBytesAvailable;
                    bufferHeadAndWrap = (_bufferHead + numBytes) % _buffer.Length;    
                }                                                                                     
				if (numBytes > 0)
				{
					// A new head past the old one, or exactly 0, needs one copy; otherwise the
					// write wraps, e.g. size 10, head 8 and 5 bytes gives head 3, so two bytes go
					// to 8–9 and three to 0–2.
					if (bufferHeadAndWrap > _bufferHead || bufferHeadAndWrap == 0)
					{
						Buffer.BlockCopy(readBuffer, 0, _buffer, _bufferHead, numBytes);
					}
					else
					{
						Buffer.BlockCopy(readBuffer, 0, _buffer, _bufferHead, numBytes - bufferHeadAndWrap);
						Buffer.BlockCopy(readBuffer, numBytes - bufferHeadAndWrap, _buffer, 0, bufferHeadAndWrap);
					}

					_bufferHead = bufferHeadAndWrap;
					_numBytesAvailable += numBytes;
					// Wakes one thread waiting on BytesAvailable, after which the event resets
					// itself.
					_bytesAvailable.Set();
				}
			}
		}
		public void Remove(int numBytes)
		{
			lock (_syncRoot)
			{
				// Asking to remove all held bytes or more empties the buffer and resets both
				// positions to 0.
				if (numBytes >= NumBytesAvailable)
				{ 
					Clear();
					return;
				}

				_bufferTail = (_bufferTail + numBytes) % _buffer.Length;
				_numBytesAvailable -= numBytes;
			}
		}
		public void Clear()
		{
			lock (_syncRoot)
			{
				_bufferHead = _bufferTail = 0;
				_numBytesAvailable = 0;
			}
		}

		/// <summary>
		/// index counts from the oldest unread byte and wraps at the end of the array.
		/// </summary>
		public byte Peek(int index)
		{
			return _buffer [(_bufferTail + index) % _buffer.Length];
		}

        public void Dispose()
        {
            // Wakes a consumer waiting on BytesAvailable; later Add calls throw
            // ObjectDisposedException.
            _bytesAvailable.Set();
            _disposed = true;
        }

        public byte[] FetchAndRemove(int numBytes)
        {
            lock (_syncRoot)
            {
                var bytes = new byte[numBytes];
                var bufferTailAndWrap = (_bufferTail + numBytes) % _buffer.Length;

                // Same wrap test as in Add: size 10, tail 8 and 4 bytes gives 2, so bytes come
                // from 8–9 and then from 0–1.
                if (bufferTailAndWrap > _bufferTail || bufferTailAndWrap == 0)
                {
                    Buffer.BlockCopy(_buffer, _bufferTail, bytes, 0, numBytes);
                }
                else
                {
                    Buffer.BlockCopy(_buffer, _bufferTail, bytes, 0, _buffer.Length - _bufferTail);
                    Buffer.BlockCopy(_buffer, 0, bytes, _buffer.Length - _bufferTail, bufferTailAndWrap);
                }

                _bufferTail = bufferTailAndWrap;
                if (_bufferTail == _bufferHead)
                {
                    _bufferHead = _bufferTail = 0;
                }

                _numBytesAvailable -= numBytes;
                return bytes;
            }
        }

		public int NumBytesAvailable
		{
			get
			{
				return _numBytesAvailable;
			}
		}
    }
}
