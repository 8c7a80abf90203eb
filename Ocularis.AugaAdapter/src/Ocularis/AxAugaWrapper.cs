/*
 * Adapts a hosted ActiveX control, held as AxAuga, to the IAuga interface so callers can drive it
 * through that interface. The constructor stores the control once, and every later call works on
 * that same instance. The wrapper holds no other state and requires no call order of its own.
 * Exactly six members pass their arguments straight through to the control: SetBrowseEnabled,
 * SetExternalParameter, SetSetupEnabled, SetSourcePrivilegeValue, SetSourcePrivilegeValueString
 * and SetCameraIDispatch. SetMapLocation returns without doing anything. Every other member,
 * including each property accessor, throws NotImplementedException.
 */
using System;
using BralaTia;
using AxBralaTia;

namespace Ocularis
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly, and code elsewhere reaches it
    /// only through IAuga. Members declared further down as IAuga.Name are explicit
    /// implementations. They can be called only on an IAuga-typed reference, not on a variable
    /// typed as AxAugaWrapper.
    /// </summary>
    class AxAugaWrapper : IAuga
    {
        /// <summary>
        /// The control that every forwarding member calls. It is assigned only in the constructor
        /// and never replaced, so all forwarded calls reach the one control instance the wrapper
        /// was built with.
        /// </summary>
        AxAuga _axAuga;

        /// <summary>
        /// Stores the given control without checking it. If null is passed, construction still
        /// succeeds, and the first forwarding call then throws NullReferenceException. The throwing
        /// members raise NotImplementedException either way, so they never show whether the control
        /// is null.
        /// </summary>
        public AxAugaWrapper(AxAuga axAuga)
        {
            _axAuga = axAuga;
        }

        #region IAuga Members

        /// <summary>
        /// Throws at once, as do all the AVI_ members that follow. Nothing is sent to the control,
        /// so an AVI job cannot be started, queried or cancelled through this wrapper.
        /// </summary>
        public void AVI_Cancel()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Start and stop moments arrive as separate short fields with int milliseconds rather than
        /// as one time value. The body throws before any of them is read, so no range check happens
        /// here.
        /// </summary>
        public void AVI_Create(int CodecFCC, short StartYear, short StartMonth, short StartDay, short StartHour, short StartMinute, short StartSecond, int StartMillisecond, short StopYear, short StopMonth, short StopDay, short StopHour, short StopMinute, short StopSecond, int StopMillisecond, string URL, string Filename, string Preface, short ShowTimes)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both codec lookups take an index and throw. No codec code or name is returned, and
        /// AVI_NoOfCodecs throws too, so there is no count to bound the index with.
        /// </summary>
        public int AVI_GetCodecFourCC(int CodecNo)
        {
            throw new NotImplementedException();
        }

        public string AVI_GetCodecName(int CodecNo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A read-only property whose getter throws, so even reading it through IAuga raises
        /// NotImplementedException rather than returning a default such as 0.
        /// </summary>
        public short AVI_IsEncoding
        {
            get { throw new NotImplementedException(); }
        }

        public int AVI_NoOfCodecs
        {
            get { throw new NotImplementedException(); }
        }

        public int AVI_Progress
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// From here through AddVideoSource, each Add member throws before touching the control, so
        /// none of the lists or menus they name gain an entry through this wrapper.
        /// </summary>
        public void AddAlertNode(int ParentNodeID, int NodeID, string NodeName)
        {
            throw new NotImplementedException();
        }

        public void AddAlertTime(int NodeID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Ms)
        {
            throw new NotImplementedException();
        }

        public void AddAudioSource(string AudioLabel, string AudioURL)
        {
            throw new NotImplementedException();
        }

        public void AddExternalRecipient(int type, string RecipientLabel, string ReceipientURL)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Declared with a long parent ID and a long result, unlike the int IDs used elsewhere. It
        /// throws, so no item ID is ever returned to the caller.
        /// </summary>
        public long AddLayoutItem(long ParentID, string MenuLabel, string CommandString)
        {
            throw new NotImplementedException();
        }

        public void AddPresetToMenu(string PresetLabel, string PresetLayout)
        {
            throw new NotImplementedException();
        }

        public void AddRemoteMonitor(int SiteID, string RemoteMonitorLabel)
        {
            throw new NotImplementedException();
        }

        public void AddRemoteMonitorStation(int SiteID, string sStationID, int offsetX, int offsetY)
        {
            throw new NotImplementedException();
        }

        public void AddRemoteMonitorPanel(int SiteID, string sStationID, int iPanelID, int left, int top, int width, int height)
        {
            throw new NotImplementedException();
        }

        public void AddTrigger(int TriggerID, string TriggerLabel, string TriggerURL)
        {
            throw new NotImplementedException();
        }

        public void AddVideoSource(int type, string CameraLabel, string CameraURL)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both accessors throw, so assigning fails as well as reading. A caller that only sets
        /// AllowInteraction through IAuga still gets NotImplementedException from the setter.
        /// </summary>
        public int AllowInteraction
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void ConnectVideo()
        {
            throw new NotImplementedException();
        }

        public void CreateElement(int ID, string PNGFile)
        {
            throw new NotImplementedException();
        }

        public void CreateVideoPort(int ID)
        {
            throw new NotImplementedException();
        }

        public void DeselectAllHotspots()
        {
            throw new NotImplementedException();
        }

        public void DestroyViewport(int ID)
        {
            throw new NotImplementedException();
        }

        public void EnableJoystick(int Enable)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same shape as AllowInteraction but typed bool; both get and set throw.
        /// </summary>
        public bool Enabled
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void EnterBrowseMode()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes four pan, tilt and field-of-view triples plus quality, twenty-two arguments in
        /// all. Times arrive here as UTC strings, whereas StartAVIExport and StartDBExport take
        /// them as separate short fields. The body throws on entry, so nothing is validated or
        /// forwarded.
        /// </summary>
        public void ExportFisheyeAVI(int CodecFourCC, string Preamble, string FilenamePath, string CameraURL, int bShowTimestamp, int bShowCameraName, string StartTimeUTC, string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality)
        {
            throw new NotImplementedException();
        }

        public void ExportFisheyeJpeg(string FilenamePath, string CameraURL, int bShowTimestamp, int bShowCameraName, string StartTimeUTC, string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before assigning Width and Height, so the caller's out variables are not written
        /// and no frame array is returned. The same holds for GetCurrentFrameFromSource and
        /// GetSnapShot.
        /// </summary>
        public byte[] GetCurrentFrame(int lPortID, out int Width, out int Height)
        {
            throw new NotImplementedException();
        }

        public byte[] GetCurrentFrameFromSource(int ID, out int Width, out int Height)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// GetPluginID takes a position No, while GetPluginName takes an ID. All three plugin
        /// members, PluginCount included, throw.
        /// </summary>
        public string GetPluginID(int No)
        {
            throw new NotImplementedException();
        }

        public string GetPluginName(int ID)
        {
            throw new NotImplementedException();
        }

        public byte[] GetSnapShot(string CameraURL, out int Width, out int Height, int MaxTimeout)
        {
            throw new NotImplementedException();
        }

        public string GetViewportTime(int ViewportID)
        {
            throw new NotImplementedException();
        }

        public int GetViewportPlayState(int ViewportID)
        {
            throw new NotImplementedException();
        }

        public int GetViewportPinState(int ViewportID)
        {
            throw new NotImplementedException();
        }

        public int GetSelectedViewport()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Like Goto, the time-based members take the moment as separate short fields. A short
        /// holds values up to 32767, enough for any year, month, day or millisecond field.
        /// AVI_Create is the one member here that takes milliseconds as int.
        /// </summary>
        public void Goto(int ID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the monitor ID as a string, while MoveNext, MovePrev, NextSeq and PrevSeq take it
        /// as an int. All of these throw.
        /// </summary>
        public void Init(string MonitorID)
        {
            throw new NotImplementedException();
        }

        public void LiveVideo(int ID)
        {
            throw new NotImplementedException();
        }

        public void LoadLayoutFromFile(string LayoutFile)
        {
            throw new NotImplementedException();
        }

        public void LoadLayoutFromString(string LayoutConfig)
        {
            throw new NotImplementedException();
        }

        public void LoadLayoutFromString2(string LayoutConfig)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the layout as an untyped object, unlike the two string forms above. It throws
        /// before the object's type is examined.
        /// </summary>
        public void LoadLayoutFromString3(object sa)
        {
            throw new NotImplementedException();
        }

        public void LoadMapFromFile(string Filename)
        {
            throw new NotImplementedException();
        }

        public void MoveNext(int MonitorID)
        {
            throw new NotImplementedException();
        }

        public void MovePrev(int MonitorID)
        {
            throw new NotImplementedException();
        }

        public void NewEventInfo(int ID, string Rule, string Description, string Camera, string Metadata, string IncidentTime, int Priority, int Status)
        {
            throw new NotImplementedException();
        }

        public void NextSeq(int MonitorID)
        {
            throw new NotImplementedException();
        }

        public void PauseVideo(int ID)
        {
            throw new NotImplementedException();
        }

        public int PluginCount
        {
            get { throw new NotImplementedException(); }
        }

        public void PrevSeq(int MonitorID)
        {
            throw new NotImplementedException();
        }

        public void PushCamera(string URL)
        {
            throw new NotImplementedException();
        }

        public void SelectPresetByName(int vPort, string Name)
        {
            throw new NotImplementedException();
        }

        public void SetAdminMode(int AdminMode)
        {
            throw new NotImplementedException();
        }

        public void SetAlertHandlerLayout(string LayoutConfig)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Forwards Mode to the control unchanged. The wrapper neither checks nor maps the value,
        /// so any int, including 0 or a negative number, reaches the control as given. Any
        /// exception the control raises is not caught and propagates to the caller.
        /// </summary>
        public void SetBrowseEnabled(int Mode)
        {
            _axAuga.SetBrowseEnabled(Mode);
        }

        public void SetCustomSkin(string SkinFile)
        {
            throw new NotImplementedException();
        }

        public void SetDesignMode(int DesignModeOn)
        {
            throw new NotImplementedException();
        }

        public void SetMaskMode(int MaskModeOn)
        {
            throw new NotImplementedException();
        }

        public void DrawMaskPolygon(string strTess)
        {
            throw new NotImplementedException();
        }

        public void SetElementPixelPos(int ElementID, int x, int y)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Passes the three strings through in the same order. Null or empty strings are not
        /// filtered here, so how they are handled rests with the control. Exceptions from the
        /// control are not caught.
        /// </summary>
        public void SetExternalParameter(string Recipient, string Key, string Value)
        {
            _axAuga.SetExternalParameter(Recipient, Key, Value);
        }

        public void SetFixedQuality(int Quality)
        {
            throw new NotImplementedException();
        }

        public void SetHotspotSource(string CameraURL)
        {
            throw new NotImplementedException();
        }

        public void SetLockedMode(int ID, short Mode)
        {
            throw new NotImplementedException();
        }

        public void SetMetaDataBoxes(int ID, int OnOff)
        {
            throw new NotImplementedException();
        }

        public void SetMetaDataSource(int ID, string URL)
        {
            throw new NotImplementedException();
        }

        public void SetNetswitcherLayoutMode(int OnOff)
        {
            throw new NotImplementedException();
        }

        public void SetPTZCaps(int ID, short CanRelative, short CanZoomRect, short CanJoy)
        {
            throw new NotImplementedException();
        }

        public void SetPrimitive(string ElementID, string PrimitiveID, string Definition)
        {
            throw new NotImplementedException();
        }

        public void SetRemoteMonitorInfo(int SiteID, string SiteLabel, string SiteLayout)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same pass-through as SetBrowseEnabled: the int goes to the control as given, with no
        /// check in between.
        /// </summary>
        public void SetSetupEnabled(int Mode)
        {
            _axAuga.SetSetupEnabled(Mode);
        }

        /// <summary>
        /// Sets a privilege value for a given source
        /// </summary>
        /// <param name="URL">Ocularis source URL</param>
        /// <param name="PrivilegeName">Name of privilege to set</param>
        /// <param name="Value">Value of privilege to set</param>
        public void SetSourcePrivilegeValue(string URL, string PrivilegeName, int Value)
        {
            // Value goes to the control as an int, with no widening or range check in the wrapper.
            _axAuga.SetSourcePrivilegeValue(URL, PrivilegeName, Value);
        }

        /// <summary>
        /// Sets a privilege value for a given source
        /// </summary>
        /// <param name="Key">Key to lookup source</param>
        /// <param name="PrivilegeName">Name of privilege to set</param>
        /// <param name="Value">Value of privilege to set</param>
        public void SetSourcePrivilegeValueString(string Key, string PrivilegeName, string Value)
        {
            // Unlike the method above, the source is found by Key rather than by URL, and the
            // value is a string. All three arguments are forwarded without conversion.
            _axAuga.SetSourcePrivilegeValueString(Key, PrivilegeName, Value);
        }

        public void SetVideoSource(int ID, string CameraID, int lIive)
        {
            throw new NotImplementedException();
        }

        public void SetViewportPosition(int ID, float x1, float y1, float x2, float y2)
        {
            throw new NotImplementedException();
        }

        public void SetViewportSource(int ViewportID, string CameraURL)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Two overloads share this name: one takes an object, the other a viewport, a URL and long
        /// start and end times. C# picks between them by argument types, and both throw.
        /// </summary>
        public void SetLoopingViewportSource(object videoLoopDispatch)
        {
            throw new NotImplementedException();
        }

        public void SetLoopingViewportSource(int ViewportID, string CameraURL, long StartTime, long EndTime)
        {
            throw new NotImplementedException();
        }

        public void LoopOnRemoteViewport(object loopDispatch)
        {
            throw new NotImplementedException();
        }

        public void SetWindowPixelPos(int x, int y, int x2, int y2)
        {
            throw new NotImplementedException();
        }

        public void SetZoomRect(int MonitorID, int x, int y, int x2, int y2)
        {
            throw new NotImplementedException();
        }

        public void ShowMenu()
        {
            throw new NotImplementedException();
        }

        public void ShowPngImage(string Filename, float fX, float fY, float fX2, float fY2, short PixelMode)
        {
            throw new NotImplementedException();
        }

        public void ShutDown()
        {
            throw new NotImplementedException();
        }

        public void ShutDownTapeRecorder()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Carries the time range as fourteen short fields plus a pixel rectangle x, y, x2, y2 and
        /// a quality value. The call throws before any of them is read.
        /// </summary>
        public void StartAVIExport(string CameraURL, string MetaDataURL, string AudioURL, int CodecFourCC, string bstrPreamble, int bShowTimestamp, int bShowCameraName, string Filename, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality)
        {
            throw new NotImplementedException();
        }

        public void StartAutoplay(int MonitorID, int Direction, int Multiplier)
        {
            throw new NotImplementedException();
        }

        public void PlayBrowse(short sViewportID, short sDirection, short sSpeed)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The explicit DoDBExport further down takes the same parameters but returns a uint;
        /// StartDBExportWithAudio adds an AudioURL. All three throw.
        /// </summary>
        public void StartDBExport(string CameraURL, string MetaDataURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData)
        {
            throw new NotImplementedException();
        }

        public void StartJPEGExport(string CameraURL, string MetaDataURL, int bShowTimestamp, int bShowCameraName, string FilenamePath, short Mode, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality)
        {
            throw new NotImplementedException();
        }

        public void StartBookmarkEntry(string Entry)
        {
            throw new NotImplementedException();
        }

        public void TurnOnTapeRecorder()
        {
            throw new NotImplementedException();
        }

        public string GetMapLocation(string MapID)
        {
            throw new NotImplementedException();
        }

        public void SetPolygonAction(string MapID, int PolygonID, string ActionString)
        {
            throw new NotImplementedException();
        }

        public void StartDrawingPolygon(string MapID)
        {
            throw new NotImplementedException();
        }

        public void SetBookmarkList(string BookmarkListXML)
        {
            throw new NotImplementedException();
        }

        public void SetEventList(string EventListXML)
        {
            throw new NotImplementedException();
        }

        public void SetSynopsisServers(int bEnabled, string lServer, string Ip, int Port, string User, string Pwd, int ServerCnt)
        {
            throw new NotImplementedException();
        }

        public void DeleteSynopsisCams(string lServer)
        {
            throw new NotImplementedException();
        }

        public void SetMapDefinition(string MapID, string MapDefinition)
        {
            throw new NotImplementedException();
        }

        public void SetPersistentMapAction(int ID, string Label, string MapAction)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The ulong and uint overloads differ only in handle width. An int constant such as 5
        /// converts to both, but C# picks the uint form because uint converts implicitly to ulong;
        /// a ulong variable selects the ulong form. Either way the call throws and no stream ID is
        /// returned.
        /// </summary>
        public ulong StartStreamingToProcessor(string Filename, string VideoUrl, ulong CallbackHandle)
        {
            throw new NotImplementedException();
        }

        public uint StartStreamingToProcessor(string Filename, string VideoUrl, uint CallbackHandle)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A uint StreamID binds to the uint overload below and a ulong one binds to this form.
        /// Both throw, so a stream cannot be stopped through the wrapper.
        /// </summary>
        public void StopStreamingToProcessor(ulong StreamID)
        {
            throw new NotImplementedException();
        }

        public void StopStreamingToProcessor(uint StreamID)
        {
            throw new NotImplementedException();
        }

        public string GetMapDefinition(string MapID)
        {
            throw new NotImplementedException();
        }

        public string GetMaskDefinition()
        {
            throw new NotImplementedException();
        }

        public void DeleteMapDefinition(string MapID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Has an empty body: unlike its neighbours it neither throws nor reaches the control. A
        /// call returns normally and the given MapLocation is dropped. GetMapLocation throws, so a
        /// value passed here cannot be read back either.
        /// </summary>
        public void SetMapLocation(string MapID, string MapLocation)
        {
        }

        /// <summary>
        /// Takes the callback address as a number of the chosen width, plus size limits and
        /// PixelFormat. Both width forms throw before any of these is used.
        /// </summary>
        public ulong StartStreamingToProcessorCallback(ulong CallbackAddress, string VideoUrl, ulong CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat)
        {
            throw new NotImplementedException();
        }

        public uint StartStreamingToProcessorCallback(uint CallbackAddress, string VideoUrl, uint CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat)
        {
            throw new NotImplementedException();
        }

        public void PTZCommand(int viewport, int command, int Value1, int Value2, int Value3)
        {
            throw new NotImplementedException();
        }

        public void ClearExternalRecipients()
        {
            throw new NotImplementedException();
        }

        public void ToggleCameraAudio(string Camera, string URL, int b)
        {
            throw new NotImplementedException();
        }

        public void HandleMouseEvents(int b)
        {
            throw new NotImplementedException();
        }

        public void ExitBrowseMode()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reports through a ref int rather than a return value. It throws before writing, so
        /// bBrowsing keeps whatever the caller put in it. GetDBPwdErrorCode, IsPasswordValid and
        /// IsPasswordValid2 behave the same way with their ref arguments.
        /// </summary>
        public void GetCurrentlyBrowsing(ref int bBrowsing)
        {
            throw new NotImplementedException();
        }

        public void GetDBPwdErrorCode(ref int error)
        {
            throw new NotImplementedException();
        }

        public void RestorePrevLayout()
        {
            throw new NotImplementedException();
        }

        public string ProbeFrameTime(string URL, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, int TimeoutMS)
        {
            throw new NotImplementedException();
        }

        public void SyncGoto(int ID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, int TimeoutMS, short Bias)
        {
            throw new NotImplementedException();
        }

        public void SetVIRules()
        {
            throw new NotImplementedException();
        }

        public void EnableDateTimeOverlay(int bEnabled)
        {
            throw new NotImplementedException();
        }

        public void SetOverlay()
        {
            throw new NotImplementedException();
        }

        public void SetCameraIDispatch(string cameraGuid, object ICameraDispatcher)
        {
            // Passes the camera GUID string and the dispatch object straight to the control. The
            // object is handed over as given, with no type check or wrapping here.
            _axAuga.SetCameraIDispatch(cameraGuid, ICameraDispatcher);
        }

        public void SetFastBrowseMode(int bEnabled)
        {
            throw new NotImplementedException();
        }

        public void SetH264FrameSkip(int bEnabled)
        {
            throw new NotImplementedException();
        }

        public void SetJoystickDeadZone(float fJoystickDeadZone)
        {
            throw new NotImplementedException();
        }

        public void StartDBExportWithAudio(string CameraURL, string MetaDataURL, string AudioURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData)
        {
            throw new NotImplementedException();
        }

        public void RemoveRemoteMonitorStation(int SiteID, string sStationID)
        {
            throw new NotImplementedException();
        }

        public void SetKeyboardShortcut(int CommandId, int KeyCodeOne, int KeyCodeTwo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Overloads the four-argument AddRemoteMonitorStation above with an extra overlap flag. A
        /// call with five ints after the string binds here, and both forms throw.
        /// </summary>
        public void AddRemoteMonitorStation(int SiteID, string sStationID, int offsetX, int offsetY, int bIsOverlappingStation)
        {
            throw new NotImplementedException();
        }

        public void SyncViewsForMap(string MapID, string ViewDesc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These ulong and uint overloads resolve the same way as StartStreamingToProcessor. So do
        /// those of VideoHookGoto, VideoHookMode, VideoHookStep and GetTimelineSegmentsAsJSON
        /// below, and every one of them throws.
        /// </summary>
        public void VideoHookPTZCommand(ulong viewport, int command, int value1, int value2, int value3)
        {
            throw new NotImplementedException();
        }

        public void VideoHookPTZCommand(uint viewport, int command, int value1, int value2, int value3)
        {
            throw new NotImplementedException();
        }

        public void SetExportPathGuid(string Path, string ItemGuid)
        {
            throw new NotImplementedException();
        }

        public void SetLogOffMode(int Mode)
        {
            throw new NotImplementedException();
        }

        public void SetMinimizeMode(int Mode)
        {
            throw new NotImplementedException();
        }

        public void SetJoystickCommandsEnabled(int bSet)
        {
            throw new NotImplementedException();
        }

        public void SetJoystickShortcut(int ButtonNo, int CommandId)
        {
            throw new NotImplementedException();
        }

        public void ClearJoystickCommands()
        {
            throw new NotImplementedException();
        }

        public void ClearShortcutCommands()
        {
            throw new NotImplementedException();
        }

        public void IsPasswordValid(string strPassword, string strFilename, ref int bIsValid)
        {
            throw new NotImplementedException();
        }

        public void CancelExport(string strExportID)
        {
            throw new NotImplementedException();
        }

        public void VideoHookGoto(ulong hookID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint)
        {
            throw new NotImplementedException();
        }

        public void VideoHookGoto(uint hookID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint)
        {
            throw new NotImplementedException();
        }

        public void VideoHookMode(ulong hookID, int Mode)
        {
            throw new NotImplementedException();
        }

        public void VideoHookMode(uint hookID, int Mode)
        {
            throw new NotImplementedException();
        }

        public void VideoHookStep(ulong hookID, int Direction)
        {
            throw new NotImplementedException();
        }

        public void VideoHookStep(uint hookID, int Direction)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The time window is given in whole seconds as ints. The body throws, so no JSON string is
        /// produced for any range.
        /// </summary>
        public string GetTimelineSegmentsAsJSON(ulong StreamID, int startTimeInSeconds, int endTimeInSeconds)
        {
            throw new NotImplementedException();
        }

        public string GetTimelineSegmentsAsJSON(uint StreamID, int startTimeInSeconds, int endTimeInSeconds)
        {
            throw new NotImplementedException();
        }

        public void NewEventInfo2(int ID, object eventDispatch)
        {
            throw new NotImplementedException();
        }

        public void SetBlankScreenEvent(int ViewportID, object eventDispatch)
        {
            throw new NotImplementedException();
        }
       
        public void SetTimelineInfo(string CameraURL, object timelineInfo)
        {
            throw new NotImplementedException();
        }

        public void SetOSBitSize(string strOSBitSize)
        {
            throw new NotImplementedException();
        }

        public void SetSnapshotsSettings(string strPath, int visible)
        {
            throw new NotImplementedException();
        }

        public void SetClearCameraFilter(int clearFilter)
        {
            throw new NotImplementedException();
        }

        public void SetPTZMode(int mode)
        {
            throw new NotImplementedException();
        }

        public void SetEncryptionLevel(int ilevel)
        {
            throw new NotImplementedException();
        }

        public void IsPasswordValid2(string password, int iEncryptionLevel, string fileName, ref int bIsValid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Receives a raw pointer to frame data along with its format and size. It throws without
        /// reading the pointer, so the memory behind frameData is untouched and the wrapper keeps
        /// no reference to it.
        /// </summary>
        public void SubmitFrame(string VideoUrl, int frameFormat, int frameSize, IntPtr frameData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a uint only; unlike the streaming members above, this one has no ulong overload
        /// in the class.
        /// </summary>
        public uint StartStreamingToProcessorObject(string VideoUrl, object callbackObject, int MaxWidth, int MaxHeight, int PixelFormat)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Explicit implementation: it can be reached only through an IAuga reference, so the same
        /// call on a variable typed as AxAugaWrapper does not compile. It throws like the public
        /// members, and DoAudioExport below has the same shape.
        /// </summary>
        uint IAuga.DoDBExport(string CameraURL, string MetaDataURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData)
        {
            throw new NotImplementedException();
        }

        uint IAuga.DoAudioExport(string AudioURL, string MetaDataURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Also explicit, and it throws, so no audio export start time can be read through the
        /// wrapper.
        /// </summary>
        string IAuga.GetAudioExportStartTime()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The 64-bit stream-id forms of 036's IAuga; like the members above they are not passed on
        /// to the control.
        /// </summary>
        ulong IAuga.StartStreamingToProcessorCallback2(ulong CallBackAddress, string VideoUrl, ulong CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Explicit members are not in the class's own overload set. So StopStreamingToProcessor(x)
        /// called on the class still chooses only between the two public forms; this one needs an
        /// IAuga reference and a distinct name.
        /// </summary>
        void IAuga.StopStreamingToProcessor2(ulong StreamID)
        {
            throw new NotImplementedException();
        }

        void IAuga.VideoHookPTZCommand2(ulong StreamID, int command, int value1, int value2, int value3)
        {
            throw new NotImplementedException();
        }

        void IAuga.VideoHookMode2(ulong StreamID, int Mode)
        {
            throw new NotImplementedException();
        }

        void IAuga.VideoHookGoto2(ulong StreamID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint)
        {
            throw new NotImplementedException();
        }

        void IAuga.VideoHookStep2(ulong StreamID, int Direction)
        {
            throw new NotImplementedException();
        }

        string IAuga.GetTimelineSegmentsAsJSON2(ulong StreamID, int startTimeInSeconds, int endTimeInSeconds)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the value as a ulong and throws. The public SetSourcePrivilegeValue with an int
        /// value is the only privilege-by-URL path that reaches the control.
        /// </summary>
        void IAuga.SetSourcePrivilegeValue2(string URL, string PrivilegeName, ulong Value)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
