/*
 * Builds the media agent for a camera or audio entity. Offline cameras get an OfflineAgent over
 * their offline sequence. All others get a CameraAgent whose stream factory shares one
 * process-wide TcpDemuxManager and receives a new UDPDemuxManager on each call.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.BusinessLogic.ViewerCore;

namespace SolneDor.BusinessLogic
{
    public static class MediaAgentFactory
    {
        private static readonly object TcpDemuxManagerLock = new object();
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaAgentFactory));
        private static TcpDemuxManager TcpDemuxManager;


        public static IMediaAgent CreateMediaAgentInstance(HeavyweightEntity ent, IUserInformationProvider userInformationProvider = null)
        {
            if (ent == null)
            {
                return null;
            }
            var installationManager = InstallationManager.GetInstance();
            // The type check runs against the entity's own installation; an entity that is neither
            // a Camera nor an Audio subtype is logged and yields null.
            if (installationManager.GetInstallation(ent.InstallationID).IsEqualOrSubtypeOf(EntityType.Camera, ent.Type) == false &&
                installationManager.GetInstallation(ent.InstallationID).IsEqualOrSubtypeOf(EntityType.Audio, ent.Type) == false)
            {
                Log.Error("CreateMediaAgentInstance", $"Entity {ent.Name} [ID: {ent.ID}] is not a Camera or Audio");
                return null;
            }

            if ((ent as VideoSourceEntity)?.IsOfflineCamera == true)
            {
                return new OfflineAgent(ViewerCore.MultiSequence.GetOfflineSequence(ent.ID));
            }

            // The lock makes the lazy creation happen once even with concurrent callers; the
            // manager is built from the installation manager of the first call that gets here.
            lock (TcpDemuxManagerLock)
            {
                if (TcpDemuxManager == null)
                {
                    TcpDemuxManager = new TcpDemuxManager(installationManager);
                }
            }
            var installation = installationManager.GetInstallation(ent.InstallationID);
            // Without a supplied provider, one is assembled from the installation's auth, entity,
            // event and token agents.
            if (userInformationProvider == null)
            {
                userInformationProvider = new UserInformationProvider(installation.AuthAgent, installation.EntityAgent, installation.EventAgent, installation.TokenAgent);
            }
            var mediaAgent = new CameraAgent(ent, new MediaStreamFactory(installationManager,TcpDemuxManager, new UDPDemuxManager()), userInformationProvider);

            return mediaAgent;
        }
    }
}
