namespace SolneDor.Base
{
    /// <summary>Defines VcaViewState.</summary>
    public enum VcaViewState
    {
        /// <summary>
        /// This is the only negative member. An unset field holds zero, which is BadSignal.
        /// </summary>
        Unkown = -1,

        BadSignal = 0,

        UnknownView = 1,

        GoodView = 2,

        InvalidView = 3,

        SearchingForView = 4,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Active = 5,
        Configured = 6,
        IncorrectView = 7,
        InLiveMode = 8,
        LandmarkSetup = 9,
        LearningInProgress = 10,
        LearningModeReady = 11,
        Normal = 12,
        Suppressed = 13,
        TamperDetected = 14,
        Terminated = 15,
        TestOsdTime = 16,
        Unavailable = 17,
        Unconfigured = 18,
        Undefined = 19,
        Unknown = 20,
        Unsupported = 21,
        VIEW_BAD = BadSignal,
        VIEW_UNKNOWN = UnknownView,
        VIEW_GOOD = GoodView,
        VIEW_INVALID = InvalidView,
        VIEW_LEARNING = SearchingForView,
    }
}
