using System;
using System.Collections.Generic;
using System.Threading;
using SolneDor.BusinessLogic.SafeZone.MetaData;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    /// <summary>
    /// The REST interface of a Digital Barriers analytics server that a device drives (DigitalBarriersRestClient).
    /// </summary>
    public interface IDigitalBarriersRestClient : IDisposable
    {
        DigitalBarriersRestResult AddAnalytics(string streamID);
        DigitalBarriersRestResult AddVideoStream(long milliFps, string uri);
        bool AreParametersEqual(string parameterString1, string parameterString2);
        DigitalBarriersRestResult GetAnalyticsId(string streamID);
        DigitalBarriersRestResult GetAnalyticsStatus(int analyticsID);
        DigitalBarriersRestResult GetConfiguration(int analyticsID, out string configData);
        DigitalBarriersRestResult GetConfigurationInfo(int analyticsID, out int size, out DateTime date);
        DigitalBarriersRestResult GetListVideoStreams();
        DigitalBarriersRestResult GetParameters(int analyticsID);
        List<Scenario> GetScenarios(int analyticsID);
        DigitalBarriersRestResult GetVideoStreamSrcInfo(string streamID);
        bool ReadLiveMetaData(int analyticsID, DigitalBarriersRestClient.ProcessMetaDataMessage processMessageCallback, DigitalBarriersRestClient.ConnectionLost connectionLostCallback, WaitHandle stopWaitHandle);
        DigitalBarriersRestResult RemoveAnalytics(int analyticsID);
        DigitalBarriersRestResult RemoveAnalyticsAdditionalFile(int analyticsID, string file);
        DigitalBarriersRestResult RemoveVideoStream(string streamID);
        DigitalBarriersRestResult RestartAnalytics(int analyticsID);
        DigitalBarriersRestResult SetConfiguration(int analyticsID, string configString);
        DigitalBarriersRestResult SetParameters(int analyticsID, string parameterString);
        DigitalBarriersRestResult StartAnalytics(int analyticsID);
        DigitalBarriersRestResult StopAnalytics(int analyticsID);
    }
}
