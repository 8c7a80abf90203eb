using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Runtime.InteropServices;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Used to read and set all properties of a VCA analytics channel
    /// </summary>
    public abstract class GenericAnalyticsChannel
    {
        /// <summary>
        /// The logical entity that represents this camera and that this object bundles and encapsulates
        /// </summary>
        public HeavyweightEntity Entity { get; protected set; }

        /// <summary>
        /// Holds the entity's name as read by the last Init call. It is null before Init has run,
        /// unless a derived class assigns it first.
        /// </summary>
        public string Name { get; protected set; }
        /// <summary>
        /// Mirrors entity.Type from the last Init call. Before Init runs, it holds the enum's
        /// default value.
        /// </summary>
        public EntityType EntityType { get; protected set; }

        /// <summary>
        /// Converts this object back to the logical entity it has bundled.
        /// The resulting Entity is complete and correct to the properties set
        /// </summary>
        public abstract HeavyweightEntity ConvertToEntity();

        /// <summary>
        /// The rule types supported by this channel
        /// </summary>
        public abstract IEnumerable<VcaRuleBaseType> GetSupportedRuleTypes();

        /// <summary>
        /// The trigger types supported by this channel
        /// </summary>
        public abstract IEnumerable<VcaTriggerType> GetSupportedTriggerTypes();

        /// <summary>
        /// The target classifications supported by this channel
        /// </summary>
        public abstract IEnumerable<TrackingDataTargetClassification> GetSupportedTargetTypes();

        /// <summary>
        /// The scene change types supported by this channel
        /// </summary>
        public abstract IEnumerable<VcaSceneChangeTypes> GetSupportedSceneChangeTypes();

        /// <summary>
        /// The additional filter types supported by this channel
        /// </summary>
        public abstract IEnumerable<VcaAdditionalFilterTypes> GetSupportedAdditionalFilterTypes();

        #region Initializing

        /// <summary>
        /// Initializes this analytics channel.
        /// </summary>
        /// <param name="entity">The HeavyweightEntity of the analytics
        /// channel, either an actual combined analytics channel, or simply the physical channel
        /// if it supports the NativeAnalytic family</param>
        public virtual Error Init(HeavyweightEntity entity)
        {
            // Entity is assigned before anything is read from the argument. If entity is null,
            // Entity is first set to null, and then reading entity.Name below throws a
            // NullReferenceException. A failed Init therefore does not keep the previous Entity.
            Entity = entity;

            // Name and EntityType are read from the entity only at this point. Nothing in this
            // class refreshes them later. If the entity changes afterwards, they keep the values
            // from this call until Init runs again or a derived class sets them through the
            // protected setters.
            Name = entity.Name;
            // EntityType comes from entity.Type, not from the concrete subclass. Two channel
            // implementations that wrap the same entity therefore report the same EntityType.
            EntityType = entity.Type;

            // The base implementation never fails and always returns Error.OK, so any other result
            // comes from an override. An override that does not call this method leaves Entity,
            // Name and EntityType at their default values, because nothing else in this class
            // assigns them.
            return Error.OK;
        }
        #endregion


        #region GenericProperties

        /// <summary>
        /// True, if this channel reports dwell times for detected targets
        /// </summary>
        public abstract bool SupportsTargetDwells { get; protected set; }

        /// <summary>
        /// True if this channel reports current target occupations
        /// </summary>
        public abstract bool SupportsTargetOccupies { get; protected set; }

        /// <summary>
        /// True, if this channel supports resetting counters
        /// </summary>
        public abstract bool SupportsResetCounter { get; protected set; }

        /// <summary>
        /// Resets the counter for this analytics channel
        /// </summary>
        public abstract void ResetCounter();

        /// <summary>
        /// Resets the counter for a target site/rule
        /// </summary>
        /// <param name="RuleId">The id of the target site based on which the counter subsystem is configured</param>
        public abstract void ResetCounter(long RuleId, Guid installationID);
        
        /// <summary>
        /// True if this analytics channel supports using/setting the "ExpertMode" parameter
        /// "ExpertMode" should adhere to the ISec Layer and allow the user to make adjustments to
        /// rules and triggers
        /// </summary>
        public abstract bool SupportsExpertMode { get; protected set; }

        #endregion


        #region Generic rule properties

        /// <summary>
        /// True if this channel supports calibration (for determining visual dimensions)
        /// </summary>
        public abstract bool SupportsCalibration { get; protected set; }

        /// <summary>
        /// True if this channel supports filtering by minimum target size
        /// </summary>
        public abstract bool SupportsFilterForMinimumSize { get; protected set; }

        /// <summary>
        /// True if this channel supports filtering by maximum target size
        /// </summary>
        public abstract bool SupportsFilterForMaximumSize { get; protected set; }

        /// <summary>
        /// True if this channel supports the "Salience" parameter 
        /// </summary>
        public abstract bool SupportsSalience { get; protected set; }

        /// <summary>
        /// True if this channel supports static maximum size management (fixed maximum size for now).
        /// </summary>
        public abstract bool SupportsMaximumSizeChange { get; protected set; }

        /// <summary>
        /// True if this channel supports additional generic rule filters. For now this covers
        /// a direction filter and a minimum distance traveled filter
        /// </summary>
        public abstract bool SupportsAdditionalFilters { get; protected set; }


        #endregion


        #region Tripwire-specific properties

        /// <summary>
        /// True if this channel supports parameters
        /// (each rule can send), e.g. whether to send the soures
        /// of detections crossing AOIs or the direction
        /// </summary>
        public abstract bool SupportsParameters { get; protected set; }

        /// <summary>
        /// True if this channel supports using direction 1
        /// </summary>
        public abstract bool SupportsFirstDirection { get; protected set; }

        /// <summary>
        /// True if this channel supports using direction 2
        /// </summary>
        public abstract bool SupportsSecondDirection { get; protected set; }

        /// <summary>
        /// True if this channel supports criss-crossing
        /// </summary>
        public abstract bool SupportsCrossingOrder { get; protected set; }

        #endregion


        #region Trigger-specific properties

        /// <summary>
        /// True if this channel supports additional parameters
        /// tied to certain VCA trigger types (e.g. the type of crowd detection, etc.)
        /// </summary>
        public abstract bool SupportsAdditionalParameters { get; protected set; }

        /// <summary>
        /// True if this channel supports "OutputMode" to be set
        /// to "OutputEvents" or "OutputDetections" (only one of
        /// the two modi can be active at the same time)
        /// </summary>
        public abstract bool SupportsOutputMode { get; protected set; }

        #endregion


        #region Camera Specific



        /// <summary>
        /// True if this channel supports the system detecting a scene change
        /// due to PTZ action and purging existing analytics detections accordingly
        /// </summary>
        public abstract bool SupportsSceneChange { get; protected set; }

        /// <summary>
        /// True if this channel supports counter resets
        /// (referring to collision and crowd people counting for now)
        /// </summary>
        public abstract bool SupportsCounterReset { get; protected set; }

        #endregion


        #region PeopleOnly Camera Specific

        /// <summary>
        /// True if this analytics channel only supports more refined people analytics
        /// </summary>
        public abstract bool IsPeopleOnly { get; protected set; }

        /// <summary>
        /// What camera mounting is recommended for this analytics channel
        /// (determines camera settings like tilt, pitch, zoom level, etc.)
        /// </summary>
        public abstract VCACameraViewType CameraViewType { get; protected set; }

        #endregion


        // Image layer (aois, triplines... configuration)
        #region ImageLayer

        /// <summary>
        /// True, if channel has currently active scene
        /// </summary>
        public abstract bool SupportsImageEdit { get; protected set; }

        /// <summary>
        /// How many AOIs are supported for this channel
        /// </summary>
        public abstract int NumberOfSupportedAois { get; protected set; }

        /// <summary>
        /// How many Tripwires are supported for this channel
        /// </summary>
        public abstract int NumberOfSupportedTripwires { get; protected set; }


        #endregion ImageLayer
    }
}
