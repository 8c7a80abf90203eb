using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    /// <summary>The entity types of the analytics channels, lanes and triggers this module creates and reads.</summary>
    public enum EntityTypeEnum : long
    {
        LprVcaChannel = EntityType.RuntimeVcaPipelineLPR,
        LprVcaLane = EntityType.RuntimeVcaPipelineLPRLane,
        // The lane type whose changes make an LPR channel read its lanes again.
        LprVcaRuntimeEnvironment = EntityType.RuntimeVcaPipelineLPRLane,
        LprUnknownLicensePlateTrigger = EntityType.TriggerLicensePlateUnknown,
        LprLicensePlateGroupTrigger = EntityType.TriggerLicensePlateInList,
        LprWrongTimeTrigger = EntityType.TriggerLicensePlateWrongTime,
        LprWrongLaneTrigger = EntityType.TriggerLicensePlateWrongLane,
        VcaBadSignalTrigger = EntityType.TriggerVABadSignal,
        VcaUnknownViewTrigger = EntityType.TriggerVAUnknownView,
        VcaRuleTrigger = EntityType.TriggerVAAlert
    }

    /// <summary>The system alerts an analytics channel raises about its video.</summary>
    public enum EventTypeEnum : long
    {
        VcaBadSignal = EventType.SystemAlertsBadSignal,
        VcaViewUnknown = EventType.SystemAlertsUnknownView,
        VcaViewRestored = EventType.SystemAlertsRestoredView
    }

    /// <summary>The media (icon and text) groups of the triggers and actions of analytics channels.</summary>
    public enum RetypeGroup : long
    {
        VCA = EntityType.TriggerVA,
        VCALPR = EntityType.ActionLPR
    }

    /// <summary>Results of a plug-in's Init that the module reads besides negative errors.</summary>
    public enum EventLogType
    {
        PluginInitError = 1000
    }
}

namespace SolneDor.VersatileApplicationBase.GenericAnalytics.LocalizedStrings
{
    /// <summary>The media IDs (texts) of the triggers of LPR lanes and analytics rules, as the configuration creates them.</summary>
    public static class Translation
    {
        public const long EVENT_BUSINESSLOGIC_UNKNOWN = 3004;
        public const long EVENT_LPR_WRONG_LANE = 10006;
        public const long EVENT_LPR_WRONG_TIME = 10007;
        public const long EVENT_LPR_UNKNOWN = 10008;
        public const long EVENT_LPR_RECOGNIZED = 10009;
    }
}
