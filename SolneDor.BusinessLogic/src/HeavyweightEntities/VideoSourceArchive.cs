using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable()]
    public class VideoSourceArchive
    {
        public bool IsArchive { get; set; }

        public long OriginalID { get; set; } = -1;

        public EntityType OriginalType { get; set; } = EntityType.TypeVideosourceEntity;

        public EntityType OriginalVideoServerType { get; set; } = EntityType.TypeVideoServerEntity;

        public VideoServerEntity VideoServerEntity { get; set; }

        public bool IsConvertedCamera { get; set; }

    }
}
