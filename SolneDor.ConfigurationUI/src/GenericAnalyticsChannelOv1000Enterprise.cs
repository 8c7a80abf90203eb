/*
 * Describes the capabilities of one analytics channel type to the configuration UI, building on
 * GenericAnalyticsChannel. Init hands the entity to the base class, then reads the people-only
 * flag and camera view type through a cast to VideoAnalysis_OV_Channel and switches on calibration
 * and expert mode. The feature flags are auto-properties that only derived code can set, and this
 * class assigns no others. The trigger list is fixed and both counter resets do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.ConfigurationUI.ViewModels.Analytics;

namespace SolneDor.ConfigurationUI
{
    public class GenericAnalyticsChannelOv1000Enterprise : GenericAnalyticsChannel
    {
        /// <summary>
        /// Null when Entity is not a VideoAnalysis_OV_Channel, in which case Init throws a
        /// NullReferenceException on its first read through this property.
        /// </summary>
        private VideoAnalysis_OV_Channel Channel
        {
            get { return this.Entity as VideoAnalysis_OV_Channel; }
        }

        #region Supported Rule-, Trigger- and Target-Types
        // Not asked of this channel type, as of the premium one beside it.
        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<VcaSceneChangeTypes> GetSupportedSceneChangeTypes()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<VcaAdditionalFilterTypes> GetSupportedAdditionalFilterTypes()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets a list with all supported trigger types.
        /// </summary>
        /// <returns>Array with all supported trigger types.</returns>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            // Builds a new collection on each call, so a caller may change it without affecting
            // later calls. It holds six tripwire triggers plus AOI_STATIC_ENTER.
            return new Collection<VcaTriggerType>()
            {
                VcaTriggerType.TRIPWIRE_CROSSING,
                VcaTriggerType.TRIPWIRE_NUMBER_OF_OBJECTS_MET,
                VcaTriggerType.TRIPWIRE_TEMPORAL_NOT_MET,
                VcaTriggerType.TRIPWIRE_TEMPORAL_OCC_IN_AREA_MET,
                VcaTriggerType.TRIPWIRE_TEMPORAL_OCC_IN_AREA_NOT_MET,
                VcaTriggerType.TRIPWIRE_TEMPORAL_OCC_NOT_MET,
                VcaTriggerType.AOI_STATIC_ENTER
            };
        }
        #endregion

        #region Feature-Indentification
        public override bool SupportsFilterForMinimumSize { get; protected set; }

        public override bool SupportsFilterForMaximumSize { get; protected set; }

        public override bool SupportsSalience { get; protected set; }

        public override bool SupportsMaximumSizeChange { get; protected set; }

        public override bool SupportsAdditionalFilters { get; protected set; }

        public override bool SupportsParameters { get; protected set; }

        public override bool SupportsAdditionalParameters { get; protected set; }

        public override bool SupportsOutputMode { get; protected set; }

        public override bool SupportsSceneChange { get; protected set; }

        public override bool SupportsCounterReset { get; protected set; }

        public override bool IsPeopleOnly { get; protected set; }

        /// <summary>
        /// Stays at the enum default until Init copies it from the channel entity.
        /// </summary>
        public override VCACameraViewType CameraViewType { get; protected set; }

        public override bool SupportsFirstDirection { get; protected set; }
        public override bool SupportsSecondDirection { get; protected set; }

        public override bool SupportsCrossingOrder { get; protected set; }

        public override bool SupportsImageEdit { get; protected set; }

        public override int NumberOfSupportedAois { get; protected set; }

        public override int NumberOfSupportedTripwires { get; protected set; }

        public override bool SupportsExpertMode { get; protected set; }

        public override bool SupportsCalibration { get; protected set; }

        public override bool SupportsResetCounter { get; protected set; }

        /// <summary>
        /// Both overloads have empty bodies, so a counter reset requested for this channel type has
        /// no effect here.
        /// </summary>
        public override void ResetCounter()
        {
        }

        public override void ResetCounter(long RuleId, Guid installationID)
        {
        }

        public override bool SupportsTargetDwells { get; protected set; }

        public override bool SupportsTargetOccupies { get; protected set; }

        #endregion

        /// <summary>
        /// Returns Error.OK whenever both reads from Channel succeed.
        /// </summary>
        public override SolneDor.Base.Error Init(HeavyweightEntity entity)
        {
            base.Init(entity);

            // IsPeopleOnly keeps the value read at this point; a later change on the entity shows
            // up only after Init runs again.
            IsPeopleOnly = Channel.UsePeopleOnlyTracker;
            CameraViewType = Channel.CameraViewType;
            SupportsCalibration = true;
            SupportsExpertMode = true;

            return SolneDor.Base.Error.OK;
        }
    }
}
