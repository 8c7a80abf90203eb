namespace SolneDor.Base
{
    /// <summary>Defines VcaSceneChangeTypes.</summary>
    public enum VcaSceneChangeTypes
    {
        /// <summary>The lights on.</summary>
        LIGHT_ON = 0,

        /// <summary>The lights off.</summary>
        LIGHT_OFF = 1 << 0,

        /// <summary>The lights on or off.</summary>
        LIGHT_ON_OR_OFF = 1 << 1,

        /// <summary>The other events.</summary>
        UNKNOWN_EVENT = 1 << 2,

        /// <summary>VCA_SCENE_CHANGE_TAMPERING</summary>
        TAMPERING = 1 << 3,

        /// <summary>VCA_SCENE_CHANGE_ANY</summary>
        ANY_CHANGE = 0x10,
        // Names that callers use beside the ones above. Another spelling, or the rule page's any change, light on or off and
        // unknown event, points at that member; the others take values that no member had.
        Any = ANY_CHANGE,
        eAny = Any,
        eGlobalMotionChange = UNKNOWN_EVENT,
        eLight = LIGHT_ON_OR_OFF,
        eLightOff = LIGHT_OFF,
        eLightOn = LIGHT_ON,
        eTampering = TAMPERING,
        LightOff = LIGHT_OFF,
        LightOn = LIGHT_ON,
        LightOnorOff = LIGHT_ON_OR_OFF,
        Tampering = TAMPERING,
        UnknownEvent = UNKNOWN_EVENT,
    }
}
