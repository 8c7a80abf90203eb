using SolneDor.Base;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Implement with an implementation of TCPMediaStream and UDPMediaStream.
    /// </summary>
    public interface IMediaStreamFactory
    {
        /// <summary>
        /// TCP and UDP transports are created behind the same IMediaStream interface.
        /// </summary>
        IMediaStream CreateTCP();
        IMediaStream CreateUDP();
    }
}
