/*
 * Keeps video metadata built from upload headers until it is collected exactly once. CreateAndAdd
 * turns the trigger headers into a VideoFileMetadata stored under a key, and
 * GetValueOrDefaultAndRemove hands that entry back and drops it.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using SolneDor.Media;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic;
using RestSharp;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.ServiceModel;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler
{
  class VideoFileMetadataCache
  {
    private readonly Dictionary<string, Metadata.VideoFileMetadata> _metadataCache = new Dictionary<string, Metadata.VideoFileMetadata>();
      
    internal void CreateAndAdd(string key, NameValueCollection headers)
    {
      // The NameValueCollection indexer yields null for an absent header, so missing headers leave
      // the matching fields null instead of failing.
      var triggerType = headers["X-Container-Meta-Triggeron"]; 
      var triggerTimeOn = headers["X-Container-Meta-Triggerontimeiso"];
      var triggerLocationOn = headers["X-Container-Meta-Triggeronlocatioion"];
      var triggerTimeOff = headers["X-Container-Meta-Triggerofftimeiso"];
      var triggerLocationOff = headers["X-Container-Meta-Triggerofflocatioion"];
        
      // The trigger-on time fills both TriggerTime and the first GPS entry. The list always holds
      // two entries, on first and off second, even when their values are null.
      var metadata = new Metadata.VideoFileMetadata()
      {
        TriggerType = triggerType,
        TriggerTime = triggerTimeOn,
        GpsLocations = new List<Metadata.GpsLocationData>()
        {
          new Metadata.GpsLocationData()
          {
            Time = triggerTimeOn,
            Location = triggerLocationOn
          },
          new Metadata.GpsLocationData()
          { 
            Time = triggerTimeOff,
            Location = triggerLocationOff
          }
        }
      };

      // Indexer assignment replaces an earlier entry for the same key, where Add would throw.
      _metadataCache[key] = metadata;
    }

    internal Metadata.VideoFileMetadata GetValueOrDefaultAndRemove(string key)
    {
      Metadata.VideoFileMetadata result;
      // An entry is consumed by its first read. A repeated or unknown key yields a new, empty
      // VideoFileMetadata with an empty GpsLocations list, never null.
      if (_metadataCache.TryGetValue(key, out result))
      {
        _metadataCache.Remove(key);
      }
      else
      {
        result = new Metadata.VideoFileMetadata();
      }

      return result;
    }
  }
}
