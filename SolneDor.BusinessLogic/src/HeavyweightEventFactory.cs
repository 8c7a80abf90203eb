/*
 * Turns a generic VMSEvent record into a typed HeavyweightEvent subclass. CreateFromVmsEvent picks
 * the target class from a static EventType-to-Type table, wraps the event's Configuration bytes in
 * an XML root element named after that class, and has XmlSerializer rebuild the typed object. If
 * the type is undefined, the payload is empty or deserialization fails, it falls back to a new
 * empty instance of the mapped class, or else to a plain HeavyweightEvent. On every path the type,
 * ID, source, cause and time are copied from the VMSEvent last, so they override any payload
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The class holds no mutable state. Its only fields are the two templates, the logger and the
    /// lookup table, and all are set once at type initialization.
    /// </summary>
    public static class HeavyweightEventFactory
    {
        /// <summary>
        /// This text goes in front of the payload. {0} becomes the target class's short Name,
        /// without namespace, so an AlarmTriggered payload starts inside an &lt;AlarmTriggered
        /// ...&gt; element. The element declares the xsd and xsi prefixes on the root so that
        /// prefixes inside the payload resolve.
        /// </summary>
        private const string XML_HEADER_TEMPLATE = @"<?xml version=""1.0""?><{0}" + 
                                                   @"  xmlns:xsd=""http://www.w3.org/2001/XMLSchema""" +
                                                   @" xmlns:xsi=""http://www.w3c.org/2001/XMLSchema-instance"">";
        /// <summary>
        /// Closes the root element that the header opens. For AlarmTriggered it is the 17-byte
        /// "&lt;/AlarmTriggered&gt;".
        /// </summary>
        private const string XML_FOOTER_TEMPLATE = @"</{0}>";

        private static readonly ILogger Log = LoggerFactory.GetLogger(
            typeof(HeavyweightEventFactory));

        /// <summary>
        /// Chooses the class each event type is deserialized into, and several keys share a class.
        /// Login, Logout, the Qids tag and note events, AgentConnected/Disconnected and
        /// CoreStarted/Stopped all map to VMSEvent. PatrolStarted and PatrolStopped reuse the
        /// Client patrol classes, and TriggerWithAlarmAction maps to TriggerLpr. The XML root name
        /// comes from the class, so a PatrolStarted payload is wrapped in
        /// &lt;ClientPatrolStarted&gt;. GetType handles event types that are not listed.
        /// </summary>
        private static readonly Dictionary<EventType, Type> EventTypeTypeMapping = new Dictionary<EventType, Type>
        {
            {EventType.VMSEvent, typeof(VMSEvent)},
            {EventType.EntitySet, typeof(EntitySet)},
            {EventType.EntityChanged, typeof(EntityChanged)},
            {EventType.EntityDeleted, typeof(EntityDeleted)},
            {EventType.EntityStatusChanged, typeof(EntityStatusChanged)},
            {EventType.PasswordChanged, typeof(PasswordChanged)},
            {EventType.BlobAdded, typeof(BlobAdded)},
            {EventType.BlobRemoved, typeof(BlobRemoved)},
            {EventType.EntityDeregistered, typeof(EntityDeregistered)},
            {EventType.EntityRegistered, typeof(EntityRegistered)},

            {EventType.AlarmTriggered, typeof(AlarmTriggered)},
            {EventType.AlarmRetriggered, typeof(AlarmRetriggered)},
            {EventType.AlarmStopped, typeof(AlarmStopped)},
            {EventType.AlarmConfirmed, typeof(AlarmConfirmed)},
            {EventType.AlarmConfirmedLocally, typeof(AlarmConfirmedLocally)},
            {EventType.AlarmDeferred, typeof(AlarmDeferred)},
            {EventType.AlarmDeferredLocally, typeof(AlarmDeferredLocally)},
            {EventType.AlarmRejected, typeof(AlarmRejected)},
            {EventType.AlarmRejectedLocally, typeof(AlarmRejectedLocally)},
            {EventType.AlarmActivated, typeof(AlarmActivated)},
            {EventType.AlarmDeactivated, typeof(AlarmDeactivated)},
            {EventType.AlarmEnded, typeof(AlarmEnded)},
            {EventType.AlarmClassified, typeof(AlarmClassified)},
                          
            {EventType.Trigger, typeof(Trigger)},
            {EventType.TriggerWithAlarmAction, typeof(TriggerLpr)},
            {EventType.TriggerForClient, typeof(TriggerForClient)},
            
            {EventType.RecordingStarted, typeof(RecordingStarted)},
            {EventType.RecordingStopped, typeof(RecordingStopped)},
            {EventType.AlarmRecordingStarted, typeof(AlarmRecordingStarted)},
            {EventType.AlarmRecordingStopped, typeof(AlarmRecordingStopped)},
            {EventType.ClientButtonPressed, typeof(ClientButtonPressed)},
            {EventType.ClientAlarmRecording, typeof(ClientAlarmRecording)},
            {EventType.ClientModeChanged, typeof(ClientModeChanged)},
            {EventType.ClientLoggedOn, typeof(ClientLoggedOn)},
            {EventType.ClientLoggedOff, typeof(ClientLoggedOff)},
            {EventType.Login, typeof(VMSEvent)},
            {EventType.Logout, typeof(VMSEvent)},
            {EventType.FailedLoginAttempt, typeof(FailedLoginAttempt)},
            {EventType.ClientPatrolStarted, typeof(ClientPatrolStarted)},
            {EventType.ClientPatrolPaused, typeof(ClientPatrolPaused)},
            {EventType.ClientPatrolStopped, typeof(ClientPatrolStopped)},
            {EventType.ClientPatrolControlPoint, typeof(ClientPatrolControlPoint)},
            {EventType.PatrolStarted, typeof(ClientPatrolStarted)},
            {EventType.PatrolStopped, typeof(ClientPatrolStopped)},
            {EventType.UserComment, typeof(UserComment)},
            {EventType.ThirdParty, typeof(ThirdParty)},
            {EventType.ThirdPartyStopped, typeof(ThirdPartyStopped)},                          
            
            {EventType.DbLoadWarning, typeof(DbLoadWarning)},
            {EventType.DbLoadEmergencyShutdown, typeof(DbLoadEmergencyShutdown)},
            {EventType.DbCyclicBackupFailed, typeof(DbCyclicBackupFailed)},
            {EventType.ReInvalidStatus, typeof(ReInvalidStatus)},

            {EventType.QidsEventTagAdded, typeof(VMSEvent)},
            {EventType.QidsEventTagDeleted, typeof(VMSEvent)},
            {EventType.QidsEventNoteAdded, typeof(VMSEvent)},
            {EventType.QidsEventNoteDeleted, typeof(VMSEvent)},
            
            {EventType.MDBStorageOverflow, typeof(MDBStorageOverflow)},
            {EventType.MDBCannotMountZone, typeof(MDBCannotMountZone)},
            {EventType.MDBNoMoreZoneSpace, typeof(MDBNoMoreZoneSpace)},
            {EventType.MDBCannotStartMDS, typeof(MDBCannotStartMDS)},
            {EventType.MDBWriteAccessDelayed, typeof(MDBWriteAccessDelayed)},
            {EventType.MDBEdgeStorageRecordingFetched, typeof(MDBEdgeStorageRecordingFetched)},
            
            {EventType.RegistrationFailed, typeof(RegistrationFailed)},
            {EventType.NrcLogEvent, typeof(Logging)},
            {EventType.NrcHighLevelMailEvent, typeof(HighLevelMail)},
            {EventType.ServerTimeChanged, typeof(ServerTimeChanged)},
            {EventType.AgentConnected, typeof(VMSEvent)},
            {EventType.AgentDisconnected, typeof(VMSEvent)},
            {EventType.CoreStarted, typeof(VMSEvent)},
            {EventType.CoreStopped, typeof(VMSEvent)},

            {EventType.CMCannotStart, typeof(CMCannotStart)},
            {EventType.CMDeviceConnectivityProblem, typeof(CMDeviceConnectivityProblem)},
            {EventType.CMVideoSourceNotAvailable, typeof(CMVideoSourceNotAvailable)},            
            {EventType.WatchdogDied, typeof(WatchdogDied)},
            {EventType.LicenseChangeSucceeded, typeof(LicenseChangeSucceeded)},
            {EventType.LicenseChangeFailed, typeof(LicenseChangeFailed)},
            
            {EventType.VideoSourceDeleted, typeof(VideoSourceDeleted)},
            {EventType.VideoSourceConfigured, typeof(VideoSourceConfigured)},
            {EventType.VideoSourceArchiveStarted, typeof(VideoSourceArchiveStarted)},
            {EventType.VideoSourceArchiveStopped, typeof(VideoSourceArchiveStopped)},
            {EventType.VideoSourceArchiveOperation, typeof(VideoSourceArchiveOperation)},
            {EventType.VideoSourceUserExportSingle, typeof(VideoSourceUserExportSingle)},
            {EventType.VideoSourceUserExportSequenceStart, typeof(VideoSourceUserExportSequenceStart)},
            {EventType.VideoSourceUserExportSequenceComplete, typeof(VideoSourceUserExportSequenceComplete)},
            {EventType.VideoSourceUserExportSequenceFailure, typeof(VideoSourceUserExportSequenceFailure)},
            {EventType.VideoSourceImagesDeleted, typeof(VideoSourceImagesDeleted)},
            {EventType.VideoSourceAutomatedExport, typeof(VideoSourceAutomatedExport)},
            
            {EventType.LprMasterDataChanged,typeof(LprMasterDataChanged)},
            {EventType.LprRecognition, typeof(LprRecognition)},

            {EventType.UserConfigured, typeof(UserConfigured)},
            {EventType.GroupConfigured, typeof(GroupConfigured)},
            
            {EventType.EventStorageChanged, typeof(EventStorageChanged)},
            {EventType.EventStorageDeleted, typeof(EventStorageDeleted)},

            {EventType.EntitySharingCreated, typeof(EntitySharingCreated)},
            {EventType.EntitySharingEdited, typeof(EntitySharingEdited)},
            {EventType.EntitySharingDeleted, typeof(EntitySharingDeleted)},
            {EventType.EntitySharingChanged, typeof(EntitySharingChanged)},
            {EventType.EntityRestrictingChanged, typeof(EntityRestrictingChanged)},
            {EventType.EntityRestrictionCreated, typeof(EntityRestrictionCreated)},
            {EventType.EntityRestrictionEdited, typeof(EntityRestrictionEdited)},
            {EventType.EntityRestrictionDeleted, typeof(EntityRestrictionDeleted)},
            {EventType.PersonalLayerChanged, typeof(PersonalLayerChanged)},
            {EventType.BodyWornCameraCertificateEvent, typeof(BodyWornCameraCertificateEvent)},
            
            {EventType.ReportModeEntityAdded, typeof(ReportModeEntityAdded)},
            {EventType.ReportModeEntityConfigured, typeof(ReportModeEntityConfigured)},
            {EventType.ReportModeEntityDeleted, typeof(ReportModeEntityDeleted)},

            {EventType.SingleEventDeleted, typeof(SingleEventDeleted)},

            {EventType.ReportModeLicensePlateAdded, typeof(ReportModeLicensePlateAdded)},
            {EventType.ReportModeLicensePlateConfigured, typeof(ReportModeLicensePlateConfigured)},
            {EventType.ReportModeLicensePlateDeleted, typeof(ReportModeLicensePlateDeleted)},

        };

        /// <summary>
        /// evt must not be null. Its Type decides both the class that is created and whether the
        /// payload is read at all.
        /// </summary>
        public static HeavyweightEvent CreateFromVmsEvent(VMSEvent evt)
        {
            HeavyweightEvent result = null;
            // The class is resolved before the IsDefined check so that both branches have a class
            // to instantiate. An undefined value yields HeavyweightEvent.
            Type type = GetType(evt.Type);
            // A numeric value outside the declared EventType members skips deserialization and
            // only logs a warning, but an event is still produced below.
            if (Enum.IsDefined(typeof(EventType), evt.Type))
            {
                // A null or zero-length payload is not an error. Nothing is logged and the
                // fallback instance below is used.
                if (evt.Configuration != null &&
                    evt.Configuration.Length != 0)
                {
                    try
                    {
                        // Example: an AlarmStopped event with a 200-byte payload gives a stream of
                        // header + 200 bytes + "</AlarmStopped>" (15 bytes), which is the single
                        // root element the parser needs.
                        using (var stream = new MemoryStream(GetDecoratedDeserializationData(evt.Configuration, type)))
                        {
                            // A new serializer for the mapped type is constructed on each call
                            // that has a payload.
                            var serializer = new XmlSerializer(type);
                            // If the deserialized object is not a HeavyweightEvent, the as-cast
                            // makes it null, which sends it to the fallback path instead of
                            // throwing.
                            result = serializer.Deserialize(stream) as HeavyweightEvent;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged. The method still returns a
                        // fallback object with default payload fields, so callers never see this
                        // exception.
                        Log.Warn("CreateFromVmsEvent", "Error Deserializing VMSEvent: " + ex.Message);
                    }
                }
            }
            else
            {
                // For an undefined value, ToString prints the number, and that number appears in
                // the warning.
                Log.Warn("CreateFromVmsEvent", "Unknown VMSEvent: " + evt.Type.ToString());
            }

            // Used when deserialization was skipped or failed: an empty instance of the mapped
            // class, which needs that class to have a public parameterless constructor.
            if (result == null)
                result = Activator.CreateInstance(type) as HeavyweightEvent;
            // Last resort when the created instance is not a HeavyweightEvent. The event type is
            // passed straight to the constructor.
            if (result == null)
                result = new HeavyweightEvent(evt.Type);
            // These five assignments run on every path and overwrite any values for the same
            // properties read from the payload.
            result.Type = evt.Type;
            result.EventID = evt.EventID;
            result.SourceID = evt.SourceID;
            result.CauseID = evt.CauseID;
            result.TimeAsLong = evt.TimeAsLong;
            return result;
        }

        /// <summary>
        /// The lookup is a plain dictionary hit with no reflection or naming convention, so an
        /// event class must be added to the table to be deserialized as itself.
        /// </summary>
        private static Type GetType(EventType eventType)
        {
            Type type;
            if (EventTypeTypeMapping.TryGetValue(eventType, out type))
            {
                return type;
            }

            // at the moment the generic HeavyweightEvent type is returned for each EventType that is not defined above
            return typeof (HeavyweightEvent);
        }

        /// <summary>
        /// Header and footer are encoded as UTF-8 without a byte-order mark, and the payload bytes
        /// are inserted unchanged, so the payload must already be text the parser reads as UTF-8.
        /// </summary>
        private static byte[] GetDecoratedDeserializationData(byte[] data, Type t)
        {
            string header = String.Format(XML_HEADER_TEMPLATE, t.Name);
            string footer = String.Format(XML_FOOTER_TEMPLATE, t.Name);
            byte[] header_buff = Encoding.UTF8.GetBytes(header);
            byte[] footer_buff = Encoding.UTF8.GetBytes(footer);
            // The exact size is header length + payload length + footer length, for example H +
            // 200 + 15 for a 200-byte AlarmStopped payload.
            byte[] temp = new byte[header_buff.Length + data.Length + footer_buff.Length];
            Array.Copy(header_buff, 0, temp, 0, header_buff.Length);
            // The payload starts right after the header and the footer right after the payload, so
            // the three copies leave no gaps.
            Array.Copy(data, 0, temp, header_buff.Length, data.Length);
            Array.Copy(footer_buff, 0, temp, header_buff.Length + data.Length, footer_buff.Length);
            return temp;
        }
    }
}
