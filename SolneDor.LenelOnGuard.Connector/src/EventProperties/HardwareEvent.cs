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
        public byte? alarm_ack_blue_channel;
        public byte? alarm_ack_green_channel;
        public byte? alarm_ack_red_channel;
        public bool? alarm_active_alarm;
        public bool? alarm_aggregate_alarm;
        public byte? alarm_blue_channel;
        public bool? alarm_change_response;
        public bool? alarm_display_alarm;
        public bool? alarm_display_map;
        public bool? alarm_do_not_delete_on_acknowledge;
        public byte? alarm_green_channel;
        public bool? alarm_login_required_for_acknowledge;
        public bool? alarm_must_acknowledge;
        public bool? alarm_must_mark_in_progress;
        public bool? alarm_print_alarm;
        public byte? alarm_priority;
        public byte? alarm_red_channel;
        public bool? alarm_response_required;
        public bool? alarm_show_cardholder;
        public bool? alarm_video_verify;
        public bool? alarm_visual_notification;
        public string associated_text;
        public string business_event_class;
        public string domain;
        public string event_parameter;
        public int? event_subtype;
        public int? event_type;
        public string initiating_event_id;
        public string segment_id;
        public string source;
        /// <summary>
        /// A numeric timestamp. The video times and timestamp_processed below are kept as strings.
        /// </summary>
        public long? timestamp;
        public string version;
        public string video_channel;
        public string video_start_time;
        public string video_end_time;
        public int? transmitter_id;
        public int? transmitter_input_id;
        public int? intrusion_area_id;
        public string intrusion_user_id;
        public int? receiver_area_id;
        public int? receiver_controller_id;
        public int? receiver_line_number;
        public string intercom_data;
        public int? intercom_line_number;
        public string alarm_id;
        public string alarm_name;
        /// <summary>
        /// controller_id, device_id and subdevice_id are not nullable, so an absent key reads as 0
        /// and cannot be told apart from a real 0.
        /// </summary>
        public int controller_id;
        public string controller_name;
        public int device_id;
        public int? device_type;
        public string event_parameter_description;
        public string event_source_name;
        public string controller_time_zone_id;
        public string serial_number;
        public int subdevice_id;
        public string timestamp_processed;
        public int? badge_id;
        /// <summary>
        /// The only unsigned member, so negative values cannot be held.
        /// </summary>
        public uint? badge_issue_code;
        public int? biometric_score;
        public int? asset_id;
        public int? asset_event_type;
        public int? asset_event_subtype;
        public string badge_key;
        public string badge_status_name;
        public string badge_type_name;
        public string cardholder_first_name;
        public string cardholder_key;
        public string cardholder_last_name;
        public int? area_apb_id;
        public bool? access_granted_entry_made;
        public string area_entering_id;
        public string area_entering_name;
        public string area_exiting_id;
        public string area_exiting_name;
        public string badge_extended_id;
        public string controller_segment_id;
        public string device_name;
        public string intelligent_video;
        public string acknowledge_status;

        public string user_id;
        public string event_id;
    }
}
