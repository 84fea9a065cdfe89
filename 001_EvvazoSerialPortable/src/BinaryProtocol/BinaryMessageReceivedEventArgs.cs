/*
 * Carries one received binary message and its receive time to event handlers; both values are set
 * once in the constructor, and the byte array is kept and returned as passed, without copying.
 */
using System;

namespace Evvazo.Serial.Portable.BinaryProtocol
{
	public class BinaryMessageReceivedEventArgs : EventArgs
	{
        private readonly byte[] _message;

        private readonly DateTime _receiveDate;

        public BinaryMessageReceivedEventArgs(byte[] message, DateTime receiveDate)
        {
            _message = message;

            _receiveDate = receiveDate;
        }

        public byte[] Message
        {
            get
            {
                return _message;
            }
        }

        public DateTime ReceiveDate
	    {
	        get
	        {
	            return _receiveDate;
	        }
	    }
	}
}
