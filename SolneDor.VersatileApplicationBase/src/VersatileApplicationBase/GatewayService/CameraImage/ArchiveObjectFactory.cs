/*
 * Builds the per-session ArchiveObject for a video source. It loads the entity from the first
 * installation's entity agent, creates and initialises a camera grid object with the session
 * token, and waits for its media agent to connect. Create returns null when the entity lookup or
 * the camera initialisation fails, and a camera that failed Init is disposed first.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.GatewayService;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    internal class ArchiveObjectFactory
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof (ArchiveObjectFactory));
        private readonly IInstallationRepository _installationRepository;

        private IEntityRepository EntityRepository
        {
            get
            {
                return
                    _installationRepository.GetInstallationFacade(_installationRepository.GetInstallationIDs().First())
                        .EntityAgent;
            }
        }

        internal ArchiveObjectFactory(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        /// <summary>
        /// A Dispose that throws is logged and swallowed, so Create still returns null.
        /// </summary>
        internal ArchiveObject Create(SessionContext context, long entityId, string archiveObjectId)
        {
            var entity = EntityRepository.GetHeavyweightEntityByID<VideoSourceEntity>(entityId);
            if (entity.Result == Error.OK)
            {
                ICameraGridObject cam = new CameraGridObjectImpl(entity.ReturnValue, StreamMode.LiveStreaming, context.Token);
                if (cam.Init() == Error.OK)
                {
                    return CreateArchiveObject(archiveObjectId, context.GetUserID(), cam);
                }
                try
                {
                    cam.Dispose();
                }
                catch (Exception e)
                {
                    _log.Error("Create", "Exception occured:", e.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Polls every 500 ms, and the loop breaks once count exceeds 10000, that is after the 21st
        /// sleep at 10500 ms. The object is created whether or not the agent has connected by then.
        /// </summary>
        private ArchiveObject CreateArchiveObject(string id, long userId, ICameraGridObject cam)
        {
            var count = 0;
            if (!cam.MediaAgent.Connected)
            {
                while (!cam.MediaAgent.Connected)
                {
                    Thread.Sleep(500);
                    count += 500;
                    if (count > 10000) break;
                }
            }
            return new ArchiveObject(id, cam, userId);
        }
    }
}
