/*
 * Describes what one analytics channel tier supports, for the configuration UI. Init reads the
 * people-only flag and camera view type from the entity, taken as a VideoAnalysis_OV_Channel, and
 * turns on calibration and expert mode. Every other capability flag is an auto-property that this
 * class never assigns, so it reads false or 0. Init must therefore run before the flags are read.
 * The supported triggers come back as a fixed list of four.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Collections.ObjectModel;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class GenericAnalyticsChannelOv200Premium: GenericAnalyticsChannel
    {
        /// <summary>
        /// The entity is cast with as, so an entity of another type yields null here, and Init then
        /// throws when it reads from it.
        /// </summary>
        private VideoAnalysis_OV_Channel Channel { get { return Entity as VideoAnalysis_OV_Channel; } }

        #region Converter
        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Service
        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This function returns the supported trigger types for the selected camera
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            // A new collection is built on every call, so callers may modify it without affecting
            // later calls.
            return new Collection<VcaTriggerType>()
            {
                VcaTriggerType.ResourceId30193, //60193 Enable - 70193 Disable
                VcaTriggerType.ResourceId30195, //60195 Enable - 70195 Disable
                VcaTriggerType.ResourceId30196, //60196 Enable - 70196 Disable
                VcaTriggerType.ResourceId30197, //60197 Enable - 70197 Disable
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
        #endregion

        /// <summary>
        /// The capability properties have protected setters. Within this class only Init assigns
        /// any of them, so this one stays false.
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
        /// Never assigned here, so the count is 0.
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

        #region Counter

        #region Service

        /// <summary>
        /// Never set here, so it reads false.
        /// </summary>
        public override bool SupportsResetCounter
        {
            get;
            protected set;
        }

        public override void ResetCounter()
        {
        }

        public override void ResetCounter(long RuleId, Guid installationID)
        {
        }

        #endregion Service

        #endregion Counter

        #region Target Dwell

        #region Service

        /// <summary>
        /// The target dwell and occupy flags are not assigned in this class and read false.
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
            // The base Init runs first, so that Entity, and through it Channel, refer to the given
            // entity before the values below are read.
            base.Init(entity);

            // The people-only flag and view type are copied from the entity, so later changes to
            // the entity are not reflected until Init runs again.
            this.IsPeopleOnly = Channel.UsePeopleOnlyTracker;
            this.CameraViewType = Channel.CameraViewType;
            this.SupportsCalibration = true;
            this.SupportsExpertMode = true;

            // Reports OK whatever the base Init returned.
            return Error.OK;
        }
    }
}
