/*
 * Data shapes exchanged with the camera. One is serialized as the capabilities answer, and the
 * others carry per-video trigger and GPS details built by the metadata cache.
 */
using System.Collections.Generic;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Metadata
{
  public class Capabilities
      {
        /// <summary>
        /// This property is get-only but created up front, so callers set the flags in place and
        /// the serialized object always has this section.
        /// </summary>
        public StoreAndRead StoreAndRead { get; } = new StoreAndRead();
      }
      public class GpsLocationData
      {
        public string Location { get; set; }
        public string Time { get; set; }
      }

      public class StoreAndRead
      {
        public bool StoreBookmarks { get; set; }
        public bool StoreReadSystemID { get; set; }
        public bool StoreUserIDKey { get; set; }
      }

      public class VideoFileMetadata
      {
        public string VideoFile { get; set; }
        public string StartTime { get; set; }
        public string UniqueThirdPartyId { get; set; }

        public string DisplayName { get; set; }
        public string UserName { get; set; }

        public string TriggerTime { get; set; }

        public string TriggerType { get; set; }
        /// <summary>
        /// The list starts out empty, so readers get a list with no entries rather than null unless
        /// someone assigns null.
        /// </summary>
        public List<GpsLocationData> GpsLocations { get; set; } = new List<GpsLocationData>();
      }
}
