/*
 * Fixed sizes for an image stream header: a 4-byte sync part plus a 22-byte part make 26 bytes,
 * with payloads capped at 100,000,000 bytes.
 */
namespace SolneDor.BusinessLogic.MediaStream
{
    public class ImageStreamHeaderConstants
    {
        public const int SyncSize = 4;
        public const int HeaderPartSize = 22;
        public const int HeaderSize = 4 + 22;
        public const int MaxDataSize = 100 * 1000 * 1000; // 100 MB
#pragma warning disable CA1069 // Vorhandene Konstanten kennzeichnen
        public const int HeaderHierarchyLevel = 1;
#pragma warning restore CA1069 // Vorhandene Konstanten kennzeichnen
    }
}
