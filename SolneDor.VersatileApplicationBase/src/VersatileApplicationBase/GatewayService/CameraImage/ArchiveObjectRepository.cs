/*
 * Holds ArchiveObjects in a concurrent dictionary keyed by their timer ID. Each object is disposed
 * through the injected disposer as it is removed, whether singly, by session or all at once, and
 * each removal path ends with a forced garbage collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SolneDor.Base;
using System.Linq;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    internal class ArchiveObjectRepository
    {
        private readonly IDisposer<ArchiveObject> _disposer;
        private readonly IDictionary<string, ArchiveObject> _cameraObjects=new ConcurrentDictionary<string, ArchiveObject>();

        public ArchiveObjectRepository(IDisposer<ArchiveObject> disposer)
        {
            _disposer = disposer;
        }

        internal void Add(ArchiveObject archiveObject)
        {
            // Through IDictionary, Add throws when the key is already present.
            _cameraObjects.Add(archiveObject.Timer.ID, archiveObject);
        }

        internal void Remove(string id)
        {
            ArchiveObject toRemoveArchiveObject;
            // Unknown IDs are ignored, and the disposer runs before the entry is dropped.
            if (!TryGet(id, out toRemoveArchiveObject)) return;
            _disposer.Dispose(toRemoveArchiveObject);
            _cameraObjects.Remove(id);
            GC.Collect();
        }

        internal void RemoveSession(string sessionID)
        {
            // The values are copied to a list first, so removing entries does not disturb the
            // enumeration.
            _cameraObjects.Values.ToList().FindAll(c => BelongsToSession(sessionID, c)).ToList().ForEach(c =>
            {
                _disposer.Dispose(c);
                _cameraObjects.Remove(c.ID);
            });
            GC.Collect();
        }

        private bool BelongsToSession(string sessionId, ArchiveObject archiveObject)
        {
            // A substring test: keys built from entity ID plus session ID contain the session ID.
            return archiveObject.Timer.ID.Contains(sessionId);
        }

        internal void RemoveAll()
        {
            _cameraObjects.Values.ForEach(_disposer.Dispose);
            _cameraObjects.Clear();
            GC.Collect();
        }

        internal bool TryGet(string id, out ArchiveObject archiveObject)
        {
            return _cameraObjects.TryGetValue(id, out archiveObject);
        }
    }
}
