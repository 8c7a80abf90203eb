using SolneDor.Base;

namespace SolneDor.MediaStream
{
    /// <summary>
    /// The hierarchy level in the first nibble of a V6 frame header: a content frame (3) or a bundle of content frames
    /// of several streams.
    /// </summary>
    public enum HeaderLLevel
    {
        ContentFrame = 3,
        MultipleContentFrame = 4,
    }

    /// <summary>
    /// The version in the second nibble of a V6 frame header.
    /// </summary>
    public enum V6HeaderVersion
    {
        Version1 = 1,
    }

    /// <summary>
    /// The entity types that decide how a stream is read: cameras that send Mobotix frames, and VoIP devices.
    /// </summary>
    public static class VTypes
    {
        public const EntityType IpSpeedDome = EntityType.VS_MX_CAM;
        public const EntityType Device = EntityType.VS_VOIP_CLIENT;
    }
}
