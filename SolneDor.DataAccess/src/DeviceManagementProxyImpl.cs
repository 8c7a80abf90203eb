/*
 * Client proxy that turns device-management calls into named GObject LIST requests, sends them to
 * a server and unpacks each reply into a MethodResult or an Error. Each method builds its request
 * either with GObject.Object2GObject or by adding children to a new LIST in a fixed order, then
 * sends it through TrySend or CommunicationProtocol.SendREQ with the caller's timeout. A non-OK
 * transport status is passed back unchanged. Where a method checks the reply shape, an OK reply it
 * cannot read becomes S_UNEXPECTED_MESSAGE_RECEIVED. The class keeps no state of its own beyond a
 * static logger.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SolneDor.Base;

#endregion

namespace SolneDor.DataAccess
{
    public class DeviceManagementProxyImpl : Proxy, IDeviceManagementProxy
    {
        /// <summary>
        /// One logger is shared by every instance; all error messages carry the calling method's
        /// name.
        /// </summary>
        private static ILogger Log = LoggerFactory.GetLogger(typeof(DeviceManagementProxyImpl));

        public MethodResult<long> CountLiveCameraUsage(IEnumerable<long> cameraIDs,  IEnumerable<long> userIDs, IEnumerable<string> activeDirectoryUserNames,  long minTime, long maxTime, VmsTimeout timeout)
        {
            // Starts as Error.Unknown and is overwritten by the transport status two lines below,
            // so Unknown only shows if that assignment is skipped.
            MethodResult<long> result = new MethodResult<long>(Error.Unknown);

            // The argument order (cameras, users, directory names, then the time range) is the
            // order the request carries them in.
            GObject tmp = GObject.Object2GObject("CountLoggingOfCameraLiveUsage", cameraIDs, userIDs, activeDirectoryUserNames, minTime, maxTime);
            MethodResult<GObject> resultValue = TrySend(tmp, false, timeout, false);
            result.Result = resultValue.Result;
            if (resultValue.Result == Error.OK)
            {
                if(resultValue.ReturnValue.Type != GObject.TYPE.LIST)
                {
                    Log.Error(nameof(CountLiveCameraUsage), "Failed to send count live usage. " + resultValue.Result);
                    return new MethodResult<long>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
                }

                // The count is the first child of the reply list, read with AsInt8.
                result.ReturnValue = resultValue.ReturnValue.GetChildAt(0).AsInt8;
            }

            return result;
        }

        /// <summary>
        /// Sends the same filters as CountLiveCameraUsage under a different command name. It
        /// expects a reply list whose first child is itself a list, with one entry per usage
        /// record.
        /// </summary>
        public MethodResult<IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(IEnumerable<long> cameraIDs,  IEnumerable<long> userIDs,  IEnumerable<string> activeDirectoryUserNames,  long minTime,  long maxTime,  VmsTimeout timeout)
        {
            var result = new MethodResult<IEnumerable<CameraUsageInfo>>(Error.Unknown);

            GObject tmp = GObject.Object2GObject("GetLoggingOfCameraLiveUsage", cameraIDs, userIDs, activeDirectoryUserNames, minTime, maxTime);
            MethodResult<GObject> resultValue = TrySend(tmp, false, timeout, false);
            result.Result = resultValue.Result;
            if (resultValue.Result == Error.OK)
            {
                GObject obj = resultValue.ReturnValue;
                if(obj.Type != GObject.TYPE.LIST)
                {
                    Log.Error(nameof(GetLiveCameraUsage), "Return value is not of type LIST.");
                    return new MethodResult<IEnumerable<CameraUsageInfo>>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
                }

                GObject obj2 = obj.GetChildAt(0);
                if(obj2.Type != GObject.TYPE.LIST)
                {
                    Log.Error(nameof(GetLiveCameraUsage), "Child value is not of type LIST.");
                    return new MethodResult<IEnumerable<CameraUsageInfo>>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
                }

                var status = new List<CameraUsageInfo>();
                // Entries that CameraUsageInfo.CreateFromGObject cannot convert return null and
                // are skipped. For example, an inner list of three entries with one unreadable
                // entry yields two results.
                foreach (var child in obj2.GetChildren())
                {
                    CameraUsageInfo statistics = CameraUsageInfo.CreateFromGObject(child);
                    if (statistics != null)
                    {
                        status.Add(statistics);
                    }
                }
                result.ReturnValue = status;
            }

            return result;
        }

        /// <summary>
        /// The outer MethodResult holds the transport status. Its ReturnValue holds the server's
        /// verdict on the device settings, as an Error built from the first reply child.
        /// </summary>
        public MethodResult<Error> CheckDeviceInfos(EntityType entityType, string host, int port, bool useAuthorisation, string user, string pass, VmsTimeout timeout)
        {
            // Children are added in the order the request carries them: entity type as a long,
            // host, port, authorisation flag, user, password.
            GObject result = new GObject(GObject.TYPE.LIST, "CheckDeviceInfos", false);
            result.AddChild(new GObject((long)entityType));
            result.AddChild(new GObject(host));
            result.AddChild(new GObject(port));
            result.AddChild(new GObject(useAuthorisation));
            result.AddChild(new GObject(user));
            result.AddChild(new GObject(pass));

            MethodResult<GObject> retGObject = CommunicationProtocol.SendREQ(result, false, false, timeout);

            var retEC = new MethodResult<Error>(retGObject.Result);

            if (retEC.Result == Error.OK)
            {
                GObject resultTmp = retGObject.ReturnValue;
                // The reply shape is not checked here; the first child is read with AsInt4 and
                // wrapped as an error code.
                retEC.ReturnValue = new Error(resultTmp.GetChildAt(0).AsInt4);
            }

            return retEC;
        }

        /// <summary>
        /// Expects a reply list with at least two children. Child 0 is a status code, where any
        /// nonzero value is returned as that Error; for example, a status of 5 gives new Error(5).
        /// Child 1 is XML as a byte array, deserialized into CameraRecordingStatistic.
        /// </summary>
        public MethodResult<CameraRecordingStatistic> GetCameraRecordingStatistics(long timeSpan, VmsTimeout timeout)
        {
            var result = new MethodResult<CameraRecordingStatistic>(Error.Unknown);

            GObject tmp = GObject.Object2GObject("GetCameraRecordingStatistics", timeSpan);
            MethodResult<GObject> resultValue = TrySend(tmp, false, timeout, false);
            result.Result = resultValue.Result;
            if (result.Result != Error.OK)
            {
                return result;
            }

            var value = resultValue.ReturnValue;
            if (value.Type != GObject.TYPE.LIST)
            {
                return new MethodResult<CameraRecordingStatistic>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
            }

            if (value.ChildCount < 2)
            {
                return new MethodResult<CameraRecordingStatistic>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
            }
            if (value.GetChildAt(0).AsInt4 != 0)
            {
                return new MethodResult<CameraRecordingStatistic>(new Error(value.GetChildAt(0).AsInt4));
            }

            var xmlObject = value.GetChildAt(1);
            if (xmlObject.Type != GObject.TYPE.BYTE_ARRAY)
            {
                return new MethodResult<CameraRecordingStatistic>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
            }
            
            
            CameraRecordingStatistic cameraRecordingStatistic;
            try
            {
                var xml = xmlObject.AsByteArray;

                var serializer = new XmlSerializer(typeof(CameraRecordingStatistic));
                using (var memoryStream = new MemoryStream(xml.Length))
                {
                    memoryStream.Write(xml, 0, xml.Length);
                    // Writing leaves the stream position at the end, so it is rewound before
                    // reading. Without this, the reader would see no data and deserialization
                    // would throw.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    using (var sr = new StreamReader(memoryStream))
                    {
                        cameraRecordingStatistic = (CameraRecordingStatistic)serializer.Deserialize(sr);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(GetCameraRecordingStatistics), e.Message);
                return new MethodResult<CameraRecordingStatistic>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
            }
            
            result.ReturnValue = cameraRecordingStatistic;
            return result;
        }

        /// <summary>
        /// Only the transport status is returned; the reply body is not inspected.
        /// </summary>
        public Error ChangeDevicePassword(long id, string newPassword, VmsTimeout timeout)
        {
            var result = new GObject(GObject.TYPE.LIST, "ChangeDevicePassword", false);
            result.AddChild(new GObject(id));
            result.AddChild(new GObject(newPassword));
            MethodResult<GObject> methodResult = CommunicationProtocol.SendREQ(result, false, false, timeout);
            return methodResult.Result;
        }

        public MethodResult<bool> IsFirmwareAvailable(string filename, VmsTimeout timeout)
        {
            // The command name comes from nameof, so renaming this method also changes the name
            // sent to the server. The same applies to the three firmware methods below.
            var request = new GObject(GObject.TYPE.LIST, nameof(IsFirmwareAvailable), false);
            request.AddChild(new GObject(filename));

            var response = CommunicationProtocol.SendREQ(request, false, false, timeout);
            // ReturnValue defaults to false, so any non-OK status reports the firmware as
            // unavailable.
            var result = new MethodResult<bool>(false)
            {
                Result = response.Result
            };

            if (response.Result == Error.OK)
            {
                if (response.ReturnValue.Type != GObject.TYPE.LIST)
                {
                    Log.Error(nameof(IsFirmwareAvailable), "Failed to check if firmware is available. " + response.Result);
                    return new MethodResult<bool>(new Error(ErrorCode.S_UNEXPECTED_MESSAGE_RECEIVED));
                }

                // The answer is the first child of the reply list, read as a boolean.
                result.ReturnValue = response.ReturnValue.GetChildAt(0).AsBoolean;
            }

            return result;
        }

        public Error DeleteFirmware(string filename, VmsTimeout timeout)
        {
            var request = new GObject(GObject.TYPE.LIST, nameof(DeleteFirmware), false);
            request.AddChild(new GObject(filename));
            return CommunicationProtocol.SendREQ(request, false, false, timeout).Result;
        }

        /// <summary>
        /// The whole firmware image travels as one byte-array child in a single request, under the
        /// same filename that the other firmware calls use.
        /// </summary>
        public Error SendFirmware(string filename, byte[] firmwareData, VmsTimeout timeout)
        {
            var request = new GObject(GObject.TYPE.LIST, nameof(SendFirmware), false);
            request.AddChild(new GObject(filename));
            request.AddChild(new GObject(firmwareData));
            return CommunicationProtocol.SendREQ(request, false, false, timeout).Result;
        }

        /// <summary>
        /// Refers to the firmware by filename alone and returns only the transport status.
        /// </summary>
        public Error UpgradeDeviceFirmware(long id, string filename, VmsTimeout timeout)
        {
            var request = new GObject(GObject.TYPE.LIST, nameof(UpgradeDeviceFirmware), false);
            request.AddChild(new GObject(id));
            request.AddChild(new GObject(filename));
            return CommunicationProtocol.SendREQ(request, false, false, timeout).Result;
        }
    }
}
