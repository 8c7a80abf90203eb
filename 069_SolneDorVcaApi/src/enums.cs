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
        AreaOfInterest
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
        Helicopter
    }

    public enum DeviceType
    {
        /// <summary>
        /// Numbering starts at 1, so a default(DeviceType) of 0 matches no named member.
        /// </summary>
        ObjectTracking = 1,
        LPR,
    }

    public enum AlertingType
    {
        NONE = 0,
        ALERTING_ONLY,
        COUNTING_ONLY,
        ALERTING_AND_COUNTING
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
        StoppingChannel = 7
    }

    public enum RuleMode
    {
        SingleRule = 0,
        MultipleRules = 1
    }

    /// <summary>
    /// None (0) means the plugin sends no metadata for the channel.
    /// </summary>
    public enum MetaDataMode
    {
        None = 0,
        WithEveryFrame,
        OnAlerts,
        Async
    }
}
