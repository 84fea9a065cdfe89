/*
 * Byte-message transport that raises receive and close events, sends asynchronously and must be
 * disposed.
 */
using System;
using System.Threading.Tasks;

namespace Evvazo.Serial.Portable.BinaryProtocol
{
    public interface IBinaryMessageStream : IDisposable
    {
        event EventHandler<BinaryMessageReceivedEventArgs> MessageReceived;

        event EventHandler StreamClosed;

        Task<bool> SendMessage(byte[] bytes);

        Task<bool> Enquiry();
    }
}
