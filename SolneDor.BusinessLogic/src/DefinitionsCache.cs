/*
 * Keeps a definitions archive at one path on an injected file system. It can write new archive
 * bytes there, delete the archive, read a build date from its manifest, and deserialize its XML
 * entries into device and video camera definitions keyed by entity type. Reading goes through the
 * default archive extractor. Each entry that is not the manifest is offered to the device handler
 * first and then to the camera handler, and the handler whose serializer accepts the root element
 * stores it. A failure on one entry is logged and the loop moves on, so callers get every entry
 * that parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Abstractions;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
  public class DefinitionsCache
  {
    private const string MANIFEST_FILE_NAME = "META-INF/MANIFEST.MF";

    private readonly IFileSystem _fileSystem;
    private readonly string _fileName;

    public DefinitionsCache(IFileSystem fileSystem, string fileName)
    {
      _fileSystem = fileSystem;
      _fileName = fileName;
    }

    /// <summary>
    /// Returns an empty string when the archive file is absent or its manifest has no Built-Date
    /// line; otherwise it returns the trimmed manifest value.
    /// </summary>
    public string GetDate()
    {
      var date = String.Empty;
      if (_fileSystem.File.Exists(_fileName))
      {
        date = ReadManifestBuiltDate();
      }

      return date;
    }

    private string ReadManifestBuiltDate()
    {
      var builtDate = String.Empty;
      var extractor = ArchiveExtractorFactory.CreateDefaultExtractor(_fileSystem);
      var result = extractor.TryExtractFile(_fileName, MANIFEST_FILE_NAME, out var manifestContent);
      if (result && manifestContent != null)
      {
        using (var reader = new StreamReader(manifestContent))
        {
          var line = String.Empty;
          // Reads line by line until a Built-Date line is found or ReadLine returns null at the
          // end of the stream.
          while (line != null)
          {
            line = reader.ReadLine();
            if (line != null && line.StartsWith("Built-Date", StringComparison.Ordinal))
            {
              // Keeps the trimmed text after the first colon, so "Built-Date: X" gives "X".
              builtDate = line.Split(':')[1].Trim();
              break;
            }
          }
        }
      }

      return builtDate;
    }

    /// <summary>
    /// Creates the parent directory first because WriteAllBytes does not create missing
    /// directories; any existing archive is overwritten.
    /// </summary>
    public void Update(byte[] newData)
    {
      var fileInfoFactory = _fileSystem.FileInfo.New(_fileName);
      var directoryInfo = fileInfoFactory.Directory;
      if (!directoryInfo.Exists)
      {
        directoryInfo.Create();
      }
      _fileSystem.File.WriteAllBytes(_fileName, newData);
    }

    public void Delete()
    {
      if (_fileSystem.File.Exists(_fileName))
      {
        _fileSystem.File.Delete(_fileName);
      }
    }

    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DefinitionsCache));

    /// <summary>
    /// Filters out the manifest with an ordinal comparison so that only definition XML reaches the
    /// handlers.
    /// </summary>
    private static bool IsDefinitionEntry(KeyValuePair<string, MemoryStream> entry)
    {
      return !string.Equals(entry.Key, MANIFEST_FILE_NAME);
    }

    public void ReadDefinitions(out Dictionary<EntityType, DeviceDefinition> deviceDefinitions,
      out Dictionary<EntityType, VideoCameraDefinition> videoCameraDefinitions)
    {
      // The dictionaries are created before extraction, so callers get empty dictionaries, not
      // null ones, when the archive is missing or unreadable.
      deviceDefinitions = new Dictionary<EntityType, DeviceDefinition>();
      videoCameraDefinitions = new Dictionary<EntityType, VideoCameraDefinition>();
      
      var extractor = ArchiveExtractorFactory.CreateDefaultExtractor(_fileSystem);
      var result = extractor.TryExtractFilesWithNames(_fileName, out var entries);
      if (result && entries != null)
      {
        IDefinitionHandler deviceDefinitionHandler =
          new DeviceDefinitionHandler(deviceDefinitions);
        IDefinitionHandler videoCameraDefinitionHandler =
          new VideoCameraDefinitionHandler(videoCameraDefinitions);
        // The device handler is asked before the camera handler, so if both serializers accept a
        // root element, the entry becomes a device definition.
        foreach (var entry in entries.Where(IsDefinitionEntry))
        {
          try
          {
            // Setting XmlResolver to null stops the reader from resolving external resources. The
            // same reader is used for the CanHandle check and then for deserialization.
            var reader = new XmlTextReader(entry.Value) { XmlResolver = null };
            if (deviceDefinitionHandler.CanHandle(reader))
            {
              deviceDefinitionHandler.Handle(reader, entry.Key);
            }
            else if (videoCameraDefinitionHandler.CanHandle(reader))
            {
              videoCameraDefinitionHandler.Handle(reader, entry.Key);
            }
            else
            {
              Log.Error("ReadDefinitions", "Error Deserializing Definition, no one can handle xml for " + entry.Key);  
            }
          }
          catch (Exception ex)
          {
            // Logs a parse failure for this entry only; the remaining entries are still processed.
            Log.Error("ReadDefinitions", string.Format("Exception Deserializing Definition: {0}", ex));
          }
        }
      }
    }

    private class DeviceDefinitionHandler : IDefinitionHandler
    {
      private readonly Dictionary<EntityType, DeviceDefinition> _dictionary;
      private readonly XmlSerializer _serializer;

      internal DeviceDefinitionHandler(Dictionary<EntityType, DeviceDefinition> dictionary)
      {
        _dictionary = dictionary;
        _serializer = new XmlSerializer(typeof(DeviceDefinition));
      }

      public bool CanHandle(XmlReader reader)
      {
        return _serializer.CanDeserialize(reader);
      }

      /// <summary>
      /// An entry whose name contains "Debug" first removes any stored definition of its type; any
      /// other entry is added only if its type is still free. Example: A.xml and then ADebug.xml
      /// for one type leaves the debug one, and ADebug.xml then A.xml also leaves it.
      /// </summary>
      public void Handle(XmlReader reader, string definitionName)
      {
        var deviceDefinition = (DeviceDefinition)_serializer.Deserialize(reader);

        if (definitionName.Contains("Debug"))
        {
          _dictionary.Remove(deviceDefinition.Type);
        }

        if (!_dictionary.ContainsKey(deviceDefinition.Type))
        {
          _dictionary.Add(deviceDefinition.Type, deviceDefinition);
        }
      }
    }

    private class VideoCameraDefinitionHandler : IDefinitionHandler
    {
      private readonly Dictionary<EntityType, VideoCameraDefinition> _dictionary;
      private readonly XmlSerializer _serializer;

      internal VideoCameraDefinitionHandler(Dictionary<EntityType, VideoCameraDefinition> dictionary)
      {
        _dictionary = dictionary;
        _serializer = new XmlSerializer(typeof(VideoCameraDefinition));
      }

      public bool CanHandle(XmlReader reader)
      {
        return _serializer.CanDeserialize(reader);
      }

      /// <summary>
      /// Uses the same rule as the device handler: a "Debug" entry replaces an earlier definition
      /// of its type, and any other entry only fills a free type.
      /// </summary>
      public void Handle(XmlReader reader, string definitionName)
      {
        var videoCameraDefinition = (VideoCameraDefinition)_serializer.Deserialize(reader);

        if (definitionName.Contains("Debug"))
        {
          _dictionary.Remove(videoCameraDefinition.Type);
        }

        if (!_dictionary.ContainsKey(videoCameraDefinition.Type))
        {
          _dictionary.Add(videoCameraDefinition.Type, videoCameraDefinition);
        }
      }
    }

    /// <summary>
    /// CanHandle inspects the reader without storing anything; Handle deserializes and stores the
    /// definition, using the entry name to decide replacement.
    /// </summary>
    private interface IDefinitionHandler
    {
      bool CanHandle(XmlReader reader);
      void Handle(XmlReader reader, string definitionName);
    }
  }
}
