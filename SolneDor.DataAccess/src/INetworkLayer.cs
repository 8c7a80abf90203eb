/*
 * Contract for the byte transport. Send writes a header and data pair, and Serialize turns a
 * GObject into bytes. StartListeningForData hands received bytes to a callback that returns an
 * int, starting with the given initial read size.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface INetworkLayer : IDisposable
    {
        bool Connected { get; }
        Action<ConnectionState> OnConnectionStateChanged { get; set; }

        Error StartListeningForData(int initialBytesToRead, Func<byte[], int> dataReceivedCallback, string name);
		Error Send(byte[] header, byte[] data);
        MethodResult<byte[]> Serialize(GObject obj);
    }
}
