/*
 * Declares the managed view of an existing COM dual interface through which a host drives a native
 * video control. The members cover viewports, video and audio sources, layouts, time-based
 * playback, exports to AVI, JPEG and database files, maps, joystick and keyboard bindings, and
 * frame streaming. Only the COM object implements it. The runtime builds a wrapper and sends each
 * early-bound call through the vtable slot given by declaration order, while late-bound callers
 * reach the same members through the DispIds. Strings cross as BSTRs, objects as IDispatch or
 * VARIANT, byte arrays as SAFEARRAYs, and most times as separate Int16 parts. Because of this,
 * member order is part of the contract with the native side.
 */
using System;

namespace BralaTia
{
    /// <summary>
    /// ComImportAttribute tells the runtime that the interface is defined in COM, so no managed
    /// class may supply it. Casting a COM object to this type calls QueryInterface with the GUID on
    /// the next line. If that GUID does not match the native interface, the cast throws
    /// InvalidCastException.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("96E014E5-8DAB-464F-95DA-12388073F7E2")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16)(4288))]
    public interface IAuga
    {

        /// <summary>
        /// With no InterfaceTypeAttribute, the interface is treated as dual. IUnknown and IDispatch
        /// fill vtable slots 0 to 6, so Init, the first member declared, takes slot 7, and each
        /// later method takes the next slot. MonitorID crosses as a BSTR that the marshaler
        /// allocates for the call and frees after it returns.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void Init([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MonitorID);

        /// <summary>
        /// Slot 8. No member here is marked PreserveSig, so a failing HRESULT from this or any
        /// other call reaches the caller as a thrown exception rather than a return value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void ShutDown();

        /// <summary>
        /// Slot 9, following from DispId 3 plus six. The four floats cross as 32-bit reals and
        /// PixelMode as a 16-bit integer. The declaration puts no bound on any of them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void ShowPngImage([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, float fX, float fY, float fX2, float fY2, System.Int16 PixelMode);

        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void ConnectVideo();

        /// <summary>
        /// ID is a plain 32-bit int. Viewport calls below such as SetViewportPosition,
        /// SetVideoSource, DestroyViewport and PauseVideo take an int ID first. The interface
        /// itself keeps no record of which IDs exist.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void CreateVideoPort(int ID);

        /// <summary>
        /// The coordinates here are floats, whereas SetElementPixelPos, SetZoomRect and
        /// SetWindowPixelPos take ints. A caller must not pass pixel values where this call expects
        /// its own float scale.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void SetViewportPosition(int ID, float x1, float y1, float x2, float y2);

        /// <summary>
        /// InAttribute on by-value ints and strings matches the marshaler's default direction for
        /// them, so it changes nothing about how they cross. lIive is a 32-bit int, not a bool, and
        /// no conversion to true or false takes place.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void SetVideoSource([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraID, [System.Runtime.InteropServices.InAttribute()] int lIive);

        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void DestroyViewport(int ID);

        /// <summary>
        /// PNGFile is a BSTR holding a file name. Only the string crosses; the interface does not
        /// read or check the file.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void CreateElement([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PNGFile);

        /// <summary>
        /// Takes a file name. LoadLayoutFromString and LoadLayoutFromString2 take the layout text
        /// itself, and LoadLayoutFromString3 takes a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void LoadLayoutFromFile([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutFile);

        /// <summary>
        /// x and y are 32-bit ints, unlike the float coordinates of ShowPngImage and
        /// SetViewportPosition.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void SetElementPixelPos([System.Runtime.InteropServices.InAttribute()] int ElementID, [System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y);

        [System.Runtime.InteropServices.DispIdAttribute(12)]
        void LoadLayoutFromString([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutConfig);

        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void DeselectAllHotspots();

        /// <summary>
        /// One of several calls that take a camera URL as a BSTR. None of the URL strings is parsed
        /// on the managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void SetHotspotSource([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL);

        [System.Runtime.InteropServices.DispIdAttribute(15)]
        void LoadMapFromFile([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename);

        [System.Runtime.InteropServices.DispIdAttribute(16)]
        void PauseVideo(int ID);

        /// <summary>
        /// The time is split into seven Int16 parts in year-to-millisecond order. Every field of a
        /// DateTime fits after a cast to short: years run up to 9999 and milliseconds up to 999,
        /// both within 32767.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        void Goto(int ID, [System.Runtime.InteropServices.InAttribute()] System.Int16 Year, [System.Runtime.InteropServices.InAttribute()] System.Int16 Month, [System.Runtime.InteropServices.InAttribute()] System.Int16 Day, [System.Runtime.InteropServices.InAttribute()] System.Int16 Hour, [System.Runtime.InteropServices.InAttribute()] System.Int16 Minute, [System.Runtime.InteropServices.InAttribute()] System.Int16 Second, [System.Runtime.InteropServices.InAttribute()] System.Int16 Millisecond);

        /// <summary>
        /// Unlike Goto, the two millisecond parts here are int while the other time parts are
        /// Int16. The call takes nineteen arguments, and swapping two of the same type still
        /// compiles.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        void AVI_Create(int CodecFCC, System.Int16 StartYear, System.Int16 StartMonth, System.Int16 StartDay, System.Int16 StartHour, System.Int16 StartMinute, System.Int16 StartSecond, int StartMillisecond, System.Int16 StopYear, System.Int16 StopMonth, System.Int16 StopDay, System.Int16 StopHour, System.Int16 StopMinute, System.Int16 StopSecond, int StopMillisecond, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Preface, System.Int16 ShowTimes);

        /// <summary>
        /// A get-only property takes a single vtable slot, for its getter. Each read goes to the
        /// native object, since the wrapper caches no value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        int AVI_Progress { get; }


        [System.Runtime.InteropServices.DispIdAttribute(20)]
        void SetMetaDataSource(int ID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL);

        /// <summary>
        /// Another getter-only slot. CodecNo in AVI_GetCodecName and AVI_GetCodecFourCC is a plain
        /// int, and the interface sets no range for it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        int AVI_NoOfCodecs { get; }


        /// <summary>
        /// The native side allocates the returned BSTR. The marshaler copies it into a managed
        /// string and frees the BSTR, so the caller has nothing to release.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string AVI_GetCodecName([System.Runtime.InteropServices.InAttribute()] int CodecNo);

        /// <summary>
        /// A FourCC packs four 8-bit characters into 32 bits with the first character in the lowest
        /// byte. The int returned here therefore fits the CodecFCC or CodecFourCC argument of
        /// AVI_Create, StartAVIExport and ExportFisheyeAVI.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        int AVI_GetCodecFourCC([System.Runtime.InteropServices.InAttribute()] int CodecNo);

        /// <summary>
        /// Typed as short rather than bool, so the caller sees the raw 16-bit value with no
        /// conversion to true or false.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        short AVI_IsEncoding { get; }


        [System.Runtime.InteropServices.DispIdAttribute(25)]
        void AVI_Cancel();

        [System.Runtime.InteropServices.DispIdAttribute(26)]
        void LiveVideo([System.Runtime.InteropServices.InAttribute()] int ID);

        /// <summary>
        /// Mode is a 16-bit Int16 while ID is a 32-bit int. Each argument keeps its own width
        /// across the call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        void SetLockedMode([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] System.Int16 Mode);

        /// <summary>
        /// type is a 32-bit int. Both strings cross as BSTRs in the order shown, label before URL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        void AddVideoSource([System.Runtime.InteropServices.InAttribute()] int type, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraLabel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL);

        /// <summary>
        /// The three capabilities cross as Int16 values rather than bools. What each value stands
        /// for is left to the native side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        void SetPTZCaps([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] System.Int16 CanRelative, [System.Runtime.InteropServices.InAttribute()] System.Int16 CanZoomRect, [System.Runtime.InteropServices.InAttribute()] System.Int16 CanJoy);

        [System.Runtime.InteropServices.DispIdAttribute(30)]
        void AddPresetToMenu([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PresetLabel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PresetLayout);

        /// <summary>
        /// A byte[] return with no MarshalAs is marshaled as a SAFEARRAY, which the marshaler
        /// copies into a new managed array. Width and Height are out parameters: the native side
        /// fills the pointers it receives, and their values on entry are not sent.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        byte[] GetCurrentFrame([System.Runtime.InteropServices.InAttribute()] int lPortID, out int Width, out int Height);

        [System.Runtime.InteropServices.DispIdAttribute(32)]
        void AddAudioSource([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioLabel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL);

        /// <summary>
        /// Same shape as GetCurrentFrame, but keyed by ID instead of lPortID. The return is a fresh
        /// array copied from a SAFEARRAY, and Width and Height come back through out pointers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        byte[] GetCurrentFrameFromSource([System.Runtime.InteropServices.InAttribute()] int ID, out int Width, out int Height);

        [System.Runtime.InteropServices.DispIdAttribute(34)]
        void ShowMenu();

        /// <summary>
        /// ViewportID is an int and the source is a camera URL string, whereas SetVideoSource takes
        /// an ID and a CameraID plus a live flag.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        void SetViewportSource(int ViewportID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL);

        /// <summary>
        /// TriggerID comes first as an int, followed by two BSTRs in label-then-URL order.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        void AddTrigger(int TriggerID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string TriggerLabel, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string TriggerURL);

        /// <summary>
        /// SiteID is the int that AddRemoteMonitor, AddRemoteMonitorStation, AddRemoteMonitorPanel
        /// and RemoveRemoteMonitorStation also take first.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        void SetRemoteMonitorInfo([System.Runtime.InteropServices.InAttribute()] int SiteID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SiteLabel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SiteLayout);

        /// <summary>
        /// x, y, x2, y2 are 32-bit ints in that order, giving two corner points.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        void SetZoomRect(int ViewportID, int x, int y, int x2, int y2);

        [System.Runtime.InteropServices.DispIdAttribute(39)]
        void MoveNext(int ViewportID);

        [System.Runtime.InteropServices.DispIdAttribute(40)]
        void MovePrev(int ViewportID);

        /// <summary>
        /// Direction and Multiplier are plain ints with no range set by the declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        void StartAutoplay(int ViewportID, int Direction, int Multiplier);

        [System.Runtime.InteropServices.DispIdAttribute(42)]
        void NextSeq(int ViewportID);

        [System.Runtime.InteropServices.DispIdAttribute(43)]
        void PrevSeq(int ViewportID);

        [System.Runtime.InteropServices.DispIdAttribute(44)]
        void AddRemoteMonitor(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string RemoteMonitorLabel);

        /// <summary>
        /// Takes twenty-seven arguments. Eight lead, then fourteen Int16 time parts, then the x, y,
        /// x2, y2 ints, then lQuality. The millisecond parts are Int16 here, unlike the int
        /// milliseconds of AVI_Create, and the b-prefixed flags are 32-bit ints.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        void StartAVIExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL, int CodecFourCC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPreamble, int bShowTimestamp, int bShowCameraName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, System.Int16 StartYearUTC, System.Int16 StartMonthUTC, System.Int16 StartDayUTC, System.Int16 StartHourUTC, System.Int16 StartMinuteUTC, System.Int16 StartSecondUTC, System.Int16 StartMilisecondUTC, System.Int16 StopYearUTC, System.Int16 StopMonthUTC, System.Int16 StopDayUTC, System.Int16 StopHourUTC, System.Int16 StopMinuteUTC, System.Int16 StopSecondUTC, System.Int16 StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality);

        /// <summary>
        /// long is 64 bits in C#, so ParentID and the return value each take eight bytes. The
        /// return type matches ParentID's, so a value returned here can be passed back as ParentID
        /// in a later call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(46)]
        long AddLayoutItem([System.Runtime.InteropServices.InAttribute()] long ParentID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MenuLabel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CommandString);

        /// <summary>
        /// Has no codec, preamble or audio argument. A Mode Int16 sits between FilenamePath and the
        /// start time, which changes the argument positions compared with StartAVIExport.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(47)]
        void StartJPEGExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, int bShowTimestamp, int bShowCameraName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilenamePath, System.Int16 Mode, System.Int16 StartYearUTC, System.Int16 StartMonthUTC, System.Int16 StartDayUTC, System.Int16 StartHourUTC, System.Int16 StartMinuteUTC, System.Int16 StartSecondUTC, System.Int16 StartMilisecondUTC, System.Int16 StopYearUTC, System.Int16 StopMonthUTC, System.Int16 StopDayUTC, System.Int16 StopHourUTC, System.Int16 StopMinuteUTC, System.Int16 StopSecondUTC, System.Int16 StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality);

        [System.Runtime.InteropServices.DispIdAttribute(48)]
        void PushCamera([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL);

        /// <summary>
        /// Recipients added here are paired with ClearExternalRecipients and with
        /// SetExternalParameter, which names a recipient by string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        void AddExternalRecipient([System.Runtime.InteropServices.InAttribute()] int type, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string RecipientLabel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ReceipientURL);

        /// <summary>
        /// Takes the same arguments in the same order as DoDBExport, but returns nothing.
        /// DoDBExport returns a ULONG_PTR-aliased uint. Password and the other strings cross as
        /// BSTRs, and EncryptData is an Int16.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        void StartDBExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, System.Int16 StartYearUTC, System.Int16 StartMonthUTC, System.Int16 StartDayUTC, System.Int16 StartHourUTC, System.Int16 StartMinuteUTC, System.Int16 StartSecondUTC, System.Int16 StartMilisecondUTC, System.Int16 StopYearUTC, System.Int16 StopMonthUTC, System.Int16 StopDayUTC, System.Int16 StopHourUTC, System.Int16 StopMinuteUTC, System.Int16 StopSecondUTC, System.Int16 StopMilisecondUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, System.Int16 EncryptData);

        /// <summary>
        /// The out parameters sit between two in parameters, so MaxTimeout is the last argument
        /// after Width and Height. The returned byte[] is a SAFEARRAY copy, as in GetCurrentFrame.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        byte[] GetSnapShot([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, out int Width, out int Height, [System.Runtime.InteropServices.InAttribute()] int MaxTimeout);

        [System.Runtime.InteropServices.DispIdAttribute(52)]
        void SetAdminMode(int AdminMode);

        [System.Runtime.InteropServices.DispIdAttribute(53)]
        void EnableJoystick(int Enable);

        /// <summary>
        /// Takes a parent and a child node ID as ints. AddAlertTime then refers to a node by the
        /// same int NodeID.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(54)]
        void AddAlertNode(int ParentNodeID, int NodeID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string NodeName);

        /// <summary>
        /// The time parts are Int16, and the last one is named Ms rather than Millisecond. Any
        /// DateTime field fits after a cast to short.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(55)]
        void AddAlertTime(int NodeID, System.Int16 Year, System.Int16 Month, System.Int16 Day, System.Int16 Hour, System.Int16 Minute, System.Int16 Second, System.Int16 Ms);

        [System.Runtime.InteropServices.DispIdAttribute(56)]
        void SetExternalParameter([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Recipient, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Key, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);

        /// <summary>
        /// Pixel coordinates as ints. Compare SetViewportPosition, which uses floats.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(57)]
        void SetWindowPixelPos(int x, int y, int x2, int y2);

        [System.Runtime.InteropServices.DispIdAttribute(58)]
        void SetBrowseEnabled(int Mode);

        [System.Runtime.InteropServices.DispIdAttribute(59)]
        void SetSetupEnabled(int Mode);

        /// <summary>
        /// Value is a 32-bit int here. SetSourcePrivilegeValueString takes a string value, and
        /// SetSourcePrivilegeValue2 at the end takes a 64-bit ulong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(60)]
        void SetSourcePrivilegeValue([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrivilegeName, int Value);

        [System.Runtime.InteropServices.DispIdAttribute(61)]
        void SetCustomSkin([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SkinFile);

        /// <summary>
        /// A getter-only slot. GetPluginName and GetPluginID take int arguments with no range fixed
        /// by the declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(62)]
        int PluginCount { get; }


        /// <summary>
        /// The returned BSTR is copied into a managed string and freed by the marshaler. The
        /// argument is named ID here but No in GetPluginID, and the types are the same.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetPluginName([System.Runtime.InteropServices.InAttribute()] int ID);

        [System.Runtime.InteropServices.DispIdAttribute(64)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetPluginID(int No);

        /// <summary>
        /// Returns time as text in a BSTR. Its format is not fixed by the type, unlike the Int16
        /// parts that Goto and SyncGoto take.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(65)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetViewportTime([System.Runtime.InteropServices.InAttribute()] int ViewportID);

        /// <summary>
        /// Paired by name with ExitBrowseMode, while GetCurrentlyBrowsing reports a value through a
        /// ref int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(66)]
        void EnterBrowseMode();

        /// <summary>
        /// A read-write property takes two consecutive vtable slots, getter first and then setter.
        /// Both share DispId 67, as a COM property get and put do. From here on, each method sits
        /// at its DispId plus seven instead of plus six.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(67)]
        int AllowInteraction { get; [System.Runtime.InteropServices.DispId(67)] [param: System.Runtime.InteropServices.In] set; }


        [System.Runtime.InteropServices.DispIdAttribute(68)]
        void SetNetswitcherLayoutMode(int OnOff);

        /// <summary>
        /// All three arguments are BSTRs, so ElementID is a string here although CreateElement and
        /// SetElementPixelPos take int IDs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(69)]
        void SetPrimitive([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ElementID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrimitiveID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Definition);

        /// <summary>
        /// vPort is a plain int, and the preset is chosen by a string name rather than an index.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(70)]
        void SelectPresetByName(int vPort, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);

        /// <summary>
        /// Takes eight arguments: six BSTRs between an int ID and two ints, Priority and Status.
        /// IncidentTime is a string, not split time parts.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(71)]
        void NewEventInfo([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Rule, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Description, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Camera, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Metadata, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string IncidentTime, [System.Runtime.InteropServices.InAttribute()] int Priority, [System.Runtime.InteropServices.InAttribute()] int Status);

        [System.Runtime.InteropServices.DispIdAttribute(72)]
        void SetSourcePrivilegeValueString([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Key, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrivilegeName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);

        [System.Runtime.InteropServices.DispIdAttribute(73)]
        void LoadLayoutFromString2([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutConfig);

        [System.Runtime.InteropServices.DispIdAttribute(74)]
        void SetAlertHandlerLayout([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutConfig);

        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT whose type follows
        /// the object's runtime type. For example, a string becomes VT_BSTR and a string[] becomes
        /// a SAFEARRAY of BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(75)]
        void LoadLayoutFromString3([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object sa);

        [System.Runtime.InteropServices.DispIdAttribute(76)]
        void ShutDownTapeRecorder();

        [System.Runtime.InteropServices.DispIdAttribute(77)]
        void TurnOnTapeRecorder();

        /// <summary>
        /// OnOff is a 32-bit int, not a bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(78)]
        void SetMetaDataBoxes(int ID, int OnOff);

        [System.Runtime.InteropServices.DispIdAttribute(79)]
        void SetFixedQuality(int Quality);

        /// <summary>
        /// Unlike the other exports, the start and stop times here are BSTR strings. Four Pan, Tilt
        /// and FOV triples follow ViewMode, twelve ints in all, for twenty arguments. FilenamePath
        /// comes first, before CameraURL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(80)]
        void ExportFisheyeJpeg([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilenamePath, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, int bShowTimestamp, int bShowCameraName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StartTimeUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality);

        /// <summary>
        /// Has the argument list of ExportFisheyeJpeg with CodecFourCC and Preamble added in front,
        /// giving twenty-two arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(81)]
        void ExportFisheyeAVI(int CodecFourCC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Preamble, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilenamePath, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, int bShowTimestamp, int bShowCameraName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StartTimeUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality);

        [System.Runtime.InteropServices.DispIdAttribute(82)]
        void SetDesignMode(int DesignModeOn);

        /// <summary>
        /// MapID is a string while PolygonID is an int. ActionString is a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(83)]
        void SetPolygonAction([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, int PolygonID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ActionString);

        [System.Runtime.InteropServices.DispIdAttribute(84)]
        void StartDrawingPolygon([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);

        /// <summary>
        /// The returned BSTR is the counterpart of the MapLocation string that SetMapLocation
        /// takes.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(85)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetMapLocation([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);

        /// <summary>
        /// Writes a definition for the string MapID. GetMapDefinition and DeleteMapDefinition take
        /// the same key.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(86)]
        void SetMapDefinition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapDefinition);

        /// <summary>
        /// BookmarkListXML is passed as an opaque BSTR. Nothing on the managed side parses it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(87)]
        void SetBookmarkList([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string BookmarkListXML);

        [System.Runtime.InteropServices.DispIdAttribute(88)]
        void SetPersistentMapAction(int ID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Label, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ActionDefinition);

        /// <summary>
        /// ComAliasNameAttribute only records the native type name for tools and does not change
        /// marshaling. These values therefore cross as 32-bit unsigned ints, and anything above
        /// 4294967295 cannot pass through. StartStreamingToProcessorCallback2 at the end carries
        /// the same arguments as ulong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(89)]
        [return: System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")]
        uint StartStreamingToProcessorCallback([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint CallBackAddress, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, [System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat);

        /// <summary>
        /// Returns a ULONG_PTR-aliased uint. Its type matches the StreamID that
        /// StopStreamingToProcessor takes, so it can be passed back unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(90)]
        [return: System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")]
        uint StartStreamingToProcessor([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, [System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint CallbackHandle);

        /// <summary>
        /// A StreamID wider than 32 bits needs StopStreamingToProcessor2, which takes a ulong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(91)]
        void StopStreamingToProcessor([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint StreamID);

        /// <summary>
        /// The returned string is freed by the marshaler after copying, so nothing needs releasing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(92)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetMapDefinition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);

        [System.Runtime.InteropServices.DispIdAttribute(93)]
        void DeleteMapDefinition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);

        [System.Runtime.InteropServices.DispIdAttribute(94)]
        void SetMapLocation([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapLocation);

        /// <summary>
        /// Like SetBookmarkList, this takes an XML-named BSTR that is passed through as text.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(95)]
        void SetEventList([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string EventListXML);

        /// <summary>
        /// Takes seven arguments. Port and ServerCnt are ints and the rest are BSTRs, except
        /// bEnabled, which is an int flag.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(96)]
        void SetSynopsisServers(int bEnabled, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string lServer, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Ip, int Port, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string User, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Pwd, int ServerCnt);

        /// <summary>
        /// command and the three values are plain ints. The interface gives no table of command
        /// codes.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(97)]
        void PTZCommand(int viewport, int command, int value1, int value2, int value3);

        [System.Runtime.InteropServices.DispIdAttribute(98)]
        void ClearExternalRecipients();

        [System.Runtime.InteropServices.DispIdAttribute(99)]
        void DeleteSynopsisCams([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string lServer);

        /// <summary>
        /// b is a 32-bit int flag. Camera and URL both cross as BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(100)]
        void ToggleCameraAudio([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Camera, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, int b);

        [System.Runtime.InteropServices.DispIdAttribute(101)]
        void HandleMouseEvents([System.Runtime.InteropServices.InAttribute()] int bEnabled);

        [System.Runtime.InteropServices.DispIdAttribute(102)]
        void ExitBrowseMode();

        /// <summary>
        /// A ref int passes a pointer that is both read and written. The marshaler sends the
        /// current value and copies back whatever the native side leaves, and C# requires the
        /// variable to be assigned before the call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        void GetCurrentlyBrowsing(ref int bBrowsing);

        /// <summary>
        /// Returns a ULONG_PTR-aliased uint, where StartDBExport, with the same nineteen arguments,
        /// returns nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(104)]
        [return: System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")]
        uint DoDBExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, System.Int16 StartYearUTC, System.Int16 StartMonthUTC, System.Int16 StartDayUTC, System.Int16 StartHourUTC, System.Int16 StartMinuteUTC, System.Int16 StartSecondUTC, System.Int16 StartMilisecondUTC, System.Int16 StopYearUTC, System.Int16 StopMonthUTC, System.Int16 StopDayUTC, System.Int16 StopHourUTC, System.Int16 StopMinuteUTC, System.Int16 StopSecondUTC, System.Int16 StopMilisecondUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, System.Int16 EncryptData);

        /// <summary>
        /// The result arrives through the ref int, as with GetCurrentlyBrowsing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(105)]
        void GetDBPwdErrorCode(ref int error);

        [System.Runtime.InteropServices.DispIdAttribute(106)]
        void RestorePrevLayout();

        /// <summary>
        /// Takes Goto's arguments plus TimeoutMS as an int and Bias as an Int16 at the end.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(107)]
        void SyncGoto(int ID, [System.Runtime.InteropServices.InAttribute()] System.Int16 Year, [System.Runtime.InteropServices.InAttribute()] System.Int16 Month, [System.Runtime.InteropServices.InAttribute()] System.Int16 Day, [System.Runtime.InteropServices.InAttribute()] System.Int16 Hour, [System.Runtime.InteropServices.InAttribute()] System.Int16 Minute, [System.Runtime.InteropServices.InAttribute()] System.Int16 Second, [System.Runtime.InteropServices.InAttribute()] System.Int16 Millisecond, [System.Runtime.InteropServices.InAttribute()] int TimeoutMS, [System.Runtime.InteropServices.InAttribute()] System.Int16 Bias);

        /// <summary>
        /// Takes a URL, seven Int16 time parts and a TimeoutMS int, and returns a BSTR copied into
        /// a managed string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(108)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ProbeFrameTime([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.InAttribute()] System.Int16 Year, [System.Runtime.InteropServices.InAttribute()] System.Int16 Month, [System.Runtime.InteropServices.InAttribute()] System.Int16 Day, [System.Runtime.InteropServices.InAttribute()] System.Int16 Hour, [System.Runtime.InteropServices.InAttribute()] System.Int16 Minute, [System.Runtime.InteropServices.InAttribute()] System.Int16 Second, [System.Runtime.InteropServices.InAttribute()] System.Int16 Millisecond, [System.Runtime.InteropServices.InAttribute()] int TimeoutMS);

        [System.Runtime.InteropServices.DispIdAttribute(109)]
        void StartBookmarkEntry([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bsEntry);

        [System.Runtime.InteropServices.DispIdAttribute(110)]
        void EnableDateTimeOverlay([System.Runtime.InteropServices.InAttribute()] int bEnabled);

        /// <summary>
        /// Takes no arguments, like SetOverlay below.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(111)]
        void SetVIRules();

        [System.Runtime.InteropServices.DispIdAttribute(112)]
        void SetOverlay();

        [System.Runtime.InteropServices.DispIdAttribute(113)]
        void SetFastBrowseMode([System.Runtime.InteropServices.InAttribute()] int bEnabled);

        /// <summary>
        /// An IDispatch parameter needs an object that exposes IDispatch. A managed object is
        /// handed over through a COM-callable wrapper, so its lifetime then follows COM reference
        /// counts as well as managed references.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(114)]
        void SetCameraIDispatch([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string cameraGuid, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object iCamera);

        [System.Runtime.InteropServices.DispIdAttribute(115)]
        void SetH264FrameSkip([System.Runtime.InteropServices.InAttribute()] int bEnabled);

        /// <summary>
        /// Returns a raw int. The declaration does not name its values.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(116)]
        int GetViewportPlayState([System.Runtime.InteropServices.InAttribute()] int ViewportID);

        /// <summary>
        /// Has the StartDBExport argument list with AudioURL inserted third, giving twenty
        /// arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(117)]
        void StartDBExportWithAudio([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, System.Int16 StartYearUTC, System.Int16 StartMonthUTC, System.Int16 StartDayUTC, System.Int16 StartHourUTC, System.Int16 StartMinuteUTC, System.Int16 StartSecondUTC, System.Int16 StartMilisecondUTC, System.Int16 StopYearUTC, System.Int16 StopMonthUTC, System.Int16 StopDayUTC, System.Int16 StopHourUTC, System.Int16 StopMinuteUTC, System.Int16 StopSecondUTC, System.Int16 StopMilisecondUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, System.Int16 EncryptData);

        /// <summary>
        /// The dead zone crosses as a 32-bit float.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(118)]
        void SetJoystickDeadZone([System.Runtime.InteropServices.InAttribute()] float fJoystickDeadZone);

        /// <summary>
        /// Takes three ints: a command ID and two key codes. SetJoystickShortcut uses the same
        /// CommandId with a button number instead.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(119)]
        void SetKeyboardShortcut([System.Runtime.InteropServices.InAttribute()] int CommandId, [System.Runtime.InteropServices.InAttribute()] int KeyCodeOne, [System.Runtime.InteropServices.InAttribute()] int KeyCodeTwo);

        /// <summary>
        /// The default of 0 is filled in by the C# compiler when a managed caller leaves the last
        /// argument out, so the native side still receives five arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(120)]
        void AddRemoteMonitorStation(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sStationID, int offsetX, int offsetY, int bIsOverlappingStation = 0);

        /// <summary>
        /// Takes seven arguments: SiteID and sStationID, then five ints giving panel ID, position
        /// and size.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(121)]
        void AddRemoteMonitorPanel(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sStationID, int iPanelID, int left, int top, int Width, int Height);

        [System.Runtime.InteropServices.DispIdAttribute(122)]
        void RemoveRemoteMonitorStation(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sStationID);

        /// <summary>
        /// Has the PTZCommand argument list, but the first argument is a ULONG_PTR-aliased uint
        /// rather than an int viewport. VideoHookPTZCommand2 widens it to ulong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(123)]
        void VideoHookPTZCommand([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint viewport, int command, int value1, int value2, int value3);

        [System.Runtime.InteropServices.DispIdAttribute(124)]
        void SyncViewsForMap([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ViewDesc);

        [System.Runtime.InteropServices.DispIdAttribute(125)]
        void SetExportPathGuid([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ItemGuid);

        [System.Runtime.InteropServices.DispIdAttribute(126)]
        void SetJoystickShortcut([System.Runtime.InteropServices.InAttribute()] int ButtonNo, [System.Runtime.InteropServices.InAttribute()] int CommandId);

        /// <summary>
        /// bSet is an int flag. ClearJoystickCommands and ClearShortcutCommands below take no
        /// arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(127)]
        void SetJoystickCommandsEnabled(int bSet);

        [System.Runtime.InteropServices.DispIdAttribute(128)]
        void ClearJoystickCommands();

        [System.Runtime.InteropServices.DispIdAttribute(129)]
        void ClearShortcutCommands();

        /// <summary>
        /// Has the DoDBExport argument shape with AudioURL first in place of CameraURL, and also
        /// returns a ULONG_PTR-aliased uint.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(130)]
        [return: System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")]
        uint DoAudioExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, System.Int16 StartYearUTC, System.Int16 StartMonthUTC, System.Int16 StartDayUTC, System.Int16 StartHourUTC, System.Int16 StartMinuteUTC, System.Int16 StartSecondUTC, System.Int16 StartMilisecondUTC, System.Int16 StopYearUTC, System.Int16 StopMonthUTC, System.Int16 StopDayUTC, System.Int16 StopHourUTC, System.Int16 StopMinuteUTC, System.Int16 StopSecondUTC, System.Int16 StopMilisecondUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, System.Int16 EncryptData);

        /// <summary>
        /// The result comes back through the ref int bIsValid. Both strings cross as BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(131)]
        void IsPasswordValid([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPassword, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strFilename, ref int bIsValid);

        /// <summary>
        /// Keyed by a URL string, not by the uint that the Do...Export calls return.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(132)]
        void CancelExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strUrl);

        [System.Runtime.InteropServices.DispIdAttribute(133)]
        void SetMaskMode(int MaskModeOn);

        /// <summary>
        /// Returns a BSTR. DrawMaskPolygon takes a string argument named strTess.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(134)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetMaskDefinition();

        [System.Runtime.InteropServices.DispIdAttribute(135)]
        void DrawMaskPolygon([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strTess);

        /// <summary>
        /// hookID is a 32-bit uint alias. VideoHookMode2 takes the same call with a ulong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(136)]
        void VideoHookMode([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint hookID, [System.Runtime.InteropServices.InAttribute()] int Mode);

        /// <summary>
        /// Has Goto's seven Int16 time parts plus PlaybackHint, which is also Int16. VideoHookGoto2
        /// repeats it with a ulong ID.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(137)]
        void VideoHookGoto([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint hookID, [System.Runtime.InteropServices.InAttribute()] System.Int16 Year, [System.Runtime.InteropServices.InAttribute()] System.Int16 Month, [System.Runtime.InteropServices.InAttribute()] System.Int16 Day, [System.Runtime.InteropServices.InAttribute()] System.Int16 Hour, [System.Runtime.InteropServices.InAttribute()] System.Int16 Minute, [System.Runtime.InteropServices.InAttribute()] System.Int16 Second, [System.Runtime.InteropServices.InAttribute()] System.Int16 Millisecond, [System.Runtime.InteropServices.InAttribute()] System.Int16 PlaybackHint);

        [System.Runtime.InteropServices.DispIdAttribute(138)]
        void VideoHookStep([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint hookID, [System.Runtime.InteropServices.InAttribute()] int Direction);

        /// <summary>
        /// Passes the event as an IDispatch object instead of the eight separate arguments of
        /// NewEventInfo.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(139)]
        void NewEventInfo2([System.Runtime.InteropServices.InAttribute()] int ID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object eventDispatch);

        [System.Runtime.InteropServices.DispIdAttribute(140)]
        void SetLoopingViewportSource([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object videoLoopDispatch);

        /// <summary>
        /// ViewportID is an int and the event is an IDispatch object, marshaled as in
        /// SetCameraIDispatch.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(141)]
        void SetBlankScreenEvent([System.Runtime.InteropServices.InAttribute()] int ViewportID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object eventDispatch);

        [System.Runtime.InteropServices.DispIdAttribute(142)]
        int GetSelectedViewport();

        /// <summary>
        /// The size is passed as a string, not a number.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(143)]
        void SetOSBitSize([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OSBitSize);

        [System.Runtime.InteropServices.DispIdAttribute(144)]
        void SetSnapshotsSettings([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, int visible);

        [System.Runtime.InteropServices.DispIdAttribute(145)]
        void SetPTZMode(int Mode);

        /// <summary>
        /// All three arguments are Int16, so a viewport ID here cannot exceed 32767, while the
        /// other viewport calls take a 32-bit int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(146)]
        void PlayBrowse([System.Runtime.InteropServices.InAttribute()] System.Int16 sViewportID, [System.Runtime.InteropServices.InAttribute()] System.Int16 sDirection, [System.Runtime.InteropServices.InAttribute()] System.Int16 sSpeed);

        [System.Runtime.InteropServices.DispIdAttribute(147)]
        void SetEncryptionLevel(int lLevel);

        /// <summary>
        /// Takes IsPasswordValid's arguments with lEncryptionLevel inserted second. The result
        /// still arrives through the ref int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(148)]
        void IsPasswordValid2([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPassword, int lEncryptionLevel, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strFilename, ref int bIsValid);

        [System.Runtime.InteropServices.DispIdAttribute(149)]
        void SetTimelineInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object timelineInfo);

        /// <summary>
        /// Start and end are int seconds, so the span can reach 2147483647 seconds, about 68 years.
        /// StreamID is a 32-bit uint alias, and GetTimelineSegmentsAsJSON2 takes a ulong.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(150)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetTimelineSegmentsAsJSON([System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")] uint StreamID, int startTimeInSeconds, int endTimeInSeconds);

        /// <summary>
        /// The callback is an IDispatch object rather than a raw address as in
        /// StartStreamingToProcessorCallback. The stream value comes back as a 32-bit uint.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(151)]
        [return: System.Runtime.InteropServices.ComAliasNameAttribute("BralaTia.ULONG_PTR")]
        uint StartStreamingToProcessorObject([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object callbackObject, [System.Runtime.InteropServices.InAttribute()] int MaxWidth, [System.Runtime.InteropServices.InAttribute()] int MaxHeight, [System.Runtime.InteropServices.InAttribute()] int PixelFormat);

        /// <summary>
        /// An IntPtr crosses unchanged as a raw pointer with no copying, so the memory it points to
        /// must stay valid for the duration of the call. The other arguments are ints and a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(152)]
        void SubmitFrame([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, [System.Runtime.InteropServices.InAttribute()] int frameFormat, [System.Runtime.InteropServices.InAttribute()] int frameSize, [System.Runtime.InteropServices.InAttribute()] System.IntPtr frameData);

        [System.Runtime.InteropServices.DispIdAttribute(153)]
        int GetViewportPinState([System.Runtime.InteropServices.InAttribute()] int ViewportID);

        /// <summary>
        /// Counting from Init at slot 7, with AllowInteraction taking two slots, this is slot 161.
        /// The 64-bit forms below start at slot 162.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(154)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetAudioExportStartTime();

        /// <summary>
        /// The 64-bit forms of the streaming, video-hook and privilege calls, which the control's
        /// wrapper forwards. Their DispIds are not in the files; they stand last so that they move no
        /// slot above.
        /// </summary>
        ulong StartStreamingToProcessorCallback2(ulong CallBackAddress, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, ulong CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat);

        /// <summary>
        /// ulong crosses as a plain 64-bit value. A uint from the 32-bit starters widens to it
        /// without loss.
        /// </summary>
        void StopStreamingToProcessor2(ulong StreamID);

        void VideoHookPTZCommand2(ulong StreamID, int command, int value1, int value2, int value3);

        void VideoHookMode2(ulong StreamID, int Mode);

        /// <summary>
        /// short is the same type as System.Int16, so the time parts match those of VideoHookGoto.
        /// Only the ID is wider.
        /// </summary>
        void VideoHookGoto2(ulong StreamID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint);

        void VideoHookStep2(ulong StreamID, int Direction);

        /// <summary>
        /// The returned BSTR is copied and freed by the marshaler, as in the 32-bit form.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetTimelineSegmentsAsJSON2(ulong StreamID, int startTimeInSeconds, int endTimeInSeconds);

        /// <summary>
        /// Value is a 64-bit ulong, unlike the int of SetSourcePrivilegeValue and the string of
        /// SetSourcePrivilegeValueString.
        /// </summary>
        void SetSourcePrivilegeValue2([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrivilegeName, ulong Value);
    }
}
