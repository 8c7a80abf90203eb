/*
 * Header layout sizes: a 4-byte sync part plus a 22-byte part gives a 26-byte header.
 */
namespace SolneDor.MediaStream
{
   public class ImageStreamHeaderConstants
    {
        public const int SyncSize = 4;
        public const int HeaderPartSize = 22;
        public const int HeaderSize = SyncSize + HeaderPartSize;
        public const int MaxDataSize = 100000000;
        public const int HeaderHierarchyLevel = 1;
    }
}
