namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// The module types a VA worker process is started as (the first argument of BrateRio). The
    /// service passes the number, va.conf.xml's table name decides it; the later spellings point
    /// at the same numbers as the earlier ones.
    /// </summary>
    public enum VaModuleType
    {
        CAN_NOT_BE_USED = 0,
        Analytics = 1,
        LicensePlateRecognition = 2,
        TransGate = 3,
        ContainerCodeRecognition = 4,
        GatewayService = 5,
        VCAPI = 6,
        AvExport = 7,
        AnalyticsPipeline = 8,
        GenericDVR = 9,
        AlarmManagerExtension = 10,
        GenericAccessControl = 11,
        AnalyticsServer = 12,
        EventInterface = 13,
        AxisBodyWornCameraConnector = 14,

        LPR = LicensePlateRecognition,
        TRANSCODING = TransGate,
        TranscodingEngine = TransGate,
        SGS = GatewayService,
        API = VCAPI,
        VcaGeneric = VCAPI,
        AV_EXPORT = AvExport,
        AVExport = AvExport,
        ANALYTICS_PIPELINE = AnalyticsPipeline,
        GENERIC_ACCESS_CONTROL = GenericAccessControl,
        DIGITAL_BARRIERS = AnalyticsServer,
        DigitalBarrier = AnalyticsServer,
        EVENT_INTERFACE = EventInterface,
        AXIS_BODY_CAM_CONNECTOR = AxisBodyWornCameraConnector
    }
}
