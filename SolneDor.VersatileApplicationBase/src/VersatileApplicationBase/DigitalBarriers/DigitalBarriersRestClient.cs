/*
 * Wraps an HTTPS service on a single host and port that manages video streams, analytics
 * instances, their configuration files and parameters, and a live metadata stream. Most request
 * methods build a URL from the stored ip and port, send it through a fresh client from
 * GetRestClient, and turn the JSON reply into a DigitalBarriersRestResult through
 * StringToDigitalBarriersRestResult. ReadLiveMetaData opens a long-lived GET and repeatedly calls
 * ProcessMessage, which reads one multipart chunk with ReadNextMessage, parses XML into metadata
 * and hands it to the caller's callback. When the service reports that metadata is not yet
 * available, the read is retried on a background thread after a delay. All instances share one
 * static host table and one process-wide certificate validation callback, registered by the first
 * constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic.SafeZone.MetaData;
using RestSharp;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    public class DigitalBarriersRestClient : IDigitalBarriersRestClient, IDisposable
    {
        /// <summary>
        /// Marks multipart part boundaries in the metadata stream; ReadNextMessage skips lines that
        /// start with it and cuts a message at the first line that contains it.
        /// </summary>
        private const string MESSAGE_BOUNDARY_STRING = @"--metadataBoundary";
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (DigitalBarriersRestClient));

        /// <summary>
        /// Process-wide set of hosts added by the constructors; the validation callback accepts a
        /// certificate with policy errors when the request's host is in this set. The comparer
        /// ignores case, and entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> TrustedHosts =
            new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set to 1 by the first constructor, so the validation callback is added to
        /// ServicePointManager only once per process.
        /// </summary>
        private static int _certificateCallbackRegistered;

        /// <summary>
        /// Called with an empty "ping" object when a stream opens, with a timestamped placeholder
        /// while metadata is not ready, and with each parsed XML message.
        /// </summary>
        public delegate void ProcessMetaDataMessage(DigitalBarriersMetaData message);

        /// <summary>
        /// Invoked when a metadata stream that delivered data ends without a retry being scheduled.
        /// </summary>
        public delegate void ConnectionLost();

        private readonly string _ip;
        private readonly int _port;
        private readonly string _logIdentifier;

        private readonly MetaDataParser _metaDataParser;

        /// <summary>
        /// Counts consecutive responses that were empty from the start. It is reset to zero as soon
        /// as a response has content and drives the throttled logging in EndOfStreamLogging.
        /// </summary>
        private int _endOfStreamCounter;

        public DigitalBarriersRestClient(string ip, int port, string logIdentifierr)
        {
            this._ip = ip;
            this._port = port;
            // A null identifier becomes the empty string, so log calls and the parser never
            // receive null.
            this._logIdentifier = (logIdentifierr == null) ? String.Empty : logIdentifierr;

            this._metaDataParser = new MetaDataParser(_logIdentifier);

            // A null ip is stored as the empty string, because ConcurrentDictionary keys cannot be
            // null.
            TrustedHosts[_ip ?? string.Empty] = true;
            // Interlocked.Exchange returns the previous value, so only the caller that changes it
            // from 0 to 1 adds the callback. Later instances only add their host to TrustedHosts.
            if (Interlocked.Exchange(ref _certificateCallbackRegistered, 1) == 0)
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                    new RemoteCertificateValidationCallback(ServerCertificateValidationCallback);
            }
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// Process-wide certificate check. It accepts any certificate without policy errors.
        /// Otherwise it accepts only when the sender is an HttpWebRequest whose host was registered
        /// by a constructor. Other senders, including non-HttpWebRequest ones, are rejected.
        /// </summary>
        private static bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            var request = sender as HttpWebRequest;
            return request != null && request.RequestUri != null && TrustedHosts.ContainsKey(request.RequestUri.Host);
        }


        public DigitalBarriersRestResult AddVideoStream(long milliFps, string uri)
        {
            // An empty uri returns a default result without sending anything. Its Status is null,
            // so IsStatusNullOrNotOk reports it as not OK.
            if (uri.Equals(string.Empty))
            {
                return new DigitalBarriersRestResult();
            }

            // The rate is given in thousandths of a frame per second, and integer division
            // truncates it. For example, 25000 becomes fps=25 and 12500 becomes fps=12.
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/addVideoStream", _ip, _port),
                HttpVerb.POST,
                string.Format("url={0}&fps={1}", uri, (milliFps/1000))
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult IsStreamAvailable(string streamID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/isStreamAvailable?streamId={2}", _ip, _port, streamID),
                HttpVerb.GET,
                ""
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult RemoveVideoStream(string streamID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/removeVideoStream", _ip, _port),
                HttpVerb.POST,
                "streamId="+streamID
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult RestartVideoStream(string streamID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/restartVideoStream?streamId={2}", _ip, _port, streamID),
                HttpVerb.GET,
                ""
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult GetVideoStreamSrcInfo(string streamID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getVideoStreamSrcInfo?streamId={2}", _ip, _port, streamID),
                HttpVerb.GET,
                ""
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult UpdateVideoStreamSrc(string streamID, string uri)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/updateVideoStreamSrc", _ip, _port),
                HttpVerb.POST,
                "url="+uri+"&streamId="+streamID
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult GetListAnalytics()
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getListAnalytics", _ip, _port),
                HttpVerb.GET,
                ""
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public virtual DigitalBarriersRestResult GetAnalyticsStatus(int analyticsID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getAnalyticsStatus", _ip, _port),
                HttpVerb.POST,
                String.Format("analyticsId={0}", analyticsID)
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult GetListVideoStreams()
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getListVideoStreams", _ip, _port),
                HttpVerb.GET,
                ""
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public String GetAbout()
        {
            // Returns the raw response text without parsing it as a result object.
            return GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/about", _ip, _port), HttpVerb.GET, "" );
        }

        /// <summary>
        /// Opens the metadata stream for one analytics instance and blocks until it ends or
        /// stopWaitHandle is signalled. It returns false if stopped before connecting; otherwise it
        /// returns whether any message or not-ready notice was seen. Exceptions are logged and
        /// swallowed, so callers see only the return value.
        /// </summary>
        public bool ReadLiveMetaData(int analyticsID, ProcessMetaDataMessage processMessageCallback, ConnectionLost connectionLostCallback, WaitHandle stopWaitHandle)
        {
            // This client object is configured here, not through MakeRequest, because the response
            // stream is read incrementally.
            var restClient = GetRestClient();

            restClient.EndPoint = string.Format("https://{0}:{1}/getMetadataStream?analyticsId={2}", _ip, _port, analyticsID);
            restClient.Method = HttpVerb.GET;

            bool readAnyMetaData = false;
            bool channelNotYetReady = false;

            try
            {
                Log.Info("ReadLiveMetaData", _logIdentifier, string.Format("Start reading Metadata for AnalyticsId {0}.", analyticsID));

                // Minimal Workaround for "Hanging" connection on some camera markers
                var theHanging = restClient.BeginGetResponseStream(null, null);
                // WaitAny returns the index of the first signalled handle. 0 means the stop handle
                // fired before the response arrived, so the pending request is aborted and the
                // method returns false.
                var whichCompleted = WaitHandle.WaitAny(new[]{stopWaitHandle, theHanging.AsyncWaitHandle});
                if (whichCompleted == 0) {
                    restClient.Abort();
                    return false;
                }

                using (Stream responseReceived = restClient.EndGetResponseStream(theHanging))
                {
                    if (responseReceived != null)
                    {
                        using (StreamReader reader = new StreamReader(responseReceived))
                        {
                            // A response with no content at all counts as an empty attempt. No
                            // callback is invoked and false is returned.
                            if (reader.EndOfStream)
                            {
                                EndOfStreamLogging();
                                ++_endOfStreamCounter;
                            }
                            else
                            {
                                // Logs recovery only when earlier attempts were empty, then clears
                                // the counter.
                                if (_endOfStreamCounter!=0)
                                {
                                    Log.Info("ReadLiveMetaData", _logIdentifier, "Can read from stream");
                                }
                                _endOfStreamCounter = 0;

                                if (processMessageCallback != null)
                                {
                                    // send ping meta-data
                                    processMessageCallback.Invoke(new DigitalBarriersMetaData());
                                }

                                // The stop handle is polled with a zero timeout after every
                                // message, so a stop takes effect between messages. A read blocked
                                // inside ProcessMessage is not interrupted by it.
                                while (!reader.EndOfStream)
                                {
                                    // The readAnyMetaData flag is passed in and returned, so
                                    // ProcessMessage knows whether the first-message timeout still
                                    // applies.
                                    readAnyMetaData = ProcessMessage(processMessageCallback, readAnyMetaData, reader,ref channelNotYetReady);

                                    if (stopWaitHandle.WaitOne(0))
                                        break;
                                }

                                // A not-ready notice schedules a new attempt on a background
                                // thread after 5 seconds, and connectionLostCallback is not
                                // called. Without a notice, connection loss is reported only if
                                // some metadata was actually read.
                                if (channelNotYetReady)
                                {
                                    StartWaitAndReadLiveMetaData(TimeSpan.FromSeconds(5), analyticsID, processMessageCallback, connectionLostCallback, stopWaitHandle);
                                }
                                else if (connectionLostCallback != null)
                                {
                                    if (readAnyMetaData)
                                        connectionLostCallback.Invoke();
                                }
                            }
                            responseReceived.Close();
                        }
                    }
                }
            }
            catch
                (Exception e)
            {
                Log.Warn("ReadLiveMetaData", _logIdentifier, e.GetType().Name + " occured while processing the metadata: " + e.Message);
            }

            return readAnyMetaData;
        }

        /// <summary>
        /// Reads one message and forwards it. The first message is read with a 10-second limit and
        /// later ones without a limit. Returns the updated readAnyMetaData flag and may set
        /// channelNotYetReady.
        /// </summary>
        private bool ProcessMessage(ProcessMetaDataMessage processMessageCallback, bool readAnyMetaData, StreamReader reader,
            ref bool channelNotYetReady)
        {
            MethodResult<XmlDocument> methodResult;

            if (readAnyMetaData)
            {
                methodResult = ReadNextMessage(reader);
            }
            else
            {
                methodResult = ReadNextMessage(reader, TimeSpan.FromSeconds(10));
            }
            // A not-yet-available error still counts as read data. The callback gets a metadata
            // object carrying only the current time, and the caller is told to retry.
            if (methodResult.Result.Code == ErrorCode.MetaDataNotAvailableYet)
            {
                var dataFromCamera = new DigitalBarriersMetaData()
                {
                    Timestamp = (long) TimeConversion.DateTimeToLong(DateTime.Now)
                };
                readAnyMetaData = true;
                channelNotYetReady = true;
                if (processMessageCallback != null)
                {
                    processMessageCallback.Invoke(dataFromCamera);
                }
            }
            else
            {
                // Only an OK result with a document that has child nodes is parsed. Timeouts, XML
                // errors and empty messages are dropped silently and leave the flag unchanged.
                if (methodResult.Result == Error.OK)
                {
                    if (methodResult.ReturnValue != null)
                    {
                        if (methodResult.ReturnValue.HasChildNodes)
                        {
                            DigitalBarriersMetaData dataFromCamera = _metaDataParser.ParseMessage(methodResult.ReturnValue);

                            readAnyMetaData = true;
                            if (processMessageCallback != null)
                            {
                                processMessageCallback.Invoke(dataFromCamera);
                            }
                        }
                    }
                }
            }

            return readAnyMetaData;
        }

        /// <summary>
        /// The debug line is written every time. The info line is written when the counter is a
        /// multiple of 100, and the counter is incremented after this call. So info appears on the
        /// 1st, 101st, 201st empty attempt in a row.
        /// </summary>
        private void EndOfStreamLogging()
        {
            Log.Debug("ReadLiveMetaData", _logIdentifier, "EndOfStream before any metadata");
            if (_endOfStreamCounter%100==0)
            {
                Log.Info("ReadLiveMetaData", _logIdentifier, $"EndOfStream before any metadata [ {_endOfStreamCounter} ]");
            }
        }

        /// <summary>
        /// Blocks the calling thread for the whole interval before connecting;
        /// StartWaitAndReadLiveMetaData runs this on its own thread.
        /// </summary>
        public bool WaitAndReadLiveMetaData(TimeSpan waitInterval, int analyticsID, ProcessMetaDataMessage processMessageCallback, ConnectionLost connectionLostCallback, WaitHandle stopWaitHandle)
        {
            Thread.Sleep(waitInterval);
            return ReadLiveMetaData(analyticsID, processMessageCallback, connectionLostCallback, stopWaitHandle);
        }

        public void StartWaitAndReadLiveMetaData(TimeSpan waitInterval, int analyticsID, ProcessMetaDataMessage processMessageCallback, ConnectionLost connectionLostCallback, WaitHandle stopWaitHandle)
        {
            // Background threads do not keep the process alive, and the return value of the
            // delayed read is discarded.
            new Thread(() => WaitAndReadLiveMetaData(waitInterval, analyticsID, processMessageCallback, connectionLostCallback, stopWaitHandle))
            { IsBackground = true }
            .Start();
        }

        /// <summary>
        /// Returns a new client for every request, so EndPoint and Method set by one call never
        /// leak into another.
        /// </summary>
        public virtual IRestClient GetRestClient()
        {
            return new RestClientImpl(_logIdentifier, "", HttpVerb.GET, "");
        }

        public List<Scenario> GetScenarios(int analyticsID)
        {
            //GetAnalyticsFile
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getAnalyticsFile", _ip, _port),
                HttpVerb.POST,
                String.Format("analyticsId={0}&filename=scenarios.xml", analyticsID)
                );

            SzeScenarios scenarios;
            // The reply is expected to be the scenarios XML file itself, not JSON. On failure the
            // full response is logged and the exception is rethrown to the caller.
            XmlSerializer serializer = new XmlSerializer(typeof(SzeScenarios));
            using (TextReader txtReader = new StringReader(res))
            {
                try
                {
                    scenarios = (SzeScenarios)serializer.Deserialize(txtReader);
                }
                catch (Exception)
                {
                    Log.Error("GetScenarios", _logIdentifier, string.Format("Exception deserializing scenarios for analyticsID {0}: {1}", analyticsID, res));
                    throw ;
                }
            }

            return scenarios.Scenarios;
        }

        public DigitalBarriersRestResult GetStreamID(int analyticsID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getStreamFromAnalytics?analyticsId={2}", _ip, _port, analyticsID),
                HttpVerb.GET,
                ""
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult StartAnalytics(int analyticsID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/startAnalytics", _ip, _port),
                HttpVerb.POST,
                String.Format("analyticsId={0}", analyticsID)
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult StopAnalytics(int analyticsID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/stopAnalytics", _ip, _port),
                HttpVerb.POST,
                String.Format("analyticsId={0}", analyticsID)
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult RestartAnalytics(int analyticsID)
        {
            // Start is attempted only if stop reported "ok" (case-insensitive). Otherwise the stop
            // result is returned and the analytics are left as they are.
            DigitalBarriersRestResult restResult = StopAnalytics(analyticsID);
            if (!restResult.IsStatusNullOrNotOk())
            {
               return StartAnalytics(analyticsID);
            }
            return restResult;
        }

        public DigitalBarriersRestResult AddAnalytics(string streamID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/addAnalytics", _ip, _port),
                HttpVerb.POST,
                "streamId="+streamID+"&engine=SafeZoneEdge"
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult RemoveAnalytics(int analyticsID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/removeAnalytics", _ip, _port),
                HttpVerb.POST,
                string.Format("analyticsId={0}", analyticsID)
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult RemoveAnalyticsAdditionalFile(int analyticsID, string file)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/removeAnalyticsAdditionalFile", _ip, _port),
                HttpVerb.POST,
                string.Format("analyticsId={0}&file={1}", analyticsID, file)
                );

            return StringToDigitalBarriersRestResult(res);
        }

        /// <summary>
        /// Fetches size and modification time of the analytics' configuration file. Both out values
        /// keep their defaults (-1 and DateTime.MinValue) unless the reply is OK and its info
        /// splits into exactly two parts on " - ".
        /// </summary>
        public virtual DigitalBarriersRestResult GetConfigurationInfo(int analyticsID,out int size,out DateTime date)
        {
            IRestClient restClient = GetRestClient();

            size = -1;
            date = DateTime.MinValue;

            string res;
            try
            {
                res = restClient.MakeRequest(
                    string.Format("https://{0}:{1}/getAnalyticsFileInfo", _ip, _port),
                    HttpVerb.POST,
                    String.Format("analyticsId={0}&filename=context.knp", analyticsID)
                    );

                DigitalBarriersRestResult result = StringToDigitalBarriersRestResult(res);
                if (result.IsStatusOk())
                {
                    string[] infos = result.Info.Split(new string[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                    if (infos.Length==2)
                    {
                        // A non-numeric size makes TryParse write 0 into size, replacing the -1
                        // default.
                        int.TryParse(infos[0], out size);

                        CultureInfo invCult = CultureInfo.InvariantCulture;
                        try
                        {
                            // The timestamp must match the pattern exactly, with no fraction or
                            // zone suffix; a mismatch is logged and date stays DateTime.MinValue.
                            date = DateTime.ParseExact(infos[1], "yyyy-MM-ddTHH:mm:ss", invCult);    
                        }
                        catch (FormatException)
                        {
                            Log.Error("GetConfigurationInfo", _logIdentifier, "Unexpected timestamp format: " + infos[1]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("GetConfiguration", _logIdentifier, e.GetType().Name + " occured: " + e.Message);
                // Any request failure is turned into a JSON error document so the return path
                // below stays the same. The reply is parsed a second time there even on success.
                res = "{ \"status\" : \"Error\", \"method\" : \"getAnalyticsFile\", \"error\" : \"" + e.Message + "\" }";
            }
            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult GetConfiguration(int analyticsID, out string configData)
        {
            IRestClient restClient = GetRestClient();
            configData = null;
            
            string res;
            try
            {
                res = restClient.MakeRequest(
                    string.Format("https://{0}:{1}/getAnalyticsFile", _ip, _port),
                    HttpVerb.POST,
                    String.Format("analyticsId={0}&filename=context.knp", analyticsID)
                    );

                // A reply starting with "#$" is taken as the file content itself and returned
                // through configData with a synthetic OK status. Any other reply is parsed as a
                // JSON result and configData stays null.
                if (res.StartsWith("#$", StringComparison.Ordinal))
                {
                    // is configData
                    configData = res;
                    return new DigitalBarriersRestResult
                    {
                        Status = "OK"
                    };
                }
            }
            catch (Exception e)
            {
                Log.Error("GetConfiguration", _logIdentifier, e.GetType().Name + " occured: " + e.Message);
                res = "{ \"status\" : \"Error\", \"method\" : \"getAnalyticsFile\", \"error\" : \"" + e.Message + "\" }";
            }
            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult SetConfiguration(int analyticsID, string configString)
        {
            // Uses RestSharp directly instead of GetRestClient, because the file must be sent as a
            // multipart upload.
            var client = new RestSharp.RestClient(string.Format("https://{0}:{1}", _ip, _port));
            RestRequest request = new RestRequest("addAnalyticsAdditionalFile", RestSharp.Method.Post);

            // ISO-8859-1 maps each character up to U+00FF to one byte, so the upload has exactly
            // one byte per character of configString.
            byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(configString);

            request.AddParameter(Parameter.CreateParameter("analyticsId", analyticsID, ParameterType.GetOrPost, true));
            request.AddFile("file", bytes, "context.knp", "application/octet-stream");

            var response = client.Execute(request);
            // A non-200 status or missing body yields an empty result whose null Status counts as
            // not OK.
            if (response.StatusCode == HttpStatusCode.OK && response.Content != null)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<DigitalBarriersRestResult>(response.Content);
            }
            return new DigitalBarriersRestResult();
        }

        public DigitalBarriersRestResult GetParameters(int analyticsID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getAnalyticsParameters", _ip, _port),
                HttpVerb.POST,
                string.Format("analyticsId={0}", analyticsID)
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult SetParameters(int analyticsID, string parameterString)
        {
            IRestClient restClient = GetRestClient();
            string postBody = String.Format("analyticsId={0}", analyticsID);
            // A blank parameter string returns an Error status without any request being made.
            if (string.IsNullOrWhiteSpace(parameterString))
            {
                return new DigitalBarriersRestResult()
                {
                    Status = "Error"
                };
            }
            // Pairs are appended as given, without encoding. For example, analyticsId 5 with
            // "a=1\nb=2" produces "analyticsId=5&a=1&b=2".
            foreach (KeyValuePair<string, string> keyValuePair in ParseParameters(parameterString))
            {
                postBody = postBody + "&" + keyValuePair.Key + "=" + keyValuePair.Value;
            }


            var res = restClient.MakeRequest(
                string.Format("https://{0}:{1}/setAnalyticsParameters", _ip, _port),
                HttpVerb.POST,
                postBody
                );

            return StringToDigitalBarriersRestResult(res);
        }

        /// <summary>
        /// Splits on '\n' and then on '='. Only lines with exactly one '=' and a non-blank key are
        /// kept: "a=1" gives (a,1), "a=b=c" and "=1" are dropped, and "a=" gives (a, empty). Keys
        /// and values are not trimmed, and order and duplicates are preserved.
        /// </summary>
        public List<KeyValuePair<string, string>> ParseParameters(string parameterString)
        {
            var res = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrWhiteSpace(parameterString))
            {
                foreach (string parameter in parameterString.Split('\n'))
                {
                    var paramSplit = parameter.Split('=');
                    if (paramSplit.Length == 2 && !string.IsNullOrWhiteSpace(paramSplit[0]))
                    {
                        res.Add(new KeyValuePair<string, string>(paramSplit[0], paramSplit[1]));
                    }
                }
            }
            return res;
        }

        public bool AreParametersEqual(string parameterString1, string parameterString2)
        {
            var parameters1 = ParseParameters(parameterString1);
            var parameters2 = ParseParameters(parameterString2);
            if (parameters1 == null && parameters2 == null)
                return true;

            if (parameters1 == null)
                return false;

            if (parameters2 == null)
                return false;

            // After the counts match, each key is looked up in the other list in both directions.
            // List.Find returns a default pair with a null key when nothing matches, so a missing
            // key fails the key comparison.
            if (parameters1.Count != parameters2.Count)
                return false;

            foreach (var parameter in parameters1)
            {
                var parameter2 = parameters2.Find(p => parameter.Key.Equals(p.Key));
                if (!String.Equals(parameter.Key, parameter2.Key))
                    return false;
                if (!String.Equals(parameter.Value, parameter2.Value))
                    return false;
            }

            foreach (var parameter in parameters2)
            {
                var parameter1 = parameters1.Find(p => parameter.Key.Equals(p.Key));
                if (!String.Equals(parameter.Key, parameter1.Key))
                    return false;
                if (!String.Equals(parameter.Value, parameter1.Value))
                    return false;
            }

            return true;
        }

        public DigitalBarriersRestResult AddUser(string user, string password)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/admin/addUser", _ip, _port),
                HttpVerb.POST,
                "usr:pwd&usr="+user+"&pwd="+password
                );

            return StringToDigitalBarriersRestResult(res);
        }

        public DigitalBarriersRestResult GetAnalyticsId(string streamID)
        {
            var res = GetRestClient().MakeRequest(
                string.Format("https://{0}:{1}/getAnalyticsFromStream", _ip, _port),
                HttpVerb.POST,
                "streamId="+streamID+"&engine=SafeZoneEdge"
                );

            return StringToDigitalBarriersRestResult(res);
        }

        /// <summary>
        /// Same as the untimed read, but gives up after timeout, returning Error.Unknown.
        /// </summary>
        internal MethodResult<XmlDocument> ReadNextMessage(StreamReader reader, TimeSpan timeout)
        {
           return ReadNextMessage(reader.ReadLine, timeout);
        }

        internal MethodResult<XmlDocument> ReadNextMessage(Func<string> readOneLine, TimeSpan timeout)
        {
            // Using cancellation
            var ctx = new CancellationTokenSource();
            var ct = ctx.Token;
            // The token only keeps the task from starting if cancellation comes first. A read
            // already blocked in ReadLine is ended by disposing its reader below, which makes it
            // throw inside the untimed ReadNextMessage.
            var task = new Task<MethodResult<XmlDocument>>(() =>
            {
                return ReadNextMessage(readOneLine);
            }, ct);
            task.Start();
            task.Wait(timeout);
            if (!task.IsCompleted)
            {
                ctx.Cancel();
                // stop the pending read so no second reader works on the same stream
                var pendingReader = readOneLine.Target as StreamReader;
                if (pendingReader != null)
                {
                    pendingReader.Dispose();
                }
                return new MethodResult<XmlDocument>(Error.Unknown);
            }
            return task.Result;
        }

        internal MethodResult<XmlDocument> ReadNextMessage(StreamReader reader)
        {
            return ReadNextMessage(reader.ReadLine);
        }

        /// <summary>
        /// Reads one multipart part line by line. It returns OK with a null document when the
        /// stream ends or the body is blank, MetaDataNotAvailableYet for that service error, and
        /// Error.Unknown for read or XML failures.
        /// </summary>
        internal MethodResult<XmlDocument> ReadNextMessage(Func<string> readOneLine)
        {
            var line = readOneLine.Invoke();
            var methodResult = new MethodResult<XmlDocument>(Error.OK, null);

            // Skips blank lines, boundary lines and the part's content-type and content-length
            // headers. The header checks are case-insensitive; other header lines would become
            // part of the body.
            while (line != null && (String.IsNullOrWhiteSpace(line) || line.Trim().StartsWith(MESSAGE_BOUNDARY_STRING,StringComparison.Ordinal) ||
                   line.ToLower().Contains("content-type: text/xml") ||
                   line.ToLower().Contains("content-length:")))
            {
                if (Log.IsDebugEnabled())
                {
                    Log.Debug("ReadNextMessage", _logIdentifier, "Skipping line: " + line);
                }
                line = readOneLine.Invoke();
            }

            String message = "";
            while (line != null)
            {
                // Text before a boundary on the same line still belongs to this message. Lines are
                // joined without newlines, so the XML must not depend on line breaks inside text.
                if (line.Trim().Contains(MESSAGE_BOUNDARY_STRING))
                {
                    line = line.Split(new[] { MESSAGE_BOUNDARY_STRING }, StringSplitOptions.None)[0];
                    message += line;
                    break;
                }
                message += line;
                // A failed read, for example after the timeout overload disposed the reader, ends
                // the message with Error.Unknown. The text gathered so far is still examined
                // below.
                try { line = readOneLine.Invoke();}
                catch { Log.Warn("ReadNextMessage", _logIdentifier, "Forcefully stopped reading next line of Metadata."); Log.Info("ReadNextMessage",_logIdentifier,"Last line read: "+line + " "); methodResult.Result = Error.Unknown; break; };
            }

            XmlDocument res = new XmlDocument();
            if (!string.IsNullOrWhiteSpace(message))
            {
                // Any body containing "error" is treated as a JSON error reply instead of XML.
                // Only one whose error field mentions "metadata not available yet" gets a distinct
                // code; other errors stay OK with a null document.
                if (message.Contains("error"))
                {
                    Log.Info("ReadNextMessage", _logIdentifier, message);
                    if (StringToDigitalBarriersRestResult(message).Error.ToLower().Contains("metadata not available yet"))
                    {
                        methodResult.Result = new Error(ErrorCode.MetaDataNotAvailableYet);
                    }
                }
                else
                {
                    try
                    {
                        res.LoadXml(message);
                        methodResult.ReturnValue = res;                        
                    }
                    catch(XmlException e)
                    {
                        Log.Info("ReadNextMessage", _logIdentifier,"XmlException caught while trying to parse Metadata: "+ e.Message);
                        Log.Info("ReadNextMessage", _logIdentifier, message);
                        methodResult.Result = Error.Unknown;
                    }
                }
            }
            return methodResult;
        }

        /// <summary>
        /// A blank reply becomes a result with Status "Error". Otherwise the JSON is read with
        /// DataContractJsonSerializer, which runs OnDeserialized on the result to fill the id
        /// lists. Malformed JSON throws to the caller.
        /// </summary>
        private DigitalBarriersRestResult StringToDigitalBarriersRestResult(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return new DigitalBarriersRestResult
                {
                    Status = "Error"
                };
            }
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(input)))
            {
                var serializer = new DataContractJsonSerializer(typeof (DigitalBarriersRestResult));
                return (DigitalBarriersRestResult) serializer.ReadObject(stream);
            }
        }
    }

    /// <summary>
    /// JSON reply of the service, with each field bound to its JSON name. The streams and analytics
    /// lists arrive as text and are parsed into integer id lists after deserialization.
    /// </summary>
    [DataContract]
    public class DigitalBarriersRestResult
    {
        [DataMember(Name = "analyticsId")]
        public int AnalyticsID;
        [DataMember(Name = "status")]
        public string Status;
        [DataMember(Name = "error")]
        public string Error;
        [DataMember(Name = "method")]
        public string Method;
        [DataMember(Name = "streamId")]
        public string StreamID;
        [DataMember(Name = "msg")]
        public string Message;
        [DataMember(Name = "resolution")]
        public string Resolution;
        [DataMember(Name = "url")]
        public string Url;
        [DataMember(Name = "streams")]
        public string Streams;
        [DataMember(Name = "analytics")]
        public string Analytics;
        [DataMember(Name = "state")]
        public string State;
        [DataMember(Name = "info")]
        public string Info;
        [DataMember(Name = "parameters")]
        public string Parameters;

        public bool IsStatusNullOrNotOk()
        {
            // Compares case-insensitively, so "OK", "ok" and "Ok" all count as success; a null
            // status counts as failure.
            return (Status == null || !Status.ToLower().Equals("ok"));
        }

        public bool IsStatusOk()
        {
            return !IsStatusNullOrNotOk();
        }

        /// <summary>
        /// Filled only by OnDeserialized; it is an empty list when the reply had no bracketed
        /// stream list.
        /// </summary>
        public List<Int32> StreamsIDs { get; private set; }

        public List<Int32> AnalyticsIDs { get; private set; }

        /// <summary>
        /// Rebuilds the text forms from the id lists before serialization. For example, ids 3 and 7
        /// become "PList(size=2,elements=[3,7])".
        /// </summary>
        [OnSerializing]
        public void OnSerializing(StreamingContext context)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("PList(");
            builder.Append("size=").Append(StreamsIDs.Count);
            builder.Append(",elements=[").Append(string.Join(",", StreamsIDs));
            builder.Append("])");
            Streams = builder.ToString();

            builder = new StringBuilder();
            builder.Append("PList(");
            builder.Append("size=").Append(AnalyticsIDs.Count);
            builder.Append(",elements=[").Append(string.Join(",", AnalyticsIDs));
            builder.Append("])");
            Analytics = builder.ToString();
        }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // Takes the text from the first '[' to the next ']' and reads it as a JSON integer
            // array. For example, "PList(size=2,elements=[3,7])" yields "[3,7]", which becomes the
            // list 3, 7.
            if (Streams != null && Streams.Contains("[") && Streams.Contains("]"))
            {
                int start = Streams.IndexOf('[');
                int end = Streams.IndexOf(']', start);
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Streams.Substring(start, end - start + 1))))
                {
                    var serializer = new DataContractJsonSerializer(typeof(List<Int32>));
                    StreamsIDs = (List<Int32>)serializer.ReadObject(stream);
                }
            }
            else
            {
                StreamsIDs = new List<int>();
            }

            // Same extraction as for streams; text without both brackets yields an empty list.
            if (Analytics != null && Analytics.Contains("[") && Analytics.Contains("]"))
            {
                int start = Analytics.IndexOf('[');
                int end = Analytics.IndexOf(']', start);
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Analytics.Substring(start, end - start + 1))))
                {
                    var serializer = new DataContractJsonSerializer(typeof(List<Int32>));
                    AnalyticsIDs = (List<Int32>)serializer.ReadObject(stream);
                }

            }
            else
            {
                AnalyticsIDs = new List<int>();
            }
        }

        public override string ToString()
        {
            // Omits streams, analytics, state, info and parameters.
            return String.Format("analyticsId : {0}, status : {1}, error : {2}, method : {3}, streamId : {4}, msg : {5}, url : {6}, resolution : {7}", AnalyticsID, Status, Error, Method, StreamID, Message, Url, Resolution);
        }
    }
}
