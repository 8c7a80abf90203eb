/*
 * Client-side proxy that sends named requests to a multimedia database server through TrySend,
 * checks each array-shaped reply for a leading status code, and maps the positional fields into
 * result objects for automatic export errors, manual exports, imports and directory checks. The
 * manual export download is the stateful part: ManualExportDownload asks the server for the file
 * list, then opens a separate TCP data connection (IPv4 first, then IPv6) and sends a 64-byte
 * handshake. From there asynchronous header reads (BeginReceiveHeader and ReceivedHeader)
 * alternate with synchronous body reads in DownloadFile, and each file is written under the local
 * export folder. Progress and failure live in the private _manualExportDownload fields, which
 * callers read by polling ManualExportDownloadStatus. On a failed or aborted transfer CleanUp
 * closes the stream and removes the files and emptied folders it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Reply handling follows one pattern throughout: a transport error from TrySend is returned as
    /// is; otherwise the reply must be an array whose child 0 is an ErrorCode, and a non-OK code
    /// there becomes the method's error before any other field is read.
    /// </summary>
    public class MultimediaDatabaseProxyImpl : Proxy, IMultimediaDatabaseProxy
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MultimediaDatabaseProxyImpl));

        /// <summary>
        /// These fields hold the state of a single manual export download and are shared by
        /// ManualExportDownload, the asynchronous header callbacks, DownloadFile, CleanUp and
        /// ManualExportDownloadStatus; a second download on the same instance overwrites them.
        /// </summary>
        private VmsTimeout _manualExportDownloadVmsTimeout;
        private Error _manualExportDownloadError;
        private long _manualExportDownloadTotalBytes;
        private long _manualExportDownloadBytesRead;
        /// <summary>
        /// Checked before each header read, after each header arrives and after each body chunk;
        /// when true the transfer stops and CleanUp runs.
        /// </summary>
        private bool _manualExportDownloadEndDownload;
        /// <summary>
        /// Opened without socket ownership, so closing this stream does not close the underlying
        /// data socket.
        /// </summary>
        private NetworkStream _manualExportDownloadNetworkStream;
        private ExportInfo _manualExportDownloadExportInfo;

        public string Host { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// The host and port passed in are replaced by the NAT-mapped address for this
        /// installation, so OpenDataConnection connects to the mapped Host and Port, not the
        /// original ones.
        /// </summary>
        public MultimediaDatabaseProxyImpl(Guid installationID, string host, int port)
        {
            Host = host;
            Port = port;

            // Nat mapping lookup
            var serverAddress = NatMapping.Map(installationID, host, port);
            Host = serverAddress.Host;
            Port = serverAddress.Port;
        }

        #region Managment

        /// <summary>
        /// Every request in this class is built here from a command name and its arguments in call
        /// order; the server replies are then read by position, so argument order matters.
        /// </summary>
        private GObject CreateRequest(string name, params object[] param)
        {
            return GObject.Object2GObject(name, param);
        }

        public MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout)
        {
            // The reply is expected as [status, list of failed backups]; both children must be
            // present or the result is UNKNOWNRESPONSEFORMAT.
            var req = CreateRequest("GetFailedBackups");

            //Send request and wait for response
            MethodResult<GObject> resp = TrySend(req, timeout: timeout);

            var res = new MethodResult<List<AutomaticExportError>>(resp.Result);

            if (res.Result == Error.OK)
            {
                GObject backups = resp.ReturnValue;
                if (backups.Type != GObject.TYPE.ARR) { return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (backups.ChildCount < 2) { return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (backups.GetChildAt(0).AsInt4 != (int)ErrorCode.OK)
                {
                    return new MethodResult<List<AutomaticExportError>>(
                        new Error(backups.GetChildAt(0).AsInt4));
                }

                res.ReturnValue = new List<AutomaticExportError>();
                // Each entry is read by index: 0 media source ID, 1 name, 2 export start time, 3
                // export day, 4 export path, 5 error code.
                foreach (GObject gAutomaticExportError in backups.GetChildAt(1).GetChildren())
                {
                    AutomaticExportError automaticexporterror = new AutomaticExportError();
                    // The reply carries no installation or database identity, so these are set to
                    // Guid.Empty and -1 and not filled in by this proxy.
                    automaticexporterror.InstallationID = Guid.Empty;
                    automaticexporterror.MultimediaDatabaseID = -1;

                    automaticexporterror.MediaSourceID = gAutomaticExportError.GetChildAt(0).AsInt8;
                    automaticexporterror.Name = gAutomaticExportError.GetChildAt(1).AsString;
                    automaticexporterror.ExportStartDateTime = TimeConversion.LongToDateTime(gAutomaticExportError.GetChildAt(2).AsInt8);
                    automaticexporterror.ExportPath = gAutomaticExportError.GetChildAt(4).AsString;
                    // Each pair of backslashes in the received path becomes one, so a path with
                    // doubled separators ends up with single ones.
                    automaticexporterror.ExportPath = automaticexporterror.ExportPath.Replace("\\\\", "\\");
                    automaticexporterror.ExportDayDateTime = TimeConversion.LongToDateTime(gAutomaticExportError.GetChildAt(3).AsInt8);
                    // The numeric error code at index 5 is turned into text through Error.ToString
                    // and kept only as Details.
                    Error error = new Error(gAutomaticExportError.GetChildAt(5).AsInt4);
                    automaticexporterror.Details = error.ToString();

                    res.ReturnValue.Add(automaticexporterror);
                }
            }

            return res;
        }

        public Error RetryAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout)
        {
            // The failed backup is identified by media source and day; the day is sent as noon of
            // ExportDayDateTime's date, so any time of day on that date maps to the same key.
            var req = CreateRequest("RetryBackup", automaticexporterror.MediaSourceID, TimeConversion.DateTimeToLong(automaticexporterror.ExportDayDateTime.Date.AddHours(12)));
            MethodResult<GObject> resp = TrySend(req, timeout: timeout);
            return resp.Result;
        }

        public Error DiscardAutomaticExportError(AutomaticExportError automaticexporterror, VmsTimeout timeout)
        {
            // Uses the same media source and noon-of-day key as RetryAutomaticExportError, so both
            // address the same failed backup entry.
            var req = CreateRequest("DiscardFailedBackup", automaticexporterror.MediaSourceID, TimeConversion.DateTimeToLong(automaticexporterror.ExportDayDateTime.Date.AddHours(12)));
            MethodResult<GObject> resp = TrySend(req, timeout: timeout);
            return resp.Result;
        }

        #endregion

        #region Export

        /// <summary>
        /// Asks the server to prepare an export of one source for the time range; returns the
        /// selected media ID and the report text from the reply.
        /// </summary>
        public MethodResult<Tuple<long, string>> ManualExportStart(long id, bool standard, bool alarm, long start, long end, string password, string basePath, string subPath, long export, long maximumsize, byte[] additionalData, VmsTimeout timeout)
        {
            MethodResult<GObject> resp;
            // additionalData is appended only when present, so the request has 10 arguments
            // without it and 11 with it.
            if (additionalData == null)
            {
                var req = CreateRequest("StartExport", id, standard, alarm, password, start, end, maximumsize, basePath, subPath, export);
                resp = TrySend(req, timeout: timeout);
            }
            else
            {
                var req = CreateRequest("StartExport", id, standard, alarm, password, start, end, maximumsize, basePath, subPath, export, additionalData);
                resp = TrySend(req, timeout: timeout);
            }

            MethodResult<Tuple<long, string>> res = new MethodResult<Tuple<long, string>>(resp.Result);
            if (res.Result == Error.OK)
            {
                GObject response = resp.ReturnValue;

                if (response.Type != GObject.TYPE.ARR) { return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (response.ChildCount < 1) { return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                if (response.GetChildAt(0).AsInt4 != (int)ErrorCode.OK)
                {
                    return new MethodResult<Tuple<long, string>>(new Error(response.GetChildAt(0).AsInt4));
                }

                // The media ID is present only when the reply has at least three children and
                // child 1 is not null. Example: [OK, 5, "r"] gives 5; [OK, "r"] gives -1.
                var selectedMedia = response.ChildCount > 2 && !response.GetChildAt(1).IsNull ? response.GetChildAt(1).AsInt8 : -1;
                // The report is always the last child. Example: [OK, "r"] gives "r"; [OK] alone
                // gives an empty string.
                var reportContent = response.ChildCount > 1 ? response.GetChildAt(response.ChildCount - 1).AsString : string.Empty;

                return new MethodResult<Tuple<long, string>>(Error.OK, new Tuple<long, string>(selectedMedia, reportContent));

            }

            return res;
        }

        /// <summary>
        /// Same request as the other overload with the values taken from ManualExportInfo, plus
        /// IncludePrivacyMasks placed between basePath and subPath; the reply is parsed
        /// identically.
        /// </summary>
        public MethodResult<Tuple<long, string>> ManualExportStart(long id, string basePath, string subPath, byte[] additionalData, ManualExportInfo manualExportInfo, VmsTimeout timeout)
        {
            MethodResult<GObject> resp;
            if (additionalData == null)
            {
                var req = CreateRequest("StartExport", id, manualExportInfo.StandardRecording, manualExportInfo.AlarmRecording, manualExportInfo.Password, manualExportInfo.Start, manualExportInfo.End, manualExportInfo.MaximumSize, basePath, manualExportInfo.IncludePrivacyMasks, subPath, manualExportInfo.Export);
                resp = TrySend(req, timeout: timeout);
            }
            else
            {
                var req = CreateRequest("StartExport", id, manualExportInfo.StandardRecording, manualExportInfo.AlarmRecording, manualExportInfo.Password, manualExportInfo.Start, manualExportInfo.End, manualExportInfo.MaximumSize, basePath, manualExportInfo.IncludePrivacyMasks, subPath, manualExportInfo.Export, additionalData);
                resp = TrySend(req, timeout: timeout);
            }

            MethodResult<Tuple<long, string>> res = new MethodResult<Tuple<long, string>>(resp.Result);
            if (res.Result == Error.OK)
            {
                GObject response = resp.ReturnValue;

                if (response.Type != GObject.TYPE.ARR) { return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (response.ChildCount < 1) { return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                if (response.GetChildAt(0).AsInt4 != (int)ErrorCode.OK)
                {
                    return new MethodResult<Tuple<long, string>>(new Error(response.GetChildAt(0).AsInt4));
                }

                var selectedMedia = response.ChildCount > 2 && !response.GetChildAt(1).IsNull ? response.GetChildAt(1).AsInt8 : -1;
                var reportContent = response.ChildCount > 1 ? response.GetChildAt(response.ChildCount - 1).AsString : string.Empty;

                return new MethodResult<Tuple<long, string>>(Error.OK, new Tuple<long, string>(selectedMedia, reportContent));

            }

            return res;
        }

        /// <summary>
        /// Polls the server side of export preparation and returns a flag, bytes read and total
        /// bytes.
        /// </summary>
        public MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout)
        {
            var req = CreateRequest("GetStatusExport");

            //Send request and wait for response
            MethodResult<GObject> resp = TrySend(req, timeout: timeout);

            var res = new MethodResult<Tuple<bool, long, long>>(resp.Result);
            if (res.Result == Error.OK)
            {
                GObject response = resp.ReturnValue;

                if (response.Type != GObject.TYPE.ARR) { return new MethodResult<Tuple<bool, long, long>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (response.ChildCount < 4) { return new MethodResult<Tuple<bool, long, long>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                if (response.GetChildAt(0).AsInt4 != (int)ErrorCode.OK)
                {
                    return new MethodResult<Tuple<bool, long, long>>(
                        new Error(response.GetChildAt(0).AsInt4));
                }

                // Reply layout is [status, flag, read, total]; all four children are required.
                var result = response.GetChildAt(1).AsBoolean;
                var read = response.GetChildAt(2).AsInt8;
                var total = response.GetChildAt(3).AsInt8;

                return new MethodResult<Tuple<bool, long, long>>(Error.OK, new Tuple<bool, long, long>(result, read, total));
            }

            return res;
        }

        /// <summary>
        /// Starts the download procedure for manual export.
        /// </summary>
        /// <param name="localBasePath">Directory on the local computer where files should be stored.</param>
        /// <param name="localFullPath">Relative directory of files.</param>
        /// <param name="sequenceID">A unique sequence ID to authenticate the data request.</param>
        /// <param name="bandwidthLimit">Maximum bandwidth to consum in kB/s. A negative number or 0 will fallback to
        ///                          default.</param>
        /// <returns>Status of request.</returns>
        public MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID, int bandwidthLimit, VmsTimeout timeout)
        {
            MethodResult<GObject> resp;
            // Kept so the asynchronous callbacks can send CancelExportDownload with the caller's
            // timeout once the stream finishes.
            _manualExportDownloadVmsTimeout = timeout;

            // Any limit of zero or below is sent as -1 so the server applies its default
            // bandwidth.
            if (bandwidthLimit <= 0)
            {
                var req = CreateRequest("StartExportDownload", sequenceID, -1);
                resp = TrySend(req, timeout: timeout);
            }
            else
            {
                var req = CreateRequest("StartExportDownload", sequenceID, bandwidthLimit);
                resp = TrySend(req, timeout: timeout);
            }

            MethodResult<ExportInfo> res = new MethodResult<ExportInfo>(resp.Result);
            if (res.Result == Error.OK)
            {
                GObject response = resp.ReturnValue;

                if (response.Type != GObject.TYPE.ARR) { return new MethodResult<ExportInfo>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (response.ChildCount < 2) { return new MethodResult<ExportInfo>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                if (response.GetChildAt(0).AsInt4 != (int)ErrorCode.OK)
                {
                    return new MethodResult<ExportInfo>(
                        new Error(response.GetChildAt(0).AsInt4));
                }

                // Shared error and counters are reset only after the server accepted the request,
                // so a rejected start leaves the previous download's status readable.
                _manualExportDownloadError = Error.OK;
                _manualExportDownloadTotalBytes = 0;
                _manualExportDownloadBytesRead = 0;

                _manualExportDownloadExportInfo = new ExportInfo(sequenceID);
                _manualExportDownloadExportInfo.LocalBasePath = localBasePath;
                _manualExportDownloadExportInfo.LocalFullPath = localFullPath;
                // Each file entry is [name, hash, length]; the lengths are summed into the total
                // size the download expects.
                foreach (GObject gExportFileInfo in response.GetChildAt(1).GetChildren())
                {
                    ExportFileInfo exportfileinfo = new ExportFileInfo();
                    exportfileinfo.FullName = gExportFileInfo.GetChildAt(0).AsString;
                    exportfileinfo.Hash = gExportFileInfo.GetChildAt(1).AsString;
                    exportfileinfo.Length = gExportFileInfo.GetChildAt(2).AsInt8;
                    _manualExportDownloadExportInfo.ExportFileInfos.Add(exportfileinfo);
                    _manualExportDownloadTotalBytes += exportfileinfo.Length;
                }
                _manualExportDownloadExportInfo.DownloadTotalBytes = _manualExportDownloadTotalBytes;
                res.ReturnValue = _manualExportDownloadExportInfo;

                // IPv4 is tried first; only if it throws is IPv6 attempted, and both failures are
                // only logged.
                var dataConnectionOpened = false;
                try
                {
                    // Try IPv4 first
                    OpenDataConnection(false, sequenceID);
                    dataConnectionOpened = true;
                }
                catch (Exception ex)
                {
                    Log.Info("ManualExportDownload", Host, ex.GetType().Name + " in OpenDataConnection: " + ex.Message);
                }

                // If the first unprotected attempt didn't work, try the other
                if (!dataConnectionOpened)
                {
                    try
                    {
                        // Try as fallback IPv6 - it will only work if host is a valid IPv6 address, otherwise it throws an exception
                        OpenDataConnection(true, sequenceID);
                        dataConnectionOpened = true;
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("ManualExportDownload", Host, ex.GetType().Name + " in OpenDataConnection: " + ex.Message);
                    }
                }

                // With no data connection the shared error becomes SERVERDISCONNECT for status
                // polling, while the caller gets COULDNOTOPENPORT directly.
                if (!dataConnectionOpened)
                {
                    _manualExportDownloadError = new Error(ErrorCode.SERVERDISCONNECT);
                    return new MethodResult<ExportInfo>(new Error(ErrorCode.COULDNOTOPENPORT));
                }
            }

            // On success the method returns while the files are still arriving through the
            // asynchronous reads started in OpenDataConnection.
            return res;
        }

        /// <summary>
        /// Connects a TCP data socket of the requested address family to Host and Port, sends the
        /// handshake and starts the header reads; any failure throws to ManualExportDownload.
        /// </summary>
        private void OpenDataConnection(bool ipv6, long sequenceID)
        {
            var networkType = ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;

            //Manual Export Download data connection data 64 bytes
            var offset = 0;
            // Layout: bytes 0-3 a fixed marker, 4-11 the sequence ID, 12 the value 0x02, 13-20 the
            // sequence ID again, 21-63 left at zero.
            var dataConnectionData = new byte[64];
            dataConnectionData.Initialize(); // whole array to 0
            dataConnectionData[offset++] = 0xDA;
            dataConnectionData[offset++] = 0xDA;
            dataConnectionData[offset++] = 0xBA;
            dataConnectionData[offset++] = 0xBA;
            // The 8-byte width passed here makes the next byte land at offset 12 and the second ID
            // at offset 13.
            ByteArraySerializer.PutIntX(sequenceID, dataConnectionData, 8, ref offset);
            dataConnectionData[offset++] = 0x02;
            ByteArraySerializer.PutIntX(sequenceID, dataConnectionData, 8, ref offset);

            // Look up host
            IPAddress hostAddress;
            // An IP literal is used as is whatever its family; if it does not match the socket's
            // family, Connect throws and the other family is tried by the caller.
            bool parseResult = IPAddress.TryParse(Host, out hostAddress);

            if (parseResult == false)
            {
                // Get the IP
                hostAddress = null;

                // For a host name, the first resolved address of the requested family is taken; if
                // none matches, hostAddress stays null.
                var ips = Dns.GetHostEntry(Host);
                foreach (var ip in ips.AddressList)
                {
                    if (ip.AddressFamily == networkType)
                    {
                        hostAddress = ip;
                        break;
                    }
                }
            }

            if (hostAddress == null)
            {
                // host not found
                throw new SocketException((int)SocketError.HostNotFound);
            }

            // connect with host and port
            var remoteEndPoint = new IPEndPoint(hostAddress, Port);
            // Linger off makes Close return at once, and the 15 second ReceiveTimeout applies to
            // the blocking body reads in DownloadFile.
            Socket dataSocket = new Socket(networkType, SocketType.Stream, ProtocolType.Tcp);
            dataSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));
            dataSocket.ReceiveTimeout = 15000;

            dataSocket.Connect(remoteEndPoint);
            // The handshake is sent before any read so the server can match this connection to the
            // sequence ID.
            dataSocket.Send(dataConnectionData);

            StartReading(dataSocket);
        }

        /// <summary>
        /// Wraps the socket in a read-only stream shared through the fields and begins the first
        /// header read.
        /// </summary>
        private void StartReading(Socket socket)
        {
            _manualExportDownloadEndDownload = false;
            _manualExportDownloadNetworkStream = new NetworkStream(socket, FileAccess.Read, false);

            HeaderState state = new HeaderState();
            BeginReceiveHeader(state);
        }

        /// <summary>
        /// Reads into the unfilled rest of the header buffer; repeated calls from ReceivedHeader
        /// fill it across several partial reads.
        /// </summary>
        private void BeginReceiveHeader(HeaderState state)
        {
            if (_manualExportDownloadEndDownload)
            {
                CleanUp();
                return;
            }
            // Example: with a 44-byte buffer and 20 bytes already read, the next read asks for 24
            // bytes at offset 20.
            int offset = state.BytesRead;
            int size = state.Data.Length - state.BytesRead;

            _manualExportDownloadNetworkStream.BeginRead(state.Data, offset, size, ReceivedHeader, state);
        }

        /// <summary>
        /// Completion callback for header reads: accumulates bytes until the header is full, then
        /// downloads that file's body and either starts the next header or finishes.
        /// </summary>
        void ReceivedHeader(IAsyncResult iar)
        {
            try
            {
                HeaderState state = (HeaderState)iar.AsyncState;

                //stream closed
                int bytesRead = _manualExportDownloadNetworkStream.EndRead(iar);

                // A zero-byte read means the server closed the connection; that is an error unless
                // every listed file was already processed.
                if (bytesRead == 0) //This means the connection terminated
                {
                    _manualExportDownloadNetworkStream.Close();
                    //if at least one of last file is not downloaded then it is an error
                    if (!_manualExportDownloadExportInfo.AllFilesProcessed)
                    {
                        CleanUp();
                        _manualExportDownloadError = Error.Unknown;
                    }
                    else
                    {
                        // All files are processed, so the download is closed with
                        // CancelExportDownload for this sequence.
                        ManualExportDownloadCancel(_manualExportDownloadExportInfo.SequenceID, _manualExportDownloadVmsTimeout);
                    }
                    return;
                }
                if (_manualExportDownloadEndDownload)
                {
                    CleanUp();
                    return;
                }
                state.BytesRead += bytesRead;

                // A partial header triggers another read for the missing bytes instead of parsing.
                if (state.BytesRead < state.Data.Length) //Need more data
                {
                    BeginReceiveHeader(state);
                }
                else // Header Completly Received
                {
                    // Header layout: the file name as 32 ASCII bytes at offset 4, followed by an
                    // 8-byte size at offset 36.
                    var filename = Encoding.ASCII.GetString(state.Data, 4, 32);
                    var offset = 4 + 32;
                    var filesize = ByteArraySerializer.ReadIntX(state.Data, 8, ref offset);

                    var exportfileinfo = _manualExportDownloadExportInfo.Get(filename);
                    // Only files that appear in the server's list and resolve inside the local
                    // export folder are written; anything else aborts the download and removes
                    // what was written.
                    if (exportfileinfo != null && IsInsideFolder(_manualExportDownloadExportInfo.LocalFullPath, exportfileinfo.FullName))
                    {
                        // The body is read synchronously from the same stream right after its
                        // header, so the next header read starts exactly after the file's last
                        // byte.
                        DownloadFile(exportfileinfo);
                        if (_manualExportDownloadError != Error.OK)
                        {
                            CleanUp();
                            return;
                        }

                        exportfileinfo.Processed = true;
                        // The buffer is reset and reused for the next file's header.
                        if (!_manualExportDownloadExportInfo.AllFilesProcessed) // Start new BeginReceiveHeader -> New Receive-Buffer
                        {
                            state.BytesRead = 0;
                            state.Init();
                            BeginReceiveHeader(state);
                        }
                        else
                        {
                            // After the last file the server is sent CancelExportDownload and the
                            // stream is closed.
                            ManualExportDownloadCancel(_manualExportDownloadExportInfo.SequenceID, _manualExportDownloadVmsTimeout);
                            _manualExportDownloadNetworkStream.Close();
                        }
                    }
                    else
                    {
                        CleanUp();
                        _manualExportDownloadError = Error.Unknown;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // The failure is recorded for ManualExportDownloadStatus; no further read is
                // started, so the transfer stops here.
                _manualExportDownloadError = Error.Unknown;
                return;
            }
        }

        /// <summary>
        /// Writes one file's body from the shared stream to LocalFullPath, replacing any existing
        /// file, and sets the shared error on failure.
        /// </summary>
        private void DownloadFile(ExportFileInfo exportfileinfo)
        {
            FileInfo fileinfo = new FileInfo(System.IO.Path.Combine(_manualExportDownloadExportInfo.LocalFullPath, exportfileinfo.FullName));
            if (fileinfo.Directory == null)
            {
                Log.Warn("DownloadFile", Host, "Directory of file is null, skip file " + fileinfo.FullName);
                return;
            }
            if (!fileinfo.Directory.Exists)
            {
                fileinfo.Directory.Create();
            }
            if (fileinfo.Exists)
            {
                fileinfo.Delete();
            }
            BufferedStream outstream = new BufferedStream(fileinfo.Create());

            long totalbytesread = 0; //Keeps track of filesize

            // 64 kByte internal buffer
            var buffer = new byte[64 * 1024];

            // Reads are capped at the remaining file length so bytes of the following header are
            // never consumed. Example: Length 150000 reads 65536, 65536, then 18928, after which
            // bytesToRead is 0.
            var bytesToRead = Math.Min(buffer.Length, exportfileinfo.Length);

            try
            {
                int bytesRead;
                // For a zero-length file bytesToRead starts at 0, Read returns 0 at once, and an
                // empty file is left with no error.
                while ((bytesRead = _manualExportDownloadNetworkStream.Read(buffer, 0, (int)bytesToRead)) > 0)
                {
                    //Here you can notify the client process about the received bytes
                    //by means of a static event.
                    //This is important as you need to have something in the GUI, telling
                    //that the program hasn't crashed when the client application is
                    //currently downloading a big file.

                    _manualExportDownloadBytesRead += bytesRead;
                    // The counter above grows across every file of the download, so status reports
                    // overall progress rather than per-file progress.
                    outstream.Write(buffer, 0, bytesRead);

                    totalbytesread += bytesRead; //calc. bytes read.
                    bytesToRead = Math.Min(buffer.Length, exportfileinfo.Length - totalbytesread); //Fix download size 0

                    // Zero remaining means the file is complete; stopping here leaves the next
                    // header unread in the stream.
                    if (bytesToRead == 0)
                    {
                        break;
                    }
                    // An end request closes the output file and removes the whole download through
                    // CleanUp.
                    if (_manualExportDownloadEndDownload)
                    {
                        //clean up outfile
                        try
                        {
                            outstream.Flush();
                            outstream.Close();
                            outstream.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Log.Info("DownloadFile", Host, ex.GetType().Name + " in outstream cleanup: " + ex.Message);
                        }
                        CleanUp();
                        break;
                    }
                }
                // A stream that ends before Length bytes without an end request counts as a failed
                // download.
                if (totalbytesread < exportfileinfo.Length && !_manualExportDownloadEndDownload)
                {
                    throw new IOException("Stream ended before the whole file was received: " + fileinfo.FullName);
                }
            }
            catch (Exception)
            {
                // ReceivedHeader checks this error after the call and runs CleanUp if it is set.
                _manualExportDownloadError = Error.Unknown;
            }
            finally
            {
                // The output file is flushed and closed in every case so it is not left open after
                // an error.
                try
                {
                    outstream.Flush();
                    outstream.Close();
                    outstream.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Warn("DownloadFile", Host, ex.GetType().Name + " in outstream cleanup: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Closes the data stream, deletes every listed file that lies inside LocalFullPath and
        /// removes directories left empty, walking up until LocalBasePath is reached.
        /// </summary>
        private void CleanUp()
        {
            var hereExportInfo = _manualExportDownloadExportInfo;

            // clean up network
            if (_manualExportDownloadNetworkStream != null)
            {
                try
                {
                    _manualExportDownloadNetworkStream.Flush();
                    _manualExportDownloadNetworkStream.Close();
                    _manualExportDownloadNetworkStream.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Warn("CleanUp", Host, ex.GetType().Name + " in ManualExportDownloadNetworkStream cleanup: " + ex.Message);
                }
            }

            // Trailing backslashes are trimmed so the base path compares equal to the walked
            // directory names below.
            var localBasePath = new DirectoryInfo(hereExportInfo.LocalBasePath).FullName.TrimEnd('\\');
            if (Directory.Exists(localBasePath))
            {
                foreach (var exportfileinfo in hereExportInfo.ExportFileInfos)
                {
                    // Files whose path resolves outside the export folder are never deleted.
                    if (!IsInsideFolder(hereExportInfo.LocalFullPath, exportfileinfo.FullName))
                    {
                        Log.Warn("CleanUp", Host, "File lies outside of the export directory, continue. " + exportfileinfo.FullName);
                        continue;
                    }
                    FileInfo fileinfo = new FileInfo(System.IO.Path.Combine(hereExportInfo.LocalFullPath, exportfileinfo.FullName));
                    if (fileinfo.Exists)
                    {
                        fileinfo.Delete();
                    }
                    if (fileinfo.Directory == null)
                    {
                        Log.Warn("CleanUp", Host, "Directory of file is null, continue. " + fileinfo.FullName);
                        continue;
                    }
                    // The walk deletes each empty directory and moves to its parent, comparing
                    // names case-insensitively against the base path.
                    var directoryinfo = fileinfo.Directory;

                    // Remove directories up to hereExportInfo.LocalBasePath
                    while (!string.Equals(directoryinfo.FullName.TrimEnd('\\'), localBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        if (directoryinfo.Exists)
                        {
                            // A directory that still holds files or subdirectories ends the walk
                            // for this file, since its parents are then not empty either.
                            if (directoryinfo.GetFiles().Length + directoryinfo.GetDirectories().Length != 0)
                            {
                                break;
                            }

                            directoryinfo.Delete();
                        }

                        if (directoryinfo.Parent == null)
                        {
                            Log.Warn("CleanUp", Host, "Parent of directory file is null, continue. " + directoryinfo.FullName);
                            continue;
                        }
                        directoryinfo = new DirectoryInfo(directoryinfo.Parent.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only if fileName, combined with folder and fully resolved, lies under
        /// folder; invalid paths yield false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            try
            {
                // The base gets exactly one trailing separator so a sibling with a longer name
                // does not match. Example: base C:\exp becomes C:\exp\, so C:\export2\a is
                // rejected.
                var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                // Resolving the combined path collapses .. parts. Example: folder C:\exp with
                // ..\x.mp4 gives C:\x.mp4, which does not start with C:\exp\.
                var filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder ?? string.Empty, fileName));
                return filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Polled by callers during the asynchronous download; returns the current shared error
        /// with the cumulative byte count across all files.
        /// </summary>
        public MethodResult<long> ManualExportDownloadStatus()
        {
            return new MethodResult<long>(_manualExportDownloadError, _manualExportDownloadBytesRead);
        }

        public Error ManualExportPreparationCancel(VmsTimeout timeout)
        {
            //Build request
            var req = CreateRequest("CancelExport");

            //Send request and wait for response
            var resp = TrySend(req, timeout: timeout);

            var error = resp.Result;
            if (error == Error.OK)
            {
                var response = resp.ReturnValue;
                // A missing reply body counts as success; only a present body is checked for its
                // status code.
                if (response != null)
                {
                    if (response.Type != GObject.TYPE.ARR) { return new Error(ErrorCode.UNKNOWNRESPONSEFORMAT); }
                    if (response.ChildCount < 1) { return new Error(ErrorCode.UNKNOWNRESPONSEFORMAT); }

                    if (response.GetChildAt(0).AsInt4 != (int)ErrorCode.OK)
                    {
                        return new Error(response.GetChildAt(0).AsInt4);
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Also called from ReceivedHeader when the last file is done or the stream closes after
        /// all files were processed.
        /// </summary>
        public Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout)
        {
            //Build request
            var req = CreateRequest("CancelExportDownload", sequence);

            //Send request and wait for response
            var resp = TrySend(req, timeout: timeout);

            return resp.Result;
        }

        #endregion

        /// <summary>
        /// Lists the video sources contained in an export at path, opened with pass, sorted by
        /// name.
        /// </summary>
        public MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout)
        {
            //Build request
            var req = CreateRequest("GetImportInfo", path, pass);

            //Send request and wait for response
            var resp = TrySend(req, timeout: timeout);

            var res = new MethodResult<List<ArchiveVideoSourceInfo>>(resp.Result);
            if (res.Result == Error.OK)
            {
                var object_info = resp.ReturnValue;
                //Handle response
                if (object_info.Type != GObject.TYPE.ARR) { return new MethodResult<List<ArchiveVideoSourceInfo>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (object_info.ChildCount < 1) { return new MethodResult<List<ArchiveVideoSourceInfo>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                // The reply is [[entry, ...]]; the entries are nested in child 0, and no separate
                // status code is read.
                if (object_info.GetChildAt(0).Type != GObject.TYPE.ARR) { return new MethodResult<List<ArchiveVideoSourceInfo>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                var list = new List<ArchiveVideoSourceInfo>();

                // Each entry is read by index: 0 original ID, 1 name, 2 original type, 3 original
                // server type, 4 hash, 5 path.
                foreach (GObject gentry in object_info.GetChildAt(0).GetChildren())
                {
                    var videosourceinfoentry = new ArchiveVideoSourceInfo();
                    videosourceinfoentry.Name = gentry.GetChildAt(1).AsString;
                    // -1 marks an absent value, so the property keeps its default instead of being
                    // set to -1.
                    if (gentry.GetChildAt(0).AsInt8 != -1)
                    {
                        videosourceinfoentry.OriginalID = gentry.GetChildAt(0).AsInt8;
                    }
                    if (gentry.GetChildAt(2).AsInt8 != -1)
                    {
                        videosourceinfoentry.OriginalType = (EntityType)gentry.GetChildAt(2).AsInt8;
                    }
                    if (gentry.GetChildAt(3).AsInt8 != -1)
                    {
                        videosourceinfoentry.OriginalServerType = (EntityType)gentry.GetChildAt(3).AsInt8;
                    }
                    videosourceinfoentry.Hash = gentry.GetChildAt(4).AsString;
                    // An empty path string likewise leaves Path at its default.
                    if (gentry.GetChildAt(5).AsString != string.Empty)
                    {
                        videosourceinfoentry.Path = gentry.GetChildAt(5).AsString;
                    }

                    list.Add(videosourceinfoentry);
                }

                // Ordinal comparison gives a culture-independent, case-sensitive order by name.
                list.Sort((entry1, entry2) => string.CompareOrdinal(entry1.Name, entry2.Name));
                return new MethodResult<List<ArchiveVideoSourceInfo>>(list);
            }

            return res;
        }

        /// <summary>
        /// Lists import paths under path; the reply is a plain array of strings with no leading
        /// status code.
        /// </summary>
        public MethodResult<List<string>> GetImportPaths(string path, VmsTimeout timeout)
        {
            //Build request
            var req = CreateRequest("GetImportPaths", path);

            //Send request and wait for response
            var resp = TrySend(req, timeout: timeout);

            var res = new MethodResult<List<string>>(resp.Result);
            if (res.Result == Error.OK)
            {
                var object_info = resp.ReturnValue;
                //Handle response
                if (object_info.Type != GObject.TYPE.ARR) { return new MethodResult<List<string>>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                var list = new List<string>();

                foreach (GObject gentry in object_info.GetChildren())
                {
                    var path_entry = gentry.AsString;
                    list.Add(path_entry);
                }

                // Sorted with the default string comparer, which is culture-sensitive, unlike the
                // ordinal sort in GetImportInfo.
                list.Sort();
                return new MethodResult<List<string>>(list);
            }

            return res;
        }

        /// <summary>
        /// Asks the server to check a temporary directory and returns the server's status together
        /// with its free space.
        /// </summary>
        public MethodResult<long> CheckDirectory(string path, VmsTimeout timeout)
        {
            //Build request
            var req = CreateRequest("CheckTemporaryDirectory", path);

            //Send request and wait for response
            var resp = TrySend(req, timeout: timeout);

            var res = new MethodResult<long>(resp.Result);
            if (res.Result == Error.OK)
            {
                var object_info = resp.ReturnValue;
                if (object_info.Type != GObject.TYPE.ARR) { return new MethodResult<long>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                if (object_info.ChildCount < 1) { return new MethodResult<long>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }

                // The status must be an INT4 and, when OK, the free space an INT8; any other type
                // gives UNKNOWNRESPONSEFORMAT.
                if (object_info.GetChildAt(0).Type != GObject.TYPE.INT4) { return new MethodResult<long>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                var error = new Error(object_info.GetChildAt(0).AsInt4);

                long freeSpace = 0;
                if (error == Error.OK)
                {
                    if (object_info.GetChildAt(1).Type != GObject.TYPE.INT8) { return new MethodResult<long>(new Error(ErrorCode.UNKNOWNRESPONSEFORMAT)); }
                    freeSpace = object_info.GetChildAt(1).AsInt8;
                }

                // A non-OK directory status is returned as the method's error with free space 0.
                return new MethodResult<long>(error, freeSpace);
            }

            return res;
        }
    }
}
