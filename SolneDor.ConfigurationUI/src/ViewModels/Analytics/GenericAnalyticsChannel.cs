/*
 * Describes which video-analytics features a channel supports, so the configuration UI can decide
 * what to offer. Callers get an instance from the factory by entity type, then call Init with the
 * entity, which stores it and copies its name and type. After that, the capability flags, counts
 * and the GetSupported lists can be read. Each concrete subclass sets those values and decides how
 * counters are reset. The factory returns null for entity types it does not map, so callers must
 * check the result before calling Init.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public abstract class GenericAnalyticsChannel
    {
        public HeavyweightEntity Entity { get; protected set; }

        public string Name { get; protected set; }

        /// <summary>
        /// Subclass overrides call this first, because their own setup reads Entity. A null entity
        /// throws at entity.Name, and the base version always returns Error.OK.
        /// </summary>
        public virtual Error Init(HeavyweightEntity entity)
        {
            Entity = entity;
            Name = entity.Name;
            EntityType = entity.Type;
            return Error.OK;
        }

        /// <summary>
        /// Builds an entity back from the channel's state; each subclass decides how.
        /// </summary>
        public abstract HeavyweightEntity ConvertToEntity();

        public abstract IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes();

        public abstract IEnumerable<VcaTriggerType> GetSupportedTriggerTypes();

        public abstract IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes();

        public abstract IEnumerable<VcaSceneChangeTypes> GetSupportedSceneChangeTypes();

        public abstract IEnumerable<VcaAdditionalFilterTypes> GetSupportedAdditionalFilterTypes();

        /// <summary>
        /// Each capability flag has a protected setter, so only the channel itself sets it,
        /// normally during Init.
        /// </summary>
        public abstract bool SupportsTargetDwells { get; protected set; }
        public abstract bool SupportsTargetOccupies { get; protected set; }

        public abstract bool SupportsResetCounter { get; protected set; }
        /// <summary>
        /// The parameterless overload acts on the channel as a whole; the other names a rule id and
        /// an installation directly.
        /// </summary>
        public abstract void ResetCounter();
        public abstract void ResetCounter(long RuleId, global::System.Guid installationID);

        /// <summary>
        /// Copied from entity.Type in Init, so it stays at its default until Init runs.
        /// </summary>
        public EntityType EntityType { get; protected set; }

        public abstract bool SupportsExpertMode { get; protected set; }
        public abstract bool SupportsCalibration { get; protected set; }
        public abstract bool SupportsFilterForMinimumSize { get; protected set; }
        public abstract bool SupportsFilterForMaximumSize { get; protected set; }
        public abstract bool SupportsSalience { get; protected set; }
        public abstract bool SupportsMaximumSizeChange { get; protected set; }
        public abstract bool SupportsAdditionalFilters { get; protected set; }
        public abstract bool SupportsParameters { get; protected set; }
        public abstract bool SupportsFirstDirection { get; protected set; }
        public abstract bool SupportsSecondDirection { get; protected set; }
        public abstract bool SupportsCrossingOrder { get; protected set; }
        public abstract bool SupportsAdditionalParameters { get; protected set; }
        public abstract bool SupportsOutputMode { get; protected set; }
        public abstract bool SupportsSceneChange { get; protected set; }
        public abstract bool SupportsCounterReset { get; protected set; }
        public abstract bool IsPeopleOnly { get; protected set; }
        public abstract VCACameraViewType CameraViewType { get; protected set; }
        public abstract bool SupportsImageEdit { get; protected set; }
        public abstract int NumberOfSupportedAois { get; protected set; }
        public abstract int NumberOfSupportedTripwires { get; protected set; }
    }

    public static class GenericAnalyticsChannelFactory
    {
        /// <summary>
        /// Picks the concrete channel class from the numeric value of the entity type, and returns
        /// a new, uninitialised instance.
        /// </summary>
        public static GenericAnalyticsChannel GetGenericAnalyticsChannel(EntityType type)
        {
            GenericAnalyticsChannel channel = null;
            // The switch works on the offset from 270300 rather than on enum names. For example, a
            // type value of 270302 gives a difference of 2 and a
            // GenericAnalyticsChannelOv200Premium.
            long difference = (long)type - 270300L;
            switch (difference)
            {
                case 0:
                    channel = new GenericAnalyticsChannelOv1000Enterprise();
                    break;
                case 2:
                    channel = new GenericAnalyticsChannelOv200Premium();
                    break;
                case 3:
                    channel = new GenericAnalyticsChannelOvBasic();
                    break;
                case 4:
                    channel = new GenericAnalyticsChannelOvCountingEnterprise();
                    break;
                // Offsets 4 and 5 both give the counting-enterprise channel.
                case 5:
                    channel = new GenericAnalyticsChannelOvCountingEnterprise();
                    break;
            }

            // Offset 1, and any offset outside 0 and 2 to 5, leaves channel null.
            return channel;
        }
    }
}
