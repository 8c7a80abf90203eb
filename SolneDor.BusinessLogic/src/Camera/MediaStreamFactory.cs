/*
 * Creates new TCP or UDP media streams that all share the repository and demux managers injected
 * in the constructor. The factory keeps no reference to the streams it returns.
 */
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.BusinessLogic.Camera
{
    public class MediaStreamFactory : IMediaStreamFactory
    {
        private readonly ITcpDemuxManager _tcpDemuxManager;
        private readonly IUDPDemuxManager _udpDemuxManager;
        private readonly IInstallationRepository _installationRepository;

        public MediaStreamFactory(IInstallationRepository installationRepository, ITcpDemuxManager tcpDemuxManager, IUDPDemuxManager udpDemuxManager)
        {
            _installationRepository = installationRepository;
            _tcpDemuxManager = tcpDemuxManager;
            _udpDemuxManager = udpDemuxManager;
        }

        public IMediaStream CreateTCP()
        {
            return new TCPMediaStream(_installationRepository, _tcpDemuxManager);
        }

        public IMediaStream CreateUDP()
        {
            // A UDP stream is created with null as its third constructor argument.
            return new UDPMediaStream(_installationRepository, _udpDemuxManager, null);
        }
    }
}
