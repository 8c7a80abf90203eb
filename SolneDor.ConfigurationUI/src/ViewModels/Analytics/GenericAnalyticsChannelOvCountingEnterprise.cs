/*
 * Describes the counting-enterprise analytics channel, which works on a VideoAnalysis_OV_Channel
 * entity. Init stores the entity through the base class, then reads the people-only tracker
 * setting and the camera view type from it. It also marks counter reset, calibration and expert
 * mode as supported. The rule, trigger and target lists are built fresh on each call. Counter
 * resets go through the installation's recognition agent.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class GenericAnalyticsChannelOvCountingEnterprise : GenericAnalyticsChannel
    {
        /// <summary>
        /// Uses 'as', so an entity of another type yields null here. Init would then throw when it
        /// reads UsePeopleOnlyTracker.
        /// </summary>
        private VideoAnalysis_OV_Channel Channel
        {
            get { return Entity as VideoAnalysis_OV_Channel; }
        }

        /// <summary>
        /// Auto-properties start as false or zero. Only the ones assigned in Init or in the private
        /// setters below take another value.
        /// </summary>
        public override bool SupportsExpertMode { get; protected set; }
        public override bool SupportsCalibration { get; protected set; }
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
        public override VCACameraViewType CameraViewType { get; protected set; }
        public override bool SupportsFirstDirection { get; protected set; }
        public override bool SupportsSecondDirection { get; protected set; }
        public override bool SupportsCrossingOrder { get; protected set; }
        public override bool SupportsImageEdit { get; protected set; }
        public override int NumberOfSupportedAois { get; protected set; }
        public override int NumberOfSupportedTripwires { get; protected set; }

        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Offers three rule types: area of interest, single tripwire and double tripwire. A new
        /// collection is returned each time, so callers may change it.
        /// </summary>
        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            return new global::System.Collections.ObjectModel.Collection<VcaRuleBaseType>
			{
				VcaRuleBaseType.AreaOfInterest,
				VcaRuleBaseType.TripWire,
                VcaRuleBaseType.DoubleTripWire
			};
        }

        /// <summary>
        /// Returns a new list of eight trigger types on each call.
        /// </summary>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            return new List<VcaTriggerType>()
            {
                VcaTriggerType.Following,
                VcaTriggerType.Stationary,
                VcaTriggerType.Entered,
                VcaTriggerType.Crossing,
                VcaTriggerType.Left,
                VcaTriggerType.CrossedLeftToRight,
                VcaTriggerType.CrossedRightToLeft,
                VcaTriggerType.Removed
            };
        }

        /// <summary>
        /// Supports persons, objects and vehicles as targets.
        /// </summary>
        public override IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes()
        {
            return new List<TrackingDataTargetClassification>()
            {
                TrackingDataTargetClassification.Person,
                TrackingDataTargetClassification.Object,
                TrackingDataTargetClassification.Vehicle,
            };
        }

        public override IEnumerable<VcaSceneChangeTypes> GetSupportedSceneChangeTypes()
        {
            // Callers get null here, not an empty sequence.
            return null;
        }

        public override IEnumerable<VcaAdditionalFilterTypes> GetSupportedAdditionalFilterTypes()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// base.Init must run first, because Channel reads Entity. Flags that Init does not assign
        /// keep their defaults, since the private per-rule setters below are not called from here.
        /// </summary>
        public override Error Init(HeavyweightEntity entity)
        {
            base.Init(entity);
            
            SupportsCounterReset =  true;

            SupportsResetCounter = true;
            
            // Both values come from the entity, so they reflect its current settings at the time
            // Init runs.
            IsPeopleOnly = ((VideoAnalysis)Channel).UsePeopleOnlyTracker;

            CameraViewType = ((VideoAnalysis)Channel).CameraViewType;

            SupportsCalibration = true;
            SupportsExpertMode = true;

            return Error.OK;
        }

        private void SetAoiData()
        {
        }
        /// <summary>
        /// Single tripwire: only the first direction is offered, with no crossing order. Size
        /// filters and image editing are enabled.
        /// </summary>
        private void SetTripWireData()
        {
            SupportsParameters = true;
            SupportsFirstDirection = true;
            SupportsSecondDirection = false;
            SupportsCrossingOrder = false;

            InitMinMaxFilters();

            SupportsOutputMode = false;

            SupportsSceneChange = false;

            SupportsAdditionalParameters = false;
            SupportsImageEdit = true;
        }

        /// <summary>
        /// Double tripwire: like the single tripwire, but both directions and the crossing order
        /// are enabled.
        /// </summary>
        private void SetDoubleTripwireData()
        {
            InitMinMaxFilters();

            SupportsParameters = true;
            SupportsFirstDirection = true;
            SupportsSecondDirection = true;
            SupportsCrossingOrder = true;
            SupportsOutputMode = false;
            SupportsAdditionalParameters = false;
            SupportsSceneChange = false;
            SupportsImageEdit = true;
        }
        private void SetDoubleMultiSegmentTripwireData()
        {
        }
        private void SetMultiSegmentTripwireData()
        {
        }

        /// <summary>
        /// Shared by both tripwire setters, and turns on additional filters and both size limits
        /// together.
        /// </summary>
        private void InitMinMaxFilters()
        {
            SupportsAdditionalFilters = true;

            SupportsFilterForMinimumSize = true;
            SupportsFilterForMaximumSize = true;
        }

        /// <summary>
        /// Set true in Init together with SupportsCounterReset.
        /// </summary>
        public override bool SupportsResetCounter { get; protected set; }

        public override void ResetCounter()
        {
            // Finds the installation through the entity's InstallationID. It passes -1 instead of
            // a specific rule id.
            InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).RecognitionAgent.DeleteCountingData(-1);
        }

        public override void ResetCounter(long RuleId, Guid installationID)
        {
            // Uses the given installation id rather than the entity's, so this overload does not
            // touch Entity.
            InstallationManager.GetInstance().GetInstallation(installationID).RecognitionAgent.DeleteCountingData(RuleId);
        }

        /// <summary>
        /// Neither flag is assigned in this class, so both stay false.
        /// </summary>
        public override bool SupportsTargetDwells { get; protected set; }
        public override bool SupportsTargetOccupies { get; protected set; }

    }
}
