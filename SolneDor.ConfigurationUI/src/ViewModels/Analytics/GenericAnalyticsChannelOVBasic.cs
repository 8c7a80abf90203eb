/*
 * Reports what the basic OV analytics channel offers to the configuration UI. Init hands the
 * entity to the base class, then reads the people-only setting and the camera view through the
 * Channel getter and turns on calibration and expert mode. GetSupportedTargetTypes reads the
 * CameraViewType that Init stores, so its answer can change once Init has run. The rule and
 * trigger lists are fixed and do not depend on the entity.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// Basic variant, which allows only crossing triggers and picks target classes by camera view.
    /// </summary>
    public class GenericAnalyticsChannelOvBasic : GenericAnalyticsChannel
    {
        /// <summary>
        /// Evaluated on every read with as, so it follows the current Entity and yields null
        /// instead of throwing when Entity is another type or not yet set.
        /// </summary>
        public VideoAnalysis_OV_Channel Channel
        {
            get { return Entity as VideoAnalysis_OV_Channel; }
        }

        /// <summary>
        /// This flag and the size, filter, parameter, output, scene and direction flags below are
        /// auto-properties never assigned in this class, so the basic channel reports them as
        /// false.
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
        /// Neither count is assigned in this class, so both report 0.
        /// </summary>
        public override int NumberOfSupportedAois { get; protected set; }
        public override int NumberOfSupportedTripwires { get; protected set; }

        public override bool SupportsExpertMode { get; protected set; }

        public override bool SupportsCalibration { get; protected set; }

        public override HeavyweightEntity ConvertToEntity()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds a new list on each call, so a caller can change the result without affecting
        /// later calls. The three rule types match the counting variant's.
        /// </summary>
        public override IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes()
        {
            return new List<VcaRuleBaseType>
            {
                VcaRuleBaseType.AreaOfInterest,
                VcaRuleBaseType.TripWire,
                VcaRuleBaseType.DoubleTripWire
            };
        }

        /// <summary>
        /// Crossing is the only trigger, so rules set up here can only react to line crossings.
        /// </summary>
        public override IEnumerable<VcaTriggerType> GetSupportedTriggerTypes()
        {
            /*
             * available Triggers
               Crossing = 16,
            */

            return new global::System.Collections.ObjectModel.Collection<VcaTriggerType>
			{
				VcaTriggerType.Crossing,
			};
        }

        /// <summary>
        /// Depends on CameraViewType, so it gives the default list (all three classes) until Init
        /// has set the view. A wide view allows only persons, a top view only objects, and any
        /// other view persons, objects and vehicles.
        /// </summary>
        public override IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes()
        {
            var list = new List<TrackingDataTargetClassification>();

            // For example, with CameraViewType Top the result is [Object], and with Wide it is
            // [Person].
            switch (CameraViewType)
            {
                case VCACameraViewType.Wide:
                    list.Add(TrackingDataTargetClassification.Person);
                    break;
                case VCACameraViewType.Top:
                    list.Add(TrackingDataTargetClassification.Object);
                    break;
                // Any view other than Wide and Top gets all three classes, in the order Person,
                // Object, Vehicle.
                default:
                    list.Add(TrackingDataTargetClassification.Person);
                    list.Add(TrackingDataTargetClassification.Object);
                    list.Add(TrackingDataTargetClassification.Vehicle);
                    break;
            }

            return list;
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
        /// Never set in this class, so it stays false, matching the reset overloads below that do
        /// nothing.
        /// </summary>
        public override bool SupportsResetCounter { get; protected set; }

        public override bool SupportsTargetDwells { get; protected set; }
        
        public override bool SupportsTargetOccupies { get; protected set; }

        /// <summary>
        /// base.Init must come first, because the Channel getter reads Entity.
        /// </summary>
        public override Error Init(HeavyweightEntity entity)
        {
            // Its Error result is not checked. The base version shown always returns Error.OK.
            base.Init(entity);

            // Each line reads Channel again and casts it to VideoAnalysis. When Channel is null,
            // the member access throws before any flag is set.
            IsPeopleOnly = ((VideoAnalysis)Channel).UsePeopleOnlyTracker;
            CameraViewType = ((VideoAnalysis)Channel).CameraViewType;

            // Only these two capability flags are turned on. Unlike the counting variant, neither
            // counter-reset flag is set.
            SupportsCalibration = true;
            SupportsExpertMode = true;

            return Error.OK;
        }

        /// <summary>
        /// Both reset overloads do nothing for this variant.
        /// </summary>
        public override void ResetCounter()
        {
            return;
        }

        /// <summary>
        /// RuleId and installationID are ignored, so no counting data is touched.
        /// </summary>
        public override void ResetCounter(long RuleId, Guid installationID)
        {
            return;
        }
    }
}
