/*
 * Declares a disposable transport that reports connection state, passes received bytes to a
 * callback, sends a header with data, and serializes GObjects.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface NetworkLayer : IDisposable
    {
        Boolean Connected { get; }
        Action<ConnectionState> OnConnectionStateChanged { get; set; }

        Error StartListeningForData(Int32 initialBytesToRead, Func<Byte[], Int32> dataReceivedCallback, String name);
        Error Send(Byte[] header, Byte[] data);

        MethodResult<byte[]> Serialize(GObject obj);
    }
}
