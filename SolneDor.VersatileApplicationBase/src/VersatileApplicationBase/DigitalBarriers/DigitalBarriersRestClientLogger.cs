/*
 * Wraps calls to an IDigitalBarriersRestClient so that each call is logged under the calling
 * method's name and a caller-supplied identifier. Most wrappers turn a null or non-OK result into
 * a thrown Exception, so a caller can chain several steps in one try block and stop at the first
 * failure. StartAnalyticsAndWaitUntilRunning retries until the server accepts the start or a
 * timeout passes. RemoveVideoStream never throws and leaves the result for the caller to check.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    public class DigitalBarriersRestClientLogger
    {
        /// <summary>
        /// The client is held as given and shared by every wrapper; the constructor does not check
        /// it for null.
        /// </summary>
        private readonly IDigitalBarriersRestClient _digitalBarriersRestClient;
        private readonly ILogger _logger;

        public DigitalBarriersRestClientLogger(IDigitalBarriersRestClient digitalBarriersRestClient, ILogger logger)
        {
            _digitalBarriersRestClient = digitalBarriersRestClient;
            _logger = logger;
        }

        /// <summary>
        /// memberName is filled in by the compiler with the calling method's name unless passed
        /// explicitly, so log lines point at the caller rather than at this wrapper.
        /// </summary>
        public DigitalBarriersRestResult AddAnalytics(string thirdPartyId, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            _logger.Info(memberName, logIdentifier, $@"Try to add analysis channel for stream {thirdPartyId}");
            var result = _digitalBarriersRestClient.AddAnalytics(thirdPartyId);
            if (result.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Can not add Analytics to existing stream {thirdPartyId}: {result.Error}");
                // The exception carries no message or result, so the reason for the failure is
                // only in the error entry logged just before it.
                throw new Exception();
            }

            return result;
        }

        public DigitalBarriersRestResult AddVideoStream(long fps, string sharedMemoryUri, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            var result = _digitalBarriersRestClient.AddVideoStream(fps, sharedMemoryUri);
            if (result.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"{nameof(DigitalBarriersRestClient.AddVideoStream)} returned {result.Status}: {result.Error}");
                throw new Exception();
            }

            return result;
        }

        public DigitalBarriersRestResult GetAnalyticsId(int analyticsID, string thirdPartyId, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            // The lookup is by thirdPartyId alone; analyticsID is used only for the comparison
            // below.
            var result = _digitalBarriersRestClient.GetAnalyticsId(thirdPartyId);
            if (result.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Can not get Analytics for stream {thirdPartyId}: {result.Error}");
                throw new Exception();
            }

            // A stream that answers OK but maps to another analytics channel is treated as a
            // failure, so a caller never goes on with the wrong channel.
            if (result.AnalyticsID != analyticsID)
            {
                _logger.Error(memberName, logIdentifier, $@"Stream has different analytics id {result.AnalyticsID} than channel {analyticsID}");
                throw new Exception();
            }

            return result;
        }

        public DigitalBarriersRestResult SetConfiguration(int analyticsID, string configString, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            _logger.Info(memberName, logIdentifier, $@"Try to restore saved configuration");
            var result = _digitalBarriersRestClient.SetConfiguration(analyticsID, configString);
            if (result.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Can not set configuration for Analytics {analyticsID}: {result.Error}");
                throw new Exception();
            }

            return result;
        }

        public DigitalBarriersRestResult StartAnalyticsAndWaitUntilRunning(int analyticsID, TimeSpan timeout, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            // startTime is taken before the first attempt, so the time that call takes counts
            // against the timeout.
            DateTime startTime = DateTime.Now;
            // Fixed pause between start attempts, independent of the timeout argument.
            TimeSpan timeoutPeriod = TimeSpan.FromSeconds(2);

            _logger.Info(memberName, logIdentifier, $@"Try to start Analytics");
            var startResult = _digitalBarriersRestClient.StartAnalytics(analyticsID);

            // The loop ends either when a start call returns an OK status or by the exception
            // below, so control reaches the return only after a successful start.
            while (startResult.IsStatusNullOrNotOk())
            {
                Thread.Sleep(timeoutPeriod);
                // The timeout is checked after each pause, before the next try. Example: with a
                // 10-second timeout the client is asked again about every 2 seconds, and the first
                // check that finds more than 10 seconds elapsed throws instead of retrying.
                if (DateTime.Now - startTime > timeout)
                {
                    _logger.Warn(memberName, logIdentifier, $"Analytics not running after {DateTime.Now - startTime}");
                    throw new Exception();
                }

                startResult = _digitalBarriersRestClient.StartAnalytics(analyticsID);
                // Each retry's error is logged at info level, so a slow start leaves one line per
                // attempt.
                _logger.Info(memberName, logIdentifier, $"{nameof(DigitalBarriersRestClient.StartAnalytics)} returned {startResult.Error}");
            }

            if (startResult.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Can not start Analytics for id {analyticsID}: {startResult.Error}");
            }

            return startResult;
        }

        public DigitalBarriersRestResult SetParameters(int analyticsID, string parameterString, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            _logger.Info(memberName, logIdentifier, $@"Valid local parameters, try to restore saved parameters");
            var result = _digitalBarriersRestClient.SetParameters(analyticsID, parameterString);
            if (result.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Can not set parameters for Analytics {analyticsID}: {result.Error}");
                throw new Exception();
            }

            return result;
        }

        public DigitalBarriersRestResult RestartAnalytics(int analyticsID, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            _logger.Info(memberName, logIdentifier, $@"Try to re-start Analytics");
            var result = _digitalBarriersRestClient.RestartAnalytics(analyticsID);
            if (result.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Can not re-start Analytics for id {analyticsID}: {result.Error}");
                throw new Exception();
            }

            return result;
        }

        public DigitalBarriersRestResult RemoveVideoStream(string thirdPartyId, string logIdentifier, [CallerMemberName] string memberName = "")
        {
            // Unlike the other wrappers, a failed removal is only logged and returned, so the
            // caller must inspect the status itself.
            var removeVideoStreamResult = _digitalBarriersRestClient.RemoveVideoStream(thirdPartyId);
            if (removeVideoStreamResult.IsStatusNullOrNotOk())
            {
                _logger.Error(memberName, logIdentifier, $@"Could not remove video stream {thirdPartyId}: {removeVideoStreamResult.Error}");
            }
            else
            {
                _logger.Debug(memberName, logIdentifier, $@"Video stream {thirdPartyId} successfull removed");
            }

            return removeVideoStreamResult;
        }
    }
}
