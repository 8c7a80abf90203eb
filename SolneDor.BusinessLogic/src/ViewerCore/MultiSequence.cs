/*
 * Presents several ISequence objects as one. Time bounds, ranges and comments are merged across
 * the children. Commands such as password checks, deletion and write protection go to every child,
 * or only to the children whose span touches the given time range. Identity and type properties
 * are read from the first child. Image lookup picks a single child by time through SequenceFinder.
 * Most single-value properties call First, Min or Max on Sequences, so they throw
 * InvalidOperationException while the list is empty. A static dictionary keyed by video source ID
 * holds offline multi-sequences for lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess.OfflineMode;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public class MultiSequence : ISequence, IArchiveMediaInfo, IDisposable
    {
        /// <summary>
        /// Order matters: properties are read from the first entry, and GetAlarmRange and CheckPass
        /// visit the children in list order.
        /// </summary>
        public List<ISequence> Sequences { get; } = new List<ISequence>();
        private readonly SequenceFinder _sequenceFinder = new SequenceFinder();
        /// <summary>
        /// Disposes each child; the children stay in the list.
        /// </summary>
        public void Dispose()
        {
            foreach (ISequence sequence in Sequences)
            {
                sequence.Dispose();
            }
        }
        /// <summary>
        /// Shared process-wide; GetOfflineSequence only reads from it.
        /// </summary>
        public static Dictionary<long, MultiSequence> OfflineSequences { get; } = new Dictionary<long, MultiSequence>();
        /// <summary>
        /// Returns null rather than throwing when no entry exists for the ID.
        /// </summary>
        public static MultiSequence GetOfflineSequence(long videoSourceID)
        {
            if (OfflineSequences.TryGetValue(videoSourceID, out MultiSequence sequence))
            {
                return sequence;
            }
            return null;
        }
        /// <summary>
        /// Registers the given sequences with the entity and event agents of the offline
        /// installation's facade.
        /// </summary>
        public static void AddOfflineSequences(IEnumerable<ISequence> sequences)
        {
            InstallationManager instMgr = InstallationManager.GetInstance();
            IInstallationFacade installationFacade = instMgr.GetInstallationFacade(OfflineCoreServiceProxy.OfflineInstallationID);
            SequenceHandler sequenceHandler = new SequenceHandler();
            sequenceHandler.AddOfflineSequences(installationFacade.EntityAgent, installationFacade.EventAgent, sequences);
        }
        #region ISequence Members
        public Guid InstallationID => Sequences.First().InstallationID;
        public long EntityID => Sequences.First().EntityID;
        public string EntityName => Sequences.First().EntityName;
        public List<long> GetAvailableScenarios()
        {
            // The lists are concatenated, so a scenario offered by two children appears twice.
            return Sequences.SelectMany(s => s.GetAvailableScenarios()).ToList();
        }
        public List<Range> GetAlarmRanges()
        {
            // Sorted by Start across all children; overlapping ranges from different children stay
            // separate entries.
            return Sequences.SelectMany(s => s.GetAlarmRanges()).OrderBy(r => r.Start).ToList();
        }
        public List<Range> GetNormalRanges()
        {
            return Sequences.SelectMany(s => s.GetNormalRanges()).OrderBy(r => r.Start).ToList();
        }
        public List<Range> GetCumulatedRanges()
        {
            // Both lists are rebuilt from the children and sorted on every call before
            // Range.Cumulate combines them.
            return Range.Cumulate(GetNormalRanges(), GetAlarmRanges(), 1000, null);
        }
        /// <summary>
        /// Built anew on every read, so changes to the returned list do not reach the children.
        /// </summary>
        public List<UserComment> Comments => Sequences.SelectMany(s => s.Comments).ToList();
        /// <summary>
        /// Indicates that ranges have been updated.
        /// </summary>
        public event Action<IArchiveMediaInfo> OnRangesUpdated;
        /// <summary>
        /// Indicates that ranges and other visual elements (e.g. bookmarks) have been updated.
        /// </summary>
        public event Action OnVisualRangesUpdated;
        /// <summary>
        /// Start retrieving range information. This method returns immediately.
        /// </summary>
        public void BeginUpdateRanges()
        {
            // The events fire as soon as every child's BeginUpdateRanges call has returned,
            // without waiting for anything more.
            foreach (ISequence sequence in Sequences)
            {
                sequence.BeginUpdateRanges();
            }

            OnVisualRangesUpdated?.Invoke();
            OnRangesUpdated?.Invoke(this);
        }
        /// <summary>
        /// Retrieve range information right now.
        /// </summary>
        /// <returns>Always OK.</returns>
        public Error UpdateRanges()
        {
            // Each child's Error result is discarded; the method reports OK regardless.
            foreach (ISequence sequence in Sequences)
            {
                sequence.UpdateRanges();
            }

            OnVisualRangesUpdated?.Invoke();
            OnRangesUpdated?.Invoke(this);
            return Error.OK;
        }
        /// <summary>
        /// Synchronously check alarm range at some point of time.
        /// </summary>
        /// <param name="time">Point of time of interest.</param>
        /// <returns>The first alarm range found, otherwise an Unknown error result.</returns>
        public MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout)
        {
            // Only children whose span contains time, with both bounds inclusive, are asked, and
            // the first non-null range in list order wins. Example: for spans 0–100 and 100–200 at
            // time 100, both children qualify and the first one is asked first.
            foreach (ISequence sequence in Sequences.Where(s => s.FirstTime <= time && s.LastTime >= time))
            {
                MethodResult<Range> result = sequence.GetAlarmRange(time, timeout);
                if (result.ReturnValue != null)
                {
                    return result;
                }
            }
            // Reached when no child covers time, or when every child that covers it returned no
            // range.
            return new MethodResult<Range>(Error.Unknown);
        }
        public Error UpdateRangesForSlowDevices(ArchiveLimitations limitations)
        {
            foreach (ISequence sequence in Sequences)
            {
                sequence.UpdateRangesForSlowDevices(limitations);
            }
            return Error.OK;
        }
        #region WriteProtection
        /// <summary>
        /// Set a write protection on a given timerange
        /// </summary>
        /// <param name="startTimestamp">Timestamp of range start</param>
        /// <param name="stopTimestamp">Timestamp of range stop</param>
        /// <param name="timeout">VMS timeout for this operation</param>
        /// <returns>The combined protected range</returns>
        public MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            StartStopResult newProtected = new StartStopResult();
            // A child is included when its span overlaps the requested range, with touching ends
            // counting as overlap.
            foreach (ISequence sequence in Sequences.Where(s => s.FirstTime <= stopTimestamp && s.LastTime >= startTimestamp))
            {
                MethodResult<StartStopResult> result = sequence.SetWriteProtection(startTimestamp, stopTimestamp, timeout);
                if (result.ReturnValue != null)
                {
                    // Zero counts as unset, so the first returned start and stop are taken as they
                    // are, and later results only widen the range. Example: children that return
                    // 100–200 and 150–300 give 100–300.
                    if (result.ReturnValue.StartTimestamp < newProtected.StartTimestamp || newProtected.StartTimestamp == 0)
                    {
                        newProtected.StartTimestamp = result.ReturnValue.StartTimestamp;
                    }
                    if (result.ReturnValue.StopTimestamp > newProtected.StopTimestamp || newProtected.StopTimestamp == 0)
                    {
                        newProtected.StopTimestamp = result.ReturnValue.StopTimestamp;
                    }
                }
            }
            // Children that return no value are left out of the combined range.
            return new MethodResult<StartStopResult>(newProtected);
        }
        /// <summary>
        /// Remove a write protection on a given timerange
        /// </summary>
        /// <param name="startTimestamp">Timestamp of range start</param>
        /// <param name="stopTimestamp">Timestamp of range stop</param>
        /// <param name="timeout">VMS timeout for this operation</param>
        /// <returns>Always OK</returns>
        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // Uses the same overlap test as SetWriteProtection; the children's results are
            // discarded.
            foreach (ISequence sequence in Sequences.Where(s => s.FirstTime <= stopTimestamp && s.LastTime >= startTimestamp))
            {
                sequence.RemoveWriteProtection(startTimestamp, stopTimestamp, timeout);
            }
            return Error.OK;
        }
        /// <summary>
        /// Read a list of write protected timeranges from the connected VMS Server/s
        /// </summary>
        /// <param name="timeout">VMS timeout for this operation</param>
        /// <returns>A collection of write protected ranges</returns>
        public MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout)
        {
            // A child with a null result adds nothing instead of failing the whole call.
            return new MethodResult<List<Range>>(Sequences.SelectMany(s => s.GetWriteProtections(timeout).ReturnValue ?? new List<Range>()).ToList());
        }
        #endregion
        #region EdgeStorage
        public void SynchronizeEdgeStorage(long startTime, long endTime)
        {
            // Only children that overlap the requested window, ends included, are synchronized.
            foreach (ISequence sequence in Sequences.Where(s => s.FirstTime <= endTime && s.LastTime >= startTime))
            {
                sequence.SynchronizeEdgeStorage(startTime, endTime);
            }
        }
        #endregion
        public void SetVirtualRange(long time) { }
        public void ClearVirtualRange() { }
        public string Alias
        {
            get => Sequences.First().Alias;
            set
            {
                // The setter writes to every child, so the getter, which reads the first child,
                // returns the new value.
                foreach (ISequence sequence in Sequences)
                {
                    sequence.Alias = value;
                }
            }
        }
        public string Path => Sequences.First().Path;
        public long ID
        {
            get => Sequences.First().ID;
            // Follows the same pattern as Alias: written to every child, read from the first.
            set => Sequences.ForEach(x => x.ID = value);
        }
        public Guid Guid => Sequences.First().Guid;
        /// <summary>
        /// Min and Max span all the children, so any gaps between children fall inside
        /// FirstTime..LastTime.
        /// </summary>
        public long FirstTime => Sequences.Min(s => s.FirstTime);
        public long LastTime => Sequences.Max(s => s.LastTime);
        public long DisplayFirstTime => Sequences.Min(s => s.DisplayFirstTime);
        public long DisplayLastTime => Sequences.Max(s => s.DisplayLastTime);
        /// <summary>
        /// All returns true for an empty list, so a MultiSequence with no children counts as valid.
        /// </summary>
        public bool PassHashValid => Sequences.All(s => s.PassHashValid);
        public ImageType ImageType => Sequences.First().ImageType;
        public ISequenceType SequenceType => Sequences.First().SequenceType;
        public VideoSourceEntity ExportedEntity => Sequences.First().ExportedEntity;
        public string DeleteInfo => Sequences.First().DeleteInfo;
        public IDataProvider DataProvider => Sequences.First().DataProvider;
        /// <summary>
        /// Stops at the first child that rejects the password; later children are not checked.
        /// </summary>
        public bool CheckPass(string pass)
        {
            foreach (ISequence sequence in Sequences)
            {
                if (!sequence.CheckPass(pass))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Unlike CheckPass, every child is tried even after a failure; the result is false if any
        /// child failed.
        /// </summary>
        public bool SetPass(string pass)
        {
            bool ok = true;
            foreach (ISequence sequence in Sequences)
            {
                if (!sequence.SetPass(pass))
                {
                    ok = false;
                }
            }
            return ok;
        }
        /// <summary>
        /// Every child is attempted as well; the result is false if any deletion failed.
        /// </summary>
        public bool Delete()
        {
            bool ok = true;
            foreach (ISequence sequence in Sequences)
            {
                if (!sequence.Delete())
                {
                    ok = false;
                }
            }
            return ok;
        }
        public MediaFrame GetImage(long time, GotoMode mode, bool fullFramesOnly)
        {
            // A child whose span holds time is preferred; otherwise FindNearestSequence picks one
            // using mode.
            ISequence sequence = _sequenceFinder.FindContainingSequence(Sequences, time);
            if (sequence == null)
            {
                sequence = _sequenceFinder.FindNearestSequence(Sequences, time, mode);
                if (sequence == null)
                {
                    // Reached only when both searches return null.
                    return MediaFrame.Invalid;
                }
            }
            MediaFrame frame = sequence.GetImage(time, mode, fullFramesOnly);
            // The chosen child's frame has its header parsed before it is returned.
            MediaFrameParser.ParseMediaFrameHeader(ref frame, "");
            return frame;
        }
        public EntityType ServerType => Sequences.First().ServerType;
        public EntityType SourceType => Sequences.First().SourceType;
        #endregion
    }
}
