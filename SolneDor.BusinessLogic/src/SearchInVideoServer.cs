using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A positive REID is the video server's only reference.
    /// </summary>
    internal sealed class SearchInVideoServer : SearchIn<VideoServerEntity>
    {
        public SearchInVideoServer() : base(EntityReferenceSearchResultType.VideoServer)
        {
        }

        protected override List<long> GetIdsToSearch(VideoServerEntity videoServer)
        {
            var list = new List<long>();
            if (videoServer.REID > 0)
            {
                list.Add(videoServer.REID);
            }

            return list;
        }
    }
}
