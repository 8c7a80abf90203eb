/*
 * Stores live objects keyed by their ID, and disposes each one through the injected disposer
 * before removing it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class LiveObjectRepository {
    private readonly IDisposer<LiveObject> _disposer;
    private readonly IDictionary<string, LiveObject> _cameraObjects = new ConcurrentDictionary<string, LiveObject>();


    public LiveObjectRepository(IDisposer<LiveObject> disposer) {
      _disposer = disposer;
    }

    internal void Add(LiveObject liveObject) {
      // Called through the IDictionary interface, Add throws ArgumentException for a duplicate ID.
      _cameraObjects.Add(liveObject.ID, liveObject);
    }

    internal void Remove(string id) {
      if (TryGet(id, out var liveObject)) {
        // The object is disposed before removal; an unknown ID is ignored.
        _disposer.Dispose(liveObject);
        _cameraObjects.Remove(id);
        GC.Collect();
      }
    }

    internal void RemoveAll() {
      // Every object is disposed before the store is cleared.
      _cameraObjects.Values.ForEach(_disposer.Dispose);
      _cameraObjects.Clear();
      GC.Collect();
    }

    internal bool TryGet(string id, out LiveObject liveObject) => _cameraObjects.TryGetValue(id, out liveObject);
  }
}
