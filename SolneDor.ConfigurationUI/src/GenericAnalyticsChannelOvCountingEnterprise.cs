/*
 * Describes the counting analytics tier, which serves both the premium and the enterprise counting
 * entity types. Init enables both counter-reset flags, calibration and expert mode, and copies the
 * people-only flag and camera view type from the entity, taken as a VideoAnalysis_OV_Channel. The
 * target classifications are a fixed set, whatever the view type. The two ResetCounter overloads
 * delete counting data through the recognition agent of an installation. One clears by passing -1
 * for the entity's own installation; the other passes a caller-given rule and installation.
 */
using SolneDor.Base;
using System;
using System.Runtime.InteropServices;
using SolneDor.BusinessLogic;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class GenericAnalyticsChannelOvCountingEnterprise : GenericAnalyticsChannel
    {
        /// <summary>
        /// The entity is cast with as. For any other entity type this is null, and Init throws when
        /// it reads from it.
        /// </summary>
        private VideoAnalysis_OV_Channel Channel { get { return Entity as VideoAnalysis_OV_Channel; ; } }

        #region Capabilities

        /// <summary>
        /// Auto-properties with protected setters. Init assigns this one to true.
        /// </summary>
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

        /// <summary>
        /// The size-filter flags are not assigned by Init, so they read false after it.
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
        /// The AOI and tripwire counts are never assigned here, so both are 0.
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

        #endregion

        #region Converter
        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Service
        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            // The same three rule types as the basic tier, returned in a Collection.
            return new Collection<VcaRuleBaseType>()
            {
                VcaRuleBaseType.ResourceId30160, //vcarb_aoi30160
                VcaRuleBaseType.ResourceId30161, //vcarb_tripwire30161
                VcaRuleBaseType.ResourceId30163, //vcarb_multisegtripwire30163
            };
        }

        /// <summary>
        /// This function returns the supported trigger types for the selected camera
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            // Eight trigger types in a fixed order. They include the four of the premium tier, the
            // one of the basic tier, and three more.
            return new List<VcaTriggerType>()
            {
                VcaTriggerType.ResourceId30197, //60197 Enable - 70197 Disable
                VcaTriggerType.ResourceId30196, //60196 Enable - 70196 Disable
                VcaTriggerType.ResourceId30193, //60193 Enable - 70193 Disable
                VcaTriggerType.ResourceId30199, //60199 Enable - 70199 Disable
                VcaTriggerType.ResourceId30195, //60195 Enable - 70195 Disable
                VcaTriggerType.ResourceId60302,
                VcaTriggerType.ResourceId60304,
                VcaTriggerType.ResourceId60301,
            };
        }

        public override IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes()
        {
            // Fixed at all three classifications, unlike the basic tier, which picks them by
            // camera view type.
            return new List<TrackingDataTargetClassification>() {
                TrackingDataTargetClassification.Human, 
                TrackingDataTargetClassification.Vehicle, 
                TrackingDataTargetClassification.Other 
            };
        }

        public override IEnumerable<VcaSceneChangeTypes> GetSupportedSceneChangeTypes()
        {
            // Returns null rather than an empty list, so callers must check before enumerating.
            return null;
        }

        public override IEnumerable<VcaAdditionalFilterTypes> GetSupportedAdditionalFilterTypes()
        {
            throw new NotImplementedException();
        }

        #endregion

        public override Error Init(SolneDor.BusinessLogic.HeavyweightEntity entity)
        {
            // The base Init runs first, so that Entity and Channel resolve before the flags are
            // filled from them.
            base.Init(entity);

            // Both counter-reset flags are set, as the base type declares each separately.
            this.SupportsCounterReset = true;
            this.SupportsResetCounter = true;
            // The values are copied once, so entity changes need a new Init.
            this.IsPeopleOnly = Channel.UsePeopleOnlyTracker;
            this.CameraViewType = Channel.CameraViewType;
            this.SupportsCalibration = true;
            this.SupportsExpertMode = true;
            

            // Reports OK whatever the base Init returned.
            return Error.OK;
        }

        #region aoi specific data

        private void SetAoiData()
        {

        }

        #endregion aoi specific data

        #region tripwire specific data

        private void SetTripWireData()
        {
            this.SupportsParameters = true;
            this.SupportsFirstDirection = true;
            this.SupportsSecondDirection = false;
            this.SupportsCrossingOrder = false;
            InitMinMaxFilters(true);
            this.SupportsOutputMode = false;
            this.SupportsSceneChange = false;
            this.SupportsAdditionalParameters = false;
            this.SupportsImageEdit = true;
        }

        #endregion tripwire specific data

        #region double tripwire specific data

        private void SetDoubleTripwireData()
        {
            InitMinMaxFilters(true);
            this.SupportsParameters = true;
            this.SupportsFirstDirection = true;
            this.SupportsSecondDirection = true;
            this.SupportsCrossingOrder = true;
            this.SupportsOutputMode = false;
            this.SupportsAdditionalParameters = false;
            this.SupportsSceneChange = false;
            this.SupportsImageEdit = true;
        }

        #endregion double tripwire specific data

        #region double multi segment tripwire specific data

        private void SetDoubleMultiSegmentTripwireData()
        {

        }

        #endregion double multi segment tripwire specific data

        #region multi segment tripwire specific data

        private void SetMultiSegmentTripwireData()
        {

        }

        #endregion multi segment tripwire specific data

        private void InitMinMaxFilters(bool show)
        {
            this.SupportsAdditionalFilters = true;

            this.SupportsFilterForMinimumSize = true;
            this.SupportsFilterForMaximumSize = true;
        }

        #region Counter

        #region Service

        /// <summary>
        /// Set to true by Init.
        /// </summary>
        public override bool SupportsResetCounter
        {
            get;
            protected set;
        }

        /// <summary>
        /// Resets the counter of all directions
        /// </summary>
        public override void ResetCounter()
        {
            // The installation comes from the entity's own InstallationID, so Init must have run.
            // It passes -1 instead of a rule id.
            InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).RecognitionAgent.DeleteCountingData(-1);
        }

        public override void ResetCounter(long RuleId, Guid installationID)
        {
            // The installation is the one the caller passes, not the entity's, and RuleId is
            // passed through unchanged.
            InstallationManager.GetInstance().GetInstallation(installationID).RecognitionAgent.DeleteCountingData(RuleId);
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
    }
}
