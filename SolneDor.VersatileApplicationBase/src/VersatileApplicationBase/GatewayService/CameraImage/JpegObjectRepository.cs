/*
 * Holds streaming JPEG objects by their unique ID in a concurrent dictionary and ends each one by
 * stopping its timer and setting Shutdown. Remove handles a single object whose timer fired.
 * RemoveSession drops the objects of a session, and RemoveAll stops everything and empties the
 * store.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class JpegObjectRepository<T> where T : class, IJpegObject {
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(JpegObjectRepository<T>));
    private readonly IDictionary<string, T> _cameraObjects = new ConcurrentDictionary<string, T>();

    internal IEnumerable<T> GetAll() {
      // Returns a copy, so callers can iterate while objects are added or removed.
      return new List<T>(_cameraObjects.Values);
    }

    internal void Add(T cameraObject) {
      // Called through the IDictionary interface, Add throws ArgumentException for a duplicate
      // UniqueID.
      _cameraObjects.Add(cameraObject.UniqueID, cameraObject);
    }

    internal void Remove(string key) {
      if (_cameraObjects.ContainsKey(key)) {
        var cameraObject = _cameraObjects[key];
        if (cameraObject != null) {
          cameraObject.Timer.Stop();
          cameraObject.Shutdown = true;
          cameraObject.Timer.Dispose();
          _cameraObjects.Remove(key);
        }

        System.GC.Collect();
      }
    }

    internal void RemoveSession(string sessionID) {
      try {
        var objToRemove = default(T);
        foreach (var entry in _cameraObjects.Values) {
          // An object matches when its SessionID contains the given text, not only when the two
          // are equal.
          if (entry.SessionID.Contains(sessionID)) {
            objToRemove = entry;
            break;
          }
        }

        // Each call removes the first match and then calls itself, so the recursion ends once no
        // matching object is left; n matches take n + 1 calls.
        if (objToRemove != null) {
          try {
            _cameraObjects.Remove(objToRemove.UniqueID);
            objToRemove.Shutdown = true;
            _log.Debug("RemoveArchiveJPEGObjectsOfSession",
              "Archive Object Instance Counter: " + _cameraObjects.Count);
          }
          catch (System.Exception ex) {
            _log.Error("RemoveArchiveJPEGObjectsOfSession", "Exception occured:", ex.Message);
          }

          try {
            System.GC.Collect();
          }
          catch (System.Exception ex) {
            _log.Error("RemoveArchiveJPEGObjectsOfSession", "Exception occured:", ex.Message);
          }

          RemoveSession(sessionID);
        }
      }
      catch (System.Exception ex) {
        _log.Error("RemoveArchiveJPEGObjectsOfSession",
          "Error at deleting archive cams for session ID " + sessionID + " " + ex.Message);
      }
    }

    internal void RemoveAll() {
      foreach (var cameraObject in _cameraObjects.Values) {
        try {
          cameraObject.Timer.Stop();
          cameraObject.Shutdown = true;
        }
        catch (System.Exception ex) {
          _log.Error("CleanImageHandler", "Exception occured:", ex.Message);
        }
      }

      // The store is cleared after the loop; a failure on one object is logged and does not stop
      // the others.
      _cameraObjects.Clear();
    }
  }
}
