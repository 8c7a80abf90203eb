/*
 * Base for recorded sequences loaded from an export directory: it parses the info XML, turns the
 * secondary index into time-sorted tiles, reads entity files, and looks up frames by time.
 * Subclasses decide how files are read and decoded and supply the tile factory and the password
 * info, while the byte-array parsers here do the shared work. After the index is parsed, FirstTime
 * and LastTime bound all tiles, and GetRanges merges the tiles of each track into ranges. GetImage
 * keeps at most one tile open, guarded by a lock, and opens another only when the requested time
 * falls outside it. Write protection, alarm lookup and edge synchronization are not supported and
 * return fixed results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Xml;
using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public abstract class SolneDorSequence : ISolneDorSequence
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SolneDorSequence));

        protected const string INFO_FILE = "info.bin";
        protected const string SOURCE_ENTITY_FILE = "vsc.bin";
        protected const string SERVER_ENTITY_FILE = "vsrv.bin";
        protected const string SEC_INDEX_FILE = "si.idx";
        private const string XML_NAME_ATTR = "name";

        protected const string XML_SEQUENCE = "sequence";

        private const string XML_CONTENT = "content";
        private const string XML_ID = "id";
        private const string XML_ALIAS = "alias";
        private const string XML_VIDEO_SERVER_TYPE = "videoservertype";
        private const string XML_VIDEO_SOURCE_TYPE = "videosourcetype";

        /// <summary>
        /// Server type values from 200200 up to, but not including, 200300 map to the
        /// vendor-specific ImageType.
        /// </summary>
        private const long MOBOTIX_TYPE_START = 200200;
        private const long MOBOTIX_TYPE_END = 200300;
        /// <summary>
        /// Gap, in timestamp units, within which consecutive tiles of one track merge into a single
        /// range.
        /// </summary>
        private const long RANGE_TOLERANCE = 2000;
        private const ErrorCode NOT_SUPPORTED_CODE = ErrorCode.NotSupported;

        /// <summary>
        /// Holds the tiles sorted by Tile's own ordering once the index is parsed; empty before
        /// that.
        /// </summary>
        private Tile[] _tiles;
        private readonly object _openTileSync = new object();
        /// <summary>
        /// At most one tile is open at a time; GetImage and Delete change it only while holding
        /// _openTileSync.
        /// </summary>
        private Tile _openTile;

        public string Alias { get; set; }
        public long ID { get; set; }
        public Guid Guid { get; }
        public IFileSystem FileSystem { get; }
        public IDirectoryInfo DirInfo { get; protected set; }
        public string Path => DirInfo.FullName;
        public EntityType ServerType { get; private set; }
        public EntityType SourceType { get; private set; }
        public ISequenceType SequenceType { get; }

        /// <summary>
        /// A negative server type gives Unknown, and 200250 gives the vendor type. Any other value,
        /// including the default 0 when the info file had no server type node, gives the non-vendor
        /// type.
        /// </summary>
        public ImageType ImageType
        {
            get
            {
                if ((long)ServerType < 0)
                {
                    return ImageType.Unknown;
                }
                if ((long)ServerType >= MOBOTIX_TYPE_START && (long)ServerType < MOBOTIX_TYPE_END)
                {
                    return ImageType.Mobotix;
                }
                return ImageType.NonMobotix;
            }
        }

        public long RefTime { get; private set; }
        /// <summary>
        /// These start at the extremes so the first tile seen in ParseSecondaryIndexFile replaces
        /// both bounds.
        /// </summary>
        public long FirstTime { get; private set; } = long.MaxValue;
        public long LastTime { get; private set; } = long.MinValue;
        public long DisplayFirstTime => FirstTime;
        public long DisplayLastTime => LastTime;

        public VideoSourceEntity ExportedEntity { get; protected set; }

        public bool PassHashValid { get; protected set; }

        public IDataProvider DataProvider { get; }

        public string DeleteInfo => string.Format(Resource1.Viewer_DeleteContentMessage, Alias, DirInfo);

        protected SolneDorSequence(IFileSystem fileSystem)
        {
            FileSystem = fileSystem;
            Guid = Guid.NewGuid();
            Alias = "";
            ID = -1;
            _tiles = Array.Empty<Tile>();
            _openTile = null;
            DataProvider = null;
            Comments = new List<UserComment>();
        }

        public void Dispose()
        {
        }

        public abstract bool CheckPass(string pass);

        /// <summary>
        /// Only checks the password; subclasses override it to derive their key after this check
        /// passes.
        /// </summary>
        public virtual bool SetPass(string pass)
        {
            return CheckPass(pass);
        }

        protected abstract object GetPasswordInfo();

        /// <summary>
        /// Requires a valid password. It closes the open tile first so the directory can be
        /// removed, then deletes the directory recursively. Success is judged by refreshing DirInfo
        /// and confirming the directory no longer exists.
        /// </summary>
        public bool Delete()
        {
            if (!PassHashValid)
            {
                return false;
            }

            lock (_openTileSync)
            {
                _openTile?.Close();
                _openTile = null;
            }

            try
            {
                DirInfo.Delete(true);
            }
            catch (Exception)
            {
                return false;
            }

            DirInfo.Refresh();
            return !DirInfo.Exists;
        }

        /// <summary>
        /// Returns a list of ranges concerning an alarm containing the recordings in ascending order.
        /// </summary>
        /// <returns>List of Ranges</returns>
        public List<Range>  GetAlarmRanges()
        {
            return GetRanges(Track.Alarm);
        }

        /// <summary>
        /// Returns a list of ranges of normal recordings in ascending order.
        /// </summary>
        /// <returns>List of Ranges</returns>
        public List<Range> GetNormalRanges()
        {
            return GetRanges(Track.Normal);
        }

        /// <summary>
        /// Walks one track's tiles in array order and extends the current range while its stop plus
        /// 2000 exceeds the next tile's first timestamp. Tiles 0–1000 and 2500–4000 become one
        /// range 0–4000 that keeps the first tile's ID, since 3000 &gt; 2500. A following tile
        /// starting at 7000 closes it, since 6000 is not &gt; 7000, and starts a new range. An
        /// empty track gives an empty list.
        /// </summary>
        private List<Range> GetRanges(Track track)
        {
            var ranges = new List<Range>();
            Range currentTrack = null;
            foreach (var tile in _tiles.Where(t => t.Track == track))
            {
                if (currentTrack == null)
                {
                    currentTrack = new Range(tile.ID, tile.FirstTimeStamp, tile.LastTimeStamp);
                }
                // Append to current if tolerance is given
                if (currentTrack.Stop + RANGE_TOLERANCE > tile.FirstTimeStamp)
                {
                    currentTrack = new Range(currentTrack.ID, currentTrack.Start, tile.LastTimeStamp);
                }
                else
                {
                    ranges.Add(currentTrack);
                    currentTrack = new Range(tile.ID, tile.FirstTimeStamp, tile.LastTimeStamp);
                }
            }
            if (currentTrack != null)
            {
                ranges.Add(currentTrack);
            }

            return ranges;
        }

        /// <summary>
        /// Before FirstTime, BACKWARD returns null and any other mode returns the first tile; after
        /// LastTime, FORWARD returns null and any other mode returns the last tile. Inside the
        /// span, FindIndices supplies the tile starting at or before the time (i1) and the
        /// candidate after it (i2). BACKWARD mode, or the time lying inside one tile (i1 == i2),
        /// picks i1; otherwise i2 is chosen.
        /// </summary>
        private Tile GetTile(long time, GotoMode mode)
        {
            if (time < FirstTime)
            {
                if (mode == GotoMode.BACKWARD)
                {
                    return null;
                }
                return _tiles[0];
            }
            if (time > LastTime)
            {
                if (mode == GotoMode.FORWARD)
                {
                    return null;
                }
                return (_tiles[_tiles.Length - 1]);
            }
            FindIndices(time, out var i1, out var i2);
            if ((i1 == i2) || (mode == GotoMode.BACKWARD))
            {
                return _tiles[i1];
            }
            return _tiles[i2];
        }

        /// <summary>
        /// With tiles A 0–100, B 200–300 and C 400–500, time 250 gives i1 = i2 = 1, because it lies
        /// inside B. Time 350 gives i1 = 1 (B, the tile before the gap) and i2 = 2 (C, the tile
        /// after it). If no later tile starts at or after the time, i1 stays at the last index; if
        /// no earlier tile ends at or before it, i2 stays 0. A single tile gives 0 for both.
        /// </summary>
        private void FindIndices(long time, out int i1, out int i2)
        {
            i1 = 0;
            i2 = 0;
            if (_tiles.Length == 1)
            {
                return;
            }
            i1 = _tiles.Length - 1;
            for (int i = 1; i < _tiles.Length; i++)
            {
                if (_tiles[i].FirstTimeStamp < time)
                {
                    continue;
                }
                i1 = i - 1;
                break;
            }
            for (int j = _tiles.Length - 2; j > -1; j--)
            {
                if (_tiles[j].LastTimeStamp > time)
                {
                    continue;
                }
                i2 = j + 1;
                break;
            }
        }

        protected IFileInfo GetFileInfo(string fileName)
        {
            // Resolved against DirInfo, so DirInfo must already be set.
            return FileSystem.FileInfo.New(System.IO.Path.Combine(DirInfo.FullName, fileName));
        }

        protected bool ParseInfoFile()
        {
            return ParseInfoFile(GetFileInfo(INFO_FILE));
        }

        protected abstract bool ParseInfoFile(IFileInfo file);

        /// <summary>
        /// Expects a root node named "sequence" with a content child holding id and alias, plus a
        /// nested child named "sequence"; any missing node fails the parse. Nodes are found by
        /// their name attribute through GetChildByName. Any XML or number-format exception is
        /// logged and returns false.
        /// </summary>
        protected virtual bool ParseInfoFile(byte[] rawData)
        {
            var infoXml = new XmlDocument();
            try
            {
                using (TextReader rawReader =
                new StringReader(Encoding.UTF8.GetString(rawData)))
                {
                    infoXml.Load(rawReader);
                    XmlNode seqNode = GetChildByName(infoXml, XML_SEQUENCE);
                    if (seqNode == null)
                    {
                        return false;
                    }
                    XmlNode contentNode = GetChildByName(seqNode, XML_CONTENT);
                    if (contentNode == null)
                    {
                        return false;
                    }
                    XmlNode idNode = GetChildByName(contentNode, XML_ID);
                    if (idNode == null)
                    {
                        return false;
                    }
                    XmlNode aliasNode = GetChildByName(contentNode, XML_ALIAS);
                    if (aliasNode == null)
                    {
                        return false;
                    }

                    // This node must exist even though it is not read here; the DES subclass reads
                    // its cipher and hash from it.
                    XmlNode sequenceNode = GetChildByName(seqNode, XML_SEQUENCE);
                    if (sequenceNode == null)
                    {
                        return false;
                    }

                    ID = XmlConvert.ToInt64(idNode.InnerText);
                    // The alias is stored URL-encoded in the file.
                    Alias = System.Web.HttpUtility.UrlDecode(aliasNode.InnerText);

                    // Server and source types are optional; when a node is absent, the property
                    // keeps its previous value.
                    var videoServerType = GetChildByName(contentNode, XML_VIDEO_SERVER_TYPE);
                    if (videoServerType != null)
                    {
                        ServerType = (EntityType)XmlConvert.ToInt64(videoServerType.InnerText);
                    }
                    videoServerType = GetChildByName(contentNode, XML_VIDEO_SOURCE_TYPE);
                    if (videoServerType != null)
                    {
                        SourceType = (EntityType)XmlConvert.ToInt64(videoServerType.InnerText);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error("ParseInfoFile", "Exception: " + ex);
                return false;
            }

            return true;
        }

        protected bool ParseSecondaryIndexFile()
        {
            return ParseSecondaryIndexFile(GetFileInfo(SEC_INDEX_FILE));
        }

        protected abstract bool ParseSecondaryIndexFile(IFileInfo file);

        /// <summary>
        /// Reads the reference time from the raw index, builds tiles through the subclass factory,
        /// sorts them, and copies them into _tiles while widening FirstTime and LastTime to the
        /// earliest start and latest end. The bounds are not reset, so a repeated parse can only
        /// widen them. Returns false when the factory produced no tiles.
        /// </summary>
        protected bool ParseSecondaryIndexFile(byte[] rawData)
        {
            RefTime = Tile.GetReferenceTime(rawData);
            Log.Info("getChildByName", " Reference Time is " + TimeConversion.LongToDateTime(RefTime));

            TileFactory tileFactory = CreateTileFactory();
            var tileList = tileFactory.CreateTiles(this, rawData).ToList();
            tileList.Sort();
            _tiles = new Tile[tileList.Count];

            int i = 0;
            foreach (var tile in tileList)
            {
                if (tile.FirstTimeStamp < FirstTime)
                {
                    FirstTime = tile.FirstTimeStamp;
                }
                if (tile.LastTimeStamp > LastTime)
                {
                    LastTime = tile.LastTimeStamp;
                }
                _tiles[i++] = tile;
            }
            return _tiles.Length != 0;
        }

        protected bool ParseSourceEntityFile()
        {
            return ParseEntityFile<VideoSourceEntity>(GetFileInfo(SOURCE_ENTITY_FILE), o => ExportedEntity = o as VideoSourceEntity);
        }

        protected bool ParseServerEntityFile()
        {
            // ExportedEntity must already hold the source entity, because the server entity is
            // stored on its archive.
            return ParseEntityFile<VideoServerEntity>(GetFileInfo(SERVER_ENTITY_FILE), o => ExportedEntity.Archive.VideoServerEntity = o as VideoServerEntity);
        }

        protected abstract TileFactory CreateTileFactory();

        protected abstract bool ParseEntityFile<T>(IFileInfo file, Action<object> convertAction);

        protected bool ParseEntityFile<T>(byte[] rawData, Action<object> convertAction)
        {
            // Tries a memory-stream parse first and falls back to a stream-reader parse when that
            // yields null; the callback receives the entity only when one of them succeeds.
            var parsedEntity = new EntityFileParser<T>().GetParsedEntityWithMemoryStream(rawData) ?? new EntityFileParser<T>().GetParsedEntityWithStreamReader(rawData);

            if (parsedEntity == null)
            {
                return false;
            }

            if (convertAction != null)
            {
                convertAction(parsedEntity);
            }

            return true;
        }

        /// <summary>
        /// Parse Node by name
        /// </summary>
        /// <param name="node">XmlNode in which to look for named child</param>
        /// <param name="name">string of XmlNode name</param>
        /// <returns>specifically named child XmlNode</returns>
        protected XmlNode GetChildByName(XmlNode node, string name)
        {
            Log.Debug("getChildByName", node + " " + name);
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Attributes == null)
                {
                    Log.Debug("getChildByName", node.Name + " has no attributes");
                    continue;
                }

                if (!childNode.Attributes.Cast<XmlAttribute>()
                    .Any(attr => attr.Name.EndsWith(XML_NAME_ATTR, StringComparison.Ordinal) && attr.Value.Equals(name))) continue;

                Log.Debug("getChildByName", "Returning " + childNode);
                return childNode;
            }
            return null;
        }

        /// <summary>
        /// The whole lookup runs under the lock, so concurrent callers and Delete never see a
        /// half-switched tile. If the open tile does not contain the time, it is closed. A new tile
        /// is picked by GetTile and opened with GetPasswordInfo, but only when PassHashValid is
        /// set. If no tile ends up open, MediaFrame.Invalid is returned.
        /// </summary>
        public MediaFrame GetImage(long time, GotoMode mode, bool fullFramesOnly)
        {
            lock (_openTileSync)
            {
                if ((_openTile != null) && (!_openTile.Contains(time)))
                {
                    _openTile.Close();
                    _openTile = null;
                }
                MediaFrame info;
                if (_openTile == null)
                {
                    Tile tile = GetTile(time, mode);
                    if (tile == null)
                    {
                        Log.Warn("GetImage", "could not open Tile [null]");
                    }
                    else if (!PassHashValid)
                    {
                        Log.Warn("GetImage", $"could not open {tile} - pass hash not valid");
                    }
                    else if (!tile.Open(GetPasswordInfo()))
                    {
                        Log.Warn("GetImage", "could not open " + tile);
                    }
                    else
                    {
                        _openTile = tile;
                    }
                }
                if (_openTile == null)
                {
                    Log.Warn("GetImage", "No matching tile found");
                    return MediaFrame.Invalid;
                }
                info = _openTile.GetFrame(time, fullFramesOnly, mode);
                MediaFrameParser.ParseMediaFrameHeader(ref info, "");
                return info;
            }
        }

        /// <summary>
        /// These read ExportedEntity, so they depend on the source entity file having been parsed.
        /// </summary>
        public Guid InstallationID => ExportedEntity.InstallationID;
        public long EntityID => ExportedEntity.ID;
        public string EntityName => ExportedEntity.Name;
        public List<long> GetAvailableScenarios() { return new List<long>();}

        public List<Range> GetCumulatedRanges()
        {
            return Range.Cumulate(GetNormalRanges(), GetAlarmRanges(), 1000, null);
        }

        public List<UserComment> Comments { get; }
        public event Action<IArchiveMediaInfo> OnRangesUpdated;
        public event Action OnVisualRangesUpdated;

        public void BeginUpdateRanges()
        {
            UpdateRanges();
        }

        /// <summary>
        /// The visual range listeners are invoked before the range listeners, so the range
        /// listeners run after the visual ranges are refreshed; it always returns OK.
        /// </summary>
        public Error UpdateRanges()
        {
            // Update List with VisualRanges
            OnVisualRangesUpdated?.Invoke();

            // Then update GUI
            OnRangesUpdated?.Invoke(this);

            return Error.OK;
        }

        /// <summary>
        /// Always returns the no-recording range; alarm ranges built from tiles are available
        /// through GetAlarmRanges instead.
        /// </summary>
        public MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout)
        {
            Log.Info("GetAlarmRange", "Generic sequences don't have alarms.");
            return new MethodResult<Range>(Range.NoRecordingRange);
        }

        /// <summary>
        /// This method and the two other write-protection methods report NotSupported and change
        /// nothing.
        /// </summary>
        public MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            return new MethodResult<StartStopResult>(new Error(NOT_SUPPORTED_CODE));
        }

        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            return new Error(NOT_SUPPORTED_CODE);
        }

        public MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout)
        {
            return new MethodResult<List<Range>>(new Error(NOT_SUPPORTED_CODE));
        }

        public void SynchronizeEdgeStorage(long startTime, long endTime)
        {
        }

        public void SetVirtualRange(long time)
        {
        }

        public void ClearVirtualRange()
        {
        }

        public Error UpdateRangesForSlowDevices(ArchiveLimitations limitations)
        {
            return Error.OK;
        }

        public override string ToString()
        {
            return GetType().Name + " [ " + ID + " / " + Alias + " ]";
        }
    }
}
