/*
 * Finds the REST video stream whose source URL equals a shared-memory URI and returns that
 * stream's ID as a string. It first lists all stream IDs and then requests source info for one
 * stream at a time.
 */
using System.ServiceModel.Channels;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
   class StreamIdFromUri
   {
      private readonly IDigitalBarriersRestClient _digitalBarriersRestClient;

      internal StreamIdFromUri(IDigitalBarriersRestClient digitalBarriersRestClient)
      {
         _digitalBarriersRestClient = digitalBarriersRestClient;
      }

      internal string Get(string sharedMemoryUri)
      {
         var getStreamsIdResult = _digitalBarriersRestClient.GetListVideoStreams();

         // Null is returned if the stream list request fails or no stream matches. Streams whose
         // info request fails are skipped.
         if (getStreamsIdResult.IsStatusOk())
         {
            foreach (var id in getStreamsIdResult.StreamsIDs)
            {
               var getSrtInfoResult = _digitalBarriersRestClient.GetVideoStreamSrcInfo(id.ToString());

               if (getSrtInfoResult.IsStatusOk())
               {
                  // The comparison is ordinal and case-sensitive, and the first match stops the
                  // loop, which saves further REST calls.
                  if (getSrtInfoResult.Url.Equals(sharedMemoryUri))
                     return id.ToString();
               }
            }
         }
         return null;
      }
   }
}
