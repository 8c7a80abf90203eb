// Stands in for the Auga viewer ActiveX control (coclass BralaTia.AugaClass), which has no build
// for this machine: a host hands it to Ocularis.AugaAdapter as its BralaTia.IAuga. It keeps what is
// registered with it, the browse and setup modes, the per-source privileges and the device objects,
// and shows nothing; every other member of the viewer throws NotSupportedException.
using System;
using System.Collections.Generic;
using BralaTia;

namespace Auga
{
    public class AugaViewer : IAuga
    {
        public int BrowseEnabled { get; private set; }

        public int SetupEnabled { get; private set; }

        /// <summary>
        /// The privilege values by source URL and privilege name: an int, or a string.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> Privileges { get; } = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// The device objects by the key they were registered under.
        /// </summary>
        public Dictionary<string, object> Cameras { get; } = new Dictionary<string, object>();

        private void SetPrivilege(string url, string name, object value)
        {
            Dictionary<string, object> values;
            if (!Privileges.TryGetValue(url, out values))
            {
                values = new Dictionary<string, object>();
                Privileges.Add(url, values);
            }
            values[name] = value;
        }

        public void Init(string MonitorID) { throw new NotSupportedException(); }
        public void ShutDown() { throw new NotSupportedException(); }
        public void ShowPngImage(string Filename, float fX, float fY, float fX2, float fY2, short PixelMode) { throw new NotSupportedException(); }
        public void ConnectVideo() { throw new NotSupportedException(); }
        public void CreateVideoPort(int ID) { throw new NotSupportedException(); }
        public void SetViewportPosition(int ID, float x1, float y1, float x2, float y2) { throw new NotSupportedException(); }
        public void SetVideoSource(int ID, string CameraID, int lIive) { throw new NotSupportedException(); }
        public void DestroyViewport(int ID) { throw new NotSupportedException(); }
        public void CreateElement(int ID, string PNGFile) { throw new NotSupportedException(); }
        public void LoadLayoutFromFile(string LayoutFile) { throw new NotSupportedException(); }
        public void SetElementPixelPos(int ElementID, int x, int y) { throw new NotSupportedException(); }
        public void LoadLayoutFromString(string LayoutConfig) { throw new NotSupportedException(); }
        public void DeselectAllHotspots() { throw new NotSupportedException(); }
        public void SetHotspotSource(string CameraURL) { throw new NotSupportedException(); }
        public void LoadMapFromFile(string Filename) { throw new NotSupportedException(); }
        public void PauseVideo(int ID) { throw new NotSupportedException(); }
        public void Goto(int ID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond) { throw new NotSupportedException(); }
        public void AVI_Create(int CodecFCC, short StartYear, short StartMonth, short StartDay, short StartHour, short StartMinute, short StartSecond, int StartMillisecond, short StopYear, short StopMonth, short StopDay, short StopHour, short StopMinute, short StopSecond, int StopMillisecond, string URL, string Filename, string Preface, short ShowTimes) { throw new NotSupportedException(); }
        public int AVI_Progress { get { throw new NotSupportedException(); } }
        public void SetMetaDataSource(int ID, string URL) { throw new NotSupportedException(); }
        public int AVI_NoOfCodecs { get { throw new NotSupportedException(); } }
        public string AVI_GetCodecName(int CodecNo) { throw new NotSupportedException(); }
        public int AVI_GetCodecFourCC(int CodecNo) { throw new NotSupportedException(); }
        public short AVI_IsEncoding { get { throw new NotSupportedException(); } }
        public void AVI_Cancel() { throw new NotSupportedException(); }
        public void LiveVideo(int ID) { throw new NotSupportedException(); }
        public void SetLockedMode(int ID, short Mode) { throw new NotSupportedException(); }
        public void AddVideoSource(int type, string CameraLabel, string CameraURL) { throw new NotSupportedException(); }
        public void SetPTZCaps(int ID, short CanRelative, short CanZoomRect, short CanJoy) { throw new NotSupportedException(); }
        public void AddPresetToMenu(string PresetLabel, string PresetLayout) { throw new NotSupportedException(); }
        public byte[] GetCurrentFrame(int lPortID, out int Width, out int Height) { throw new NotSupportedException(); }
        public void AddAudioSource(string AudioLabel, string AudioURL) { throw new NotSupportedException(); }
        public byte[] GetCurrentFrameFromSource(int ID, out int Width, out int Height) { throw new NotSupportedException(); }
        public void ShowMenu() { throw new NotSupportedException(); }
        public void SetViewportSource(int ViewportID, string CameraURL) { throw new NotSupportedException(); }
        public void AddTrigger(int TriggerID, string TriggerLabel, string TriggerURL) { throw new NotSupportedException(); }
        public void SetRemoteMonitorInfo(int SiteID, string SiteLabel, string SiteLayout) { throw new NotSupportedException(); }
        public void SetZoomRect(int ViewportID, int x, int y, int x2, int y2) { throw new NotSupportedException(); }
        public void MoveNext(int ViewportID) { throw new NotSupportedException(); }
        public void MovePrev(int ViewportID) { throw new NotSupportedException(); }
        public void StartAutoplay(int ViewportID, int Direction, int Multiplier) { throw new NotSupportedException(); }
        public void NextSeq(int ViewportID) { throw new NotSupportedException(); }
        public void PrevSeq(int ViewportID) { throw new NotSupportedException(); }
        public void AddRemoteMonitor(int SiteID, string RemoteMonitorLabel) { throw new NotSupportedException(); }
        public void StartAVIExport(string CameraURL, string MetaDataURL, string AudioURL, int CodecFourCC, string bstrPreamble, int bShowTimestamp, int bShowCameraName, string Filename, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality) { throw new NotSupportedException(); }
        public long AddLayoutItem(long ParentID, string MenuLabel, string CommandString) { throw new NotSupportedException(); }
        public void StartJPEGExport(string CameraURL, string MetaDataURL, int bShowTimestamp, int bShowCameraName, string FilenamePath, short Mode, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality) { throw new NotSupportedException(); }
        public void PushCamera(string URL) { throw new NotSupportedException(); }
        public void AddExternalRecipient(int type, string RecipientLabel, string ReceipientURL) { throw new NotSupportedException(); }
        public void StartDBExport(string CameraURL, string MetaDataURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData) { throw new NotSupportedException(); }
        public byte[] GetSnapShot(string CameraURL, out int Width, out int Height, int MaxTimeout) { throw new NotSupportedException(); }
        public void SetAdminMode(int AdminMode) { throw new NotSupportedException(); }
        public void EnableJoystick(int Enable) { throw new NotSupportedException(); }
        public void AddAlertNode(int ParentNodeID, int NodeID, string NodeName) { throw new NotSupportedException(); }
        public void AddAlertTime(int NodeID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Ms) { throw new NotSupportedException(); }
        public void SetExternalParameter(string Recipient, string Key, string Value) { throw new NotSupportedException(); }
        public void SetWindowPixelPos(int x, int y, int x2, int y2) { throw new NotSupportedException(); }

        public void SetBrowseEnabled(int Mode)
        {
            BrowseEnabled = Mode;
        }


        public void SetSetupEnabled(int Mode)
        {
            SetupEnabled = Mode;
        }


        public void SetSourcePrivilegeValue(string URL, string PrivilegeName, int Value)
        {
            SetPrivilege(URL, PrivilegeName, Value);
        }

        public void SetCustomSkin(string SkinFile) { throw new NotSupportedException(); }
        public int PluginCount { get { throw new NotSupportedException(); } }
        public string GetPluginName(int ID) { throw new NotSupportedException(); }
        public string GetPluginID(int No) { throw new NotSupportedException(); }
        public string GetViewportTime(int ViewportID) { throw new NotSupportedException(); }
        public void EnterBrowseMode() { throw new NotSupportedException(); }
        public int AllowInteraction { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public void SetNetswitcherLayoutMode(int OnOff) { throw new NotSupportedException(); }
        public void SetPrimitive(string ElementID, string PrimitiveID, string Definition) { throw new NotSupportedException(); }
        public void SelectPresetByName(int vPort, string Name) { throw new NotSupportedException(); }
        public void NewEventInfo(int ID, string Rule, string Description, string Camera, string Metadata, string IncidentTime, int Priority, int Status) { throw new NotSupportedException(); }

        public void SetSourcePrivilegeValueString(string Key, string PrivilegeName, string Value)
        {
            SetPrivilege(Key, PrivilegeName, Value);
        }

        public void LoadLayoutFromString2(string LayoutConfig) { throw new NotSupportedException(); }
        public void SetAlertHandlerLayout(string LayoutConfig) { throw new NotSupportedException(); }
        public void LoadLayoutFromString3(object sa) { throw new NotSupportedException(); }
        public void ShutDownTapeRecorder() { throw new NotSupportedException(); }
        public void TurnOnTapeRecorder() { throw new NotSupportedException(); }
        public void SetMetaDataBoxes(int ID, int OnOff) { throw new NotSupportedException(); }
        public void SetFixedQuality(int Quality) { throw new NotSupportedException(); }
        public void ExportFisheyeJpeg(string FilenamePath, string CameraURL, int bShowTimestamp, int bShowCameraName, string StartTimeUTC, string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality) { throw new NotSupportedException(); }
        public void ExportFisheyeAVI(int CodecFourCC, string Preamble, string FilenamePath, string CameraURL, int bShowTimestamp, int bShowCameraName, string StartTimeUTC, string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality) { throw new NotSupportedException(); }
        public void SetDesignMode(int DesignModeOn) { throw new NotSupportedException(); }
        public void SetPolygonAction(string MapID, int PolygonID, string ActionString) { throw new NotSupportedException(); }
        public void StartDrawingPolygon(string MapID) { throw new NotSupportedException(); }
        public string GetMapLocation(string MapID) { throw new NotSupportedException(); }
        public void SetMapDefinition(string MapID, string MapDefinition) { throw new NotSupportedException(); }
        public void SetBookmarkList(string BookmarkListXML) { throw new NotSupportedException(); }
        public void SetPersistentMapAction(int ID, string Label, string ActionDefinition) { throw new NotSupportedException(); }
        public uint StartStreamingToProcessorCallback(uint CallBackAddress, string VideoUrl, uint CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat) { throw new NotSupportedException(); }
        public uint StartStreamingToProcessor(string Filename, string VideoUrl, uint CallbackHandle) { throw new NotSupportedException(); }
        public void StopStreamingToProcessor(uint StreamID) { throw new NotSupportedException(); }
        public string GetMapDefinition(string MapID) { throw new NotSupportedException(); }
        public void DeleteMapDefinition(string MapID) { throw new NotSupportedException(); }
        public void SetMapLocation(string MapID, string MapLocation) { throw new NotSupportedException(); }
        public void SetEventList(string EventListXML) { throw new NotSupportedException(); }
        public void SetSynopsisServers(int bEnabled, string lServer, string Ip, int Port, string User, string Pwd, int ServerCnt) { throw new NotSupportedException(); }
        public void PTZCommand(int viewport, int command, int value1, int value2, int value3) { throw new NotSupportedException(); }
        public void ClearExternalRecipients() { throw new NotSupportedException(); }
        public void DeleteSynopsisCams(string lServer) { throw new NotSupportedException(); }
        public void ToggleCameraAudio(string Camera, string URL, int b) { throw new NotSupportedException(); }
        public void HandleMouseEvents(int bEnabled) { throw new NotSupportedException(); }
        public void ExitBrowseMode() { throw new NotSupportedException(); }
        public void GetCurrentlyBrowsing(ref int bBrowsing) { throw new NotSupportedException(); }
        public uint DoDBExport(string CameraURL, string MetaDataURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData) { throw new NotSupportedException(); }
        public void GetDBPwdErrorCode(ref int error) { throw new NotSupportedException(); }
        public void RestorePrevLayout() { throw new NotSupportedException(); }
        public void SyncGoto(int ID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, int TimeoutMS, short Bias) { throw new NotSupportedException(); }
        public string ProbeFrameTime(string URL, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, int TimeoutMS) { throw new NotSupportedException(); }
        public void StartBookmarkEntry(string bsEntry) { throw new NotSupportedException(); }
        public void EnableDateTimeOverlay(int bEnabled) { throw new NotSupportedException(); }
        public void SetVIRules() { throw new NotSupportedException(); }
        public void SetOverlay() { throw new NotSupportedException(); }
        public void SetFastBrowseMode(int bEnabled) { throw new NotSupportedException(); }

        public void SetCameraIDispatch(string cameraGuid, object iCamera)
        {
            Cameras[cameraGuid] = iCamera;
        }

        public void SetH264FrameSkip(int bEnabled) { throw new NotSupportedException(); }
        public int GetViewportPlayState(int ViewportID) { throw new NotSupportedException(); }
        public void StartDBExportWithAudio(string CameraURL, string MetaDataURL, string AudioURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData) { throw new NotSupportedException(); }
        public void SetJoystickDeadZone(float fJoystickDeadZone) { throw new NotSupportedException(); }
        public void SetKeyboardShortcut(int CommandId, int KeyCodeOne, int KeyCodeTwo) { throw new NotSupportedException(); }
        public void AddRemoteMonitorStation(int SiteID, string sStationID, int offsetX, int offsetY, int bIsOverlappingStation = 0) { throw new NotSupportedException(); }
        public void AddRemoteMonitorPanel(int SiteID, string sStationID, int iPanelID, int left, int top, int Width, int Height) { throw new NotSupportedException(); }
        public void RemoveRemoteMonitorStation(int SiteID, string sStationID) { throw new NotSupportedException(); }
        public void VideoHookPTZCommand(uint viewport, int command, int value1, int value2, int value3) { throw new NotSupportedException(); }
        public void SyncViewsForMap(string MapID, string ViewDesc) { throw new NotSupportedException(); }
        public void SetExportPathGuid(string Path, string ItemGuid) { throw new NotSupportedException(); }
        public void SetJoystickShortcut(int ButtonNo, int CommandId) { throw new NotSupportedException(); }
        public void SetJoystickCommandsEnabled(int bSet) { throw new NotSupportedException(); }
        public void ClearJoystickCommands() { throw new NotSupportedException(); }
        public void ClearShortcutCommands() { throw new NotSupportedException(); }
        public uint DoAudioExport(string AudioURL, string MetaDataURL, string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, string Password, short EncryptData) { throw new NotSupportedException(); }
        public void IsPasswordValid(string strPassword, string strFilename, ref int bIsValid) { throw new NotSupportedException(); }
        public void CancelExport(string strUrl) { throw new NotSupportedException(); }
        public void SetMaskMode(int MaskModeOn) { throw new NotSupportedException(); }
        public string GetMaskDefinition() { throw new NotSupportedException(); }
        public void DrawMaskPolygon(string strTess) { throw new NotSupportedException(); }
        public void VideoHookMode(uint hookID, int Mode) { throw new NotSupportedException(); }
        public void VideoHookGoto(uint hookID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint) { throw new NotSupportedException(); }
        public void VideoHookStep(uint hookID, int Direction) { throw new NotSupportedException(); }
        public void NewEventInfo2(int ID, object eventDispatch) { throw new NotSupportedException(); }
        public void SetLoopingViewportSource(object videoLoopDispatch) { throw new NotSupportedException(); }
        public void SetBlankScreenEvent(int ViewportID, object eventDispatch) { throw new NotSupportedException(); }
        public int GetSelectedViewport() { throw new NotSupportedException(); }
        public void SetOSBitSize(string OSBitSize) { throw new NotSupportedException(); }
        public void SetSnapshotsSettings(string Path, int visible) { throw new NotSupportedException(); }
        public void SetPTZMode(int Mode) { throw new NotSupportedException(); }
        public void PlayBrowse(short sViewportID, short sDirection, short sSpeed) { throw new NotSupportedException(); }
        public void SetEncryptionLevel(int lLevel) { throw new NotSupportedException(); }
        public void IsPasswordValid2(string strPassword, int lEncryptionLevel, string strFilename, ref int bIsValid) { throw new NotSupportedException(); }
        public void SetTimelineInfo(string CameraURL, object timelineInfo) { throw new NotSupportedException(); }
        public string GetTimelineSegmentsAsJSON(uint StreamID, int startTimeInSeconds, int endTimeInSeconds) { throw new NotSupportedException(); }
        public uint StartStreamingToProcessorObject(string VideoUrl, object callbackObject, int MaxWidth, int MaxHeight, int PixelFormat) { throw new NotSupportedException(); }
        public void SubmitFrame(string VideoUrl, int frameFormat, int frameSize, System.IntPtr frameData) { throw new NotSupportedException(); }
        public int GetViewportPinState(int ViewportID) { throw new NotSupportedException(); }
        public string GetAudioExportStartTime() { throw new NotSupportedException(); }
        public ulong StartStreamingToProcessorCallback2(ulong CallBackAddress, string VideoUrl, ulong CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat) { throw new NotSupportedException(); }
        public void StopStreamingToProcessor2(ulong StreamID) { throw new NotSupportedException(); }
        public void VideoHookPTZCommand2(ulong StreamID, int command, int value1, int value2, int value3) { throw new NotSupportedException(); }
        public void VideoHookMode2(ulong StreamID, int Mode) { throw new NotSupportedException(); }
        public void VideoHookGoto2(ulong StreamID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint) { throw new NotSupportedException(); }
        public void VideoHookStep2(ulong StreamID, int Direction) { throw new NotSupportedException(); }
        public string GetTimelineSegmentsAsJSON2(ulong StreamID, int startTimeInSeconds, int endTimeInSeconds) { throw new NotSupportedException(); }
        public void SetSourcePrivilegeValue2(string URL, string PrivilegeName, ulong Value) { throw new NotSupportedException(); }
    }
}
