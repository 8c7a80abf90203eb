/*
 * Describes the capabilities of the basic analytics tier. Init copies the people-only flag and
 * camera view type from the entity, taken as a VideoAnalysis_OV_Channel, and enables calibration
 * and expert mode. The other flags stay at their defaults. GetSupportedTargetTypes depends on the
 * CameraViewType that Init stores, so it gives meaningful results only after Init. Rule types and
 * triggers are fixed lists, rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Collections.ObjectModel;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class GenericAnalyticsChannelOvBasic : GenericAnalyticsChannel
    {
        /// <summary>
        /// The entity is cast with as, giving null for any other entity type.
        /// </summary>
        public VideoAnalysis_OV_Channel Channel { get { return Entity as VideoAnalysis_OV_Channel; ; } }

        #region Capabilities

        /// <summary>
        /// Auto-properties with protected setters. Init here assigns only IsPeopleOnly,
        /// CameraViewType, SupportsCalibration and SupportsExpertMode, so this flag reads false.
        /// </summary>
        public override bool SupportsFilterForMinimumSize
        {
            get;
            protected set;
        }

        public override bool SupportsFilterForMaximumSize
        {
            get;
            protected set;
        }

        public override bool SupportsSalience
        {
            get;
            protected set;
        }

        public override bool SupportsMaximumSizeChange
        {
            get;
            protected set;
        }

        public override bool SupportsAdditionalFilters
        {
            get;
            protected set;
        }

        public override bool SupportsParameters
        {
            get;
            protected set;
        }

        public override bool SupportsAdditionalParameters
        {
            get;
            protected set;
        }

        public override bool SupportsOutputMode
        {
            get;
            protected set;
        }

        public override bool SupportsSceneChange
        {
            get;
            protected set;
        }

        public override bool SupportsCounterReset
        {
            get;
            protected set;
        }

        public override bool IsPeopleOnly
        {
            get;
            protected set;
        }

        public override VCACameraViewType CameraViewType
        {
            get;
            protected set;
        }

        public override bool SupportsFirstDirection
        {
            get;
            protected set;
        }

        public override bool SupportsSecondDirection
        {
            get;
            protected set;
        }

        public override bool SupportsCrossingOrder
        {
            get;
            protected set;
        }

        public override bool SupportsImageEdit
        {
            get;
            protected set;
        }

        /// <summary>
        /// Never assigned in this class, so the count is 0.
        /// </summary>
        public override int NumberOfSupportedAois
        {
            get;
            protected set;
        }

        public override int NumberOfSupportedTripwires
        {
            get;
            protected set;
        }

        public override bool SupportsExpertMode
        {
            get;
            protected set;
        }

        public override bool SupportsCalibration
        {
            get;
            protected set;
        }

        #endregion Capabilities

        #region Converter
        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Service
        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            // Three rule types, in a new list each time.
            return new List<VcaRuleBaseType>()
            {
                VcaRuleBaseType.ResourceId30160, //vcarb_aoi
                VcaRuleBaseType.ResourceId30161, //vcarb_tripwire
                VcaRuleBaseType.ResourceId30163, //vcarb_multisegtripwire
            };
        }

        /// <summary>
        /// This function returns the supported trigger types for the selected camera
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            // One trigger type only.
            return new Collection<VcaTriggerType>()
            {
                VcaTriggerType.ResourceId30199, //60199 Enable - 70199 Disable
            };
        }

        /// <summary>
        /// Get the supported target types depending on the camera view type
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes()
        {
            // The result depends on the view type copied from the entity in Init.
            List<TrackingDataTargetClassification> target_types = new List<TrackingDataTargetClassification>();

            switch (CameraViewType)
            {
                // For example, a landscape camera yields [Human].
                case VCACameraViewType.LandscapeCamera:
                    target_types.Add(TrackingDataTargetClassification.Human);
                    break;
                // A vehicle camera yields [Vehicle].
                case VCACameraViewType.VehicleCamera:
                    target_types.Add(TrackingDataTargetClassification.Vehicle);
                    break;
                // Any other view type gets all three classifications: Human, Vehicle and Other.
                default:
                    target_types.Add(TrackingDataTargetClassification.Human);
                    target_types.Add(TrackingDataTargetClassification.Vehicle);
                    target_types.Add(TrackingDataTargetClassification.Other);
                    break;
            }

            return target_types;
        }

        public override IEnumerable<VcaSceneChangeTypes> GetSupportedSceneChangeTypes()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<VcaAdditionalFilterTypes> GetSupportedAdditionalFilterTypes()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Counter

        #region Service

        /// <summary>
        /// Not set in this class, so it reads false.
        /// </summary>
        public override bool SupportsResetCounter
        {
            get;
            protected set;
        }

        #endregion Service

        #endregion Counter

        #region Target Dwell

        #region Service

        /// <summary>
        /// The target dwell and occupy flags are never assigned here and read false.
        /// </summary>
        public override bool SupportsTargetDwells
        {
            get;
            protected set;
        }

        public override bool SupportsTargetOccupies
        {
            get;
            protected set;
        }

        #endregion Service

        #endregion Service

        public override Error Init(HeavyweightEntity entity)
        {
            // The base Init runs first, so that Channel resolves to the given entity before its
            // fields are read.
            base.Init(entity);

            // The values are copied, not bound, so the entity's later changes need a new Init.
            this.IsPeopleOnly = Channel.UsePeopleOnlyTracker;
            this.CameraViewType = Channel.CameraViewType;
            this.SupportsCalibration = true;
            this.SupportsExpertMode = true;

            // Reports OK whatever the base Init returned.
            return Error.OK;
        }

        public override void ResetCounter()
        {
        }

        public override void ResetCounter(long RuleId, Guid installationID)
        {
        }
    }
}
