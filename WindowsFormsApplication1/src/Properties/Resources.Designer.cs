using System.Drawing;
using System.Globalization;
using System.Resources;

namespace WindowsFormsApplication1.Properties
{
    /// <summary>The program's images, kept in Resources.resx.</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("WindowsFormsApplication1.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap Am5 { get { return (Bitmap)ResourceManager.GetObject("Am5", Culture); } }
        internal static Bitmap Arm { get { return (Bitmap)ResourceManager.GetObject("Arm", Culture); } }
        internal static Bitmap Arm_disable { get { return (Bitmap)ResourceManager.GetObject("Arm_disable", Culture); } }
        internal static Bitmap Arm_on { get { return (Bitmap)ResourceManager.GetObject("Arm_on", Culture); } }
        internal static Bitmap Calendar_disable { get { return (Bitmap)ResourceManager.GetObject("Calendar_disable", Culture); } }
        internal static Bitmap Closed_relay { get { return (Bitmap)ResourceManager.GetObject("Closed_relay", Culture); } }
        internal static Bitmap Closed_relay_disable { get { return (Bitmap)ResourceManager.GetObject("Closed_relay_disable", Culture); } }
        internal static Bitmap Closed_relay_on { get { return (Bitmap)ResourceManager.GetObject("Closed_relay_on", Culture); } }
        internal static Bitmap Disarm { get { return (Bitmap)ResourceManager.GetObject("Disarm", Culture); } }
        internal static Bitmap Disarm_disable { get { return (Bitmap)ResourceManager.GetObject("Disarm_disable", Culture); } }
        internal static Bitmap Disarm_on { get { return (Bitmap)ResourceManager.GetObject("Disarm_on", Culture); } }
        internal static Bitmap Forward_disable { get { return (Bitmap)ResourceManager.GetObject("Forward_disable", Culture); } }
        internal static Bitmap Forward_to_end { get { return (Bitmap)ResourceManager.GetObject("Forward_to_end", Culture); } }
        internal static Bitmap Input_tiny { get { return (Bitmap)ResourceManager.GetObject("Input_tiny", Culture); } }
        internal static Bitmap Input_tiny_disabled { get { return (Bitmap)ResourceManager.GetObject("Input_tiny_disabled", Culture); } }
        internal static Bitmap Live_disable { get { return (Bitmap)ResourceManager.GetObject("Live_disable", Culture); } }
        internal static Bitmap Open_relay { get { return (Bitmap)ResourceManager.GetObject("Open_relay", Culture); } }
        internal static Bitmap Open_relay_disable { get { return (Bitmap)ResourceManager.GetObject("Open_relay_disable", Culture); } }
        internal static Bitmap Open_relay_on { get { return (Bitmap)ResourceManager.GetObject("Open_relay_on", Culture); } }
        internal static Bitmap Play_disable { get { return (Bitmap)ResourceManager.GetObject("Play_disable", Culture); } }
        internal static Bitmap Playback_disable { get { return (Bitmap)ResourceManager.GetObject("Playback_disable", Culture); } }
        internal static Bitmap Playback_on { get { return (Bitmap)ResourceManager.GetObject("Playback_on", Culture); } }
        internal static Bitmap Preset1_on { get { return (Bitmap)ResourceManager.GetObject("Preset1_on", Culture); } }
        internal static Bitmap Preset2 { get { return (Bitmap)ResourceManager.GetObject("Preset2", Culture); } }
        internal static Bitmap Preset2_on { get { return (Bitmap)ResourceManager.GetObject("Preset2_on", Culture); } }
        internal static Bitmap Preset3 { get { return (Bitmap)ResourceManager.GetObject("Preset3", Culture); } }
        internal static Bitmap Preset3_on { get { return (Bitmap)ResourceManager.GetObject("Preset3_on", Culture); } }
        internal static Bitmap Preset4 { get { return (Bitmap)ResourceManager.GetObject("Preset4", Culture); } }
        internal static Bitmap Preset4_on { get { return (Bitmap)ResourceManager.GetObject("Preset4_on", Culture); } }
        internal static Bitmap Preset5 { get { return (Bitmap)ResourceManager.GetObject("Preset5", Culture); } }
        internal static Bitmap Preset5_on { get { return (Bitmap)ResourceManager.GetObject("Preset5_on", Culture); } }
        internal static Bitmap Rewind_disable { get { return (Bitmap)ResourceManager.GetObject("Rewind_disable", Culture); } }
        internal static Bitmap alarm_off { get { return (Bitmap)ResourceManager.GetObject("alarm_off", Culture); } }
        internal static Bitmap alarm_on { get { return (Bitmap)ResourceManager.GetObject("alarm_on", Culture); } }
        internal static Bitmap area_tiny { get { return (Bitmap)ResourceManager.GetObject("area_tiny", Culture); } }
        internal static Bitmap arrow_down { get { return (Bitmap)ResourceManager.GetObject("arrow_down", Culture); } }
        internal static Bitmap arrow_down_left { get { return (Bitmap)ResourceManager.GetObject("arrow_down_left", Culture); } }
        internal static Bitmap arrow_down_right { get { return (Bitmap)ResourceManager.GetObject("arrow_down_right", Culture); } }
        internal static Bitmap arrow_front { get { return (Bitmap)ResourceManager.GetObject("arrow_front", Culture); } }
        internal static Bitmap arrow_front_left { get { return (Bitmap)ResourceManager.GetObject("arrow_front_left", Culture); } }
        internal static Bitmap arrow_left { get { return (Bitmap)ResourceManager.GetObject("arrow_left", Culture); } }
        internal static Bitmap arrow_right { get { return (Bitmap)ResourceManager.GetObject("arrow_right", Culture); } }
        internal static Bitmap arrow_up_right { get { return (Bitmap)ResourceManager.GetObject("arrow_up_right", Culture); } }
        internal static Bitmap arrrowdown { get { return (Bitmap)ResourceManager.GetObject("arrrowdown", Culture); } }
        internal static Bitmap calendar { get { return (Bitmap)ResourceManager.GetObject("calendar", Culture); } }
        internal static Bitmap calendar_on { get { return (Bitmap)ResourceManager.GetObject("calendar_on", Culture); } }
        internal static Bitmap cameraAck { get { return (Bitmap)ResourceManager.GetObject("cameraAck", Culture); } }
        internal static Bitmap cameraNotAck { get { return (Bitmap)ResourceManager.GetObject("cameraNotAck", Culture); } }
        internal static Bitmap camera_disconnected { get { return (Bitmap)ResourceManager.GetObject("camera_disconnected", Culture); } }
        internal static Bitmap camera_record { get { return (Bitmap)ResourceManager.GetObject("camera_record", Culture); } }
        internal static Bitmap camera_tiny { get { return (Bitmap)ResourceManager.GetObject("camera_tiny", Culture); } }
        internal static Bitmap check { get { return (Bitmap)ResourceManager.GetObject("check", Culture); } }
        internal static Bitmap com_failure { get { return (Bitmap)ResourceManager.GetObject("com_failure", Culture); } }
        internal static Bitmap com_ok { get { return (Bitmap)ResourceManager.GetObject("com_ok", Culture); } }
        internal static Bitmap com_ok2 { get { return (Bitmap)ResourceManager.GetObject("com_ok2", Culture); } }
        internal static Bitmap database_connected { get { return (Bitmap)ResourceManager.GetObject("database_connected", Culture); } }
        internal static Bitmap database_down { get { return (Bitmap)ResourceManager.GetObject("database_down", Culture); } }
        internal static Bitmap database_redundant { get { return (Bitmap)ResourceManager.GetObject("database_redundant", Culture); } }
        internal static Bitmap date_and_time_copy { get { return (Bitmap)ResourceManager.GetObject("date_and_time_copy", Culture); } }
        internal static Bitmap door_closed_lock { get { return (Bitmap)ResourceManager.GetObject("door_closed_lock", Culture); } }
        internal static Bitmap door_closed_unlock { get { return (Bitmap)ResourceManager.GetObject("door_closed_unlock", Culture); } }
        internal static Bitmap door_open_lock { get { return (Bitmap)ResourceManager.GetObject("door_open_lock", Culture); } }
        internal static Bitmap door_open_unlock { get { return (Bitmap)ResourceManager.GetObject("door_open_unlock", Culture); } }
        internal static Bitmap forward { get { return (Bitmap)ResourceManager.GetObject("forward", Culture); } }
        internal static Bitmap forward_on { get { return (Bitmap)ResourceManager.GetObject("forward_on", Culture); } }
        internal static Bitmap live1 { get { return (Bitmap)ResourceManager.GetObject("live1", Culture); } }
        internal static Bitmap live_on { get { return (Bitmap)ResourceManager.GetObject("live_on", Culture); } }
        internal static Bitmap logo_DDS { get { return (Bitmap)ResourceManager.GetObject("logo_DDS", Culture); } }
        internal static Bitmap mute_blue { get { return (Bitmap)ResourceManager.GetObject("mute_blue", Culture); } }
        internal static Bitmap mute_green { get { return (Bitmap)ResourceManager.GetObject("mute_green", Culture); } }
        internal static Bitmap numberHolder { get { return (Bitmap)ResourceManager.GetObject("numberHolder", Culture); } }
        internal static Bitmap panel { get { return (Bitmap)ResourceManager.GetObject("panel", Culture); } }
        internal static Bitmap pause2 { get { return (Bitmap)ResourceManager.GetObject("pause2", Culture); } }
        internal static Bitmap pause_disable { get { return (Bitmap)ResourceManager.GetObject("pause_disable", Culture); } }
        internal static Bitmap pause_on { get { return (Bitmap)ResourceManager.GetObject("pause_on", Culture); } }
        internal static Bitmap play { get { return (Bitmap)ResourceManager.GetObject("play", Culture); } }
        internal static Bitmap play_on { get { return (Bitmap)ResourceManager.GetObject("play_on", Culture); } }
        internal static Bitmap playback { get { return (Bitmap)ResourceManager.GetObject("playback", Culture); } }
        internal static Bitmap preset1 { get { return (Bitmap)ResourceManager.GetObject("preset1", Culture); } }
        internal static Bitmap preset6 { get { return (Bitmap)ResourceManager.GetObject("preset6", Culture); } }
        internal static Bitmap preset6_on { get { return (Bitmap)ResourceManager.GetObject("preset6_on", Culture); } }
        internal static Bitmap ptz { get { return (Bitmap)ResourceManager.GetObject("ptz", Culture); } }
        internal static Bitmap reader_tiny { get { return (Bitmap)ResourceManager.GetObject("reader_tiny", Culture); } }
        internal static Bitmap reader_tiny_disabled { get { return (Bitmap)ResourceManager.GetObject("reader_tiny_disabled", Culture); } }
        internal static Bitmap record { get { return (Bitmap)ResourceManager.GetObject("record", Culture); } }
        internal static Bitmap rewind { get { return (Bitmap)ResourceManager.GetObject("rewind", Culture); } }
        internal static Bitmap rewind_on { get { return (Bitmap)ResourceManager.GetObject("rewind_on", Culture); } }
        internal static Bitmap rewind_to_beginning { get { return (Bitmap)ResourceManager.GetObject("rewind_to_beginning", Culture); } }
        internal static Bitmap root_tiny { get { return (Bitmap)ResourceManager.GetObject("root_tiny", Culture); } }
        internal static Bitmap slowmotion { get { return (Bitmap)ResourceManager.GetObject("slowmotion", Culture); } }
        internal static Bitmap snapshot { get { return (Bitmap)ResourceManager.GetObject("snapshot", Culture); } }
        internal static Bitmap snapshot_disable { get { return (Bitmap)ResourceManager.GetObject("snapshot_disable", Culture); } }
        internal static Bitmap sound_blue { get { return (Bitmap)ResourceManager.GetObject("sound_blue", Culture); } }
        internal static Bitmap sound_green { get { return (Bitmap)ResourceManager.GetObject("sound_green", Culture); } }
        internal static Bitmap unknown_contact { get { return (Bitmap)ResourceManager.GetObject("unknown_contact", Culture); } }
        internal static Bitmap zoomIn { get { return (Bitmap)ResourceManager.GetObject("zoomIn", Culture); } }
        internal static Bitmap zoomOut { get { return (Bitmap)ResourceManager.GetObject("zoomOut", Culture); } }
    }
}
