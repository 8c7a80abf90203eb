using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;
using SolneDor.DataAccess.ImageExport;
using SolneDor.DataAccess.OfflineMode;

namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// A sequence of single JPEG images from a generic image export file, read through the
    /// ImportWrapper of the data access layer. Times are the relative image times of the export;
    /// the display times are the original recording times. A generic export has one normal
    /// range, no alarms and no write protection.
    /// </summary>
    public class GenericSequence : ISequence
    {
        private const ErrorCode NOT_SUPPORTED_CODE = ErrorCode.NotSupported;

        private readonly ImportWrapper _wrapper;
        private VideoSourceEntity _exportedEntity;
        private long _id;

        public GenericSequence(ImportWrapper wrapper)
        {
            _wrapper = wrapper ?? throw new ArgumentNullException(nameof(wrapper));
            Guid = Guid.NewGuid();
            _id = -1;
            Alias = wrapper.Alias ?? string.Empty;
            Comments = new List<UserComment>();
        }

        public string Alias { get; set; }
        public string Path => _wrapper.Filename;
        public long ID
        {
            get => _id;
            set
            {
                _id = value;
                if (_exportedEntity != null)
                {
                    _exportedEntity.ID = value;
                }
            }
        }
        public Guid Guid { get; }
        public long FirstTime => _wrapper.FirstRelativeImageTime;
        public long LastTime => _wrapper.LastRelativeImageTime;
        public long DisplayFirstTime => TimeConversion.DateTimeToLong(_wrapper.FirstAbsoluteImageTime);
        public long DisplayLastTime => TimeConversion.DateTimeToLong(_wrapper.LastAbsoluteImageTime);
        public bool PassHashValid { get; private set; }
        public ImageType ImageType => ImageType.NonMobotix;
        public ISequenceType SequenceType => ISequenceType.GenericSequence;
        /// <summary>
        /// The camera the export stands for in the offline installation, made when first asked for.
        /// </summary>
        public VideoSourceEntity ExportedEntity => _exportedEntity ?? (_exportedEntity = new VideoSourceEntity
        {
            ID = _id,
            Name = Alias,
            InstallationID = OfflineCoreServiceProxy.OfflineInstallationID,
        });
        public string DeleteInfo => string.Format(TextResources.Resource1.Viewer_DeleteContentMessage, Alias, Path);
        public IDataProvider DataProvider => null;
        public EntityType ServerType => EntityType.Unknown;
        public EntityType SourceType => EntityType.Unknown;

        public bool CheckPass(string pass)
        {
            PassHashValid = _wrapper.SetPass(pass);
            return PassHashValid;
        }

        public bool SetPass(string pass)
        {
            return CheckPass(pass);
        }

        /// <summary>The export is a single file the viewer does not own; it is never deleted.</summary>
        public bool Delete()
        {
            return false;
        }

        public MediaFrame GetImage(long time, GotoMode mode, bool fullFramesOnly)
        {
            if (!PassHashValid)
            {
                return MediaFrame.Invalid;
            }

            var meta = new ImageMetaData();
            bool found;
            switch (mode)
            {
                case GotoMode.Forward:
                    found = _wrapper.GetNext(time + 1, ref meta);
                    break;
                case GotoMode.Backward:
                    found = _wrapper.GetPrev(time - 1, ref meta);
                    break;
                default:
                    found = _wrapper.GetNearest(time, ref meta);
                    break;
            }

            if (!found || meta.Data == null || meta.Data.Length == 0)
            {
                return MediaFrame.Invalid;
            }
            return new MediaFrame(meta.Data, meta.RelativeTimestamp, FrameType.JPEG, Error.OK);
        }

        public void Dispose()
        {
        }

        #region IArchiveMediaInfo

        public Guid InstallationID => ExportedEntity.InstallationID;
        public long EntityID => ExportedEntity.ID;
        public string EntityName => ExportedEntity.Name;
        public List<UserComment> Comments { get; }
        public event Action<IArchiveMediaInfo> OnRangesUpdated;
        public event Action OnVisualRangesUpdated;

        public List<long> GetAvailableScenarios() => new List<long>();
        public List<Range> GetAlarmRanges() => new List<Range>();
        public List<Range> GetNormalRanges() => new List<Range> { new Range(0, FirstTime, LastTime) };
        public List<Range> GetCumulatedRanges() => GetNormalRanges();

        public void BeginUpdateRanges()
        {
            UpdateRanges();
        }

        public Error UpdateRanges()
        {
            OnVisualRangesUpdated?.Invoke();
            OnRangesUpdated?.Invoke(this);
            return Error.OK;
        }

        public MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout) => new MethodResult<Range>(Range.NoRecordingRange);
        public Error UpdateRangesForSlowDevices(ArchiveLimitations limitations) => Error.OK;
        public MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout) => new MethodResult<StartStopResult>(new Error(NOT_SUPPORTED_CODE));
        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout) => new Error(NOT_SUPPORTED_CODE);
        public MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout) => new MethodResult<List<Range>>(new Error(NOT_SUPPORTED_CODE));
        public void SynchronizeEdgeStorage(long startTime, long endTime) { }
        public void SetVirtualRange(long time) { }
        public void ClearVirtualRange() { }

        #endregion

        public override string ToString()
        {
            return GetType().Name + " [ " + ID + " / " + Alias + " ]";
        }
    }
}
