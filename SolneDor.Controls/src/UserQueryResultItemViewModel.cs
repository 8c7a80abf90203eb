/*
 * Builds the display texts for one user-related event row in a query result: a user column and a
 * description chosen by event type. SetAdditionalInformations reads HeavyEvent and InstallationID
 * and resolves the user name through the installation's AuthAgent. It prefers an Active Directory
 * user when the event carries one and writes the result to SecondColumn. A long chain of
 * event-type checks then fills Description as "category: detail" from resource texts, naming
 * entities through EntityIDtoString and media times through TimeConversion.LongToDateTime. Event
 * types outside the chain leave Description empty.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;
using System;

namespace SolneDor.Controls
{
    /// <summary>
    /// UserQueryResult viewmodel.
    /// </summary>
    public class UserQueryResultItemViewModel : QueryResultItemViewModel
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Sets neccessary fields.
        /// </summary>
        /// <param name="evt">Event for this result</param>
        public UserQueryResultItemViewModel(BusinessLogic.HeavyweightEvent evt)
            : base(evt)
        {
            // Runs after the base constructor has taken the event, since every text here is
            // derived from HeavyEvent and InstallationID.
            SetAdditionalInformations();
        }

        #endregion //CONSTRUCTOR

        #region METHODS

        /// <summary>
        /// Sets additional informations for the userQuery.
        /// </summary>
        private void SetAdditionalInformations()
        {
            // Set user name(s)
            Base.MethodResult<string> userName =
                BusinessLogic.InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.GetUserName(HeavyEvent.CauseID);
            // When the name lookup reports any result other than OK, the text of CauseID is shown
            // in place of a name.
            string userNameValue = string.Empty;
            if (userName.Result != Base.Error.OK)
            {
                userNameValue = HeavyEvent.CauseID.ToString() ?? "";
            }
            else
            {
                userNameValue = userName.ReturnValue;
            }
            string userFormat = "{0}";

            // Every description has the shape "category: detail"; for example, category "A" and
            // detail "B" give "A: B".
            string secondColumnFormat = "{0}: {1}";
            // Holds the looked-up name unless the event is a ClientEventArgs with a non-empty
            // ActiveDirectoryUser, which then replaces it. The value feeds SecondColumn and the
            // logoff and configuration descriptions.
            string ADUsers = userNameValue;
            ClientEventArgs ev = HeavyEvent as ClientEventArgs;
            if (ev != null)
            {
                string aDUser = ev.ActiveDirectoryUser;
                if (!string.IsNullOrEmpty(aDUser))
                {
                    ADUsers = Base.StringUtils.Format(userFormat, aDUser);
                }
            }
            SecondColumn = ADUsers;

            // Stays empty when the event type matches none of the branches below, so Description
            // is then set to an empty string.
            string desc = string.Empty;

            if (HeavyEvent.Type == EventType.EVT_CLIENT_LOGGEDON)
            {
                // A direct cast: an event with this type but a different class throws
                // InvalidCastException here. The archive, export and configuration branches
                // instead use as and fall back to DescriptionInvalidEntry.
                ClientLoggedOn eventArg = (ClientLoggedOn)HeavyEvent;
                desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventLogon,
                    Base.StringUtils.Format(Resource1.DescriptionLogon, eventArg.WindowsUser,
                    EntityIDtoString(eventArg.ProfileID), eventArg.IpAddress, eventArg.Comment));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_LOGGEDOFF)
            {
                // The logoff detail names ADUsers, the same text shown in SecondColumn.
                desc = string.Format(secondColumnFormat, Resource1.EventLogoff, Base.StringUtils.Format(Resource1.DescriptionLogoff, ADUsers));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_BUTTON)
            {
                desc =  Base.StringUtils.Format(secondColumnFormat, Resource1.EventAction,Base.StringUtils.Format(Resource1.DescriptionButton,
                        EntityIDtoString(HeavyEvent.SourceID)));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_ALARM_RECORDING)
            {
                // The source entity decides the wording. An unknown entity gives a generic text.
                // The start and stop entity types describe their logical parent. Any other entity
                // uses the event's StartedRecording flag and names the entity itself.
                LightweightEntity alarmRecordingSourceEntity = InstallationManager.GetLightweightEntity(InstallationID, HeavyEvent.SourceID);
                if (alarmRecordingSourceEntity == null)
                {
                    desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventAction, Resource1.DescriptionAlarmRecordingMisc);
                }
                else if (alarmRecordingSourceEntity.Type == EntityType.VIDEO_SOURCE_ALARM_REC_START)
                {
                    // Named by the logical parent's ID rather than by the source entity's own ID.
                    desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventAction, Base.StringUtils.Format(Resource1.DescriptionAlarmRecordingStart, EntityIDtoString(alarmRecordingSourceEntity.GetLogicalParent().ID)));
                }
                else if (alarmRecordingSourceEntity.Type == EntityType.VIDEO_SOURCE_ALARM_REC_STOP)
                {
                    desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventAction, Base.StringUtils.Format(Resource1.DescriptionAlarmRecordingStop, EntityIDtoString(alarmRecordingSourceEntity.GetLogicalParent().ID)));
                }
                else
                {
                    // The event is cast only in this case, where the entity type does not say
                    // whether recording started or stopped.
                    if (((ClientAlarmRecording)HeavyEvent).StartedRecording)
                    {
                        desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventAction, Base.StringUtils.Format(Resource1.DescriptionAlarmRecordingStart, EntityIDtoString(alarmRecordingSourceEntity.ID)));
                    }
                    else
                    {
                        desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventAction, Base.StringUtils.Format(Resource1.DescriptionAlarmRecordingStop, EntityIDtoString(alarmRecordingSourceEntity.ID)));
                    }

                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_MODE_CHANGED)
            {
                ClientModeChanged eventArg = (ClientModeChanged)HeavyEvent;
                // The variant with a comment replaces the plain text only when UserComment is
                // non-null and non-empty. Both variants name the modes through ModeToString.
                string modeChangedText = Base.StringUtils.Format(Resource1.DescriptionChangeMode, ModeToString(eventArg.ModeFrom), ModeToString(eventArg.ModeTo));
                if (eventArg.UserComment != null && eventArg.UserComment.Length > 0)
                {
                    modeChangedText = Base.StringUtils.Format(Resource1.DescriptionChangeModeWithComment, ModeToString(eventArg.ModeFrom), ModeToString(eventArg.ModeTo), eventArg.UserComment);
                }
                desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventChangeMode, modeChangedText);
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_PATROL_START)
            {
                // All four patrol branches use the EventPatrol category and name the source
                // entity. The control point branch also adds the Name carried by the event.
                desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventPatrol, Base.StringUtils.Format(Resource1.DescriptionPatrolStarted, EntityIDtoString(HeavyEvent.SourceID)));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_PATROL_STOP)
            {
                desc = Base.StringUtils.Format(secondColumnFormat, Resource1.EventPatrol, Base.StringUtils.Format(Resource1.DescriptionPatrolStopped, EntityIDtoString(HeavyEvent.SourceID)));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_PATROL_PAUSE)
            {
                desc = string.Format(secondColumnFormat, Resource1.EventPatrol, Base.StringUtils.Format(Resource1.DescriptionPatrolPaused, EntityIDtoString(HeavyEvent.SourceID)));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_PATROL_CTRLPOINT)
            {
                desc = string.Format(secondColumnFormat, Resource1.EventPatrol, Base.StringUtils.Format(Resource1.DescriptionPatrolControlPoint, EntityIDtoString(HeavyEvent.SourceID), ((ClientPatrolControlPoint)HeavyEvent).Name));
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_ARCHIVE_START)
            {
                // The archive start, stop and operation branches each test the event's class with
                // as. A mismatch yields DescriptionInvalidEntry; otherwise the text names the
                // video source and the MediaTime converted from its long value.
                var eventArg = HeavyEvent as VideoSourceArchiveStarted;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventArchive, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventArchive,
                        Base.StringUtils.Format(Resource1.DescriptionArchiveStarted, eventArg.VideoSourceName,
                            Base.TimeConversion.LongToDateTime(eventArg.MediaTime)));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_ARCHIVE_STOP)
            {
                var eventArg = HeavyEvent as VideoSourceArchiveStopped;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventArchive, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventArchive,
                            Base.StringUtils.Format(Resource1.DescriptionArchiveStopped, eventArg.VideoSourceName,
                                Base.TimeConversion.LongToDateTime(eventArg.MediaTime)));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_ARCHIVE_CTRLOP)
            {
                var eventArg = HeavyEvent as VideoSourceArchiveOperation;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventArchive, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventArchive,
                            Base.StringUtils.Format(Resource1.DescriptionArchiveOperated, eventArg.VideoSourceName,
                                Base.TimeConversion.LongToDateTime(eventArg.MediaTime)));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_EXPORT_PICTURE)
            {
                // A single-picture export is described by one media time plus ExportTarget. A
                // sequence export below uses a start and a stop time.
                var eventArg = HeavyEvent as VideoSourceUserExportSingle;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventExport, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventExport,
                            Base.StringUtils.Format(Resource1.DescriptionExportUserSingle, eventArg.VideoSourceName,
                                Base.TimeConversion.LongToDateTime(eventArg.MediaTime), eventArg.ExportTarget));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_EXPORT)
            {
                var eventArg = HeavyEvent as VideoSourceUserExportSequence;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventExport, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventExport,
                            Base.StringUtils.Format(Resource1.DescriptionExportUserSequence, eventArg.VideoSourceName,
                                Base.TimeConversion.LongToDateTime(eventArg.MediaTimeStart), Base.TimeConversion.LongToDateTime(eventArg.MediaTimeStop), eventArg.ExportTarget));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CLIENT_IMAGES_DELETED)
            {
                // Image deletion is reported under the EventExport category, with the start and
                // stop of the deleted range.
                var eventArg = HeavyEvent as VideoSourceImagesDeleted;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventExport, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventExport,
                            Base.StringUtils.Format(Resource1.DescriptionImagesDeleted, eventArg.VideoSourceName,
                                Base.TimeConversion.LongToDateTime(eventArg.MediaTimeStart), Base.TimeConversion.LongToDateTime(eventArg.MediaTimeStop)));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CONFIG_KAMSOURCEDELETED)
            {
                // Configuration branches use the EventConfig category. A deleted video source is
                // described by its name and IP address.
                var eventArg = HeavyEvent as VideoSourceDeleted;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig,
                            Base.StringUtils.Format(Resource1.DescriptionVideoSourceDeleted, eventArg.VideoSourceName, eventArg.IpAddress));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CONFIG_KAMSOURCECONFIGURED)
            {
                var eventArg = HeavyEvent as VideoSourceConfigured;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    // Adds the standard and alarm recording settings, each after its label, so
                    // this description is longer than the others.
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig,
                            Base.StringUtils.Format(Resource1.DescriptionVideoSourceConfigured, eventArg.VideoSourceName, eventArg.IpAddress, Resource1.Common_StandardRecording, eventArg.StandardRecordingConfig.ToString(), Resource1.Common_AlarmRecording, eventArg.AlarmRecordingConfig.ToString()));
                    // The same text is also set as the row's tooltip.
                    Tooltip = desc; // Long text might not be readable in cell, tooltip is better
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CONFIG_USERCONFIGURATION)
            {
                var eventArg = HeavyEvent as UserConfigured;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    string descriptionFormat = string.Empty;
                    // ChangeType 0, 1 and 2 select the add, change and delete wording. Any other
                    // value leaves descriptionFormat empty, so the detail is formatted from an
                    // empty format string.
                    if (eventArg.ChangeType == 0)
                    {
                        descriptionFormat = Resource1.DescriptionUserConfiguredAdd;
                    }
                    else if (eventArg.ChangeType == 1)
                    {
                        descriptionFormat = Resource1.DescriptionUserConfiguredChange;
                    }
                    else if (eventArg.ChangeType == 2)
                    {
                        descriptionFormat = Resource1.DescriptionUserConfiguredDelete;
                    }

                    // The configured account's Username fills the first argument and ADUsers the
                    // second.
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig,
                        Base.StringUtils.Format(descriptionFormat, eventArg.Username, ADUsers));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CONFIG_GROUPCONFIGURATION)
            {
                var eventArg = HeavyEvent as GroupConfigured;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    string descriptionFormat = string.Empty;
                    // Same mapping of ChangeType to add, change and delete as in the user branch,
                    // written as a switch.
                    switch (eventArg.ChangeType)
                    {
                        case 0:     descriptionFormat = Resource1.DescriptionGroupConfiguredAdd; break;
                        case 1:     descriptionFormat = Resource1.DescriptionGroupConfiguredChange; break;
                        case 2:     descriptionFormat = Resource1.DescriptionGroupConfiguredDelete; break;
                    }

                    desc = string.Format(secondColumnFormat, Resource1.EventConfig,
                        Base.StringUtils.Format(descriptionFormat,
                            eventArg.Groupname, ADUsers));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CONFIG_EVENTSTORAGECONFIGURED)
            {
                // The event storage branches show only ADUsers in their detail. The class test
                // still turns a mismatched event into the invalid-entry text.
                var eventArg = HeavyEvent as EventStorageChanged;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig,
                             Base.StringUtils.Format(Resource1.DescriptionEventStorageChanged, ADUsers));
                }
            }
            else if (HeavyEvent.Type == EventType.EVT_CONFIG_EVENTSTORAGEDELETED)
            {
                var eventArg = HeavyEvent as EventStorageDeleted;

                if (eventArg == null)
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig, Resource1.DescriptionInvalidEntry);
                }
                else
                {
                    desc = string.Format(secondColumnFormat, Resource1.EventConfig,
                             Base.StringUtils.Format(Resource1.DescriptionEventStorageDeleted, ADUsers));
                }
            }
            // Assigned once, after the chain, from whichever branch ran.
            Description = desc;
        }

        /// <summary>
        /// Returns string of given DisplayMode.
        /// </summary>
        /// <param name="mode">DisplayMode</param>
        /// <returns>String of DisplayMode</returns>
        private string ModeToString(SolneDor.Base.DisplayMode mode)
        {
            // The four known modes map to their resource texts. Any other value falls back to the
            // enum member's name through ToString.
            switch (mode)
            {
                case Base.DisplayMode.MODE_LIVE: return Resource1.ModeLive;
                case Base.DisplayMode.MODE_ARCHIVE: return Resource1.ModeArchive;
                case Base.DisplayMode.MODE_REPORT: return Resource1.ModeReport;
                case Base.DisplayMode.MODE_CONFIG: return Resource1.ModeConfig;
                default: return mode.ToString();
            }
        }
        #endregion //METHODS
    }
}
