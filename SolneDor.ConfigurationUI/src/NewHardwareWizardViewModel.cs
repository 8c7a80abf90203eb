/*
 * Sets up a newly added video device through a multi-page wizard. It loads the device's entity
 * tree, exposes image, streaming, recording-limit, digital I/O and motion detection settings as
 * WPF dependency properties and lists, and writes the choices back to the entities. The
 * constructor builds empty list view models and default values. Init then fetches the server
 * entity and its video source, fills the lists from the device definition and links each page to
 * its next and previous page by looking names up in WizardPages, so that list needs its pages
 * before Init runs. UpdateEntity saves the I/O, motion detection and video source entities, while
 * change callbacks keep the page links and the limit texts in step with toggles.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Xceed.Wpf.Toolkit;
using OemResources = SolneDor.TextResources.OemResources;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Derives from DependencyObject so each wizard setting is a dependency property with optional
  /// change callbacks; like any DependencyObject it must be used from the thread that created it.
  /// </summary>
  public class NewHardwareWizardViewModel : DependencyObject
  {
    #region DependencyProperties
    /// <summary>
    /// Set once in the constructor from the wizard title resource followed by manufacturer, device
    /// name and entity name.
    /// </summary>
    public static readonly DependencyProperty WindowTextProperty =
        DependencyProperty.Register("WindowText", typeof(string), typeof(NewHardwareWizardViewModel));

    public string WindowText
    {
      get { return (string)GetValue(WindowTextProperty); }
      set { SetValue(WindowTextProperty, value); }
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(NewHardwareWizardViewModel));

    public string Title
    {
      get { return (string)GetValue(TitleProperty); }
      set { SetValue(TitleProperty, value); }
    }

    /// <summary>
    /// Holds a warning text for one manufacturer only; for every other device the constructor sets
    /// it to an empty string.
    /// </summary>
    public static readonly DependencyProperty WarningSanyoMessageProperty =
        DependencyProperty.Register("WarningSanyoMessage", typeof(string), typeof(NewHardwareWizardViewModel));

    public string WarningSanyoMessage
    {
      get { return (string)GetValue(WarningSanyoMessageProperty); }
      set { SetValue(WarningSanyoMessageProperty, value); }
    }

    /// <summary>
    /// UseTitle, Title, UseDateTime and RotateImage are copied from the video source in Init and
    /// written back to it in UpdateEntity.
    /// </summary>
    public static readonly DependencyProperty UseTitleProperty =
        DependencyProperty.Register("UseTitle", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool UseTitle
    {
      get { return (bool)GetValue(UseTitleProperty); }
      set { SetValue(UseTitleProperty, value); }
    }

    public static readonly DependencyProperty UseDateTimeProperty =
        DependencyProperty.Register("UseDateTime", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool UseDateTime
    {
      get { return (bool)GetValue(UseDateTimeProperty); }
      set { SetValue(UseDateTimeProperty, value); }
    }

    public static readonly DependencyProperty RotateImageProperty =
        DependencyProperty.Register("RotateImage", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool RotateImage
    {
      get { return (bool)GetValue(RotateImageProperty); }
      set { SetValue(RotateImageProperty, value); }
    }

    /// <summary>
    /// Becomes true in Init as soon as at least one digital input or output item exists.
    /// </summary>
    public static readonly DependencyProperty EnableIOProperty =
      DependencyProperty.Register("EnableIO", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool EnableIO
    {
      get { return (bool)GetValue(EnableIOProperty); }
      set { SetValue(EnableIOProperty, value); }
    }

    /// <summary>
    /// WPF invokes OnActivateIOChanged only when the effective value changes, so the constructor's
    /// ActivateIO = false, equal to the default, does not reroute any page.
    /// </summary>
    public static readonly DependencyProperty ActivateIOProperty =
      DependencyProperty.Register("ActivateIO", typeof(bool), typeof(NewHardwareWizardViewModel),new PropertyMetadata(OnActivateIOChanged));

    public bool ActivateIO
    {
      get { return (bool)GetValue(ActivateIOProperty); }
      set { SetValue(ActivateIOProperty, value); }
    }

    /// <summary>
    /// Reroutes the page chain when the I/O toggle flips. When true the route becomes
    /// CommonSettings, InputSettings, OutputSettings, StandardRecordingSettings with matching back
    /// links; when false CommonSettings leads straight to StandardRecordingSettings and back.
    /// List.Find returns null for a name that is not in WizardPages, which leaves that link null.
    /// </summary>
    public static void OnActivateIOChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewHardwareWizardViewModel vm = (NewHardwareWizardViewModel)source;


      if (vm.ActivateIO)
      {
          vm.NextPageCommonSettings =
            vm.WizardPages.Find(p => p.Name.Equals("InputSettings"));

          vm.PreviousPageInputSettings =
            vm.WizardPages.Find(p => p.Name.Equals("CommonSettings"));

          vm.NextPageInputSettings =
            vm.WizardPages.Find(p => p.Name.Equals("OutputSettings"));

          vm.PreviousPageOutputSettings =
            vm.WizardPages.Find(p => p.Name.Equals("InputSettings"));

          vm.NextPageOutputSettings =
            vm.WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));
            vm.PreviousPageStandardRecordingSettings =
            vm.WizardPages.Find(p => p.Name.Equals("OutputSettings"));
      }
      else
      {

          // The input and output links are left as they were; they are simply not reachable while
          // CommonSettings skips past them.
          vm.NextPageCommonSettings =
            vm.WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));

          vm.PreviousPageStandardRecordingSettings =
          vm.WizardPages.Find(p => p.Name.Equals("CommonSettings"));

      }
    }

    /// <summary>
    /// Defaults to true through its metadata; only the IsOnSSIVersion branch of the constructor
    /// sets it to false.
    /// </summary>
    public static readonly DependencyProperty DateTimeVisibleProperty =
        DependencyProperty.Register("DateTimeVisible", typeof(bool), typeof(NewHardwareWizardViewModel), new UIPropertyMetadata(true));

    public bool DateTimeVisible
    {
      get { return (bool)GetValue(DateTimeVisibleProperty); }
      set { SetValue(DateTimeVisibleProperty, value); }
    }

    /// <summary>
    /// Not a plain user choice: Init and OnStreamingModeChanged set it from the device's audio
    /// capability, narrowed by whether the selected streaming mode carries audio with video.
    /// </summary>
    public static readonly DependencyProperty EnableAudioProperty =
        DependencyProperty.Register("EnableAudio", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool EnableAudio
    {
      get { return (bool)GetValue(EnableAudioProperty); }
      set { SetValue(EnableAudioProperty, value); }
    }

    /// <summary>
    /// Filled with the rotation angles the chosen rotation capabilities allow; its selected angle
    /// is stored as ImageRotation in UpdateEntity only when RotateImage is set.
    /// </summary>
    public static readonly DependencyProperty ImageDegreesProperty =
        DependencyProperty.Register("ImageDegrees", typeof(GenericListViewModel<int>), typeof(NewHardwareWizardViewModel));

    public GenericListViewModel<int> ImageDegrees
    {
      get { return (GenericListViewModel<int>)GetValue(ImageDegreesProperty); }
      set { SetValue(ImageDegreesProperty, value); }
    }

    /// <summary>
    /// Holds the display names of the device's streaming definitions; the selected name is matched
    /// back to a definition by DisplayName.
    /// </summary>
    public static readonly DependencyProperty StreamingModeProperty =
        DependencyProperty.Register("StreamingMode", typeof(GenericListViewModel<string>), typeof(NewHardwareWizardViewModel));

    public GenericListViewModel<string> StreamingMode
    {
      get { return (GenericListViewModel<string>)GetValue(StreamingModeProperty); }
      set
      {
        SetValue(StreamingModeProperty, value);
      }
    }

    /// <summary>
    /// Resolutions for standard recording; for one manufacturer this list is cut to the first two
    /// supported resolutions, while ResolutionsAlarmRecording keeps the full list.
    /// </summary>
    public static readonly DependencyProperty ResolutionsProperty =
        DependencyProperty.Register("Resolutions", typeof(GenericListViewModel<CameraResolution>), typeof(NewHardwareWizardViewModel));

    public GenericListViewModel<CameraResolution> Resolutions
    {
      get { return (GenericListViewModel<CameraResolution>)GetValue(ResolutionsProperty); }
      set { SetValue(ResolutionsProperty, value); }
    }

    public static readonly DependencyProperty ShowRestrictedFrameratesProperty =
        DependencyProperty.Register("ShowRestrictedFramerates", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool ShowRestrictedFramerates
    {
      get { return (bool)GetValue(ShowRestrictedFrameratesProperty); }
      set { SetValue(ShowRestrictedFrameratesProperty, value); }
    }

    /// <summary>
    /// Days, hours and minutes share OnLimitStandardChanged. In the constructor only Hours changes
    /// from its default (0 to 1), so only that assignment fires the callback.
    /// </summary>
    public static readonly DependencyProperty LimitStandardRecordingDaysProperty =
        DependencyProperty.Register("LimitStandardRecordingDays", typeof(int), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnLimitStandardChanged));

    public int LimitStandardRecordingDays
    {
      get { return (int)GetValue(LimitStandardRecordingDaysProperty); }
      set { SetValue(LimitStandardRecordingDaysProperty, value); }
    }

    public static readonly DependencyProperty LimitStandardRecordingHoursProperty =
        DependencyProperty.Register("LimitStandardRecordingHours", typeof(int), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnLimitStandardChanged));

    public int LimitStandardRecordingHours
    {
      get { return (int)GetValue(LimitStandardRecordingHoursProperty); }
      set { SetValue(LimitStandardRecordingHoursProperty, value); }
    }

    public static readonly DependencyProperty LimitStandardRecordingMinutesProperty =
        DependencyProperty.Register("LimitStandardRecordingMinutes", typeof(int), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnLimitStandardChanged));

    public int LimitStandardRecordingMinutes
    {
      get { return (int)GetValue(LimitStandardRecordingMinutesProperty); }
      set { SetValue(LimitStandardRecordingMinutesProperty, value); }
    }

    /// <summary>
    /// Rebuilds the standard limit text from the days and hours format resources joined by a space,
    /// then refreshes the alarm text because it may mirror the standard one. Example: Days 0, Hours
    /// 1 gives the days format applied to 0, a space, and the hours format applied to 1.
    /// </summary>
    public static void OnLimitStandardChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewHardwareWizardViewModel vm = (NewHardwareWizardViewModel)source;

      vm.LimitStandardRecordingDate = string.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Days, vm.LimitStandardRecordingDays) + " " + string.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Hours, vm.LimitStandardRecordingHours);


      // When alarm recording reuses the standard settings, the alarm text is a copy of the
      // standard text just built.
      if (vm.UseSameSettingsForAlarmRecording)
      {
        vm.LimitAlarmRecordingDate = vm.LimitStandardRecordingDate;
      }
      else
      {
        vm.LimitAlarmRecordingDate = string.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Days, vm.LimitAlarmRecordingDays) + " " + string.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Hours, vm.LimitAlarmRecordingHours);
      }
    }

    /// <summary>
    /// Toggling this reroutes the pages around AlarmRecordingSettings and refreshes both limit
    /// texts; the constructor's false equals the default and fires nothing.
    /// </summary>
    public static readonly DependencyProperty UseSameSettingsForAlarmRecordingProperty =
        DependencyProperty.Register("UseSameSettingsForAlarmRecording", typeof(bool), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnUseSameSettingsForAlarmRecordingChanged));

    public bool UseSameSettingsForAlarmRecording
    {
      get { return (bool)GetValue(UseSameSettingsForAlarmRecordingProperty); }
      set { SetValue(UseSameSettingsForAlarmRecordingProperty, value); }
    }

    /// <summary>
    /// With the flag on, AlarmRecordingSettings is skipped: StandardRecordingSettings leads to
    /// MotionDetectionSettings when WindowList has entries, otherwise to SummarySettings, and that
    /// page points back to StandardRecordingSettings. With the flag off, StandardRecordingSettings
    /// leads to AlarmRecordingSettings again and the following page points back to it. WindowList
    /// is filled in Init, so the route chosen here depends on Init having run.
    /// </summary>
    public static void OnUseSameSettingsForAlarmRecordingChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewHardwareWizardViewModel vm = (NewHardwareWizardViewModel)source;

      if (vm.UseSameSettingsForAlarmRecording)
      {
        if (vm.WindowList.Count > 0)
        {
          vm.NextPageStandardRecordingSettings = vm.WizardPages.Find(p => p.Name.Equals("MotionDetectionSettings"));
          vm.PreviousPageMotionDetectionSettings = vm.WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));
        }
        else
        {
          vm.NextPageStandardRecordingSettings = vm.WizardPages.Find(p => p.Name.Equals("SummarySettings"));
          vm.PreviousPageSummarySettings = vm.WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));
        }
      }
      else
      {
        // Only the back link of the page after AlarmRecordingSettings is restored here;
        // NextPageAlarmRecordingSettings keeps the value Init gave it.
        vm.NextPageStandardRecordingSettings = vm.WizardPages.Find(p => p.Name.Equals("AlarmRecordingSettings"));
        if (vm.WindowList.Count > 0)
        {
          vm.PreviousPageMotionDetectionSettings = vm.WizardPages.Find(p => p.Name.Equals("AlarmRecordingSettings"));
        }
        else
        {
          vm.PreviousPageSummarySettings = vm.WizardPages.Find(p => p.Name.Equals("AlarmRecordingSettings"));
        }
      }

      // Both texts are rebuilt because the mirroring rule just changed; the handlers read only the
      // view model's values, so passing on the original event args is harmless.
      OnLimitStandardChanged(source, e);
      OnLimitAlarmChanged(source, e);
    }

    /// <summary>
    /// StreamingModeAlarmRecording and ResolutionsAlarmRecording are the alarm recording
    /// counterparts; UpdateEntity uses the alarm resolution only when alarm recording has its own
    /// settings.
    /// </summary>
    public static readonly DependencyProperty StreamingModeAlarmRecordingProperty =
        DependencyProperty.Register("StreamingModeAlarmRecording", typeof(GenericListViewModel<string>), typeof(NewHardwareWizardViewModel));

    public GenericListViewModel<string> StreamingModeAlarmRecording
    {
      get { return (GenericListViewModel<string>)GetValue(StreamingModeAlarmRecordingProperty); }
      set { SetValue(StreamingModeAlarmRecordingProperty, value); }
    }

    public static readonly DependencyProperty ResolutionsAlarmRecordingProperty =
        DependencyProperty.Register("ResolutionsAlarmRecording", typeof(GenericListViewModel<CameraResolution>), typeof(NewHardwareWizardViewModel));

    public GenericListViewModel<CameraResolution> ResolutionsAlarmRecording
    {
      get { return (GenericListViewModel<CameraResolution>)GetValue(ResolutionsAlarmRecordingProperty); }
      set { SetValue(ResolutionsAlarmRecordingProperty, value); }
    }

    /// <summary>
    /// Rebuilds only the alarm limit text: a copy of the standard text when the settings are
    /// shared, otherwise the alarm days and hours formatted the same way as the standard text.
    /// </summary>
    public static void OnLimitAlarmChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewHardwareWizardViewModel vm = (NewHardwareWizardViewModel)source;

      if (vm.UseSameSettingsForAlarmRecording)
      {
        vm.LimitAlarmRecordingDate = vm.LimitStandardRecordingDate;
      }
      else
      {
        vm.LimitAlarmRecordingDate = string.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Days, vm.LimitAlarmRecordingDays) + " " + string.Format(Resource1.Configuration_EventManager_AutoDeletionFrequency_Hours, vm.LimitAlarmRecordingHours);
      }
    }

    /// <summary>
    /// Runs on each standard streaming mode selection change. It finds the streaming definition
    /// whose DisplayName equals the selected item, refills both resolution lists, recomputes
    /// EnableAudio and refreshes the rotation angles, and stops at the first match; if no
    /// definition matches, nothing changes.
    /// </summary>
    public void OnStreamingModeChanged(object source, EventArgs e)
    {
      foreach (var sm in DeviceDefinition.DefaultCaptureMode.MultiStreamingDefinitions)
      {
        if (!sm.DisplayName.Equals(StreamingMode.SelectedItem))
        {
          continue;
        }

        // ClearAndAddRange replaces the whole list, so the previous selection is lost and a new
        // one is picked just below.
        Resolutions.Elements.ClearAndAddRange(sm.SupportedCameraResolutions);
        // For this manufacturer only the first two supported resolutions are kept for standard
        // recording.
        if (DeviceDefinition.Manufacturer == "Arecont Vision")
        {
          var avxResolutions = new List<CameraResolution>() { Resolutions.Elements[0], Resolutions.Elements[1] };
          Resolutions.Elements.ClearAndAddRange(avxResolutions);
        }
        Resolutions.SelectedItem = Resolutions.Elements[0];

        // The alarm resolution list is also reset to the full supported list of the standard mode,
        // with its first entry selected.
        ResolutionsAlarmRecording.Elements.ClearAndAddRange(sm.SupportedCameraResolutions);
        ResolutionsAlarmRecording.SelectedItem = ResolutionsAlarmRecording.Elements[0];

        // Audio starts from the device-wide capability and can only be narrowed by the streaming
        // mode, never turned on by it.
        EnableAudio = DeviceDefinition.AudioCapabilities.CanAudio;

        if (EnableAudio)
        {
          EnableAudio = sm.StreamingMode.IsAudioAvailableToVideo();
        }

        ImageRotationCapabilities imgRotation = null;

        // Per-source capabilities are indexed by ServerEntryNr, which counts from 1. Example:
        // ServerEntryNr 2 with four entries reads index 1. A number of 0 or one past the end skips
        // to the device-wide fallback below.
        if (DeviceDefinition.VideoSourceCapabilities != null && _vSourceEntity != null && _vSourceEntity.ServerEntryNr > 0 && DeviceDefinition.VideoSourceCapabilities.Count >= _vSourceEntity.ServerEntryNr)
        {
          imgRotation = DeviceDefinition.VideoSourceCapabilities[_vSourceEntity.ServerEntryNr - 1].ImageRotation;
        }

        // Also covers a per-source entry whose ImageRotation is null.
        if (imgRotation == null)
        {
          imgRotation = DeviceDefinition.ImageRotationCapabilities;
        }

        bool isStreamingCodec = sm.StreamingMode.IsStreamingCodec();
        // Codec streams need MPEG rotation support and other streams need JPEG support; when the
        // needed capability is missing, ImageDegrees keeps whatever list it had before.
        if ((isStreamingCodec && imgRotation.CanRotateMPEGImage) || (!isStreamingCodec && imgRotation.CanRotateJPEGImage))
        {
          ImageDegrees.Elements.Clear();
          foreach (var degree in imgRotation.SupportedRotationAngles)
          {
            ImageDegrees.Elements.Add(degree);
          }
          ImageDegrees.SelectedItem = ImageDegrees.Elements[0];
        }
        // Only the first definition with a matching display name is applied.
        return;
      }
    }

    public void OnResolutionsChanged(object source, EventArgs e)
    {
    }

    /// <summary>
    /// Refills only the alarm resolution list for the chosen alarm streaming mode; it leaves the
    /// selection, audio and rotation untouched and stops at the first match.
    /// </summary>
    public void OnStreamingModeAlarmRecordingChanged(object source, EventArgs e)
    {
      foreach (var sm in DeviceDefinition.DefaultCaptureMode.MultiStreamingDefinitions)
      {
        if (sm.DisplayName.Equals(StreamingModeAlarmRecording.SelectedItem))
        {
          ResolutionsAlarmRecording.Elements.ClearAndAddRange(sm.SupportedCameraResolutions);
          return;
        }
      }
    }

    public static readonly DependencyProperty ShowRestrictedFrameratesAlarmRecordingProperty =
        DependencyProperty.Register("ShowRestrictedFrameratesAlarmRecording", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool ShowRestrictedFrameratesAlarmRecording
    {
      get { return (bool)GetValue(ShowRestrictedFrameratesAlarmRecordingProperty); }
      set { SetValue(ShowRestrictedFrameratesAlarmRecordingProperty, value); }
    }

    public void OnResolutionsAlarmRecordingChanged(object source, EventArgs e)
    {
    }

    /// <summary>
    /// Alarm days, hours and minutes share OnLimitAlarmChanged; in the constructor only the hours
    /// assignment (0 to 1) fires it.
    /// </summary>
    public static readonly DependencyProperty LimitAlarmRecordingDaysProperty =
        DependencyProperty.Register("LimitAlarmRecordingDays", typeof(int), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnLimitAlarmChanged));

    public int LimitAlarmRecordingDays
    {
      get { return (int)GetValue(LimitAlarmRecordingDaysProperty); }
      set { SetValue(LimitAlarmRecordingDaysProperty, value); }
    }

    public static readonly DependencyProperty LimitAlarmRecordingHoursProperty =
        DependencyProperty.Register("LimitAlarmRecordingHours", typeof(int), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnLimitAlarmChanged));

    public int LimitAlarmRecordingHours
    {
      get { return (int)GetValue(LimitAlarmRecordingHoursProperty); }
      set { SetValue(LimitAlarmRecordingHoursProperty, value); }
    }

    public static readonly DependencyProperty LimitAlarmRecordingMinutesProperty =
        DependencyProperty.Register("LimitAlarmRecordingMinutes", typeof(int), typeof(NewHardwareWizardViewModel), new PropertyMetadata(OnLimitAlarmChanged));

    public int LimitAlarmRecordingMinutes
    {
      get { return (int)GetValue(LimitAlarmRecordingMinutesProperty); }
      set { SetValue(LimitAlarmRecordingMinutesProperty, value); }
    }

    /// <summary>
    /// Held in the unit the wizard shows; UpdateEntity stores it multiplied by 1000, so the default
    /// 2 becomes 2000. FramerateAlarm is handled the same way.
    /// </summary>
    public static readonly DependencyProperty FramerateProperty =
        DependencyProperty.Register("Framerate", typeof(int), typeof(NewHardwareWizardViewModel));

    public int Framerate
    {
      get { return (int)GetValue(FramerateProperty); }
      set { SetValue(FramerateProperty, value); }
    }

    public static readonly DependencyProperty FramerateAlarmProperty =
        DependencyProperty.Register("FramerateAlarm", typeof(int), typeof(NewHardwareWizardViewModel));

    public int FramerateAlarm
    {
      get { return (int)GetValue(FramerateAlarmProperty); }
      set { SetValue(FramerateAlarmProperty, value); }
    }

    /// <summary>
    /// Only when this is set does UpdateEntity write and save the motion detection entities.
    /// </summary>
    public static readonly DependencyProperty ActivateMotionDetectionProperty =
        DependencyProperty.Register("ActivateMotionDetection", typeof(bool), typeof(NewHardwareWizardViewModel));

    public bool ActivateMotionDetection
    {
      get { return (bool)GetValue(ActivateMotionDetectionProperty); }
      set { SetValue(ActivateMotionDetectionProperty, value); }
    }

    /// <summary>
    /// The NextPage and PreviousPage properties hold the page that follows or precedes the named
    /// page. Init and the change callbacks set them, and each is null when the target name is not
    /// in WizardPages.
    /// </summary>
    public static readonly DependencyProperty NextPageCommonSettingsProperty =
        DependencyProperty.Register("NextPageCommonSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage NextPageCommonSettings
    {
      get { return (WizardPage)GetValue(NextPageCommonSettingsProperty); }
      set { SetValue(NextPageCommonSettingsProperty, value); }
    }

    public static readonly DependencyProperty NextPageInputSettingsProperty =
        DependencyProperty.Register("NextPageInputSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage NextPageInputSettings
    {
      get { return (WizardPage)GetValue(NextPageInputSettingsProperty); }
      set { SetValue(NextPageInputSettingsProperty, value); }
    }

    public static readonly DependencyProperty PreviousPageInputSettingsProperty =
        DependencyProperty.Register("PreviousPageInputSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage PreviousPageInputSettings
    {
      get { return (WizardPage)GetValue(PreviousPageInputSettingsProperty); }
      set { SetValue(PreviousPageInputSettingsProperty, value); }
    }

    public static readonly DependencyProperty NextPageOutputSettingsProperty =
        DependencyProperty.Register("NextPageOutputSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage NextPageOutputSettings
    {
      get { return (WizardPage)GetValue(NextPageOutputSettingsProperty); }
      set { SetValue(NextPageOutputSettingsProperty, value); }
    }

    public static readonly DependencyProperty PreviousPageOutputSettingsProperty =
        DependencyProperty.Register("PreviousPageOutputSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage PreviousPageOutputSettings
    {
      get { return (WizardPage)GetValue(PreviousPageOutputSettingsProperty); }
      set { SetValue(PreviousPageOutputSettingsProperty, value); }
    }

    public static readonly DependencyProperty NextPageStandardRecordingSettingsProperty =
        DependencyProperty.Register("NextPageStandardRecordingSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage NextPageStandardRecordingSettings
    {
      get { return (WizardPage)GetValue(NextPageStandardRecordingSettingsProperty); }
      set { SetValue(NextPageStandardRecordingSettingsProperty, value); }
    }

    public static readonly DependencyProperty PreviousPageStandardRecordingSettingsProperty =
        DependencyProperty.Register("PreviousPageStandardRecordingSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage PreviousPageStandardRecordingSettings
    {
      get { return (WizardPage)GetValue(PreviousPageStandardRecordingSettingsProperty); }
      set { SetValue(PreviousPageStandardRecordingSettingsProperty, value); }
    }

    public static readonly DependencyProperty NextPageAlarmRecordingSettingsProperty =
        DependencyProperty.Register("NextPageAlarmRecordingSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage NextPageAlarmRecordingSettings
    {
      get { return (WizardPage)GetValue(NextPageAlarmRecordingSettingsProperty); }
      set { SetValue(NextPageAlarmRecordingSettingsProperty, value); }
    }

    public static readonly DependencyProperty PreviousPageAlarmRecordingSettingsProperty =
        DependencyProperty.Register("PreviousPageAlarmRecordingSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage PreviousPageAlarmRecordingSettings
    {
      get { return (WizardPage)GetValue(PreviousPageAlarmRecordingSettingsProperty); }
      set { SetValue(PreviousPageAlarmRecordingSettingsProperty, value); }
    }

    public static readonly DependencyProperty NextPageMotionDetectionSettingsProperty =
        DependencyProperty.Register("NextPageMotionDetectionSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage NextPageMotionDetectionSettings
    {
      get { return (WizardPage)GetValue(NextPageMotionDetectionSettingsProperty); }
      set { SetValue(NextPageMotionDetectionSettingsProperty, value); }
    }

    public static readonly DependencyProperty PreviousPageMotionDetectionSettingsProperty =
        DependencyProperty.Register("PreviousPageMotionDetectionSettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage PreviousPageMotionDetectionSettings
    {
      get { return (WizardPage)GetValue(PreviousPageMotionDetectionSettingsProperty); }
      set { SetValue(PreviousPageMotionDetectionSettingsProperty, value); }
    }

    public static readonly DependencyProperty PreviousPageSummarySettingsProperty =
        DependencyProperty.Register("PreviousPageSummarySettings", typeof(WizardPage), typeof(NewHardwareWizardViewModel));

    public WizardPage PreviousPageSummarySettings
    {
      get { return (WizardPage)GetValue(PreviousPageSummarySettingsProperty); }
      set { SetValue(PreviousPageSummarySettingsProperty, value); }
    }

    /// <summary>
    /// Display text only; UpdateEntity computes the stored limit in milliseconds from the numeric
    /// day, hour and minute values instead.
    /// </summary>
    public static readonly DependencyProperty LimitStandardRecordingDateProperty =
        DependencyProperty.Register("LimitStandardRecordingDate", typeof(string), typeof(NewHardwareWizardViewModel));

    public string LimitStandardRecordingDate
    {
      get { return (string)GetValue(LimitStandardRecordingDateProperty); }
      set { SetValue(LimitStandardRecordingDateProperty, value); }
    }

    public static readonly DependencyProperty LimitAlarmRecordingDateProperty =
        DependencyProperty.Register("LimitAlarmRecordingDate", typeof(string), typeof(NewHardwareWizardViewModel));

    public string LimitAlarmRecordingDate
    {
      get { return (string)GetValue(LimitAlarmRecordingDateProperty); }
      set { SetValue(LimitAlarmRecordingDateProperty, value); }
    }

    /// <summary>
    /// Built fresh on every get, unlike the I/O lists, which are cached. The getter collects the
    /// video source's HWMotionDetectionInput children and makes one item per input number, with
    /// DeadTime shown divided by 1000. The setter writes back only items whose ChangeOnMultiConfig
    /// flag is set.
    /// </summary>
    public List<MultiConfigEx<MultiHWMotionDetectionItem>> MultiMotionDetectionItems
    {
      get
      {
        var multi = new List<MultiConfigEx<MultiHWMotionDetectionItem>>();
        // allSetupData holds a single setup, the video source with its motion inputs; the loops
        // below work over a list of setups, and an input number yields an item only when every
        // setup has an input with that number.
        var allSetupData = new List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>>();
        var subEntityList = new List<HWMotionDetectionInput>();
        foreach (var entity in _vSourceEntity.Children)
        {
          var entityHigh = entity as HWMotionDetectionInput;
          if (entityHigh != null)
          {
            subEntityList.Add(entityHigh);
          }
        }
        allSetupData.Add(new Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>(_vSourceEntity, subEntityList));

        // The scan starts at 0, so negative input numbers are never visited. Example: inputs
        // numbered 1 and 3 give a maximum of 3, the loop runs over 0 to 3 and builds items for 1
        // and 3 only.
        var maxInputNumber = 0;

        foreach (var windowTuple in allSetupData)
        {
          foreach (var windowTupleChild in windowTuple.Item2)
          {
            if (windowTupleChild.InputNumber > maxInputNumber)
            {
              maxInputNumber = windowTupleChild.InputNumber;
            }
          }
        }

        for (int inputNumber = 0; inputNumber <= maxInputNumber; inputNumber++)
        {
          var allSetups = true;

          foreach (var setup in allSetupData)
          {
            if (setup.Item2.Find(e => e.InputNumber == inputNumber) == null)
            {
              allSetups = false;
              break;
            }
          }

          if (allSetups)
          {
            var highList = new List<HWMotionDetectionInput>();

            foreach (var setup in allSetupData)
            {
              var high = setup.Item2.Find(e => e.InputNumber == inputNumber);
              highList.Add(high);
            }

            // The first setup's input supplies the reference values that the other setups are
            // compared against.
            var high0 = allSetupData[0].Item2.Find(e => e.InputNumber == inputNumber);

            // Creating MultiHWMotionDetectionItem
            var multiItem = new MultiHWMotionDetectionItem();
            multiItem.HWMotionDetectionInputEntities = highList;
            multiItem.InputNumber = high0.InputNumber;
            multiItem.Enabled = high0.Enabled;
            multiItem.Name = high0.Name;
            // Shown value is the stored dead time divided by 1000; the setter multiplies it by
            // 1000 again, so 5000 is shown as 5 and saved as 5000.
            multiItem.DeadTime = high0.DeadTime / 1000;
            var valueDiff = false;



            // Any setup that differs replaces the field with a marker (InputNumber -1, Enabled
            // false, Name null, DeadTime -1) and sets valueDiff, which is passed to MultiConfigEx.
            foreach (var windowTuple in allSetupData)
            {
              var windowTupleChild = windowTuple.Item2.Find(e => e.InputNumber == inputNumber);
              if (multiItem.InputNumber != windowTupleChild.InputNumber)
              {
                multiItem.InputNumber = -1;
                valueDiff = true;
              }
              if (multiItem.Enabled != windowTupleChild.Enabled)
              {
                multiItem.Enabled = false;
                valueDiff = true;
              }
              if (multiItem.Name != windowTupleChild.Name)
              {
                multiItem.Name = null;
                valueDiff = true;
              }              
              if (multiItem.DeadTime != windowTupleChild.DeadTime / 1000)
              {
                multiItem.DeadTime = -1;
                valueDiff = true;
              }
            }


            // Add ConfigOnMulti
            multi.Add(new MultiConfigEx<MultiHWMotionDetectionItem>(false, true, multiItem, valueDiff));
          }
        }

        // Sorts by InputNumber, so an item whose number was replaced by the -1 marker would come
        // first.
        multi.Sort((lhs, rhs) => lhs.Value.InputNumber.CompareTo(rhs.Value.InputNumber));

        return multi;
      }
      set
      {
        // Writes the edited values into each entity the item refers to, in memory only;
        // UpdateEntity saves them afterwards. DeadTime goes back multiplied by 1000, and
        // InputNumber is cast to int.
        foreach (MultiConfigEx<MultiHWMotionDetectionItem> multiItem in value)
        {
          if (multiItem.ChangeOnMultiConfig)
          {
            foreach (HWMotionDetectionInput high in multiItem.Value.HWMotionDetectionInputEntities)
            {
              high.InputNumber = (int)multiItem.Value.InputNumber;
              high.Enabled = multiItem.Value.Enabled;
              high.Name = multiItem.Value.Name;
              high.DeadTime = multiItem.Value.DeadTime * 1000;
            }
          }
        }
      }
    }

    /// <summary>
    /// Wrappers around the motion detection items, filled in Init; its Count decides whether the
    /// MotionDetectionSettings page is in the route.
    /// </summary>
    public ObservableCollection<MultiConfigViewModel<MultiHWMotionDetectionItem>> WindowList { get; set; }
    /// <summary>
    /// ItemList and ItemOutputList hold the same item objects as the cached I/O lists; UpdateEntity
    /// reads them back through the I/O setters.
    /// </summary>
    public ObservableCollection<MultiDigitalInputItem> ItemList { get; set; }
    public ObservableCollection<MultiDigitalOutputItem> ItemOutputList { get; set; }

    public static readonly DependencyProperty NumberOfInputsProperty =
        DependencyProperty.Register("NumberOfInputs", typeof(int), typeof(NewHardwareWizardViewModel));

    public int NumberOfInputs
    {
      get { return (int)GetValue(NumberOfInputsProperty); }
      set { SetValue(NumberOfInputsProperty, value); }
    }

    public static readonly DependencyProperty NumberOfOutputsProperty =
        DependencyProperty.Register("NumberOfOutputs", typeof(int), typeof(NewHardwareWizardViewModel));

    public int NumberOfOutputs
    {
      get { return (int)GetValue(NumberOfOutputsProperty); }
      set { SetValue(NumberOfOutputsProperty, value); }
    }

    public static readonly DependencyProperty NumberOfMotionDetectionProperty =
        DependencyProperty.Register("NumberOfMotionDetection", typeof(int), typeof(NewHardwareWizardViewModel));

    public int NumberOfMotionDetection
    {
      get { return (int)GetValue(NumberOfMotionDetectionProperty); }
      set { SetValue(NumberOfMotionDetectionProperty, value); }
    }
    #endregion

    #region IO Interface - methodes & propdps

    /// <summary>
    /// Cache behind MultiDigitalInputItems; null means the list has not been built yet.
    /// </summary>
    public List<MultiDigitalInputItem> MultiDigitalInputItemsProperty;


    /// <summary>
    /// Returns the cache if it is set. Otherwise it fetches the server entity tree filtered by the
    /// listed type ids, two levels deep, with a VmsTimeout of 5000, pairs each high input entity
    /// with the low entity of the same InputNumber, and builds one item per input number. A failed
    /// fetch returns an empty list without caching it, so the next get tries again.
    /// </summary>
    public List<MultiDigitalInputItem> MultiDigitalInputItems
    {
      get
      {
        if (MultiDigitalInputItemsProperty != null)
        {
          return MultiDigitalInputItemsProperty;
        }
        var multi = new List<MultiDigitalInputItem>();
        var allSetupData = new List<Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>>>();

        // Uses _vServerEntity, which Init sets, so this getter needs Init to have fetched the
        // server entity first.
        var result = InstallationManager.GetInstance().GetInstallation(_vServerEntity.InstallationID).EntityAgent.GetHeavyweightEntitiesAsTree(_vServerEntity.ID, new List<int>() { 9801, 9802 }, 2, new VmsTimeout(5000));
        if (result.Result != Error.OK)
        {
          return multi;
        }

        var vServerEntity = result.ReturnValue;

        var subEntityTuple = new List<Tuple<DigitalInputHigh, DigitalInputLow>>();
        var subEntityListHigh = new List<DigitalInputHigh>();
        var subEntityListLow = new List<DigitalInputLow>();
        foreach (var entity in vServerEntity.Children)
        {
          var entityHigh = entity as DigitalInputHigh;
          if (entityHigh != null)
          {
            subEntityListHigh.Add(entityHigh);
          }
        }
        foreach (var entity in vServerEntity.Children)
        {
          var entityLow = entity as DigitalInputLow;
          if (entityLow != null)
          {
            subEntityListLow.Add(entityLow);
          }
        }

        foreach (var entityHigh in subEntityListHigh)
        {
          // Takes the first low entity with the same InputNumber, or null when there is none.
          var entityLow = subEntityListLow.Find(e => e.InputNumber == entityHigh.InputNumber);
          subEntityTuple.Add(new Tuple<DigitalInputHigh, DigitalInputLow>(entityHigh, entityLow));
        }

        allSetupData.Add(new Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>>(vServerEntity, subEntityTuple));

        // Same scan as for motion detection: numbers from 0 to the highest high-side InputNumber,
        // an item only where every setup has that number.
        var maxInputNumber = 0;

        foreach (var windowTuple in allSetupData)
        {
          foreach (var windowTupleChild in windowTuple.Item2)
          {
            if (windowTupleChild.Item1.InputNumber > maxInputNumber)
            {
              maxInputNumber = windowTupleChild.Item1.InputNumber;
            }
          }
        }

        for (int inputNumber = 0; inputNumber <= maxInputNumber; inputNumber++)
        {
          var allSetups = true;

          foreach (var setup in allSetupData)
          {
            if (setup.Item2.Find(e => e.Item1.InputNumber == inputNumber) == null)
            {
              allSetups = false;
              break;
            }
          }

          if (allSetups)
          {
            var tupleList = new List<Tuple<DigitalInputHigh, DigitalInputLow>>();

            foreach (var setup in allSetupData)
            {
              var tuple = setup.Item2.Find(e => e.Item1.InputNumber == inputNumber);
              tupleList.Add(tuple);
            }

            var tuple0 = allSetupData[0].Item2.Find(e => e.Item1.InputNumber == inputNumber);

            // Creating MultiDigitalInputItem
            var multiItem = new MultiDigitalInputItem();
            multiItem.CorrespondingEntities = tupleList;
            // Each field is wrapped in a MultiConfigViewModel over MultiConfigEx(false, true,
            // value). Closed texts and symbol come from the high entity, open ones from the low
            // entity, and DeadTime is shown divided by 1000.
            multiItem.InputNumber = new MultiConfigViewModel<long>(new MultiConfigEx<long>(false, true, tuple0.Item1.InputNumber));
            multiItem.Enabled = new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(false, true, tuple0.Item1.Enabled));
            multiItem.NameClosed = new MultiConfigViewModel<string>(new MultiConfigEx<string>(false, true, tuple0.Item1.Name));
            multiItem.SymbolClosed = new MultiConfigViewModel<ImageIdentifier>(new MultiConfigEx<ImageIdentifier>(false, true, new ImageIdentifier(tuple0.Item1.InstallationID, tuple0.Item1.MediaID, 16)));
            multiItem.NameOpen = new MultiConfigViewModel<string>(new MultiConfigEx<string>(false, true, tuple0.Item2.Name));
            multiItem.SymbolOpen = new MultiConfigViewModel<ImageIdentifier>(new MultiConfigEx<ImageIdentifier>(false, true, new ImageIdentifier(tuple0.Item2.InstallationID, tuple0.Item2.MediaID, 16)));
            multiItem.DeadTime = new MultiConfigViewModel<long>(new MultiConfigEx<long>(false, true, tuple0.Item1.DeadTime / 1000));

            // Check further Values to determine how different they are.
            foreach (var windowTuple in allSetupData)
            {
              var windowTupleChild = windowTuple.Item2.Find(e => e.Item1.InputNumber == inputNumber);

              if (multiItem.InputNumber.Value != windowTupleChild.Item1.InputNumber)
              {
                multiItem.InputNumber.Value = -1;
                multiItem.InputNumber.IsUndefined = true;
              }
              if (multiItem.Enabled.Value != windowTupleChild.Item1.Enabled)
              {
                multiItem.Enabled.Value = false;
                multiItem.Enabled.IsUndefined = true;
              }
              if (multiItem.NameOpen.Value != windowTupleChild.Item2.Name)
              {
                multiItem.NameOpen.Value = null;
                multiItem.NameOpen.IsUndefined = true;
              }
              // The open symbol becomes undefined when only one side has a symbol (a null value
              // against a non-empty MediaID, or the reverse) or when both have one with different
              // MediaIDs.
              if (multiItem.SymbolOpen.Value == null && windowTupleChild.Item2.MediaID != ImageIdentifier.Empty.MediaID
                || multiItem.SymbolOpen.Value != null && windowTupleChild.Item2.MediaID == ImageIdentifier.Empty.MediaID
                || multiItem.SymbolOpen.Value != null && multiItem.SymbolOpen.Value.MediaID != windowTupleChild.Item2.MediaID)
              {
                multiItem.SymbolOpen.Value = null;
                multiItem.SymbolOpen.IsUndefined = true;
              }
              if (multiItem.NameClosed.Value != windowTupleChild.Item1.Name)
              {
                multiItem.NameClosed.Value = null;
                multiItem.NameClosed.IsUndefined = true;
              }
              // Same rule for the closed symbol, checked against the high entity.
              if (multiItem.SymbolClosed.Value == null && windowTupleChild.Item1.MediaID != ImageIdentifier.Empty.MediaID
                || multiItem.SymbolClosed.Value != null && windowTupleChild.Item1.MediaID == ImageIdentifier.Empty.MediaID
                || multiItem.SymbolClosed.Value != null && multiItem.SymbolClosed.Value.MediaID != windowTupleChild.Item1.MediaID)
              {
                multiItem.SymbolClosed.Value = null;
                multiItem.SymbolClosed.IsUndefined = true;
              }
              if (multiItem.DeadTime.Value != windowTupleChild.Item1.DeadTime / 1000)
              {
                multiItem.DeadTime.Value = -1;
                multiItem.DeadTime.IsUndefined = true;
              }
            }

            // Add Item to list
            multi.Add(multiItem);
          }
        }

        // Sorted by input number for display; later gets return this same list object.
        multi.Sort((lhs, rhs) => lhs.InputNumber.Value.CompareTo(rhs.InputNumber.Value));

        // Caching keeps item objects stable, so edits made through ItemList and the Enabled
        // counting handlers act on the same objects.
        MultiDigitalInputItemsProperty = multi;

        return MultiDigitalInputItemsProperty;
      }
      set
      {
        // Stores the list first; the loop then reads it back through the getter, which returns the
        // stored list as long as it is not null.
        MultiDigitalInputItemsProperty = value;

        foreach (MultiDigitalInputItem multiItem in MultiDigitalInputItems)
        {
          foreach (Tuple<DigitalInputHigh, DigitalInputLow> tuple in multiItem.CorrespondingEntities)
          {
            // Set Properties for High

            tuple.Item1.InputNumber = (int)multiItem.InputNumber.Value;
            // High and low entities get the same InputNumber, Enabled flag and DeadTime
            // (multiplied by 1000), while names and symbols stay separate for the closed and open
            // states.
            tuple.Item1.Enabled = multiItem.Enabled.Value;
            tuple.Item1.Name = multiItem.NameClosed.Value;
            // A null symbol is saved as the MediaID of ImageIdentifier.Empty.
            tuple.Item1.MediaID = multiItem.SymbolClosed.Value != null ? multiItem.SymbolClosed.Value.MediaID : ImageIdentifier.Empty.MediaID;
            tuple.Item1.DeadTime = multiItem.DeadTime.Value * 1000;

            // Set Properties for Low

            tuple.Item2.InputNumber = (int)multiItem.InputNumber.Value;
            tuple.Item2.Enabled = multiItem.Enabled.Value;
            tuple.Item2.Name = multiItem.NameOpen.Value;
            tuple.Item2.MediaID = multiItem.SymbolOpen.Value != null ? multiItem.SymbolOpen.Value.MediaID : ImageIdentifier.Empty.MediaID; ;
            tuple.Item2.DeadTime = multiItem.DeadTime.Value * 1000;
          }
        }
      }
    }









    /// <summary>
    /// Cache behind MultiDigitalOutputItems; null means the list has not been built yet.
    /// </summary>
    public List<MultiDigitalOutputItem> MultiDigitalOutputItemsProperty;

    /// <summary>
    /// Same build, cache and write-back scheme as the digital inputs, keyed by OutputNumber, with
    /// HoldTime in place of DeadTime and no symbols.
    /// </summary>
    public List<MultiDigitalOutputItem> MultiDigitalOutputItems
    {
      get
      {
        if (MultiDigitalOutputItemsProperty != null)
        {
          return MultiDigitalOutputItemsProperty;
        }
        var multi = new List<MultiDigitalOutputItem>();
        var allSetupData = new List<Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>>>();

        // Same fetch as for inputs but with the output type ids; a failure returns an uncached
        // empty list.
        var result = InstallationManager.GetInstance().GetInstallation(_vServerEntity.InstallationID).EntityAgent.GetHeavyweightEntitiesAsTree(_vServerEntity.ID, new List<int>() { 9911, 9912 },2, new VmsTimeout(5000));
        if (result.Result != Error.OK)
        {
          return multi;
        }

        var vServerEntity = result.ReturnValue;

        var subEntityTuple = new List<Tuple<DigitalOutputHigh, DigitalOutputLow>>();
        var subEntityListHigh = new List<DigitalOutputHigh>();
        var subEntityListLow = new List<DigitalOutputLow>();
        foreach (var entity in vServerEntity.Children)
        {
          var entityHigh = entity as DigitalOutputHigh;
          if (entityHigh != null)
          {
            subEntityListHigh.Add(entityHigh);
          }
        }
        foreach (var entity in vServerEntity.Children)
        {
          var entityLow = entity as DigitalOutputLow;
          if (entityLow != null)
          {
            subEntityListLow.Add(entityLow);
          }
        }

        foreach (var entityHigh in subEntityListHigh)
        {
          // Takes the first low output with the same OutputNumber, or null when there is none.
          var entityLow = subEntityListLow.Find(e => e.OutputNumber == entityHigh.OutputNumber);
          subEntityTuple.Add(new Tuple<DigitalOutputHigh, DigitalOutputLow>(entityHigh, entityLow));
        }

        allSetupData.Add(new Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>>(vServerEntity, subEntityTuple));

        var maxOutputNumber = 0;

        foreach (var windowTuple in allSetupData)
        {
          foreach (var windowTupleChild in windowTuple.Item2)
          {
            if (windowTupleChild.Item1.OutputNumber > maxOutputNumber)
            {
              maxOutputNumber = windowTupleChild.Item1.OutputNumber;
            }
          }
        }

        for (int OutputNumber = 0; OutputNumber <= maxOutputNumber; OutputNumber++)
        {
          var allSetups = true;

          foreach (var setup in allSetupData)
          {
            if (setup.Item2.Find(e => e.Item1.OutputNumber == OutputNumber) == null)
            {
              allSetups = false;
              break;
            }
          }

          if (allSetups)
          {
            var tupleList = new List<Tuple<DigitalOutputHigh, DigitalOutputLow>>();

            foreach (var setup in allSetupData)
            {
              var tuple = setup.Item2.Find(e => e.Item1.OutputNumber == OutputNumber);
              tupleList.Add(tuple);
            }

            var tuple0 = allSetupData[0].Item2.Find(e => e.Item1.OutputNumber == OutputNumber);

            // Creating MultiDigitalOutputItem
            var multiItem = new MultiDigitalOutputItem();
            multiItem.CorrespondingEntities = tupleList;
            multiItem.OutputNumber = new MultiConfigViewModel<long>(new MultiConfigEx<long>(false, true, tuple0.Item1.OutputNumber));
            multiItem.Enabled = new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(false, true, tuple0.Item1.Enabled));
            multiItem.NameClosed = new MultiConfigViewModel<string>(new MultiConfigEx<string>(false, true, tuple0.Item1.Name));
            multiItem.NameOpen = new MultiConfigViewModel<string>(new MultiConfigEx<string>(false, true, tuple0.Item2.Name));
            // HoldTime is shown divided by 1000 and multiplied by 1000 again in the setter.
            multiItem.HoldTime = new MultiConfigViewModel<long>(new MultiConfigEx<long>(false, true, tuple0.Item1.HoldTime / 1000));

            // Check further Values to determine how different they are.
            foreach (var windowTuple in allSetupData)
            {
              var windowTupleChild = windowTuple.Item2.Find(e => e.Item1.OutputNumber == OutputNumber);

              // Differences are marked the same way as for inputs: -1 for numbers and hold time,
              // false for Enabled, null for names, each with IsUndefined set.
              if (multiItem.OutputNumber.Value != windowTupleChild.Item1.OutputNumber)
              {
                multiItem.OutputNumber.Value = -1;
                multiItem.OutputNumber.IsUndefined = true;
              }
              if (multiItem.Enabled.Value != windowTupleChild.Item1.Enabled)
              {
                multiItem.Enabled.Value = false;
                multiItem.Enabled.IsUndefined = true;
              }
              if (multiItem.NameClosed.Value != windowTupleChild.Item1.Name)
              {
                multiItem.NameClosed.Value = null;
                multiItem.NameClosed.IsUndefined = true;
              }
              if (multiItem.NameOpen.Value != windowTupleChild.Item2.Name)
              {
                multiItem.NameOpen.Value = null;
                multiItem.NameOpen.IsUndefined = true;
              }
              if (multiItem.HoldTime.Value != windowTupleChild.Item1.HoldTime / 1000)
              {
                multiItem.HoldTime.Value = -1;
                multiItem.HoldTime.IsUndefined = true;
              }
            }

            // Add Item to list
            multi.Add(multiItem);
          }
        }

        multi.Sort((lhs, rhs) => lhs.OutputNumber.Value.CompareTo(rhs.OutputNumber.Value));

        MultiDigitalOutputItemsProperty = multi;

        return MultiDigitalOutputItemsProperty;
      }
      set
      {
        // Stores the list, then pushes each item's values into both paired entities in memory;
        // UpdateEntity saves them afterwards.
        MultiDigitalOutputItemsProperty = value;

        foreach (MultiDigitalOutputItem multiItem in MultiDigitalOutputItems)
        {
          foreach (Tuple<DigitalOutputHigh, DigitalOutputLow> tuple in multiItem.CorrespondingEntities)
          {
            // Set Properties for High

            tuple.Item1.OutputNumber = (int)multiItem.OutputNumber.Value;
            tuple.Item1.Enabled = multiItem.Enabled.Value;
            tuple.Item1.Name = multiItem.NameClosed.Value;
            tuple.Item1.HoldTime = multiItem.HoldTime.Value * 1000;

            // Set Properties for Low

            tuple.Item2.OutputNumber = (int)multiItem.OutputNumber.Value;
            tuple.Item2.Enabled = multiItem.Enabled.Value;
            tuple.Item2.Name = multiItem.NameOpen.Value;
            tuple.Item2.HoldTime = multiItem.HoldTime.Value * 1000;
          }
        }
      }
    }

    /// <summary>
    /// Recounts the enabled motion windows; Init hooks it to each wrapper's ValueChanged and to the
    /// item's PropertyChangedEvent.
    /// </summary>
    private void NumberOfMotionDetectionPropertyChangedEvent()
    {
      int inputCounter = 0;

      foreach (MultiConfigViewModel<MultiHWMotionDetectionItem> config in WindowList)
      {
        if (config.Value.Enabled)
        {
          inputCounter++;
        }
      }

      NumberOfMotionDetection = inputCounter;
    }

    /// <summary>
    /// Counts enabled inputs in the cached list, which holds the same objects as ItemList, so
    /// toggles made in the list are counted here.
    /// </summary>
    private void NumberOfInputPropertyChangedEvent()
    {
      int inputCounter = 0;

      foreach (MultiDigitalInputItem config in MultiDigitalInputItems)
      {
        if (config.Enabled.Value)
        {
          inputCounter++;
        }
      }

      NumberOfInputs = inputCounter;
    }

    /// <summary>
    /// Same count for the digital outputs, stored in NumberOfOutputs.
    /// </summary>
    private void NumberOfOutputPropertyChangedEvent()
    {
      int outputCounter = 0;

      foreach (MultiDigitalOutputItem config in MultiDigitalOutputItems)
      {
        if (config.Enabled.Value)
        {
          outputCounter++;
        }
      }

      NumberOfOutputs = outputCounter;
    }

    /// <summary>
    /// Resolved through Entity's installation on each access rather than stored.
    /// </summary>
    protected IEntityAgent EntityAgent
    {
      get { return InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).EntityAgent; }
    }

    #endregion

    /// <summary>
    /// Pages are looked up by Name: CommonSettings, InputSettings, OutputSettings,
    /// StandardRecordingSettings, AlarmRecordingSettings, MotionDetectionSettings and
    /// SummarySettings.
    /// </summary>
    public List<WizardPage> WizardPages = new List<WizardPage>();

    public DeviceEntity Entity;
    /// <summary>
    /// Looked up in the constructor from the entity's type; it supplies the streaming definitions,
    /// resolutions, audio and rotation capabilities.
    /// </summary>
    public DeviceDefinition DeviceDefinition;

    /// <summary>
    /// The first video source child found by Init; every settings read in Init and every write in
    /// UpdateEntity goes through it.
    /// </summary>
    private VideoSourceEntity _vSourceEntity;
    /// <summary>
    /// The root of the tree fetched in Init, cast to VideoServerEntity; the I/O getters fetch its
    /// children again by its ID.
    /// </summary>
    private VideoServerEntity _vServerEntity;

    /// <summary>
    /// Builds the list view models, wires their selection handlers and sets defaults; assignments
    /// equal to a property's default fire no change callback. No entity data is read here beyond
    /// the type and name, which is left to Init.
    /// </summary>
    public NewHardwareWizardViewModel(DeviceEntity entity)
    {
      DeviceDefinition = Definitions.GetDeviceDefinition(entity.Type);
      Entity = entity;

      WindowText = string.Format(Resource1.NewHardwareWizardTitle + " {0} {1} ({2})", DeviceDefinition.Manufacturer, DeviceDefinition.Name, Entity.Name);

      ImageDegrees = new GenericListViewModel<int>();
      StreamingMode = new GenericListViewModel<string>();
      Resolutions = new GenericListViewModel<CameraResolution>();
      StreamingModeAlarmRecording = new GenericListViewModel<string>();
      ResolutionsAlarmRecording = new GenericListViewModel<CameraResolution>();

      // The handlers ignore the selected item passed in and read the selection from the lists
      // themselves.
      StreamingMode.SelectionChanged += item => OnStreamingModeChanged(StreamingMode, EventArgs.Empty);
      Resolutions.SelectionChanged += item => OnResolutionsChanged(Resolutions, EventArgs.Empty);
      StreamingModeAlarmRecording.SelectionChanged += item => OnStreamingModeAlarmRecordingChanged(StreamingModeAlarmRecording, EventArgs.Empty);
      ResolutionsAlarmRecording.SelectionChanged += item => OnResolutionsAlarmRecordingChanged(ResolutionsAlarmRecording, EventArgs.Empty);


      ActivateIO = false;

      ShowRestrictedFramerates = false;
      LimitStandardRecordingDays = 0;
      // Changing Hours from 0 to 1 fires OnLimitStandardChanged; the alarm values are still 0
      // then, so the alarm text is built from 0 and 0 until the alarm hours assignment below
      // rebuilds it.
      LimitStandardRecordingHours = 1;
      LimitStandardRecordingMinutes = 0;

      UseSameSettingsForAlarmRecording = false;
      ShowRestrictedFrameratesAlarmRecording = false;
      LimitAlarmRecordingDays = 0;
      LimitAlarmRecordingHours = 1;
      LimitAlarmRecordingMinutes = 0;

      ActivateMotionDetection = false;

      // Stored later as 2000 on the recording settings.
      Framerate = 2;
      FramerateAlarm = 2;

      WindowList = new ObservableCollection<MultiConfigViewModel<MultiHWMotionDetectionItem>>();

      ItemList = new ObservableCollection<MultiDigitalInputItem>();
      ItemOutputList = new ObservableCollection<MultiDigitalOutputItem>();

      // The warning text is set only for this manufacturer.
      if (DeviceDefinition.Manufacturer.Equals("Sanyo"))
      {
        WarningSanyoMessage = Resource1.WarningSanyo;
      }
      else
      {
        WarningSanyoMessage = string.Empty;
      }

      // Under IsOnSSIVersion the date/time option is hidden and the title and date/time overlays
      // start switched off; Init later overwrites UseTitle and UseDateTime from the video source.
      if (OemResources.IsOnSSIVersion)
      {
        DateTimeVisible = false;
        UseDateTime = false;
        UseTitle = false;
      }
    }

    /// <summary>
    /// Fetches the device tree two levels deep with no type filter, returning the error at once on
    /// failure. It then picks the video source, copies its overlay settings, fills the streaming
    /// lists for the first mode, builds the I/O and motion lists and sets the default page route.
    /// </summary>
    public Error Init()
    {
      var result = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).EntityAgent.GetHeavyweightEntitiesAsTree(Entity.ID, new List<int>(), 2);
      if (result.Result != Error.OK)
      {
        return result.Result;
      }

      _vServerEntity = result.ReturnValue as VideoServerEntity;

      // Takes the first child whose type is the video source type or a subtype of it.
      foreach (var child in result.ReturnValue.Children)
      {
        if (InstallationManager.GetInstance().GetInstallation(child.InstallationID).EntityAgent.IsEqualOrSubtypeOf(EntityType.EVideoSource, child.Type))
        {
          _vSourceEntity = child as VideoSourceEntity;
          break;
        }
      }

      UseTitle = _vSourceEntity.UseTitle;
      Title = _vSourceEntity.Title;
      UseDateTime = _vSourceEntity.TimeDateEnabled;
      RotateImage = _vSourceEntity.RotateImage;

      foreach (var sm in DeviceDefinition.DefaultCaptureMode.MultiStreamingDefinitions)
      {
        StreamingMode.Elements.Add(sm.DisplayName);
      }

      // The first streaming definition is the default selection.
      StreamingMode.SelectedItem = StreamingMode.Elements[0];

      // Applies the same resolution, audio and rotation logic as OnStreamingModeChanged for the
      // first streaming mode.
      foreach (var sm in DeviceDefinition.DefaultCaptureMode.MultiStreamingDefinitions)
      {
        if (sm.DisplayName.Equals(StreamingMode.Elements[0]))
        {
          Resolutions.Elements.ClearAndAddRange(sm.SupportedCameraResolutions);
          if (DeviceDefinition.Manufacturer == "Arecont Vision")
          {
            var avxResolutions = new List<CameraResolution>() { Resolutions.Elements[0], Resolutions.Elements[1] };
            Resolutions.Elements.ClearAndAddRange(avxResolutions);
          }
          Resolutions.SelectedItem = Resolutions.Elements[0];

          ResolutionsAlarmRecording.Elements.ClearAndAddRange(sm.SupportedCameraResolutions);
          ResolutionsAlarmRecording.SelectedItem = ResolutionsAlarmRecording.Elements[0];

          EnableAudio = DeviceDefinition.AudioCapabilities.CanAudio;

          if (EnableAudio)
          {
            EnableAudio = sm.StreamingMode.IsAudioAvailableToVideo();
          }

          ImageRotationCapabilities imgRotation = null;

          if (DeviceDefinition.VideoSourceCapabilities != null && _vSourceEntity != null && _vSourceEntity.ServerEntryNr > 0 && DeviceDefinition.VideoSourceCapabilities.Count >= _vSourceEntity.ServerEntryNr)
          {
            imgRotation = DeviceDefinition.VideoSourceCapabilities[_vSourceEntity.ServerEntryNr - 1].ImageRotation;
          }

          if (imgRotation == null)
          {
            imgRotation = DeviceDefinition.ImageRotationCapabilities;
          }

          // The two rotation checks together match the combined condition in
          // OnStreamingModeChanged; each one ends the loop after filling ImageDegrees.
          if (sm.StreamingMode.IsStreamingCodec() && imgRotation.CanRotateMPEGImage)
          {
            ImageDegrees.Elements.Clear();
            foreach (var degree in imgRotation.SupportedRotationAngles)
            {
              ImageDegrees.Elements.Add(degree);
            }
            ImageDegrees.SelectedItem = ImageDegrees.Elements[0];
            break;
          }

          if (!sm.StreamingMode.IsStreamingCodec() && imgRotation.CanRotateJPEGImage)
          {
            ImageDegrees.Elements.Clear();
            foreach (var degree in imgRotation.SupportedRotationAngles)
            {
              ImageDegrees.Elements.Add(degree);
            }
            ImageDegrees.SelectedItem = ImageDegrees.Elements[0];
            break;
          }

          // Ends the loop after the first matching definition even when no rotation list was
          // filled.
          break;
        }
      }

      // The getter builds and caches the input list here; each item is hooked for counting and
      // shown, and any item at all turns EnableIO on.
      foreach (var item in MultiDigitalInputItems)
      {
        item.Enabled.ValueChanged += NumberOfInputPropertyChangedEvent;

        ItemList.Add(item);

        EnableIO = true;
      }

      // Same for the outputs, which also turn EnableIO on.
      foreach (var item in MultiDigitalOutputItems)
      {
        item.Enabled.ValueChanged += NumberOfOutputPropertyChangedEvent;

        ItemOutputList.Add(item);

        EnableIO = true;
      }

      foreach (MultiConfigEx<MultiHWMotionDetectionItem> motionDetection in MultiMotionDetectionItems)
      {

        // Each motion item gets a view model wrapper; both its ValueChanged and the item's
        // PropertyChangedEvent recount the enabled windows.
        MultiConfigViewModel<MultiHWMotionDetectionItem> viewModel = new MultiConfigViewModel<MultiHWMotionDetectionItem>(motionDetection);
        viewModel.ValueChanged += NumberOfMotionDetectionPropertyChangedEvent;
        viewModel.Value.PropertyChangedEvent = item => NumberOfMotionDetectionPropertyChangedEvent();

        WindowList.Add(viewModel);
      }

      // First sets the full route through every page, including the I/O pages.
      NextPageCommonSettings = WizardPages.Find(p => p.Name.Equals("InputSettings"));
      PreviousPageInputSettings = WizardPages.Find(p => p.Name.Equals("CommonSettings"));
      NextPageInputSettings = WizardPages.Find(p => p.Name.Equals("OutputSettings"));
      PreviousPageOutputSettings = WizardPages.Find(p => p.Name.Equals("InputSettings"));
      NextPageOutputSettings = WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));
      PreviousPageStandardRecordingSettings = WizardPages.Find(p => p.Name.Equals("OutputSettings"));
      NextPageStandardRecordingSettings = WizardPages.Find(p => p.Name.Equals("AlarmRecordingSettings"));
      PreviousPageAlarmRecordingSettings = WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));

      // MotionDetectionSettings is part of the route only when at least one motion window exists;
      // otherwise AlarmRecordingSettings leads straight to SummarySettings.
      if (WindowList.Count > 0)
      {
        NextPageAlarmRecordingSettings = WizardPages.Find(p => p.Name.Equals("MotionDetectionSettings"));
        PreviousPageMotionDetectionSettings = WizardPages.Find(p => p.Name.Equals("AlarmRecordingSettings"));
        NextPageMotionDetectionSettings = WizardPages.Find(p => p.Name.Equals("SummarySettings"));
        PreviousPageSummarySettings = WizardPages.Find(p => p.Name.Equals("MotionDetectionSettings"));
      }
      else
      {
        NextPageAlarmRecordingSettings = WizardPages.Find(p => p.Name.Equals("SummarySettings"));
        PreviousPageSummarySettings = WizardPages.Find(p => p.Name.Equals("AlarmRecordingSettings"));
      }

      // Reassigned so the starting route matches ActivateIO being false: CommonSettings leads to
      // StandardRecordingSettings and back. The I/O links set above remain for when ActivateIO is
      // switched on.
      NextPageCommonSettings = WizardPages.Find(p => p.Name.Equals("StandardRecordingSettings"));
      PreviousPageStandardRecordingSettings = WizardPages.Find(p => p.Name.Equals("CommonSettings"));


      // Always OK here, because a failed fetch returned earlier.
      return result.Result;
    }

    /// <summary>
    /// Saves in a fixed order: I/O entities if ActivateIO is set, motion detection entities if
    /// ActivateMotionDetection is set, then the video source. The first failing SetEntity returns
    /// its error, and the entities saved before it stay saved.
    /// </summary>
    public Error UpdateEntity()
    {

      Entity.Enabled = true;

      // Starts as Unknown but is always overwritten by the video source save before the method
      // returns.
      Error err = Error.Unknown;

      if (ActivateIO)
      {
        // Assigning through the setter first pushes the edited item values into the paired high
        // and low entities.
        MultiDigitalInputItems = ItemList.ToList();

        foreach (var item in MultiDigitalInputItems)
        {
          foreach (var tuple in item.CorrespondingEntities)
          {
            //Save DigitalInput High entities
            err = EntityAgent.SetEntity(tuple.Item1);
            if (err != Error.OK)
            {
              return err;
            }

            //Save DigitalInput Low entities
            err = EntityAgent.SetEntity(tuple.Item2);
            if (err != Error.OK)
            {
              return err;
            }
          }
        }

        // Outputs are written back and saved the same way after all inputs.
        MultiDigitalOutputItems = ItemOutputList.ToList();

        foreach (var item in MultiDigitalOutputItems)
        {
          foreach (var tuple in item.CorrespondingEntities)
          {
            //Save DigitalOutput High entities
            err = EntityAgent.SetEntity(tuple.Item1);
            if (err != Error.OK)
            {
              return err;
            }

            //Save DigitalOutput Low entities
            err = EntityAgent.SetEntity(tuple.Item2);
            if (err != Error.OK)
            {
              return err;
            }
          }
        }
      }

      if (ActivateMotionDetection)
      {
        // Collects each wrapper's current MultiConfigEx; the setter writes only the items marked
        // ChangeOnMultiConfig, but the loop below saves every referenced entity.
        var list = new List<MultiConfigEx<MultiHWMotionDetectionItem>>();


        foreach (var config in WindowList)
        {
          list.Add(config.GetMultiConfig());
        }

        MultiMotionDetectionItems = list;

        foreach (MultiConfigEx<MultiHWMotionDetectionItem> multiItem in MultiMotionDetectionItems)
        {
          foreach (HWMotionDetectionInput high in multiItem.Value.HWMotionDetectionInputEntities)
          {
            err = EntityAgent.SetEntity(high);
            if (err != Error.OK)
            {
              return err;
            }
          }
        }
      }

      // The title is copied only when titles are used; otherwise the entity keeps its existing
      // title.
      _vSourceEntity.UseTitle = UseTitle;
      if (_vSourceEntity.UseTitle)
      {
        _vSourceEntity.Title = Title;
      }

      _vSourceEntity.TimeDateEnabled = UseDateTime;
      _vSourceEntity.RotateImage = RotateImage;
      // Rotation is stored as the selected angle, or 0 when rotation is off.
      if (_vSourceEntity.RotateImage)
      {
        _vSourceEntity.ImageRotation = ImageDegrees.SelectedItem;
      }
      else
      {
        _vSourceEntity.ImageRotation = 0;
      }
      // The same audio flag is written to both audio settings.
      _vSourceEntity.AudioEnabled = EnableAudio;
      _vSourceEntity.BaseProfileAudioEnabled = EnableAudio;
      // Maps the selected display name back to its StreamingMode; if no name matches, the entity
      // keeps its current mode.
      foreach (var r in DeviceDefinition.DefaultCaptureMode.MultiStreamingDefinitions)
      {
        if (r.DisplayName.Equals(StreamingMode.SelectedItem))
        {
          _vSourceEntity.StreamingMode = r.StreamingMode;
          break;
        }
      }

      _vSourceEntity.StandardRecording.Framerate = Framerate * 1000;
      _vSourceEntity.StandardRecording.ImageSize = Resolutions.SelectedItem;
      // Converts days, hours and minutes to milliseconds in long arithmetic, started by 24L.
      // Example: 1 day, 2 hours, 30 minutes gives 24, then 26, then 1560, then 1590 minutes, then
      // 95,400,000 ms. The defaults (0, 1, 0) give 3,600,000 ms.
      long maxRecordingTime = LimitStandardRecordingDays * 24L;
      maxRecordingTime += LimitStandardRecordingHours;
      maxRecordingTime *= 60;
      maxRecordingTime += LimitStandardRecordingMinutes;
      maxRecordingTime *= 60000;
      _vSourceEntity.StandardRecording.TimeBasedRecording = true;
      _vSourceEntity.StandardRecording.MaxRecordingTime = maxRecordingTime;


      // Alarm recording gets its own framerate, resolution and limit, computed the same way as the
      // standard limit.
      if (!UseSameSettingsForAlarmRecording)
      {
        _vSourceEntity.AlarmRecording.Framerate = FramerateAlarm * 1000;
        _vSourceEntity.AlarmRecording.ImageSize = ResolutionsAlarmRecording.SelectedItem;
        maxRecordingTime = 0;
        maxRecordingTime = LimitAlarmRecordingDays * 24L;
        maxRecordingTime += LimitAlarmRecordingHours;
        maxRecordingTime *= 60;
        maxRecordingTime += LimitAlarmRecordingMinutes;
        maxRecordingTime *= 60000;
        _vSourceEntity.AlarmRecording.TimeBasedRecording = true;
        _vSourceEntity.AlarmRecording.MaxRecordingTime = maxRecordingTime;
      }
      else
      {
        // Shared settings copy the standard values already written above, so this branch must run
        // after them.
        _vSourceEntity.AlarmRecording.ImageSize = _vSourceEntity.StandardRecording.ImageSize;
        _vSourceEntity.AlarmRecording.Framerate = _vSourceEntity.StandardRecording.Framerate;
        _vSourceEntity.AlarmRecording.TimeBasedRecording = true;
        _vSourceEntity.AlarmRecording.MaxRecordingTime = _vSourceEntity.StandardRecording.MaxRecordingTime;
      }
      

      _vSourceEntity.Enabled = true;

      // The video source is saved last, after any I/O and motion detection saves succeeded.
      err = EntityAgent.SetEntity(_vSourceEntity);

      if (err == Error.OK)
      {
        // The configured event is announced only after a successful save and only when one is
        // created.
        VideoSourceConfigured args = _vSourceEntity.CreateVideoSourceConfiguredEvent();
        if (args != null)
        {
          IEventAgent eventAgent = InstallationManager.GetInstance().GetInstallation(_vSourceEntity.InstallationID).EventAgent;

          // Announced on a thread-pool task that is not awaited, so the method returns without
          // waiting and its result does not depend on the announcement.
          Task.Factory.StartNew(() =>
          {
            eventAgent.Announce(args);
          });
        }
      }

      return err;
    }
  }
}
