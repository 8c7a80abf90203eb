namespace SolneDor.VcaApi
{
    /// <summary>
    /// Used for both plate colour and text colour in LPRData. Values are implicit from 0, so
    /// reordering members changes stored values.
    /// </summary>
    public enum Color
    {
        BLACK,
        WHITE,
        GREY,
        RED,
        GREEN,
        BLUE,
        YELLOW,
        CYAN,
        MAGENTA
    }

    public enum RuleType
    {
        /// <summary>
        /// Full frame means the entire frame is active.
        /// </summary>
        FullFrame,

        /// <summary>
        /// Tripwires have points to define the tripwire and points to specify if objects in movingtoward, 
        /// away from, or both directions should e detected.
        /// </summary>
        Tripwire,

        /// <summary>
        /// Area of Interest consists of polygon points.
        /// </summary>
        AreaOfInterest,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        LINE = Tripwire,
        FIELD = AreaOfInterest,
        RuleTypeInclude = 3,
        RuleTypeExclude = 4
    }

    /// <summary>
    /// LPRData defaults to UNKNOWN, because the implicit value 0 would mean APPROACHING.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// license plate is approaching the sensor.
        /// </summary>
        APPROACHING,
        /// <summary>
        /// license plate is leaving the sensor.
        /// </summary>  
        LEAVING,
        /// <summary>
        /// direction is undefined
        /// </summary>
        UNKNOWN
    }

    public enum TrackingObjectClassificationSubtypeVehicle
    {
        /// <summary>
        /// The value 0 is reserved for an unclassified vehicle.
        /// </summary>
        UnknownVehicle = 0,
        PassengerCar,
        Truck,
        Bus,
        Vessel,
        Plane,
        Helicopter,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Van = 7
    }

    public enum DeviceType
    {
        /// <summary>
        /// Numbering starts at 1, so a default(DeviceType) of 0 matches no named member.
        /// </summary>
        ObjectTracking = 1,
        LPR,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        ACTIVE = 3,
        PASSIVE = 4,
        ActiveTrackerConsumer = 5,
        PassiveTrackerProvider = 6,
        VcaCameraActive = 7,
    }

    public enum AlertingType
    {
        NONE = 0,
        ALERTING_ONLY,
        COUNTING_ONLY,
        ALERTING_AND_COUNTING,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Alerting = ALERTING_ONLY,
        Counting = COUNTING_ONLY,
        AlertingAndCounting = ALERTING_AND_COUNTING
    };


    /// <summary>
    /// The values are explicit, so they stay stable if members are reordered.
    /// </summary>
    public enum ChannelState
    {
        BadSignal = 0,
        UnknownView = 1,
        GoodView = 2,
        InvalidView = 3,
        SearchingForView = 4,
        UnknownState = 5,
        StartingChannel = 6,
        StoppingChannel = 7,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Unknown = UnknownState,
        Busy = 8,
        Sending = 9,
        AlertingAndSending = 10
    }

    public enum RuleMode
    {
        SingleRule = 0,
        MultipleRules = 1,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        WithAndWithoutExternalService = 2
    }

    /// <summary>
    /// None (0) means the plugin sends no metadata for the channel.
    /// </summary>
    public enum MetaDataMode
    {
        None = 0,
        WithEveryFrame,
        OnAlerts,
        Async,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Enabled = 4,
        DisabledCallback = 5,
        EnabledCallback = 6,
        EnabledCallbackAsync = 7
    }

    /// <summary>
    /// Class of a tracked object; the values are those of SolneDor.Base.TrackingDataTargetClassification,
    /// which the VCA software layer casts them to.
    /// </summary>
    public enum TrackingObjectClassification
    {
        Human = 0x1,
        Vehicle = 0x2,
        Unknown = 0x4,
        Face = 0x8,
        Text = 0x10,
        LeftStationaryObject = 0x20,
        EmptyPlaceOfATakenStationaryObject = 0x40,
        TakenObject = 0x80,
        Animal = 0x100
    }

    /// <summary>
    /// Subtype of a tracked human; the values are those of
    /// SolneDor.Base.TrackingDataTargetClassificationSubtypeHuman.
    /// </summary>
    public enum TrackingObjectClassificationSubtypeHuman
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
        UnknownGender = Male | Female,
        Adult = 4,
        Child = 8,
        UnknownAge = Adult | Child,
        Disabled = 16
    }
}
