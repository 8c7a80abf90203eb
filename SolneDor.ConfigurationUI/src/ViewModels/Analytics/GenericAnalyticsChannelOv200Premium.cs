/*
 * Reports what the premium OV analytics channel offers to the configuration UI. Init passes the
 * entity to the base class, reads the people-only setting and the camera view through the Channel
 * getter, and turns on calibration and expert mode. CameraViewType is only stored here, and
 * nothing in this class computes from it. The trigger list is fixed and does not depend on Init.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// Premium variant, which only answers trigger types, people-only, camera view, calibration and
    /// expert mode. Most list queries throw.
    /// </summary>
    public class GenericAnalyticsChannelOv200Premium : GenericAnalyticsChannel
    {
        /// <summary>
        /// Private, so only Init reads it. The as cast gives null rather than throwing when Entity
        /// is of another type.
        /// </summary>
        VideoAnalysis_OV_Channel Channel
        {
            get { return Entity as VideoAnalysis_OV_Channel; }
        }

        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only presence and following triggers, with no crossing triggers.
        /// </summary>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            // Returns a new Collection on every call with four triggers, none of them shared with
            // the basic variant's single Crossing trigger.
            return new global::System.Collections.ObjectModel.Collection<VcaTriggerType>
			{
				VcaTriggerType.Entered,
				VcaTriggerType.Left,
				VcaTriggerType.Stationary,
				VcaTriggerType.Following
			};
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
        /// These flags are auto-properties never assigned in this class, so the filter, direction,
        /// output and scene options all read false.
        /// </summary>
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
        /// <summary>
        /// Both counts stay 0, since nothing here assigns them.
        /// </summary>
        public override int NumberOfSupportedAois { get; protected set; }
        public override int NumberOfSupportedTripwires { get; protected set; }

        public override bool SupportsExpertMode { get; protected set; }
        public override bool SupportsCalibration { get; protected set; }

        public override bool SupportsResetCounter { get; protected set; }

        /// <summary>
        /// Counter reset does nothing here, and SupportsResetCounter stays false.
        /// </summary>
        public override void ResetCounter()
        {
            return;
        }

        /// <summary>
        /// RuleId and installationID are ignored.
        /// </summary>
        public override void ResetCounter(long RuleId, Guid installationID)
        {
            return;
        }
        
        /// <summary>
        /// Never assigned here, so dwell and occupy targets are reported as unsupported.
        /// </summary>
        public override bool SupportsTargetDwells { get; protected set; }
        public override bool SupportsTargetOccupies { get; protected set; }

        /// <summary>
        /// Must call base.Init first so Channel can read Entity. The cast throws when the entity is
        /// not a VideoAnalysis_OV_Channel that can be cast to VideoAnalysis.
        /// </summary>
        public override Error Init(HeavyweightEntity entity)
        {
            // The returned Error is not checked. The base version shown always returns Error.OK.
            base.Init(entity);
            // Channel is re-read and cast on each line, so both values come from the entity passed
            // in on this call.
            IsPeopleOnly = ((VideoAnalysis)Channel).UsePeopleOnlyTracker;
            CameraViewType = ((VideoAnalysis)Channel).CameraViewType;
           
            // Calibration and expert mode are the only flags turned on, the same pair the basic
            // variant enables.
            SupportsCalibration = true;
            SupportsExpertMode = true;

            // Returns OK whenever the reads above did not throw.
            return Error.OK;
        }
    }
}
