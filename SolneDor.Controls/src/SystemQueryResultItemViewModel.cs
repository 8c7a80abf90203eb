/*
 * Builds the two texts shown for one system-event result row: the second column names the source
 * entity, and the description is picked by event type. The constructor hands the event to the base
 * class and then fills both texts once. A switch chooses a localized format string for the event
 * type and fills its placeholders with entity names from EntityIDtoString. Export and
 * edge-recording events also read fields of their event subclass, and service start and stop
 * events look up the source entity to pick their wording. Types without a case of their own fall
 * back to a prefixed resource key and then to the enum name.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.Events;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;
using System;
using DFCEntityType = SolneDor.Base.EntityType;

namespace SolneDor.Controls
{
    /// <summary>
    /// Result row for a system event; the description text is chosen by event type.
    /// </summary>
    public class SystemQueryResultItemViewModel : QueryResultItemViewModel
    {
        #region Constructor

        /// <summary>
        /// The texts are worked out only here in this class, so they reflect the event and the
        /// entity names as they are when the row is built.
        /// </summary>
        public SystemQueryResultItemViewModel(HeavyweightEvent evt) : base(evt)
        {
            SetAdditionalInformations();
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Each branch only fills the local description, and the property is set once at the end,
        /// so a branch never has to touch Description itself.
        /// </summary>
        private void SetAdditionalInformations()
        {
            var description = string.Empty;

            // The second column always shows the source entity, whatever the type.
            SecondColumn = EntityIDtoString(HeavyEvent.SourceID);

            // Every type in the panel's two type sets, core and recording engine, has its own case
            // below; any other type that reaches a row is handled by default.
            switch (HeavyEvent.Type)
            {
                // Line-in maps to the stream-disabled text and line-ok to the stream-enabled text;
                // each takes the source name as its only placeholder.
                case EventType.LINEIN:
                    description = StringUtils.Format(Resource1.DescriptionCameraStreamDisabled, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.LINEOK:
                    description = StringUtils.Format(Resource1.DescriptionCameraStreamEnabled, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.RE_FAILURE:
                    description = StringUtils.Format(Resource1.DescriptionREInvalidStatus, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.VA_FAULT:
                    // Video-analysis events also name the cause entity, so their resources take
                    // two placeholders.
                    description = StringUtils.Format(Resource1.DescriptionVaVideoLost, EntityIDtoString(HeavyEvent.SourceID), EntityIDtoString(HeavyEvent.CauseID));
                    break;
                case EventType.VA_OK:
                    description = StringUtils.Format(Resource1.DescriptionVaVideoAvailable, EntityIDtoString(HeavyEvent.SourceID), EntityIDtoString(HeavyEvent.CauseID));
                    break;
                case EventType.MDB_NOMOUNT:
                    description = StringUtils.Format(Resource1.DescriptionMDBCannotMountZone, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                // With no statements between the two labels, MDB_FULL falls through into the
                // MDB_NOREST branch.
                case EventType.MDB_FULL:
                // Full and no-rest storage events share one text.
                case EventType.MDB_NOREST:
                    description = StringUtils.Format(Resource1.DescriptionMDBNoMoreZoneSpace, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.MDB_OUT:
                    description = StringUtils.Format(Resource1.DescriptionMDBCannotStartMDS, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.SYSTEM_REGDENIED:
                    description = StringUtils.Format(Resource1.DescriptionRegistrationFailed, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.SSCM_OUT:
                    description = StringUtils.Format(Resource1.DescriptionCMCannotStart, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.SSCM_NOCON:
                    description = StringUtils.Format(Resource1.DescriptionCMDeviceConnectivityProblem, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.SSCM_NOSRC:
                    description = StringUtils.Format(Resource1.DescriptionCMVideoSourceNotAvailable, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.SYSTEM_TIME:
                    description = StringUtils.Format(Resource1.DescriptionServerTimeChanged, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.MDEXPORT:
                    {
                        // The type code alone does not guarantee the subclass; when the cast fails
                        // the row shows the invalid-entry text instead of throwing.
                        var evt = HeavyEvent as VideoSourceAutomatedExport;
                        if (evt == null)
                        {
                            description = Resource1.DescriptionInvalidEntry;
                        }
                        else
                        {
                            // Four placeholders: the source name, the exported media start and
                            // stop converted from their long form to dates, and the export target
                            // as stored on the event.
                            description = StringUtils.Format(Resource1.DescriptionExportAuto, EntityIDtoString(HeavyEvent.SourceID), evt.MediaTimeStart.LongToDateTime(), evt.MediaTimeStop.LongToDateTime(), evt.ExportTarget);
                        }
                    }
                    break;
                case EventType.MDB_EDGE_RECORDING_FETCHED:
                    {
                        // Same pattern as the export case: a failed cast yields the invalid-entry
                        // text, otherwise the fetched range is shown.
                        var evt = HeavyEvent as MDBEdgeStorageRecordingFetched;
                        if (evt == null)
                        {
                            description = Resource1.DescriptionInvalidEntry;
                        }
                        else
                        {
                            // Three placeholders: the source name and the start and end of the
                            // fetched edge recording, each converted from its long form to a date.
                            description = StringUtils.Format(Resource1.DescriptionMDBEdgeStorageRecordingFetched, EntityIDtoString(HeavyEvent.SourceID), evt.StartTimestamp.LongToDateTime(), evt.EndTimestamp.LongToDateTime());
                        }
                    }
                    break;
                case EventType.SUBCORE_UNREACHABLE:
                    // From this case on, the texts are filled with string.Format directly rather
                    // than StringUtils.Format.
                    description = string.Format(Resource1.DescriptionSubCoreServiceUnreachable, EntityIDtoString(HeavyEvent.SourceID));
                    break;
                case EventType.SSCM_STARTED:
                    {
                        // The entity lookup only decides the wording; an unknown source falls back
                        // to the generic service text.
                        var entity = InstallationManager.GetLightweightEntity(HeavyEvent.InstallationID, HeavyEvent.SourceID);
                        if (entity != null)
                        {
                            // A multimedia-database source gets its own text with an extra source
                            // name from the helper.
                            if (entity.IsEqualOrSubtypeOf((EntityType)DFCEntityType.MULTIMEDIADB))
                            {
                                description = string.Format(Resource1.DescriptionMultimediaDatabaseStarted, EntityIDtoString(HeavyEvent.SourceID), EventViewModelHelper.GetEventSourceNameForMDB(entity));
                            }
                            else
                            {
                                description = string.Format(Resource1.DescriptionServiceStarted, EntityIDtoString(HeavyEvent.SourceID));
                            }
                        }
                        else
                        {
                            description = string.Format(Resource1.DescriptionServiceStarted, EntityIDtoString(HeavyEvent.SourceID));
                        }
                        break;
                    }
                case EventType.SSCM_STOPPED:
                    {
                        // Mirrors the started case: the same lookup and the same fallback to the
                        // generic service text, using the stopped wording.
                        var entity = InstallationManager.GetLightweightEntity(HeavyEvent.InstallationID, HeavyEvent.SourceID);
                        if (entity != null)
                        {
                            if (entity.IsEqualOrSubtypeOf((EntityType)DFCEntityType.MULTIMEDIADB))
                            {
                                // The multimedia-database text takes two placeholders, the source
                                // name and the name returned by the helper for that entity.
                                description = string.Format(Resource1.DescriptionMultimediaDatabaseStopped, EntityIDtoString(HeavyEvent.SourceID), EventViewModelHelper.GetEventSourceNameForMDB(entity));
                            }
                            else
                            {
                                description = string.Format(Resource1.DescriptionServiceStopped, EntityIDtoString(HeavyEvent.SourceID));
                            }
                        }
                        else
                        {
                            description = string.Format(Resource1.DescriptionServiceStopped, EntityIDtoString(HeavyEvent.SourceID));
                        }
                        break;
                    }
                case EventType.DEVICEMANAGER_FAILOVER:
                    {
                        // Each failover type has a single placeholder for the device manager's
                        // name.
                        description = string.Format(Resource1.DescriptionDeviceManagerInFailover, EntityIDtoString(HeavyEvent.SourceID));
                        break;
                    }
                case EventType.DEVICEMANAGER_FAILOVER_ACTIVE:
                    {
                        // The failover-active type is shown with the out-of-failover text.
                        description = string.Format(Resource1.DescriptionDeviceManagerOutOfFailover, EntityIDtoString(HeavyEvent.SourceID));
                        break;
                    }
                default:
                    {
                        // Only the out argument fills buffer; a lookup that finds nothing leaves
                        // it null or empty, which the check below handles.
                        string buffer;
                        // Unlisted types look up a resource keyed by the prefix plus the numeric
                        // type; a missing or empty entry falls back to the enum name, so the
                        // description is never empty.
                        TextResourceHelper.TryGetValueForPrefixWithNumber("SystemNotification_EventType_", (long)HeavyEvent.Type, out buffer);
                        if (buffer == null || buffer.Equals(string.Empty))
                        {
                            // Enum ToString gives the member name, or the number as digits when
                            // the value is not a defined member, so this fallback always yields
                            // some text.
                            buffer = HeavyEvent.Type.ToString();
                        }
                        description = buffer;
                    }
                    break;
            }
            // A single assignment at the end keeps the description to one property set per row,
            // whichever branch ran.
            Description = description;

        }

        #endregion
    }
}
