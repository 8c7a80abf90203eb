/*
 * Defines the playback enums used by the archive controls, plus ArchiveConstants, an abstract,
 * static-only holder of resource keys, list column indices and a ResourceManager. GetString(key)
 * first applies the configured culture to the current thread, then looks the key up in the
 * assembly's embedded resources. It logs and returns an empty string when the lookup throws. The
 * overload that takes a WinForms Control runs the same lookup on that control's thread when the
 * caller is on a different one.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    /// <summary>
    /// Members take implicit positional values 0 to 11. Sync and Separator have no PlayState
    /// counterpart, so integer casts between the two enums do not line up: Buttons.PlayBackward is
    /// 1, while PlayState.PlayBackward is 0.
    /// </summary>
    public enum Buttons
    {
        Sync,
        PlayBackward,
        StepBackward,
        FastBackward,
        StepForward,
        PlayForward,
        FastForward,
        Pause,
        Stop,
        Separator,
        SlowForward,
        SlowBackward
    };
    /// <summary>
    /// Only these two modes exist, so a flag test or an if/else covers every value.
    /// </summary>
    public enum PlayMode
    {
        JumpOnGaps,
        StopOnGaps
    }

    /// <summary>
    /// Ten states with implicit values 0 to 9; the member names match Buttons, but the numbers do
    /// not, for the reason given on Buttons.
    /// </summary>
    public enum PlayState
    {
        PlayBackward,
        StepBackward,
        FastBackward,
        StepForward,
        PlayForward,
        FastForward,
        Pause,
        Stop,
        SlowForward,
        SlowBackward
    };

    /// <summary>
    /// Provide access to constants in a simple way.
    /// A suitable Resourcefile has to exists.
    /// </summary>
    public abstract class ArchiveConstants
    {
        #region Fields

        private const String _class = "Constants";

        /// <summary>
        /// The logger is keyed by the type found through reflection during type initialization,
        /// which is ArchiveConstants itself.
        /// </summary>
        private static readonly ILogger _log = LoggerFactory.GetLogger(
          MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// count of columns in the different lists
        /// </summary>
        public const int COL_COUNT = 4;

        /// <summary>
        /// Indices 0 to 3 cover the COL_COUNT columns. INDEX_TIME is Int32.MaxValue, which lies
        /// outside that 0 to 3 range, so it never addresses one of the four columns directly.
        /// </summary>
        public const int INDEX_PRIORITY = 0;
        public const int INDEX_NAME = 1;
        public const int INDEX_STATUS = 2;
        public const int INDEX_DATE = 3;
        public const int INDEX_TIME = Int32.MaxValue;

        /// <summary>
        /// Every STR_ constant is a resource key meant for GetString. Lookups use the string
        /// verbatim, so the text here must match the entry name in the resource file exactly.
        /// </summary>
        public const string STR_PRIORITY = "List.Priority";
        public const string STR_NAME = "List.Name";
        public const string STR_STATUS = "List.Status";
        public const string STR_DATE = "List.Date";
        public const string STR_TIME = "List.Time";
        public const string STR_START = "List.Start";
        public const string STR_STOP = "List.Stop";

        /// <summary>
        /// Each status key is an independent entry; nothing in this class ties "Processed" and
        /// "Open" together.
        /// </summary>
        public const string STR_PROCESSED = "Status.Processed";

        public const string STR_OPEN = "Status.Open";
        /// <summary>
        /// The _MSG and _DESC keys are separate entries, and each is fetched with its own GetString
        /// call.
        /// </summary>
        public const string STR_ERROR_NO_SELECTION_MSG = "Error.NoSelectionMsg";
        public const string STR_ERROR_NO_SELECTION_DESC = "Error.NoSelectionDesc";

        /// <summary>
        /// Besides the base trackbar key, there are three variants (real-time, whole number,
        /// fraction), each looked up on its own.
        /// </summary>
        public const string STR_TOOLTIP_SPEED_TRACKBAR = "Tooltip.SpeedTrackbar";
        public const string STR_TOOLTIP_SPEED_TRACKBAR_RT = "Tooltip.SpeedTrackbarRealtime";
        public const string STR_TOOLTIP_SPEED_TRACKBAR_WHOLE = "Tooltip.SpeedTrackbarWholeNumber";
        public const string STR_TOOLTIP_SPEED_TRACKBAR_FRACTION = "Tooltip.SpeedTrackbarFraction";
        public const string STR_TOOLTIP_BUTTON_LAST = "Tooltip.ButtonLast";
        public const string STR_TOOLTIP_BUTTON_FIRST = "Tooltip.ButtonFirst";
        public const string STR_TOOLTIP_BUTTON_RANGE = "Tooltip.ButtonRange";

        /// <summary>
        /// Separators are mixed within this group: "ImageExport.SuccessMsg" uses a dot, while
        /// "ImageExport_SuccessQueuedMsg" and "ImageExport_ServerPath" use an underscore. Since
        /// matching is exact, each key must keep the spelling of its resource entry.
        /// </summary>
        public const string STR_IMAGEEXPORT_SUCCESS_MSG = "ImageExport.SuccessMsg";
        public const string STR_IMAGEEXPORT_SUCCESS_QUEUED_MSG = "ImageExport_SuccessQueuedMsg";
        public const string STR_IMAGEEXPORT_SUCCESS_DESC = "ImageExport.SuccessDesc";
        public const string STR_IMAGEEXPORT_INVALID_MSG = "ImageExport.InvalidMsg";
        public const string STR_IMAGEEXPORT_RANGE_EMPTY = "ImageExport.RangeEmpty";
        public const string STR_IMAGEEXPORT_PATH_EMPTY = "ImageExport.PathEmpty";
        public const string STR_IMAGEEXPORT_PASS_EMPTY = "ImageExport.PassEmpty";
        public const string STR_IMAGEEXPORT_PASS_NOT_EQUAL = "ImageExport.PassNotEqual";
        public const string STR_IMAGEEXPORT_TRACK_NO_SELECTION = "ImageExport.TrackNoSelection";
        public const string STR_IMAGEEXPORT_SERVER_PATH = "ImageExport_ServerPath";

        /// <summary>
        /// The AviExport keys all use a dot after the prefix, unlike the underscore-separated audio
        /// and write-protection keys further down.
        /// </summary>
        public const string STR_AVIEXPORT_CANCEL = "AviExport.Cancel";
        public const string STR_AVIEXPORT_START = "AviExport.Start";
        public const string STR_AVIEXPORT_MSG = "AviExport.Msg";
        public const string STR_AVIEXPORT_QUESTION = "AviExport.Question";

        /// <summary>
        /// The height and width keys come in three parallel pairs (8, Small, Big), and each one is
        /// a separate resource entry.
        /// </summary>
        public const string STR_AVIEXPORT_HEIGHT_8 = "AviExport.Height8";
        public const string STR_AVIEXPORT_HEIGHT_SMALL = "AviExport.HeightSmall";
        public const string STR_AVIEXPORT_HEIGHT_BIG = "AviExport.HeightBig";
        public const string STR_AVIEXPORT_WIDTH_8 = "AviExport.Width8";
        public const string STR_AVIEXPORT_WIDTH_SMALL = "AviExport.WidthSmall";
        public const string STR_AVIEXPORT_WIDTH_BIG = "AviExport.WidthBig";
        public const string STR_AVIEXPORT_DURATION = "AviExport.Duration";
        public const string STR_AVIEXPORT_COMPRESSION_UNCOMPRESSED = "AviExport.CompressionUncompressed";
        public const string STR_AVIEXPORT_COMPRESSION_NONE = "AviExport.CompressionNone";
        public const string STR_AVIEXPORT_FORMAT_AVI = "AviExport.FormatAVI";
        public const string STR_AVIEXPORT_FORMAT_JPEG = "AviExport.FormatJPEG";
        public const string STR_AVIEXPORT_FORMAT_MXG = "AviExport.FormatMXG";
        public const string STR_AVIEXPORT_FILE_EXISTS = "AviExport.FileExists";
        public const string STR_AVIEXPORT_RESOLUTION_CHANGED = "AviExport.ResolutionChanged";
        public const string STR_AVIEXPORT_FRAMERATE_CHANGED = "AviExport.FramerateChanged";
        public const string STR_AVIEXPORT_SETAVIRUNTIME = "AviExport.SetAviRuntime";
        public const string STR_AVIEXPORT_SETAVIRUNTIME_TITLE = "AviExport.SetAviRuntimeTitle";
        public const string STR_AVIEXPORT_ERROR_MSG = "AviExport.ErrorMsg";
        public const string STR_AVIEXPORT_ERROR_DESC = "AviExport.ErrorDesc";
        public const string STR_AVIEXPORT_ERROR_OK_MSG = "AviExport.ErrorOKMsg";
        public const string STR_AVIEXPORT_ERROR_OK_DESC = "AviExport.ErrorOKDesc";
        public const string STR_AVIEXPORT_ERROR_ABORTED_MSG = "AviExport.ErrorAbortedMsg";
        public const string STR_AVIEXPORT_ERROR_ABORTED_DESC = "AviExport.ErrorAbortedDesc";
        public const string STR_AVIEXPORT_ERROR_FILEACCESS_DESC = "AviExport.ErrorFileAccessDesc";

        /// <summary>
        /// As with every key here, a name absent from the resources makes GetString return null,
        /// not the key text.
        /// </summary>
        public const string STR_ALARM_DETAILS_UNKNOWN_CALLEE = "Alarm.DetailsUnknownCallee";

        /// <summary>
        /// The two filter-time description keys share a single message key.
        /// </summary>
        public const string STR_ERROR_FILTER_TIME_MSG = "Error.FilterTimeMsg";
        
        public const string STR_ERROR_FILTER_TIME1_DESC = "Error.FilterTime1Desc";
        public const string STR_ERROR_FILTER_TIME2_DESC = "Error.FilterTime2Desc";
        public const string STR_ERROR_FILTER_ALARMS_MSG = "Error.FilterAlarmCountMsg";
        public const string STR_ERROR_FILTER_ALARMS_DESC = "Error.FilterAlarmCountDesc";
        public const string STR_ERROR_FILTER_VIDEOSOURCES_MSG = "Error.FilterVideoSourcesCountMsg";
        public const string STR_ERROR_FILTER_VIDEOSOURCES_DESC = "Error.FilterVideoSourcesCountDesc";

        /// <summary>
        /// Paired _MSG and _DESC keys, like the filter errors above.
        /// </summary>
        public const string STR_ERROR_TOO_MANY_ALARMS_MSG = "Error.TooManyAlarmsMsg";
        public const string STR_ERROR_TOO_MANY_ALARMS_DESC = "Error.TooManyAlarmsDesc";
        public const string STR_ERROR_TOO_MANY_RECORDINGS_MSG = "Error.TooManyRecordingsMsg";
        public const string STR_ERROR_TOO_MANY_RECORDINGS_DESC = "Error.TooManyRecordingsDesc";

        /// <summary>
        /// The constant name and its key text are spelled differently ("UNKNWON" versus "Unknown");
        /// only the key text matters for the lookup.
        /// </summary>
        public const string STR_UNKNWON = "String.Unknown";

        // Tooltip
        public const string STR_TOOLTIP_BUTTON_SYNC = "Tooltip.ButtonSync";
        /// <summary>
        /// The on and off variants are separate entries from the base sync tooltip key above.
        /// </summary>
        public const string STR_TOOLTIP_BUTTON_SYNC_ON = "Tooltip.ButtonSyncOn";
        public const string STR_TOOLTIP_BUTTON_SYNC_OFF = "Tooltip.ButtonSyncOff";
        public const string STR_TOOLTIP_BUTTON_PLAY_FORWARD = "Tooltip.ButtonPlayForward";
        public const string STR_TOOLTIP_BUTTON_PLAY_BACK = "Tooltip.ButtonPlayBackward";
        public const string STR_TOOLTIP_BUTTON_STEP_FORWARD = "Tooltip.ButtonStepForward";
        public const string STR_TOOLTIP_BUTTON_STEP_BACK = "Tooltip.ButtonStepBackward";
        public const string STR_TOOLTIP_BUTTON_FAST_FORWARD = "Tooltip.ButtonFastForward";
        public const string STR_TOOLTIP_BUTTON_FAST_BACK = "Tooltip.ButtonFastBackward";
        public const string STR_TOOLTIP_BUTTON_ALARM_FORWARD = "Tooltip.ButtonAlarmForward";
        public const string STR_TOOLTIP_BUTTON_STOP = "Tooltip.ButtonStop";
        public const string STR_TOOLTIP_BUTTON_PAUSE = "Tooltip.ButtonPause";
        public const string STR_TOOLTIP_BUTTON_SLOW_BACKWARD = "Tooltip.ButtonSlowForward";
        public const string STR_TOOLTIP_BUTTON_SLOW_FORWARD = "Tooltip.ButtonSlowBackward";

        /// <summary>
        /// Three user-comment states, each a separate resource entry.
        /// </summary>
        public const string STR_USERCOMMENT_ACCEPTED = "UserComment.Accepted";
        public const string STR_USERCOMMENT_REJECTED = "UserComment.Rejected";
        public const string STR_USERCOMMENT_DEFERRED = "UserComment.Deferred";

        public const string STR_ALARMDETAILS_MANUAL_NOCOMMENT = "AlarmDetals.ManualRecordingWithoutComment";
        public const string STR_ALARMDETAILS_MANUAL_COMMENT = "AlarmDetals.ManualRecordingWithComment";

        // Audio
        public const string STR_ARCHIVE_AUDIO_DELETE_AUDIO = "ArchiveAudio_DeleteAudio";
        /// <summary>
        /// These audio keys use an underscore separator, unlike the dotted keys above.
        /// </summary>
        public const string STR_ARCHIVE_AUDIO_WAV_EXPORT = "ArchiveAudio_WavExport";
        public const string STR_ARCHIVE_AUDIO_CANCEL = "ArchiveAudio_Cancel";

        //WriteProtection
        public const string STR_ARCHIVE_WRITEPROTECTION_SET_SUCCESS_MSG = "WriteProtection_SetSuccess_Msg";
        /// <summary>
        /// Write-protection keys also use underscores, and their _Msg and _Desc suffixes are
        /// mixed-case, unlike the upper-case suffixes of the dotted keys.
        /// </summary>
        public const string STR_ARCHIVE_WRITEPROTECTION_SET_TIMERANGE_DESC = "WriteProtection_SetTimeRange_Desc";
        public const string STR_ARCHIVE_WRITEPROTECTION_SET_FAILURE_MSG = "WriteProtection_SetFailure_Msg";
        public const string STR_ARCHIVE_WRITEPROTECTION_SET_PARTIAL_FAILURE_MSG = "WriteProtection_SetPartialFailure_Msg";

        #endregion

        #region Properties (static only)

        // ResourceName of Resourcefile ( Assemblyname + Resourcename )
        public static string RES_NAME = typeof (ArchiveConstants).Namespace + ".Archive.Resource1";

        // ResourceManager to access it.
        public static ResourceManager Resources = new ResourceManager(RES_NAME, typeof (ArchiveConstants).Assembly);

        #endregion

        #region Methods (static only)

        /// <summary>
        /// Helper function for the different access its more save to use.
        /// </summary>
        /// <param name="key">key to access the Constants</param>
        /// <returns>the required constant</returns>
        public static string GetString(string key)
        {
            // The culture is applied on every call and sets CurrentCulture as well as
            // CurrentUICulture, so number and date formatting on this thread change too. A null
            // configured culture leaves the thread as it was.
            if (SolneDor.Base.Configuration.ConfigurationManager.Conf.Culture != null)
            {
                Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.Culture;
                Thread.CurrentThread.CurrentUICulture = ConfigurationManager.Conf.Culture;
            }

            // The empty string survives only if the lookup throws, for example when the resource
            // set itself cannot be found. A missing key returns null from ResourceManager without
            // an exception, so callers can receive either null or "".
            string s = "";

            try
            {
                // Resources was built from RES_NAME, which here evaluates to
                // "SolneDor.Controls.Archive.Resource1". Static initializers run in textual order,
                // so RES_NAME must stay declared above Resources. The lookup uses the
                // CurrentUICulture set just above and falls back to the neutral resources.
                s = Resources.GetString(key);
            }
            catch (Exception e)
            {
                // The key and the full exception text are logged, and the exception is not
                // rethrown, so the caller always gets a return value.
                _log.Error("GetString", "[Constants.GetString] Could not get String for key [ " + key + " ]" + e.ToString());
            }
            return s;
        }

        /// <summary>
        /// Matches the one-argument GetString overload, so it can be wrapped in a Delegate for
        /// Control.Invoke.
        /// </summary>
        private delegate String RMDelegate(String str);

        public static string GetString(string key, Control ctrl)
        {
            // InvokeRequired is true when the caller is not on ctrl's creating thread. Invoke then
            // runs GetString synchronously on that thread, so the culture change lands on the UI
            // thread instead of the caller's. A null ctrl throws here.
            if (ctrl.InvokeRequired)
            {
                // Invoke returns object, and the "as string" cast passes through a null result
                // unchanged.
                return ctrl.Invoke(new RMDelegate(GetString), new object[] { key}) as string;
            }
            // When already on the control's thread, the lookup is done directly, with the same
            // culture side effect on this thread.
            return GetString(key);
        }

        #endregion
    }
}
