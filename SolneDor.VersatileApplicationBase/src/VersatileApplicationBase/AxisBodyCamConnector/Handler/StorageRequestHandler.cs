/*
 * Stores video uploads from the body cam in a per-user folder beneath the entity's path. Only PUT
 * or POST on storage URLs whose first segment starts with a GUID are accepted, and the user id is
 * the text before the first underscore of that segment. A one-segment PUT caches the request
 * headers for that user and creates the user folder. A two-segment PUT streams the body into a
 * start-time subfolder, then writes Metadata.json and an empty marker file. Permission and space
 * errors are rethrown as AxisHttpException subtypes.
 */
using System;
using System.IO.Abstractions;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Metadata;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

/// <summary>
/// This Request Handler handles all requests about storing and creating Containers and Video files.
/// </summary>
public class StorageRequestHandler : IRequestHandler
{
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(StorageRequestHandler));
    internal const string START_TIME_TAG = "X-Object-Meta-Starttimeiso";
    internal const string TRIGGER_ON_TYPE_TAG = "X-Container-Meta-Triggeron";
    internal const string TRIGGER_ON_TIME_TAG = "X-Container-Meta-Triggerontimeiso";
    internal const string TRIGGER_ON_LOCATION_TAG = "X-Container-Meta-Triggeronlocatioion";
    internal const string TRIGGER_OFF_TIME_TAG = "X-Container-Meta-Triggerofftimeiso";
    internal const string TRIGGER_OFF_LOCATION_TAG = "X-Container-Meta-Triggerofflocatioion";
    internal const string COMPLETE_FILENAME = "complete";
    internal const string METADATA_FILENAME = "Metadata.json";
    internal const string RECORDING_FOLDER_PATTERN = "yyyyMMdd_HHmmss";
    private readonly RuntimeAxisBodyCamConnector _entity;
    private readonly IFileSystem _fileSystem;
    private readonly NameProvider _nameProvider;
    /// <summary>
    /// Holds container headers between the one-segment PUT that adds them and the file upload that
    /// removes them, keyed by user id.
    /// </summary>
    private readonly VideoFileMetadataCache _metadataCache = new VideoFileMetadataCache();

    public StorageRequestHandler(RuntimeAxisBodyCamConnector entity, IFileSystem fileSystem)
    {
        _entity = entity;
        _fileSystem = fileSystem;
        _nameProvider = new NameProvider(_entity);
    }

    public bool ValidateRequestToken => true;

    public AxisHttpStatusCode HandleRequest(IHttpRequest request, IHttpResponse response)
    {
        // Strips "/v1.0/storage/" and splits the rest: "/v1.0/storage/{id}_{suffix}/{file}" gives
        // two parts, and "/v1.0/storage/{id}_{suffix}" gives one. A trailing slash adds an empty
        // last part.
        var pathParts = request.RawUrl.Substring("/v1.0/storage".Length + 1).Split('/');
        var uniqueId = GetUniqueUserId(pathParts[0]);
        // Rejects any id that would not be a single folder name directly under the entity path.
        if (!IsDirectChild(_entity.Path, uniqueId))
        {
            return AxisHttpStatusCode.BAD_REQUEST;
        }

        var userDirectory = _fileSystem.Path.Combine(_entity.Path, uniqueId);

        // More than two segments is rejected here. A two-segment URL with an empty file name is
        // rejected later by IsDirectChild.
        return pathParts.Length switch
        {
            1 => HandleCreateContainerRequest(request, userDirectory, uniqueId),
            2 => HandleStoreContainerRequest(request, userDirectory, uniqueId, pathParts[1]),
            _ => AxisHttpStatusCode.BAD_REQUEST
        };
    }

    private AxisHttpStatusCode HandleCreateContainerRequest(IHttpRequest request, string userDirectory, string uniqueId)
    {
        if (request.HttpMethod == HttpMethod.Put.Method)
        {
            _metadataCache.CreateAndAdd(uniqueId, request.Headers);
            // CreateDirectory returns early when the folder exists, so repeating this PUT still
            // answers CREATED.
            CreateDirectory(userDirectory);
            
            Log.Info(nameof(CreateDirectory), $"Directory {userDirectory} created.");
            return AxisHttpStatusCode.CREATED;
        }

        // Undocumented Workaround: Body cam puts everything in one file without first creating a container
        return request.HttpMethod == HttpMethod.Post.Method ? AxisHttpStatusCode.NO_CONTENT : AxisHttpStatusCode.BAD_REQUEST;
    }

    private AxisHttpStatusCode HandleStoreContainerRequest(IHttpRequest request, string userDirectory, string uniqueId, string fileName)
    {
        if (request.HttpMethod != HttpMethod.Put.Method)
        {
            return AxisHttpStatusCode.BAD_REQUEST;
        }

        // The start-time header names the subfolder and is also stored as StartTime.
        // DateTime.Parse uses the current culture, and a missing or unparsable header throws,
        // which Handle's general catch turns into INTERNAL_SERVER_ERROR.
        var recordingIdentifier = request.Headers[START_TIME_TAG];
        var dateTime = DateTime.Parse(recordingIdentifier);
        // The folder name is the four-digit year, month and day, an underscore, then the 24-hour
        // hour, minutes and seconds, so uploads with the same start time to the second share one
        // folder.
        var subfolder = dateTime.ToString(RECORDING_FOLDER_PATTERN);

        var subfolderPath = _fileSystem.Path.Combine(userDirectory, subfolder);
        // The file name must stay a plain name inside the subfolder. For example, ".." resolves
        // above it and is rejected.
        if (!IsDirectChild(subfolderPath, fileName))
        {
            return AxisHttpStatusCode.BAD_REQUEST;
        }

        CreateDirectory(subfolderPath);
        
        var videoFilePath = _fileSystem.Path.Combine(subfolderPath, fileName);
        // Write order is video, then metadata, then the empty complete marker, so the marker is
        // created only after both earlier writes succeeded.
        StoreVideo(request, videoFilePath);

        // Takes the metadata cached by the container PUT and removes it, so each cached entry
        // serves a single upload.
        var videoFileMetadata = _metadataCache.GetValueOrDefaultAndRemove(uniqueId);
        videoFileMetadata.VideoFile = fileName;
        videoFileMetadata.StartTime = recordingIdentifier;
        videoFileMetadata.UniqueThirdPartyId = uniqueId;
        videoFileMetadata.UserName = _nameProvider.GetUserName(uniqueId);
        videoFileMetadata.DisplayName = _nameProvider.GetDisplayName(uniqueId);
        StoreMetadata(subfolderPath, videoFileMetadata);
        WriteCompleteFile(subfolderPath);
        
        // The size is read back from disk after all writes and is used only for the log line.
        var videoFileSizeInBytes = _fileSystem.FileInfo.New(videoFilePath).Length;

        Log.Info(nameof(HandleRequest), $"Video file ({videoFileSizeInBytes} bytes) successful uploaded to {subfolderPath}");

        return AxisHttpStatusCode.CREATED;
    }
    
    private void CreateDirectory(string directoryName)
    {
        if (_fileSystem.Directory.Exists(directoryName))
        {
            return;
        }

        try
        {
            _fileSystem.Directory.CreateDirectory(directoryName);
        }
        catch (UnauthorizedAccessException)
        {
            // Only UnauthorizedAccessException is mapped here. Other IO errors reach Handle's
            // general catch.
            throw new AxisHttpForbiddenException("Not enough rights to create directory on " + _entity.Path);
        }
    }
    
    /// <summary>
    /// Returns true only when name is one non-empty segment whose combined full path has directory
    /// as its parent. Names containing separators fail the first test, because GetFileName drops
    /// everything up to the last separator. Example: ".." passes that test, but directory/..
    /// resolves to the parent of directory, whose own parent is not directory, so the result is
    /// false. The comparison ignores case and trailing separators, and a null or empty directory
    /// counts as the current directory.
    /// </summary>
    private bool IsDirectChild(string directory, string name)
    {
        if (string.IsNullOrEmpty(name) || name != _fileSystem.Path.GetFileName(name))
        {
            return false;
        }

        var separators = new[] { _fileSystem.Path.DirectorySeparatorChar, _fileSystem.Path.AltDirectorySeparatorChar };
        var baseFullPath = _fileSystem.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory).TrimEnd(separators);
        var fullPath = _fileSystem.Path.GetFullPath(_fileSystem.Path.Combine(directory ?? string.Empty, name));
        var parent = _fileSystem.Path.GetDirectoryName(fullPath);

        return parent != null && string.Equals(parent.TrimEnd(separators), baseFullPath, StringComparison.OrdinalIgnoreCase);
    }

    private string GetUniqueUserId(string recordingIdentifier)
    {
        var recordingIdentifierSplittedByUnderline =
            recordingIdentifier.Split('_');

        // Returns everything before the first underscore: "{id}_{suffix}" gives "{id}", and a
        // segment with no underscore is returned whole.
        return recordingIdentifierSplittedByUnderline[0];
    }
    
    private void StoreVideo(IHttpRequest request, string videoFile)
    {
        // FileMode.Create truncates an existing file of the same name, so uploading the same file
        // name again replaces it.
        using var inputFileStream = _fileSystem.FileStream.New(videoFile, System.IO.FileMode.Create);

        try
        {
            request.InputStream.CopyTo(inputFileStream);
        }
        catch (UnauthorizedAccessException)
        {
            throw new AxisHttpForbiddenException("Not enough rights to create file on " + _entity.Path);
        }
        catch (InsufficientMemoryException)
        {
            // A memory shortage is mapped to the insufficient-storage status, and StoreMetadata
            // uses the same mapping.
            throw new AxisHttpInsufficientStorageException("Not enough space on " + _entity.Path + " to store the video");
        }
    }

    private void StoreMetadata(string folderName, VideoFileMetadata metadata)
    {
        var outputFileName = _fileSystem.Path.Combine(folderName, METADATA_FILENAME);

        try
        {
            var json = JsonConvert.SerializeObject(metadata);
            _fileSystem.File.WriteAllText(outputFileName, json);
        }
        catch (UnauthorizedAccessException)
        {
            throw new AxisHttpForbiddenException("Not enough rights to create file on " + _entity.Path);
        }
        catch (InsufficientMemoryException)
        {
            throw new AxisHttpInsufficientStorageException("Not enough space on " + _entity.Path + " to store the video");
        }
    }
    
    /// <summary>
    /// Only permission errors are mapped here. Any other failure reaches Handle's general catch
    /// after the video and metadata are already on disk.
    /// </summary>
    private void WriteCompleteFile(string folderName)
    {
        var completeFile = _fileSystem.Path.Combine(folderName, COMPLETE_FILENAME);
        
        try
        {
            _fileSystem.File.WriteAllText(completeFile, string.Empty);
        }
        catch (UnauthorizedAccessException)
        {
            throw new AxisHttpForbiddenException("Not enough rights to create file on " + _entity.Path);
        }
    }

    public bool CanHandleRequest(IHttpRequest request)
    {
        // Only PUT and POST are accepted. The prefix check is ordinal, so the case must match
        // exactly.
        if ((request.HttpMethod != HttpMethod.Put.Method && request.HttpMethod != HttpMethod.Post.Method) || !request.RawUrl.StartsWith("/v1.0/storage", StringComparison.Ordinal))
        {
            return false;
        }

        // A GUID in 8-4-4-4-12 hex groups. The regex is anchored only at the start, so
        // "/{guid}_x/file" matches and "/Users" does not, which leaves user URLs to
        // UserRequestHandler.
        const string uniqueIdRegexPattern = "([0-9A-Fa-f]{8}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{12})";
        var urlPath = request.RawUrl.Substring("/v1.0/storage".Length);
        var regex = new Regex("^/" + uniqueIdRegexPattern + ".*");
        return regex.IsMatch(urlPath);
    }
}
