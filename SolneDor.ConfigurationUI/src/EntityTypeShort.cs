using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The entity types the sequence page checks, under the short names it gives them, each followed by its number.
    /// </summary>
    public static class EntityTypeShort
    {
        public const EntityType Action_99 = EntityType.Action;
        public const EntityType OutputGroup_65 = EntityType.GridLayer;
        public const EntityType PhysicalLayout_75 = EntityType.Layout;
        public const EntityType LogicalView_210 = EntityType.VideoSource;
        public const EntityType Preset_9931 = EntityType.Preset;
        public const EntityType LiveNode_219800 = EntityType.VideoSource_ARCHIVE;
    }
}
