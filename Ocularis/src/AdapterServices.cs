using System;

namespace Ocularis
{
    /// <summary>
    /// An adapter that runs for an event service as well as for a player.
    /// </summary>
    public interface INVRAdapter8
    {
        bool EventMode { get; set; }
    }

    /// <summary>
    /// An adapter that reads its devices from the server again while logged in.
    /// </summary>
    public interface IRefreshable
    {
        bool Refresh();
    }

    /// <summary>
    /// An adapter that drops its devices and its login so that it can be used again.
    /// </summary>
    public interface ICleanable
    {
        void Clean();
    }

    /// <summary>
    /// An adapter whose server has a failover host to log in to when it is lost.
    /// </summary>
    public interface IFailoverHostProvider
    {
        bool HasFailover();

        string GetFailoverHost();

        string GetFailoverPort();

        LoginResult LoginFailoverHost(string host);
    }

    public interface ISimpleNVRInterface2
    {
        bool Login(string host, string username, string password, Authentication auth, int timeout, string proxyForIP);
    }

    /// <summary>
    /// An adapter that can make a copy of itself in an application domain of its own.
    /// </summary>
    public interface IDomainWrapper
    {
        INVRAdapter GetIsolatedInstance(string instanceName);
    }

    public enum PrivilegeTypes { }

    public enum ClientTypes { }

    public interface IPrivilegeValidator
    {
        bool ValidatePrivilege(string username, string password, byte loginType, PrivilegeTypes privilegeType);

        bool ValidatePrivilege(string host, string username, string password, Authentication loginType, PrivilegeTypes privilegeType, ClientTypes clientType);

        void CancelValidation();
    }

    /// <summary>
    /// The camera a view content shows, by ID and name; both null when it shows none.
    /// </summary>
    public class JSONViewContentInfo
    {
        public string id;
        public string name;
    }

    public interface IJSONViewcontentProbe
    {
        JSONViewContentInfo getContentInfo(ViewContent viewContent);
    }

    /// <summary>
    /// The camera count of the server's licence, and how many are in use.
    /// </summary>
    public interface INVRLicenseProvider
    {
        int GetServerLicenceCameraCount();

        int GetServerLicenceCameraCountInUse();
    }

    /// <summary>
    /// Alarms the adapter queued since the last call, for a REST client, which also confirms
    /// (classification 0) or rejects (1) them.
    /// </summary>
    public interface IRESTEventListProvider
    {
        string GetRESTAlarmListAsString();

        bool HandleAlarmById(string alarm_id, string case_id, string tag_ids, string classification_id, string comment);
    }

    public interface ISAIMetadataProvider
    {
        bool HasSAIMetadata();
    }

    public interface ICameraDetailsProvider
    {
        string GetHostAddress();

        string GetCameraFirmware();

        string GetCameraType();

        string GetCameraManufacturer();

        string GetParentDeviceManagerName();
    }

    /// <summary>
    /// A frame provider that exports only the alarm recordings of the prepared range.
    /// </summary>
    public interface IAlarmExportProvider
    {
        void SetExportMode(bool isAlarmOnlyExport);

        long GetExportStartTime();

        long GetExportStopTime();
    }

    /// <summary>
    /// A frame provider that gives the metadata (tracked objects) of the camera as text.
    /// </summary>
    public interface IMetaDataProvider
    {
        bool hasMetadata();

        string GetLiveMetaData();

        string GetMetaData(long startTime, long stopTime);

        string GetMetaDataDuration(DateTime utcTime, int utcMilliseconds);
    }

    public interface IVideoStatisticsProvider
    {
        int LiveVideoFramesIn();

        int LiveVideoFramesOut();

        string GetLatency();

        string GetFramePerSecond();

        string GetPacketLossRatio();
    }

    /// <summary>
    /// A media frame that carries metadata, with its time span in Unix milliseconds.
    /// </summary>
    public interface IMetadataFrame
    {
        string GetMetaAsText();

        long GetUnixStartTime();

        long GetUnixStopTime();
    }
}
