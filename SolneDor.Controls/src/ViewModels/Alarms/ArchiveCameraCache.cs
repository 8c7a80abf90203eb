using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.Alarms
{
    /// <summary>
    /// The imported archives (archive video sources) of the connected installations by the camera they were
    /// recorded from, so that an alarm's details also list the recordings imported for its cameras. Read once,
    /// when first asked.
    /// </summary>
    internal class ArchiveCameraCache
    {
        private readonly object _lock = new object();
        private ILookup<long, long> _archivesByOriginalCamera;

        /// <summary>
        /// The archive video sources imported from the given cameras.
        /// </summary>
        public IEnumerable<long> GetCameraIDs(IEnumerable<long> cameraIDs)
        {
            var archives = GetArchivesByOriginalCamera();
            return cameraIDs.SelectMany(id => archives[id]).ToList();
        }

        private ILookup<long, long> GetArchivesByOriginalCamera()
        {
            lock (_lock)
            {
                if (_archivesByOriginalCamera == null)
                {
                    var pairs = new List<KeyValuePair<long, long>>();
                    var installations = InstallationManager.GetInstance();
                    foreach (var installationID in installations.GetInstallationIDs())
                    {
                        var entities = (IEntityRepository)installations.GetInstallation(installationID)?.EntityAgent;
                        if (entities == null)
                        {
                            continue;
                        }
                        foreach (var archive in entities.GetAllLightweightEntities().Where(e => e.Type == EntityType.ArchiveVideoSource))
                        {
                            var videoSource = entities.GetHeavyweightEntityByID<VideoSourceEntity>(archive.ID).ReturnValue;
                            if (videoSource != null)
                            {
                                pairs.Add(new KeyValuePair<long, long>(videoSource.Archive.OriginalID, archive.ID));
                            }
                        }
                    }
                    _archivesByOriginalCamera = pairs.ToLookup(pair => pair.Key, pair => pair.Value);
                }
                return _archivesByOriginalCamera;
            }
        }
    }
}
