namespace SolneDor.Base
{
    using System;

    /// <summary>
    /// Video Source Features.
    /// </summary>
    [Serializable]
    public class VsFeatures
    {
        /// <summary>
        /// Indicates whether the camera is able to continuously pan.
        /// </summary>
        public bool CanContinuousPan { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to continuously tilt.
        /// </summary>
        public bool CanContinuousTilt { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to continuously zoom.
        /// </summary>
        public bool CanContinuousZoom { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to absolutely pan.
        /// </summary>
        public bool CanAbsolutePan { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to absolutely tilt.
        /// </summary>
        public bool CanAbsoluteTilt { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to absolutely zoom.
        /// </summary>
        public bool CanAbsoluteZoom { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to relatively pan.
        /// </summary>
        public bool CanRelativePan { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to relatively tilt.
        /// </summary>
        public bool CanRelativeTilt { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to relatively zoom.
        /// </summary>
        public bool CanRelativeZoom { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to center PT.
        /// </summary>
        public bool CanCenterPT { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to focus.
        /// </summary>
        public bool CanFocus { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to automatically focus.
        /// </summary>
        public bool CanAutoFocus { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to iris.
        /// </summary>
        public bool CanIris { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to automatically iris.
        /// </summary>
        public bool CanAutoIris { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to null lux.
        /// </summary>
        public bool CanNullLux { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to automatically null lux.
        /// </summary>
        public bool CanAutoNullLux { get; set; }

        /// <summary>
        /// Indicates whether the camera is able to preset.
        /// </summary>
        public bool CanPreset { get; set; }

        /// <summary>
        /// Minimum pan offset value.
        /// </summary>
        public int MinPan { get; set; } = -180000;

        /// <summary>
        /// Maximum pan offset value.
        /// </summary>
        public int MaxPan { get; set; } = 180000;

        /// <summary>
        /// Minimum tilt offset value.
        /// </summary>
        public int MinTilt { get; set; }

        /// <summary>
        /// Maximum tilt offset value.
        /// </summary>
        public int MaxTilt { get; set; } = 90000;

        /// <summary>
        /// Minimum zoom offset value.
        /// </summary>
        public int MinZoom { get; set; }

        /// <summary>
        /// Maximum zoom offset value.
        /// </summary>
        public int MaxZoom { get; set; } = 100000;

        /// <summary>
        /// Minimum speed value.
        /// </summary>
        public int MinSpeed { get; set; }

        /// <summary>
        /// Maximum speed value.
        /// </summary>
        public int MaxSpeed { get; set; } = 100000;

        /// <summary>
        /// Minimum continuous level.
        /// </summary>
        public long PTZMinContinuousLevel { get; set; } = 10000;

        /// <summary>
        /// Maximum continuous level.
        /// </summary>
        public long PTZMaxContinuousLevel { get; set; } = 100000;

        /// <summary>
        /// Continuous speed factor.
        /// </summary>
        public long PTZContinuousSpeedFactor { get; set; } = 1000;

        /// <summary>
        /// Max absolute zoom value..
        /// </summary>
        public int MaxAbsoluteZoom { get; set; }

        /// <summary>
        /// Min absolute zoom value.
        /// </summary>
        public int MinAbsoluteZoom { get; set; }

        #region Constructors

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        public VsFeatures()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True when the camera supports at least one pan, tilt, zoom, focus, iris, null lux or
        /// preset operation.
        /// </summary>
        public bool IsAnyFeatureAvailable()
        {
            return IsAnyAbsoluteFeatureAvailable() ||
                  IsAnyAutoFeatureAvailable() ||
                  IsAnyContinuousFeatureAvailable() ||
                  IsAnyRelativeFeatureAvailable() ||
                  CanCenterPT ||
                  CanFocus ||
                  CanIris ||
                  CanNullLux ||
                  CanPreset;
        }

        private bool IsAnyAbsoluteFeatureAvailable()
        {
            return CanAbsolutePan || CanAbsoluteTilt || CanAbsoluteZoom;
        }

        private bool IsAnyAutoFeatureAvailable()
        {
            return CanAutoFocus || CanAutoIris || CanAutoNullLux;
        }

        private bool IsAnyContinuousFeatureAvailable()
        {
            return CanContinuousPan || CanContinuousTilt || CanContinuousZoom;
        }

        private bool IsAnyRelativeFeatureAvailable()
        {
            return CanRelativePan || CanRelativeTilt || CanRelativeZoom;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Tests if properties of the first passed videoSourceFeatures are equal to the
        /// properties of the second passed videoSourceFeatures.
        /// </summary>
        /// <param name="videoSourceFeatures1">First passed videoSourceFeatures.</param>
        /// <param name="videoSourceFeatures2">Second passed videoSourceFeatures.</param>
        /// <returns>True if the properties of the first passed videoSourceFeatures are equal to the
        /// properties of the second passed videoSourceFeatures, otherwise false.</returns>
        public static bool Equals(VsFeatures videoSourceFeatures1, VsFeatures videoSourceFeatures2)
        {
            // Both arguments are dereferenced without a null check.
            if (videoSourceFeatures1.CanAbsolutePan != videoSourceFeatures2.CanAbsolutePan)
            {
                return false;
            }

            if (videoSourceFeatures1.CanAbsoluteTilt != videoSourceFeatures2.CanAbsoluteTilt)
            {
                return false;
            }

            if (videoSourceFeatures1.CanAbsoluteZoom != videoSourceFeatures2.CanAbsoluteZoom)
            {
                return false;
            }

            if (videoSourceFeatures1.CanAutoFocus != videoSourceFeatures2.CanAutoFocus)
            {
                return false;
            }

            if (videoSourceFeatures1.CanAutoIris != videoSourceFeatures2.CanAutoIris)
            {
                return false;
            }

            if (videoSourceFeatures1.CanContinuousPan != videoSourceFeatures2.CanContinuousPan)
            {
                return false;
            }

            if (videoSourceFeatures1.CanContinuousTilt != videoSourceFeatures2.CanContinuousTilt)
            {
                return false;
            }

            if (videoSourceFeatures1.CanContinuousZoom != videoSourceFeatures2.CanContinuousZoom)
            {
                return false;
            }

            // CanAbsoluteTilt was already tested above; CanAutoFocus and the others each appear
            // once.
            if (videoSourceFeatures1.CanAbsoluteTilt != videoSourceFeatures2.CanAbsoluteTilt)
            {
                return false;
            }

            if (videoSourceFeatures1.CanFocus != videoSourceFeatures2.CanFocus)
            {
                return false;
            }

            if (videoSourceFeatures1.CanIris != videoSourceFeatures2.CanIris)
            {
                return false;
            }

            if (videoSourceFeatures1.CanNullLux != videoSourceFeatures2.CanNullLux)
            {
                return false;
            }

            if (videoSourceFeatures1.CanAutoNullLux != videoSourceFeatures2.CanAutoNullLux)
            {
                return false;
            }

            if (videoSourceFeatures1.CanPreset != videoSourceFeatures2.CanPreset)
            {
                return false;
            }

            if (videoSourceFeatures1.CanRelativePan != videoSourceFeatures2.CanRelativePan)
            {
                return false;
            }

            if (videoSourceFeatures1.CanRelativeTilt != videoSourceFeatures2.CanRelativeTilt)
            {
                return false;
            }

            if (videoSourceFeatures1.CanRelativeZoom != videoSourceFeatures2.CanRelativeZoom)
            {
                return false;
            }

            if (videoSourceFeatures1.CanCenterPT != videoSourceFeatures2.CanCenterPT)
            {
                return false;
            }

            // Range and speed values take part in equality along with the capability flags.
            if (videoSourceFeatures1.MaxPan != videoSourceFeatures2.MaxPan)
            {
                return false;
            }

            if (videoSourceFeatures1.MaxSpeed != videoSourceFeatures2.MaxSpeed)
            {
                return false;
            }

            if (videoSourceFeatures1.MaxTilt != videoSourceFeatures2.MaxTilt)
            {
                return false;
            }

            if (videoSourceFeatures1.MaxZoom != videoSourceFeatures2.MaxZoom)
            {
                return false;
            }

            if (videoSourceFeatures1.MinPan != videoSourceFeatures2.MinPan)
            {
                return false;
            }

            if (videoSourceFeatures1.MinSpeed != videoSourceFeatures2.MinSpeed)
            {
                return false;
            }

            if (videoSourceFeatures1.MinTilt != videoSourceFeatures2.MinTilt)
            {
                return false;
            }

            if (videoSourceFeatures1.MinZoom != videoSourceFeatures2.MinZoom)
            {
                return false;
            }

            if (videoSourceFeatures1.PTZContinuousSpeedFactor != videoSourceFeatures2.PTZContinuousSpeedFactor)
            {
                return false;
            }

            if (videoSourceFeatures1.PTZMaxContinuousLevel != videoSourceFeatures2.PTZMaxContinuousLevel)
            {
                return false;
            }

            if (videoSourceFeatures1.PTZMinContinuousLevel != videoSourceFeatures2.PTZMinContinuousLevel)
            {
                return false;
            }

            if(videoSourceFeatures1.MaxAbsoluteZoom != videoSourceFeatures2.MaxAbsoluteZoom)
            {
                return false;
            }

            if (videoSourceFeatures1.MinAbsoluteZoom != videoSourceFeatures2.MinAbsoluteZoom)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Every property is a value type, so this member-wise copy is independent; a new property
        /// must also be added here and to Equals.
        /// </summary>
        public virtual VsFeatures Copy()
        {
            return new VsFeatures
            {
                CanContinuousPan = CanContinuousPan,
                CanContinuousTilt = CanContinuousTilt,
                CanContinuousZoom = CanContinuousZoom,
                CanAbsolutePan = CanAbsolutePan,
                CanAbsoluteTilt = CanAbsoluteTilt,
                CanAbsoluteZoom = CanAbsoluteZoom,
                CanRelativePan = CanRelativePan,
                CanRelativeTilt = CanRelativeTilt,
                CanRelativeZoom = CanRelativeZoom,
                CanCenterPT = CanCenterPT,
                CanFocus = CanFocus,
                CanAutoFocus = CanAutoFocus,
                CanIris = CanIris,
                CanAutoIris = CanAutoIris,
                CanNullLux = CanNullLux,
                CanAutoNullLux = CanAutoNullLux,
                CanPreset = CanPreset,
                MinPan = MinPan,
                MaxPan = MaxPan,
                MinTilt = MinTilt,
                MaxTilt = MaxTilt,
                MinZoom = MinZoom,
                MaxZoom = MaxZoom,
                MinSpeed = MinSpeed,
                MaxSpeed = MaxSpeed,
                MaxAbsoluteZoom = MaxAbsoluteZoom,
                MinAbsoluteZoom = MinAbsoluteZoom,
                PTZMinContinuousLevel = PTZMinContinuousLevel,
                PTZMaxContinuousLevel = PTZMaxContinuousLevel,
                PTZContinuousSpeedFactor = PTZContinuousSpeedFactor
            };
        }

        #endregion
    }
}
