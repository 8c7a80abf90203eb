/*
 * Talks to a server through request objects to list, retry and discard failed automatic exports,
 * to start, poll and cancel manual exports, to query import information and to check a temporary
 * directory. Downloading a manual export keeps state in instance fields. ManualExportDownload
 * sends a start request, records the announced files and their total size, opens a separate TCP
 * data connection and begins reading asynchronously. Each received header names a file whose body
 * DownloadFile copies to disk, and the read is queued again until every file is processed.
 * Failures land in _manualExportDownloadError, which ManualExportDownloadStatus reports with the
 * byte count, and CleanUp deletes what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SolneDor.Base;

namespace SolneDor.DataAccess;

public class ImportExportProxyImpl : Proxy, IImportExportProxy
{
	private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ImportExportProxyImpl));

	/// <summary>
	/// Timeout passed to the last ManualExportDownload call, reused by the asynchronous reader when
	/// it sends the closing cancel request.
	/// </summary>
	private VmsTimeout _manualExportDownloadVmsTimeout;

	/// <summary>
	/// Outcome of the current download: set to OK when a download starts, set to an error by the
	/// reader or the file copy, and returned by ManualExportDownloadStatus.
	/// </summary>
	private Error _manualExportDownloadError;

	/// <summary>
	/// Sum of the lengths of all files announced by the server for the current download.
	/// </summary>
	private long _manualExportDownloadTotalBytes;

	/// <summary>
	/// Running count of body bytes written across all files of the current download, reported as
	/// progress.
	/// </summary>
	private long _manualExportDownloadBytesRead;

	/// <summary>
	/// Read-only stream over the data socket; because it is created with ownsSocket false, closing
	/// it does not close the socket.
	/// </summary>
	private NetworkStream _manualExportDownloadNetworkStream;

	/// <summary>
	/// Files and local paths of the current download; the Processed flags of its entries decide
	/// when reading stops.
	/// </summary>
	private ExportInfo _manualExportDownloadExportInfo;

	public string Host { get; }

	public int Port { get; }

	/// <summary>
	/// Host and Port start with the given values and are then replaced by the address
	/// NatMapping.Map returns for this installation.
	/// </summary>
	public ImportExportProxyImpl(Guid installationID, string host, int port)
	{
		Host = host;
		Port = port;
		ServerAddress serverAddress = NatMapping.Map(installationID, host, port);
		Host = serverAddress.Host;
		Port = serverAddress.Port;
	}

	/// <summary>
	/// Argument order becomes the request's order, so the overloads below must keep their arguments
	/// in the order the server expects.
	/// </summary>
	private static GObject CreateRequest(string name, params object[] param)
	{
		return GObject.Object2GObject(name, param);
	}

	/// <summary>
	/// Expects a struct whose child 0 is a status (non-zero is returned as the error) and whose
	/// child 1 lists entries; in each entry positions 0 to 5 hold source id, name, start time,
	/// export day, path and error code.
	/// </summary>
	public MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout)
	{
		GObject request = CreateRequest("GetFailedBackups");
		MethodResult<GObject> methodResult = TrySend(request, realmFriendly: false, timeout);
		MethodResult<List<AutomaticExportError>> result = new MethodResult<List<AutomaticExportError>>(methodResult.Result);
		if (result.Result != Error.OK)
		{
			return result;
		}
		GObject returnValue = methodResult.ReturnValue;
		if (returnValue.Type != GObject.TYPE.GP_STRUCT)
		{
			return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.ChildCount < 2)
		{
			return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.GetChildAt(0).AsInt4 != 0)
		{
			return new MethodResult<List<AutomaticExportError>>(new Error(returnValue.GetChildAt(0).AsInt4));
		}
		result.ReturnValue = new List<AutomaticExportError>();
		foreach (GObject child in returnValue.GetChildAt(1).GetChildren())
		{
			// Installation and device manager ids are not in the reply, so they get Guid.Empty and
			// -1.
			AutomaticExportError automaticExportError = new AutomaticExportError
			{
				InstallationID = Guid.Empty,
				DeviceManagerID = -1L,
				MediaSourceID = child.GetChildAt(0).AsInt8,
				Name = child.GetChildAt(1).AsString,
				ExportStartDateTime = TimeConversion.LongToDateTime(child.GetChildAt(2).AsInt8),
				ExportPath = child.GetChildAt(4).AsString
			};
			// A path with two backslashes between segments comes out with one.
			automaticExportError.ExportPath = automaticExportError.ExportPath.Replace("\\\\", "\\");
			automaticExportError.ExportDayDateTime = TimeConversion.LongToDateTime(child.GetChildAt(3).AsInt8);
			Error error = new Error(child.GetChildAt(5).AsInt4);
			automaticExportError.Details = error.ToString();
			result.ReturnValue.Add(automaticExportError);
		}
		return result;
	}

	public Error RetryAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout)
	{
		// Retry and discard identify the failed export by media source id plus the export day
		// converted with DateTimeToLong, the same pair the list reply supplied.
		GObject request = CreateRequest("RetryBackup", automaticExportError.MediaSourceID, TimeConversion.DateTimeToLong(automaticExportError.ExportDayDateTime));
		return TrySend(request, realmFriendly: false, timeout).Result;
	}

	public Error DiscardAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout)
	{
		GObject request = CreateRequest("DiscardFailedBackup", automaticExportError.MediaSourceID, TimeConversion.DateTimeToLong(automaticExportError.ExportDayDateTime));
		return TrySend(request, realmFriendly: false, timeout).Result;
	}

	/// <summary>
	/// additionalData is appended as a final argument only when it is not null. The reply's status
	/// in child 0 must pass ValidateMethodResultNominal, otherwise it is returned as the error.
	/// </summary>
	public MethodResult<Tuple<long, string>> ManualExportStart(long id, bool standard, bool alarm, long start, long end, string password, string basePath, string subPath, long serverSideExportTimestamp, long maximumSize, byte[] additionalData, VmsTimeout timeout)
	{
		MethodResult<GObject> methodResult;
		if (additionalData == null)
		{
			GObject request = CreateRequest("StartExport", id, standard, alarm, password, start, end, maximumSize, basePath, subPath, serverSideExportTimestamp);
			methodResult = TrySend(request, realmFriendly: false, timeout);
		}
		else
		{
			GObject request = CreateRequest("StartExport", id, standard, alarm, password, start, end, maximumSize, basePath, subPath, serverSideExportTimestamp, additionalData);
			methodResult = TrySend(request, realmFriendly: false, timeout);
		}
		MethodResult<Tuple<long, string>> result = new MethodResult<Tuple<long, string>>(methodResult.Result);
		if (result.Result != Error.OK)
		{
			return result;
		}
		GObject returnValue = methodResult.ReturnValue;
		if (returnValue.Type != GObject.TYPE.GP_STRUCT)
		{
			return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.ChildCount < 1)
		{
			return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		int status = returnValue.GetChildAt(0).AsInt4;
		if (!ValidateMethodResultNominal(status))
		{
			return new MethodResult<Tuple<long, string>>(new Error(status));
		}
		// The id in child 1 is used only when at least three children exist and it is not null;
		// the string is always the last child. With [0, 42, "p"] the result is (42, "p"); with [0,
		// "p"] it is (-1, "p").
		long item = ((returnValue.ChildCount > 2 && !returnValue.GetChildAt(1).IsNull) ? returnValue.GetChildAt(1).AsInt8 : (-1));
		string item2 = ((returnValue.ChildCount > 1) ? returnValue.GetChildAt(returnValue.ChildCount - 1).AsString : string.Empty);
		// The status itself, not OK, is passed back, so the caller can see which of the accepted
		// codes the server sent.
		return new MethodResult<Tuple<long, string>>(new Error(status), new Tuple<long, string>(item, item2));
	}

	/// <summary>
	/// Takes the export settings from manualExportInfo and adds IncludePrivacyMasks between
	/// basePath and subPath; the reply is parsed exactly like the other overload.
	/// </summary>
	public MethodResult<Tuple<long, string>> ManualExportStart(long id, string basePath, string subPath, byte[] additionalData, ManualExportInfo manualExportInfo, VmsTimeout timeout)
	{
		MethodResult<GObject> methodResult;
		if (additionalData == null)
		{
			GObject request = CreateRequest("StartExport", id, manualExportInfo.StandardRecording, manualExportInfo.AlarmRecording, manualExportInfo.Password, manualExportInfo.Start, manualExportInfo.End, manualExportInfo.MaximumSize, basePath, manualExportInfo.IncludePrivacyMasks, subPath, manualExportInfo.ServerSideExportTimestamp);
			methodResult = TrySend(request, false, timeout, true);
		}
		else
		{
			GObject request = CreateRequest("StartExport", id, manualExportInfo.StandardRecording, manualExportInfo.AlarmRecording, manualExportInfo.Password, manualExportInfo.Start, manualExportInfo.End, manualExportInfo.MaximumSize, basePath, manualExportInfo.IncludePrivacyMasks, subPath, manualExportInfo.ServerSideExportTimestamp, additionalData);
			methodResult = TrySend(request, false, timeout, true);
		}
		MethodResult<Tuple<long, string>> result = new MethodResult<Tuple<long, string>>(methodResult.Result);
		if (result.Result != Error.OK)
		{
			return result;
		}
		GObject returnValue = methodResult.ReturnValue;
		if (returnValue.Type != GObject.TYPE.GP_STRUCT)
		{
			return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.ChildCount < 1)
		{
			return new MethodResult<Tuple<long, string>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		int status = returnValue.GetChildAt(0).AsInt4;
		if (!ValidateMethodResultNominal(status))
		{
			return new MethodResult<Tuple<long, string>>(new Error(status));
		}
		long item = ((returnValue.ChildCount > 2 && !returnValue.GetChildAt(1).IsNull) ? returnValue.GetChildAt(1).AsInt8 : (-1));
		string item2 = ((returnValue.ChildCount > 1) ? returnValue.GetChildAt(returnValue.ChildCount - 1).AsString : string.Empty);
		return new MethodResult<Tuple<long, string>>(new Error(status), new Tuple<long, string>(item, item2));
	}

	/// <summary>
	/// The reply must have four children: status, in-progress flag, processed timestamp and bytes
	/// processed. Unlike ManualExportStart, an accepted status is reported as Error.OK.
	/// </summary>
	public MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout)
	{
		GObject request = CreateRequest("GetStatusExport");
		MethodResult<GObject> methodResult = TrySend(request, realmFriendly: false, timeout);
		MethodResult<Tuple<bool, long, long>> result = new MethodResult<Tuple<bool, long, long>>(methodResult.Result);
		if (result.Result != Error.OK)
		{
			return result;
		}
		GObject returnValue = methodResult.ReturnValue;
		if (returnValue.Type != GObject.TYPE.GP_STRUCT)
		{
			return new MethodResult<Tuple<bool, long, long>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.ChildCount < 4)
		{
			return new MethodResult<Tuple<bool, long, long>>(new Error(ErrorCode.INVALID_ANSWER));
		}
		int status = returnValue.GetChildAt(0).AsInt4;
		if (!ValidateMethodResultNominal(status))
		{
			return new MethodResult<Tuple<bool, long, long>>(new Error(status));
		}
		bool inProgress = returnValue.GetChildAt(1).AsBoolean;
		long processedTimeStamp = returnValue.GetChildAt(2).AsInt8;
		long bytesProcessed = returnValue.GetChildAt(3).AsInt8;
		return new MethodResult<Tuple<bool, long, long>>(Error.OK, new Tuple<bool, long, long>(inProgress, processedTimeStamp, bytesProcessed));
	}

	/// <summary>
	/// Zero and the two listed negative codes count as non-failure; any other code makes the
	/// callers stop parsing and return it.
	/// </summary>
	private static bool ValidateMethodResultNominal(int errorCode)
	{
		return new int[3] { 0, -21800, -21801 }.Contains(errorCode);
	}

	/// <summary>
	/// Any bandwidthLimit of zero or less is sent as -1. The download state is reset only after the
	/// server accepts the request. The method returns once the data connection is open and the
	/// first read is queued, so success means the transfer has started, not finished.
	/// </summary>
	public MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID, int bandwidthLimit, VmsTimeout timeout)
	{
		_manualExportDownloadVmsTimeout = timeout;
		GObject gObject;
		MethodResult<GObject> methodResult;
		if (bandwidthLimit <= 0)
		{
			gObject = CreateRequest("StartExportDownload", sequenceID, -1);
			methodResult = TrySend(gObject, realmFriendly: false, timeout);
		}
		else
		{
			gObject = CreateRequest("StartExportDownload", sequenceID, bandwidthLimit);
			methodResult = TrySend(gObject, realmFriendly: false, timeout);
		}
		MethodResult<ExportInfo> result = new MethodResult<ExportInfo>(methodResult.Result);
		if (result.Result != Error.OK)
		{
			return result;
		}
		gObject = methodResult.ReturnValue;
		if (gObject.Type != GObject.TYPE.GP_STRUCT)
		{
			return new MethodResult<ExportInfo>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (gObject.ChildCount < 2)
		{
			return new MethodResult<ExportInfo>(new Error(ErrorCode.INVALID_ANSWER));
		}
		int status = gObject.GetChildAt(0).AsInt4;
		if (!ValidateMethodResultNominal(status))
		{
			return new MethodResult<ExportInfo>(new Error(status));
		}
		_manualExportDownloadError = Error.OK;
		_manualExportDownloadTotalBytes = 0L;
		_manualExportDownloadBytesRead = 0L;
		_manualExportDownloadExportInfo = new ExportInfo(sequenceID)
		{
			LocalBasePath = localBasePath,
			LocalFullPath = localFullPath
		};
		// Each child of child 1 gives a file's name, hash and length at positions 0 to 2.
		foreach (GObject child in gObject.GetChildAt(1).GetChildren())
		{
			ExportFileInfo exportFileInfo = new ExportFileInfo
			{
				FullName = child.GetChildAt(0).AsString,
				Hash = child.GetChildAt(1).AsString,
				Length = child.GetChildAt(2).AsInt8
			};
			_manualExportDownloadExportInfo.ExportFileInfos.Add(exportFileInfo);
			// Files of 100 and 250 bytes give a total of 350.
			_manualExportDownloadTotalBytes += exportFileInfo.Length;
		}
		_manualExportDownloadExportInfo.DownloadTotalBytes = _manualExportDownloadTotalBytes;
		result.ReturnValue = _manualExportDownloadExportInfo;
		// IPv4 is tried first; IPv6 is tried only when the IPv4 attempt threw.
		bool connected = TryOpenConnection(sequenceID, ipv6: false);
		if (!connected)
		{
			connected = TryOpenConnection(sequenceID, ipv6: true);
		}
		if (connected)
		{
			result.Result = new Error(status);
			return result;
		}
		// When neither connection opens, the stored status and the returned error differ:
		// FILE_COULD_NOT_BE_CREATED versus EXPORT_DOWNLOADING_ERROR.
		_manualExportDownloadError = new Error(ErrorCode.FILE_COULD_NOT_BE_CREATED);
		return new MethodResult<ExportInfo>(new Error(ErrorCode.EXPORT_DOWNLOADING_ERROR));
	}

	/// <summary>
	/// Any exception from connecting is logged and turned into false.
	/// </summary>
	private bool TryOpenConnection(long sequenceID, bool ipv6)
	{
		try
		{
			OpenDataConnection(ipv6, sequenceID);
			return true;
		}
		catch (Exception ex)
		{
			Log.Warn(nameof(ManualExportDownload), Host, $"{ex.GetType().Name} in OpenDataConnection: {ex.Message}");
		}
		return false;
	}

	/// <summary>
	/// The 64-byte handshake holds four fixed bytes, the sequence id as 8 bytes, the byte 2 and the
	/// sequence id again (offsets 0-3, 4-11, 12, 13-20); the rest stays zero. A literal IP in Host
	/// is used directly, otherwise DNS supplies an address of the requested family.
	/// </summary>
	private void OpenDataConnection(bool ipv6, long sequenceID)
	{
		AddressFamily addressFamily = ((!ipv6) ? AddressFamily.InterNetwork : AddressFamily.InterNetworkV6);
		int offset = 0;
		byte[] handshake = new byte[64];
		handshake.Initialize();
		handshake[offset++] = 218;
		handshake[offset++] = 218;
		handshake[offset++] = 186;
		handshake[offset++] = 186;
		ByteArraySerializer.PutIntX(sequenceID, handshake, 8, ref offset);
		handshake[offset++] = 2;
		ByteArraySerializer.PutIntX(sequenceID, handshake, 8, ref offset);
		if (!IPAddress.TryParse(Host, out var address))
		{
			address = GetAddress(addressFamily);
		}
		// If no address of that family resolves, this throws, so the caller counts the attempt as
		// failed.
		if (address == null)
		{
			throw new SocketException((int)SocketError.HostNotFound);
		}
		EndPoint remoteEndPoint = new IPEndPoint(address, Port);
		Socket socket = new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
		// The 15-second receive timeout governs the blocking reads of file bodies in DownloadFile.
		socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(enable: false, 0));
		socket.ReceiveTimeout = 15000;
		socket.Connect(remoteEndPoint);
		socket.Send(handshake);
		// StartReading returns once the first asynchronous read is queued, so this method does not
		// wait for data.
		StartReading(socket);
	}

	/// <summary>
	/// Returns null when DNS has no address of that family; a lookup failure throws and
	/// TryOpenConnection catches it.
	/// </summary>
	private IPAddress GetAddress(AddressFamily family)
	{
		return Dns.GetHostEntry(Host).AddressList.FirstOrDefault((IPAddress hostAddress) => hostAddress.AddressFamily == family);
	}

	private void StartReading(Socket socket)
	{
		_manualExportDownloadNetworkStream = new NetworkStream(socket, FileAccess.Read, ownsSocket: false);
		HeaderState state = new HeaderState();
		BeginReceiveHeader(state);
	}

	/// <summary>
	/// Reads only into the unfilled rest of the header buffer, so a header split over several reads
	/// is assembled before ReceivedHeader parses it.
	/// </summary>
	private void BeginReceiveHeader(HeaderState state)
	{
		int offset = state.BytesRead;
		int size = state.Data.Length - state.BytesRead;
		_manualExportDownloadNetworkStream.BeginRead(state.Data, offset, size, ReceivedHeader, state);
	}

	/// <summary>
	/// Zero bytes means the server closed the stream: with files still missing the download is
	/// deleted and marked failed, otherwise the session is ended with a cancel request.
	/// </summary>
	private void ReceivedHeader(IAsyncResult iar)
	{
		try
		{
			HeaderState headerState = (HeaderState)iar.AsyncState;
			int bytesRead = _manualExportDownloadNetworkStream.EndRead(iar);
			if (bytesRead == 0)
			{
				_manualExportDownloadNetworkStream.Close();
				if (!_manualExportDownloadExportInfo.AllFilesProcessed)
				{
					CleanUp();
					_manualExportDownloadError = Error.Unknown;
				}
				else
				{
					ManualExportDownloadCancel(_manualExportDownloadExportInfo.SequenceID, _manualExportDownloadVmsTimeout);
				}
				return;
			}
			headerState.BytesRead += bytesRead;
			if (headerState.BytesRead < headerState.Data.Length)
			{
				BeginReceiveHeader(headerState);
				return;
			}
			// The header carries the file name as 32 ASCII bytes at offset 4, then an 8-byte value
			// at offset 36 that is read and ignored.
			string fileName = Encoding.ASCII.GetString(headerState.Data, 4, 32);
			int pos = 36;
			ByteArraySerializer.ReadIntX(headerState.Data, 8, ref pos);
			ExportFileInfo exportFileInfo = _manualExportDownloadExportInfo.Get(fileName);
			// An unannounced name or one resolving outside LocalFullPath aborts the whole
			// download.
			if (exportFileInfo == null || GetLocalFilePath(_manualExportDownloadExportInfo.LocalFullPath, exportFileInfo.FullName) == null)
			{
				CleanUp();
				_manualExportDownloadError = Error.Unknown;
				return;
			}
			// The body is read synchronously from the same stream on this callback thread, so the
			// next header read starts right after the body's last byte.
			DownloadFile(exportFileInfo);
			// A body that failed or ended early aborts the whole download and deletes what was
			// written.
			if (_manualExportDownloadError != Error.OK)
			{
				CleanUp();
				return;
			}
			exportFileInfo.Processed = true;
			// Reuses the same header state for the next file; after the last file, the session is
			// ended and the stream closed.
			if (!_manualExportDownloadExportInfo.AllFilesProcessed)
			{
				headerState.BytesRead = 0;
				headerState.Init();
				BeginReceiveHeader(headerState);
			}
			else
			{
				ManualExportDownloadCancel(_manualExportDownloadExportInfo.SequenceID, _manualExportDownloadVmsTimeout);
				_manualExportDownloadNetworkStream.Close();
			}
		}
		catch (Exception)
		{
			_manualExportDownloadError = Error.Unknown;
		}
	}

	/// <summary>
	/// Replaces any existing local file. Reads at most 64 KiB per call and shrinks the read size
	/// near the end so it never consumes the next header. For a 100,000-byte file, 65,536 bytes
	/// come first, then count becomes 34,464, then 0 and the loop ends. A zero-length file reads
	/// nothing and stays empty.
	/// </summary>
	private void DownloadFile(ExportFileInfo exportFileInfo)
	{
		string localFilePath = GetLocalFilePath(_manualExportDownloadExportInfo.LocalFullPath, exportFileInfo.FullName);
		if (localFilePath == null)
		{
			Log.Warn("DownloadFile", Host, "File is outside of the download directory, skip file " + exportFileInfo.FullName);
			return;
		}
		FileInfo fileInfo = new FileInfo(localFilePath);
		if (fileInfo.Directory == null)
		{
			Log.Warn("DownloadFile", Host, "Directory of file is null, skip file " + fileInfo.FullName);
			return;
		}
		if (!fileInfo.Directory.Exists)
		{
			fileInfo.Directory.Create();
		}
		if (fileInfo.Exists)
		{
			fileInfo.Delete();
		}
		BufferedStream bufferedStream = new BufferedStream(fileInfo.Create());
		byte[] buffer = new byte[65536];
		long fileBytesRead = 0L;
		int count = (int)Math.Min(buffer.Length, exportFileInfo.Length);
		try
		{
			int bytesRead;
			while ((bytesRead = _manualExportDownloadNetworkStream.Read(buffer, 0, count)) > 0)
			{
				_manualExportDownloadBytesRead += bytesRead;
				bufferedStream.Write(buffer, 0, bytesRead);
				fileBytesRead += bytesRead;
				if (exportFileInfo.Length - fileBytesRead <= 65536)
				{
					count = (int)(exportFileInfo.Length - fileBytesRead);
				}
				if (count == 0)
				{
					break;
				}
			}
			// A stream that closes early ends the loop with too few bytes; the exception becomes
			// the stored error.
			if (fileBytesRead < exportFileInfo.Length)
			{
				throw new IOException("Stream ended before the whole file was received: " + fileInfo.FullName);
			}
		}
		catch (Exception)
		{
			_manualExportDownloadError = Error.Unknown;
		}
		finally
		{
			// The file is flushed and closed even after a failed read; errors here are only
			// logged.
			try
			{
				bufferedStream.Flush();
				bufferedStream.Close();
				bufferedStream.Dispose();
			}
			catch (Exception ex)
			{
				Log.Warn("DownloadFile", Host, $"{ex.GetType().Name} in out-stream cleanup: {ex.Message}");
			}
		}
	}

	/// <summary>
	/// Resolves fileName against localFullPath (the current directory when empty) and returns null
	/// for anything outside it. With base C:\exp, "a\b.mp4" gives C:\exp\a\b.mp4, while "..\x"
	/// gives C:\x and returns null. Appending the separator keeps C:\exp2 from matching base
	/// C:\exp; case is ignored.
	/// </summary>
	private static string GetLocalFilePath(string localFullPath, string fileName)
	{
		string basePath = Path.GetFullPath(string.IsNullOrEmpty(localFullPath) ? "." : localFullPath);
		string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
		string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
		if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
		{
			return null;
		}
		return fullPath;
	}

	/// <summary>
	/// Closes the data stream, then, if LocalBasePath exists, deletes each announced file whose
	/// path resolves under LocalFullPath and removes directories left empty, stopping at the base
	/// path.
	/// </summary>
	private void CleanUp()
	{
		ExportInfo info = _manualExportDownloadExportInfo;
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
				Log.Warn("CleanUp", Host, $"{ex.GetType().Name} in ManualExportDownloadNetworkStream cleanup: {ex.Message}");
			}
		}
		// Trailing backslashes are trimmed so the comparison in DeleteEmptyDirectories matches
		// directory names written without them.
		string baseDirPath = new DirectoryInfo(info.LocalBasePath).FullName.TrimEnd('\\');
		if (!Directory.Exists(baseDirPath))
		{
			return;
		}
		IEnumerable<FileInfo> files = from exportFileInfo in info.ExportFileInfos
			let localFilePath = GetLocalFilePath(info.LocalFullPath, exportFileInfo.FullName)
			where localFilePath != null
			select new FileInfo(localFilePath);
		foreach (FileInfo file in files)
		{
			if (file.Exists)
			{
				file.Delete();
			}
			if (file.Directory == null)
			{
				Log.Warn("CleanUp", Host, "Directory of file is null, continue. " + file.FullName);
			}
			else
			{
				DeleteEmptyDirectories(file.Directory, baseDirPath);
			}
		}
	}

	/// <summary>
	/// Walks up from a file's directory, deleting each empty one, and stops at the first non-empty
	/// directory or at baseDirPath, which is itself never deleted.
	/// </summary>
	private void DeleteEmptyDirectories(DirectoryInfo directoryInfo, string baseDirPath)
	{
		while (!string.Equals(directoryInfo.FullName.TrimEnd('\\'), baseDirPath, StringComparison.OrdinalIgnoreCase))
		{
			if (directoryInfo.Exists)
			{
				if (directoryInfo.GetFiles().Length + directoryInfo.GetDirectories().Length != 0)
				{
					break;
				}
				directoryInfo.Delete();
			}
			if (directoryInfo.Parent == null)
			{
				Log.Warn("DeleteEmptyDirectories", Host, "Parent of directory file is null, continue. " + directoryInfo.FullName);
			}
			else
			{
				directoryInfo = new DirectoryInfo(directoryInfo.Parent.FullName);
			}
		}
	}

	/// <summary>
	/// Sends a status request but ignores its reply; the result is the stored download error and
	/// the byte count written so far.
	/// </summary>
	public MethodResult<long> ManualExportDownloadStatus()
	{
		GObject request = CreateRequest("GetStatusExport");
		TrySend(request, realmFriendly: true, VmsTimeout.Default);
		return new MethodResult<long>(_manualExportDownloadError, _manualExportDownloadBytesRead);
	}

	/// <summary>
	/// A missing return value or a zero status counts as success; any other status is returned as
	/// the error.
	/// </summary>
	public Error ManualExportPreparationCancel(VmsTimeout timeout)
	{
		GObject request = CreateRequest("CancelExport");
		MethodResult<GObject> methodResult = TrySend(request, realmFriendly: false, timeout);
		Error result = methodResult.Result;
		if (result != Error.OK)
		{
			return result;
		}
		GObject returnValue = methodResult.ReturnValue;
		if (returnValue == null)
		{
			return result;
		}
		if (returnValue.Type != GObject.TYPE.GP_STRUCT)
		{
			return new Error(ErrorCode.INVALID_ANSWER);
		}
		if (returnValue.ChildCount < 1)
		{
			return new Error(ErrorCode.INVALID_ANSWER);
		}
		int status = returnValue.GetChildAt(0).AsInt4;
		if (status == 0)
		{
			return result;
		}
		return new Error(status);
	}

	/// <summary>
	/// The same request the reader sends after the last file or when the server closes the stream.
	/// </summary>
	public Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout)
	{
		GObject request = CreateRequest("CancelExportDownload", sequence);
		return TrySend(request, realmFriendly: false, timeout).Result;
	}

	public MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout)
	{
		// The timeout's duration is also sent to the server as a long; parsing the reply is left
		// to the helper.
		GObject request = CreateRequest("GetImportInfo", path, pass, (long)timeout.Duration);
		MethodResult<GObject> response = TrySend(request, realmFriendly: false, timeout);
		return new MultimediaDatabaseImportInfoResponseHelper().GetImportInfoResult(response);
	}

	public MethodResult<List<string>> GetImportPaths(string path, VmsTimeout timeout, Version serverVersion)
	{
		// Servers older than 7.4 get only the path; newer ones also get the timeout duration.
		GObject request = ((serverVersion < new Version(7, 4)) ? CreateRequest("GetImportPaths", path) : CreateRequest("GetImportPaths", path, (long)timeout.Duration));
		MethodResult<GObject> response = TrySend(request, realmFriendly: false, timeout);
		return new MultimediaDatabaseImportInfoResponseHelper().GetImportPathsResult(response);
	}

	/// <summary>
	/// Child 0 must be a GP_INT status; a non-zero status is returned with size 0, otherwise child
	/// 1 must be a GP_INT8 holding the free disk size.
	/// </summary>
	public MethodResult<long> CheckDirectory(string path, VmsTimeout timeout)
	{
		GObject request = CreateRequest("CheckTemporaryDirectory", path);
		MethodResult<GObject> methodResult = TrySend(request, realmFriendly: false, timeout);
		MethodResult<long> result = new MethodResult<long>(methodResult.Result);
		if (result.Result != Error.OK)
		{
			return result;
		}
		GObject returnValue = methodResult.ReturnValue;
		if (returnValue.Type != GObject.TYPE.GP_STRUCT)
		{
			return new MethodResult<long>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.ChildCount < 1)
		{
			return new MethodResult<long>(new Error(ErrorCode.INVALID_ANSWER));
		}
		if (returnValue.GetChildAt(0).Type != GObject.TYPE.GP_INT)
		{
			return new MethodResult<long>(new Error(ErrorCode.INVALID_ANSWER));
		}
		Error error = new Error(returnValue.GetChildAt(0).AsInt4);
		long freeDiskSize = 0L;
		if (error != Error.OK)
		{
			return new MethodResult<long>(error, freeDiskSize);
		}
		if (returnValue.GetChildAt(1).Type != GObject.TYPE.GP_INT8)
		{
			return new MethodResult<long>(new Error(ErrorCode.INVALID_ANSWER));
		}
		freeDiskSize = returnValue.GetChildAt(1).AsInt8;
		return new MethodResult<long>(error, freeDiskSize);
	}
}
