/*
 * Holds one hardware event as a flat set of public fields for data-contract serialization, with no
 * methods, so all behaviour comes from the serializer. Each field carries [DataMember] with no
 * Name, so the field name itself is the key it binds to, and renaming a field changes which key
 * fills it. Under [DataContract], a new field must also get [DataMember], or the serializer skips
 * it.
 */
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.EventProperties
{
    /// <summary>
    /// One hardware event. The member names are snake_case and mirror event keys.
    /// </summary>
    [DataContract]
    public class HardwareEvent
    {
        /// <summary>
        /// Most members are nullable, so a missing key stays null. This keeps "absent" distinct
        /// from false or 0.
        /// </summary>
        [DataMember] public byte? alarm_ack_blue_channel;
        /// <summary>
        /// The three alarm_ack_*_channel bytes form one colour and alarm_red/green/blue_channel
        /// form another. Each channel can only hold 0 through 255, so a wider number cannot be
        /// stored here.
        /// </summary>
        [DataMember] public byte? alarm_ack_green_channel;
        [DataMember] public byte? alarm_ack_red_channel;
        /// <summary>
        /// A bool? has three states: true, false, or null when the key was missing.
        /// </summary>
        [DataMember] public bool? alarm_active_alarm;
        [DataMember] public bool? alarm_aggregate_alarm;
        [DataMember] public byte? alarm_blue_channel;
        [DataMember] public bool? alarm_change_response;
        [DataMember] public bool? alarm_display_alarm;
        [DataMember] public bool? alarm_display_map;
        [DataMember] public bool? alarm_do_not_delete_on_acknowledge;
        [DataMember] public byte? alarm_green_channel;
        [DataMember] public bool? alarm_login_required_for_acknowledge;
        [DataMember] public bool? alarm_must_acknowledge;
        [DataMember] public bool? alarm_must_mark_in_progress;
        [DataMember] public bool? alarm_print_alarm;
        /// <summary>
        /// Priority is also a byte, so it spans 0 through 255.
        /// </summary>
        [DataMember] public byte? alarm_priority;
        [DataMember] public byte? alarm_red_channel;
        [DataMember] public bool? alarm_response_required;
        [DataMember] public bool? alarm_show_cardholder;
        [DataMember] public bool? alarm_video_verify;
        [DataMember] public bool? alarm_visual_notification;
        /// <summary>
        /// Strings need no ? because a reference type already stays null when its key is absent.
        /// </summary>
        [DataMember] public string associated_text;
        [DataMember] public string business_event_class;
        [DataMember] public string domain;
        [DataMember] public string event_parameter;
        /// <summary>
        /// Event type and subtype are separate numbers, and nothing here checks one against the
        /// other.
        /// </summary>
        [DataMember] public int? event_subtype;
        [DataMember] public int? event_type;
        [DataMember] public string initiating_event_id;
        [DataMember] public string segment_id;
        [DataMember] public string source;
        /// <summary>
        /// A numeric timestamp. The video times and timestamp_processed below are kept as strings.
        /// </summary>
        [DataMember] public long? timestamp;
        [DataMember] public string version;
        [DataMember] public string video_channel;
        /// <summary>
        /// Start and end times are kept as raw text. Nothing here parses them, so any reader must
        /// do its own conversion.
        /// </summary>
        [DataMember] public string video_start_time;
        [DataMember] public string video_end_time;
        [DataMember] public int? transmitter_id;
        [DataMember] public int? transmitter_input_id;
        [DataMember] public int? intrusion_area_id;
        /// <summary>
        /// The intrusion user id is text while the intrusion area id beside it is a number, so the
        /// two ids do not share a type.
        /// </summary>
        [DataMember] public string intrusion_user_id;
        [DataMember] public int? receiver_area_id;
        [DataMember] public int? receiver_controller_id;
        [DataMember] public int? receiver_line_number;
        [DataMember] public string intercom_data;
        [DataMember] public int? intercom_line_number;
        [DataMember] public string alarm_id;
        [DataMember] public string alarm_name;
        /// <summary>
        /// controller_id, device_id and subdevice_id are not nullable, so an absent key reads as 0
        /// and cannot be told apart from a real 0.
        /// </summary>
        [DataMember] public int controller_id;
        [DataMember] public string controller_name;
        [DataMember] public int device_id;
        [DataMember] public int? device_type;
        [DataMember] public string event_parameter_description;
        [DataMember] public string event_source_name;
        [DataMember] public string controller_time_zone_id;
        [DataMember] public string serial_number;
        [DataMember] public int subdevice_id;
        [DataMember] public string timestamp_processed;
        [DataMember] public int? badge_id;
        /// <summary>
        /// The only unsigned member, so negative values cannot be held.
        /// </summary>
        [DataMember] public uint? badge_issue_code;
        [DataMember] public int? biometric_score;
        [DataMember] public int? asset_id;
        [DataMember] public int? asset_event_type;
        [DataMember] public int? asset_event_subtype;
        [DataMember] public string badge_key;
        [DataMember] public string badge_status_name;
        [DataMember] public string badge_type_name;
        [DataMember] public string cardholder_first_name;
        [DataMember] public string cardholder_key;
        [DataMember] public string cardholder_last_name;
        [DataMember] public int? area_apb_id;
        [DataMember] public bool? access_granted_entry_made;
        /// <summary>
        /// The entering and exiting area ids are strings, unlike the numeric area_apb_id above.
        /// </summary>
        [DataMember] public string area_entering_id;
        [DataMember] public string area_entering_name;
        [DataMember] public string area_exiting_id;
        [DataMember] public string area_exiting_name;
        [DataMember] public string badge_extended_id;
        [DataMember] public string controller_segment_id;
        [DataMember] public string device_name;
        [DataMember] public string intelligent_video;
        [DataMember] public string acknowledge_status;

        /// <summary>
        /// user_id and event_id sit after a blank line but are ordinary members like the rest.
        /// event_id is a separate field from initiating_event_id above.
        /// </summary>
        [DataMember] public string user_id;
        [DataMember] public string event_id;
    }
}
