/*
 * Declares how .NET code sees a native COM object's interface, so managed code can call the object
 * through a runtime-callable wrapper. The interface carries ComImport and a fixed GUID and has no
 * InterfaceType attribute, so the runtime treats it as dual. Early-bound calls go through vtable
 * slots assigned in declaration order. Late-bound callers use the DispId numbers, which here run
 * from 1 to 153 in declaration order. The runtime converts each argument by its declared type and
 * MarshalAs attribute: strings become BSTRs, objects marked IDispatch become dispatch pointers,
 * and byte arrays come back from SAFEARRAYs.
 */
namespace BralaTia;

using System.Runtime.InteropServices;

/// <summary>
/// The GUID must equal the IID that the native object answers in QueryInterface. Casting a COM
/// object reference to this interface triggers that query, and a mismatch makes the cast throw
/// InvalidCastException. Changing this string therefore breaks every cast to IAuga, even if no
/// member changes.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.GuidAttribute("96E014E5-8DAB-464F-95DA-12388073F7E2")]
public interface IAuga {
    
    /// <summary>
    /// Every string parameter here carries MarshalAs BStr, which is also the default for strings in
    /// COM interop. For each call the marshaler allocates a BSTR from the managed string and frees
    /// it once the call returns. A null string reaches the native side as a null BSTR, not an empty
    /// one.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MonitorID);
    
    /// <summary>
    /// Slot order matters. A dual interface's vtable begins after the three IUnknown and four
    /// IDispatch methods, so Init takes the eighth slot and ShutDown the ninth. Inserting, removing
    /// or reordering any member shifts every later slot, and early-bound calls would then reach the
    /// wrong native method without any error at the call site.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(2)]
    void ShutDown();
    
    /// <summary>
    /// Each float maps to a 4-byte IEEE single, and PixelMode to a 16-bit signed short. A double
    /// argument needs an explicit cast in C#. An int literal such as 1 converts to float
    /// implicitly, and to short only when it is a constant that fits.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    void ShowPngImage([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.In()] float fX, [System.Runtime.InteropServices.In()] float fY, [System.Runtime.InteropServices.In()] float fX2, [System.Runtime.InteropServices.In()] float fY2, [System.Runtime.InteropServices.In()] short PixelMode);
    
    /// <summary>
    /// Parameterless members like this one still hold their own vtable slot and DispId, so removing
    /// one shifts the members below it just as inserting one would.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(4)]
    void ConnectVideo();
    
    /// <summary>
    /// In every signature here, int is a 4-byte signed value, in 32-bit and 64-bit processes alike.
    /// The marshaler passes it through unchanged and checks no range on the managed side.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(5)]
    void CreateVideoPort([System.Runtime.InteropServices.In()] int ID);
    
    /// <summary>
    /// This method takes four float coordinates, while SetElementPixelPos, SetZoomRect and
    /// SetWindowPixelPos take int coordinates. Passing ints here still compiles, because C#
    /// converts int to float implicitly, so mixing the two forms raises no compile-time error.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(6)]
    void SetViewportPosition([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] float x1, [System.Runtime.InteropServices.In()] float y1, [System.Runtime.InteropServices.In()] float x2, [System.Runtime.InteropServices.In()] float y2);
    
    /// <summary>
    /// Arguments go in order: an int, then a BSTR, then an int. Because the first and last share a
    /// type, swapping them still compiles and the call reaches the native side with the values
    /// crossed.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(7)]
    void SetVideoSource([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraID, [System.Runtime.InteropServices.In()] int lIive);
    
    [System.Runtime.InteropServices.DispIdAttribute(8)]
    void DestroyViewport([System.Runtime.InteropServices.In()] int ID);
    
    /// <summary>
    /// Takes an int and a BSTR in that order. The string is converted for this call only and the
    /// managed string is left untouched.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(9)]
    void CreateElement([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PNGFile);
    
    /// <summary>
    /// The layout file is named by a string path that the marshaler passes as a BSTR. The managed
    /// side does not check that the file exists or is well formed.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(10)]
    void LoadLayoutFromFile([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutFile);
    
    /// <summary>
    /// ElementID, x and y are all plain ints, so an argument order mistake among the three compiles
    /// without complaint.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    void SetElementPixelPos([System.Runtime.InteropServices.In()] int ElementID, [System.Runtime.InteropServices.In()] int x, [System.Runtime.InteropServices.In()] int y);
    
    /// <summary>
    /// Same BSTR marshaling as LoadLayoutFromFile, but the argument is the layout content itself
    /// rather than a path. LoadLayoutFromString2 takes the same kind of argument under DispId 73,
    /// and LoadLayoutFromString3 takes a VARIANT instead.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(12)]
    void LoadLayoutFromString([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutConfig);
    
    [System.Runtime.InteropServices.DispIdAttribute(13)]
    void DeselectAllHotspots();
    
    [System.Runtime.InteropServices.DispIdAttribute(14)]
    void SetHotspotSource([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL);
    
    /// <summary>
    /// Filename is marshaled as a BSTR. A null reference reaches the native side as a null pointer,
    /// which is different from an empty string.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(15)]
    void LoadMapFromFile([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename);
    
    [System.Runtime.InteropServices.DispIdAttribute(16)]
    void PauseVideo([System.Runtime.InteropServices.In()] int ID);
    
    /// <summary>
    /// The date and time arrive as separate shorts, each 16-bit signed, so every part from year to
    /// millisecond must fit in -32768 to 32767. A millisecond value of 999 fits. A value held as an
    /// int needs an explicit cast, and an unchecked cast wraps: (short)40000 yields -25536.
    /// SyncGoto and VideoHookGoto use the same layout of date parts.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(17)]
    void Goto([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] short Year, [System.Runtime.InteropServices.In()] short Month, [System.Runtime.InteropServices.In()] short Day, [System.Runtime.InteropServices.In()] short Hour, [System.Runtime.InteropServices.In()] short Minute, [System.Runtime.InteropServices.In()] short Second, [System.Runtime.InteropServices.In()] short Millisecond);
    
    /// <summary>
    /// Here the two millisecond fields are int while the other date parts are short, unlike Goto
    /// and StartAVIExport, where milliseconds are short. Code that copies arguments between these
    /// methods must keep each position's type. CodecFCC is an int, the same type AVI_GetCodecFourCC
    /// returns. ShowTimes is a short placed after the three strings.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(18)]
    void AVI_Create([System.Runtime.InteropServices.In()] int CodecFCC, [System.Runtime.InteropServices.In()] short StartYear, [System.Runtime.InteropServices.In()] short StartMonth, [System.Runtime.InteropServices.In()] short StartDay, [System.Runtime.InteropServices.In()] short StartHour, [System.Runtime.InteropServices.In()] short StartMinute, [System.Runtime.InteropServices.In()] short StartSecond, [System.Runtime.InteropServices.In()] int StartMillisecond, [System.Runtime.InteropServices.In()] short StopYear, [System.Runtime.InteropServices.In()] short StopMonth, [System.Runtime.InteropServices.In()] short StopDay, [System.Runtime.InteropServices.In()] short StopHour, [System.Runtime.InteropServices.In()] short StopMinute, [System.Runtime.InteropServices.In()] short StopSecond, [System.Runtime.InteropServices.In()] int StopMillisecond, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Preface, [System.Runtime.InteropServices.In()] short ShowTimes);
    
    /// <summary>
    /// A read-only property. Its single get accessor takes one vtable slot, and late-bound callers
    /// reach it with a property-get invoke under DispId 19.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(19)]
    int AVI_Progress { get; }
    
    /// <summary>
    /// Neither parameter carries In. For by-value arguments In is already the default direction, so
    /// this marshals exactly like the members that spell it out.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(20)]
    void SetMetaDataSource(int ID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL);
    
    /// <summary>
    /// Read-only int property. Its value and the CodecNo arguments of AVI_GetCodecName and
    /// AVI_GetCodecFourCC share the int type, and the managed side checks no range between them.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    int AVI_NoOfCodecs { get; }
    
    /// <summary>
    /// A BStr return is turned into a managed string and the native BSTR is released by the
    /// marshaler. If the native side returns a null BSTR, the caller receives null rather than an
    /// empty string.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(22)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string AVI_GetCodecName([System.Runtime.InteropServices.In()] int CodecNo);
    
    /// <summary>
    /// Returns a raw int. Any CodecNo, including a negative one, is passed to the native object as
    /// is.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(23)]
    int AVI_GetCodecFourCC([System.Runtime.InteropServices.In()] int CodecNo);
    
    /// <summary>
    /// A short property: the 16-bit value comes back as is, with no conversion to bool. Callers
    /// compare it against numbers themselves.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(24)]
    short AVI_IsEncoding { get; }
    
    /// <summary>
    /// Takes no arguments and returns nothing. Any native failure surfaces through the HRESULT,
    /// which the runtime turns into an exception.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(25)]
    void AVI_Cancel();
    
    [System.Runtime.InteropServices.DispIdAttribute(26)]
    void LiveVideo([System.Runtime.InteropServices.In()] int ID);
    
    /// <summary>
    /// Mode is a short here, while ID stays an int. Passing an int variable for Mode needs an
    /// explicit cast.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(27)]
    void SetLockedMode([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] short Mode);
    
    /// <summary>
    /// The leading int is followed by two BSTRs. The two string arguments share a type, so swapping
    /// them compiles.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(28)]
    void AddVideoSource([System.Runtime.InteropServices.In()] int type, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraLabel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL);
    
    /// <summary>
    /// The three flags are shorts, not bools. C# callers pass numeric values, and an int variable
    /// must be cast to short.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(29)]
    void SetPTZCaps([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] short CanRelative, [System.Runtime.InteropServices.In()] short CanZoomRect, [System.Runtime.InteropServices.In()] short CanJoy);
    
    /// <summary>
    /// Two BSTR arguments in label-then-layout order; both are converted for this call only.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(30)]
    void AddPresetToMenu([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PresetLabel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PresetLayout);
    
    /// <summary>
    /// A byte[] return with no MarshalAs is marshaled from a SAFEARRAY of unsigned bytes into a
    /// managed byte array. Width and Height are out parameters: the runtime passes pointers to the
    /// caller's variables, and C# requires the caller to supply them even though no input value is
    /// read from them.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(31)]
    byte[] GetCurrentFrame([System.Runtime.InteropServices.In()] int lPortID, out int Width, out int Height);
    
    [System.Runtime.InteropServices.DispIdAttribute(32)]
    void AddAudioSource([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioLabel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL);
    
    /// <summary>
    /// Same shape as GetCurrentFrame (an int key in, a byte array back, and two out ints), but it
    /// sits at its own slot and DispId. The two cannot be swapped by editing only the name.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(33)]
    byte[] GetCurrentFrameFromSource([System.Runtime.InteropServices.In()] int ID, out int Width, out int Height);
    
    [System.Runtime.InteropServices.DispIdAttribute(34)]
    void ShowMenu();
    
    /// <summary>
    /// ViewportID is a plain int followed by a BSTR. No In attribute is given, and by-value
    /// parameters default to In anyway.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(35)]
    void SetViewportSource(int ViewportID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL);
    
    /// <summary>
    /// Takes an int and two BSTRs. The two strings share a type, so their order is checked only by
    /// position.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(36)]
    void AddTrigger(int TriggerID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string TriggerLabel, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string TriggerURL);
    
    /// <summary>
    /// The SiteID int comes first, then two BSTRs. AddRemoteMonitor, AddRemoteMonitorStation,
    /// AddRemoteMonitorPanel and RemoveRemoteMonitorStation also take an int SiteID first.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(37)]
    void SetRemoteMonitorInfo([System.Runtime.InteropServices.In()] int SiteID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SiteLabel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SiteLayout);
    
    /// <summary>
    /// Five ints with no In attributes, the coordinates as whole numbers. Contrast the float
    /// coordinates of SetViewportPosition.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(38)]
    void SetZoomRect(int ViewportID, int x, int y, int x2, int y2);
    
    [System.Runtime.InteropServices.DispIdAttribute(39)]
    void MoveNext(int ViewportID);
    
    [System.Runtime.InteropServices.DispIdAttribute(40)]
    void MovePrev(int ViewportID);
    
    /// <summary>
    /// Direction and Multiplier are plain ints passed straight through. The managed side applies no
    /// range or sign check.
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
    /// Takes 27 positional arguments: three URL strings, a codec int, a preamble string, two int
    /// flags, a filename, seven short start parts, seven short stop parts, four int coordinates and
    /// an int quality. Adjacent date parts share the short type, so swapping month and day
    /// compiles. bShowTimestamp and bShowCameraName are ints, not bools. Unlike AVI_Create, both
    /// millisecond fields here are short.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(45)]
    void StartAVIExport([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL, [System.Runtime.InteropServices.In()] int CodecFourCC, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPreamble, [System.Runtime.InteropServices.In()] int bShowTimestamp, [System.Runtime.InteropServices.In()] int bShowCameraName, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.In()] short StartYearUTC, [System.Runtime.InteropServices.In()] short StartMonthUTC, [System.Runtime.InteropServices.In()] short StartDayUTC, [System.Runtime.InteropServices.In()] short StartHourUTC, [System.Runtime.InteropServices.In()] short StartMinuteUTC, [System.Runtime.InteropServices.In()] short StartSecondUTC, [System.Runtime.InteropServices.In()] short StartMilisecondUTC, [System.Runtime.InteropServices.In()] short StopYearUTC, [System.Runtime.InteropServices.In()] short StopMonthUTC, [System.Runtime.InteropServices.In()] short StopDayUTC, [System.Runtime.InteropServices.In()] short StopHourUTC, [System.Runtime.InteropServices.In()] short StopMinuteUTC, [System.Runtime.InteropServices.In()] short StopSecondUTC, [System.Runtime.InteropServices.In()] short StopMilisecondUTC, [System.Runtime.InteropServices.In()] int x, [System.Runtime.InteropServices.In()] int y, [System.Runtime.InteropServices.In()] int x2, [System.Runtime.InteropServices.In()] int y2, [System.Runtime.InteropServices.In()] int lQuality);
    
    /// <summary>
    /// long is 64-bit in both directions here, wider than the int IDs elsewhere. An int ParentID
    /// widens implicitly, but the returned value needs an explicit cast to fit an int, and an
    /// unchecked cast keeps only the low 32 bits.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(46)]
    long AddLayoutItem([System.Runtime.InteropServices.In()] long ParentID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MenuLabel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CommandString);
    
    /// <summary>
    /// Shares its date and rectangle layout with StartAVIExport but has no AudioURL, codec or
    /// preamble. It adds FilenamePath and a short Mode just before the start date parts, so
    /// arguments cannot be copied between the two by position.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(47)]
    void StartJPEGExport([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.In()] int bShowTimestamp, [System.Runtime.InteropServices.In()] int bShowCameraName, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilenamePath, [System.Runtime.InteropServices.In()] short Mode, [System.Runtime.InteropServices.In()] short StartYearUTC, [System.Runtime.InteropServices.In()] short StartMonthUTC, [System.Runtime.InteropServices.In()] short StartDayUTC, [System.Runtime.InteropServices.In()] short StartHourUTC, [System.Runtime.InteropServices.In()] short StartMinuteUTC, [System.Runtime.InteropServices.In()] short StartSecondUTC, [System.Runtime.InteropServices.In()] short StartMilisecondUTC, [System.Runtime.InteropServices.In()] short StopYearUTC, [System.Runtime.InteropServices.In()] short StopMonthUTC, [System.Runtime.InteropServices.In()] short StopDayUTC, [System.Runtime.InteropServices.In()] short StopHourUTC, [System.Runtime.InteropServices.In()] short StopMinuteUTC, [System.Runtime.InteropServices.In()] short StopSecondUTC, [System.Runtime.InteropServices.In()] short StopMilisecondUTC, [System.Runtime.InteropServices.In()] int x, [System.Runtime.InteropServices.In()] int y, [System.Runtime.InteropServices.In()] int x2, [System.Runtime.InteropServices.In()] int y2, [System.Runtime.InteropServices.In()] int lQuality);
    
    /// <summary>
    /// The only parameter is a BSTR. The declaration puts no In attribute on it, which gives the
    /// same direction as the In-marked strings elsewhere.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(48)]
    void PushCamera([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL);
    
    [System.Runtime.InteropServices.DispIdAttribute(49)]
    void AddExternalRecipient([System.Runtime.InteropServices.In()] int type, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string RecipientLabel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ReceipientURL);
    
    /// <summary>
    /// Takes 19 arguments. DoDBExport takes the same 19 in the same order but returns a uint, and
    /// StartDBExportWithAudio inserts AudioURL as the third argument, shifting OutputPath and every
    /// later argument by one. Password crosses as a BSTR like any other string, and EncryptData is
    /// a short.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(50)]
    void StartDBExport([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, [System.Runtime.InteropServices.In()] short StartYearUTC, [System.Runtime.InteropServices.In()] short StartMonthUTC, [System.Runtime.InteropServices.In()] short StartDayUTC, [System.Runtime.InteropServices.In()] short StartHourUTC, [System.Runtime.InteropServices.In()] short StartMinuteUTC, [System.Runtime.InteropServices.In()] short StartSecondUTC, [System.Runtime.InteropServices.In()] short StartMilisecondUTC, [System.Runtime.InteropServices.In()] short StopYearUTC, [System.Runtime.InteropServices.In()] short StopMonthUTC, [System.Runtime.InteropServices.In()] short StopDayUTC, [System.Runtime.InteropServices.In()] short StopHourUTC, [System.Runtime.InteropServices.In()] short StopMinuteUTC, [System.Runtime.InteropServices.In()] short StopSecondUTC, [System.Runtime.InteropServices.In()] short StopMilisecondUTC, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, [System.Runtime.InteropServices.In()] short EncryptData);
    
    /// <summary>
    /// The out parameters sit between CameraURL and MaxTimeout, so the call order is string, out
    /// int, out int, then int. The returned bytes are marshaled from a SAFEARRAY, as in
    /// GetCurrentFrame.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(51)]
    byte[] GetSnapShot([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, out int Width, out int Height, [System.Runtime.InteropServices.In()] int MaxTimeout);
    
    [System.Runtime.InteropServices.DispIdAttribute(52)]
    void SetAdminMode(int AdminMode);
    
    [System.Runtime.InteropServices.DispIdAttribute(53)]
    void EnableJoystick(int Enable);
    
    /// <summary>
    /// The two int node IDs come before the name. Because both are ints, their order is checked
    /// only by position.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(54)]
    void AddAlertNode(int ParentNodeID, int NodeID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string NodeName);
    
    /// <summary>
    /// Like Goto, every date part is a short and must fit 16 bits. The millisecond parameter here
    /// is named Ms but keeps the same type and position.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(55)]
    void AddAlertTime(int NodeID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Ms);
    
    /// <summary>
    /// Three BSTRs in a row with no other types between them, so any reordering of the strings at a
    /// call site compiles.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(56)]
    void SetExternalParameter([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Recipient, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Key, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);
    
    [System.Runtime.InteropServices.DispIdAttribute(57)]
    void SetWindowPixelPos(int x, int y, int x2, int y2);
    
    [System.Runtime.InteropServices.DispIdAttribute(58)]
    void SetBrowseEnabled(int Mode);
    
    [System.Runtime.InteropServices.DispIdAttribute(59)]
    void SetSetupEnabled(int Mode);
    
    /// <summary>
    /// Value is an int here. SetSourcePrivilegeValueString takes the same first two strings but a
    /// BSTR value, so the variant is chosen by the third argument's type, not by overload
    /// resolution, since the two have different names.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(60)]
    void SetSourcePrivilegeValue([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrivilegeName, [System.Runtime.InteropServices.In()] int Value);
    
    [System.Runtime.InteropServices.DispIdAttribute(61)]
    void SetCustomSkin([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SkinFile);
    
    /// <summary>
    /// Read-only int property, fetched through a property-get invoke. Its value shares the int type
    /// with the ID of GetPluginName and the No of GetPluginID.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(62)]
    int PluginCount { get; }
    
    /// <summary>
    /// Returns a BSTR converted to a managed string. A null BSTR yields null.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(63)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetPluginName([System.Runtime.InteropServices.In()] int ID);
    
    [System.Runtime.InteropServices.DispIdAttribute(64)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetPluginID(int No);
    
    /// <summary>
    /// The viewport time comes back as a BSTR, not a structured date, so any parsing is left to the
    /// caller.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(65)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetViewportTime([System.Runtime.InteropServices.In()] int ViewportID);
    
    [System.Runtime.InteropServices.DispIdAttribute(66)]
    void EnterBrowseMode();
    
    /// <summary>
    /// A read-write property. Its getter and setter share DispId 67, and late-bound callers tell
    /// them apart by the property-get or property-put invoke flag. In the vtable the getter slot
    /// comes first and the setter slot right after it, so splitting or reordering the accessors
    /// shifts every later member.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(67)]
    int AllowInteraction { get; [System.Runtime.InteropServices.DispId(67)] [param: System.Runtime.InteropServices.In] set; }
    
    [System.Runtime.InteropServices.DispIdAttribute(68)]
    void SetNetswitcherLayoutMode(int OnOff);
    
    /// <summary>
    /// All three arguments are BSTRs, including ElementID, which here is a string although other
    /// element IDs in this interface are ints.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(69)]
    void SetPrimitive([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ElementID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrimitiveID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Definition);
    
    [System.Runtime.InteropServices.DispIdAttribute(70)]
    void SelectPresetByName(int vPort, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);
    
    /// <summary>
    /// Takes five BSTRs between the int ID and the two trailing ints. NewEventInfo2 carries an
    /// IDispatch object instead of this list of strings.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(71)]
    void NewEventInfo([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Rule, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Description, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Camera, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Metadata, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string IncidentTime, [System.Runtime.InteropServices.In()] int Priority, [System.Runtime.InteropServices.In()] int Status);
    
    /// <summary>
    /// Counterpart of SetSourcePrivilegeValue whose Value is a BSTR rather than an int. The first
    /// argument here is named Key, but it occupies the same position as URL there.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(72)]
    void SetSourcePrivilegeValueString([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Key, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrivilegeName, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);
    
    [System.Runtime.InteropServices.DispIdAttribute(73)]
    void LoadLayoutFromString2([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutConfig);
    
    [System.Runtime.InteropServices.DispIdAttribute(74)]
    void SetAlertHandlerLayout([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string LayoutConfig);
    
    /// <summary>
    /// MarshalAs Struct sends the object as a VARIANT. The runtime picks the variant type from the
    /// object's runtime type: a string becomes a BSTR variant, and a byte[] becomes a SAFEARRAY
    /// variant of bytes.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(75)]
    void LoadLayoutFromString3([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object sa);
    
    [System.Runtime.InteropServices.DispIdAttribute(76)]
    void ShutDownTapeRecorder();
    
    [System.Runtime.InteropServices.DispIdAttribute(77)]
    void TurnOnTapeRecorder();
    
    /// <summary>
    /// Both parameters are ints, and OnOff is passed as a number rather than a bool.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(78)]
    void SetMetaDataBoxes(int ID, int OnOff);
    
    [System.Runtime.InteropServices.DispIdAttribute(79)]
    void SetFixedQuality(int Quality);
    
    /// <summary>
    /// Takes 22 arguments. Unlike the other exports, start and stop times arrive as two BSTRs
    /// rather than short date parts. Four pan, tilt and FOV triples follow ViewMode as twelve
    /// consecutive ints, so a misplaced value among them compiles silently.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(80)]
    void ExportFisheyeJpeg([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilenamePath, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, int bShowTimestamp, int bShowCameraName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StartTimeUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality);
    
    /// <summary>
    /// Has the same tail as ExportFisheyeJpeg from bShowTimestamp onward, but is preceded by an int
    /// codec, a preamble string and the output path. Note the path comes before CameraURL here as
    /// well.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(81)]
    void ExportFisheyeAVI(int CodecFourCC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Preamble, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FilenamePath, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, int bShowTimestamp, int bShowCameraName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StartTimeUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string StopTimeUTC, int ViewMode, int Pan1, int Tilt1, int FOV1, int Pan2, int Tilt2, int FOV2, int Pan3, int Tilt3, int FOV3, int Pan4, int Tilt4, int FOV4, int lQuality);
    
    [System.Runtime.InteropServices.DispIdAttribute(82)]
    void SetDesignMode(int DesignModeOn);
    
    /// <summary>
    /// MapID is a BSTR while PolygonID is an int. ActionString follows as the second BSTR.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(83)]
    void SetPolygonAction([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, int PolygonID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ActionString);
    
    [System.Runtime.InteropServices.DispIdAttribute(84)]
    void StartDrawingPolygon([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);
    
    /// <summary>
    /// Returns a BSTR converted to a managed string. SetMapLocation takes the same MapID plus a
    /// location string, and GetMapDefinition and SetMapDefinition follow the same pairing.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(85)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetMapLocation([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);
    
    [System.Runtime.InteropServices.DispIdAttribute(86)]
    void SetMapDefinition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapDefinition);
    
    [System.Runtime.InteropServices.DispIdAttribute(87)]
    void SetBookmarkList([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string BookmarkListXML);
    
    [System.Runtime.InteropServices.DispIdAttribute(88)]
    void SetPersistentMapAction(int ID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Label, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ActionDefinition);
    
    /// <summary>
    /// CallBackAddress and CallbackHandle travel as plain 32-bit unsigned integers. The marshaler
    /// does no delegate or pointer conversion for them, so the caller supplies them as numbers. The
    /// returned uint has the same type as the StreamID of StopStreamingToProcessor.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(89)]
    uint StartStreamingToProcessorCallback(uint CallBackAddress, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, uint CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat);
    
    /// <summary>
    /// Returns a uint, the same type that StopStreamingToProcessor and GetTimelineSegmentsAsJSON
    /// take as StreamID.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(90)]
    uint StartStreamingToProcessor([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, uint CallbackHandle);
    
    /// <summary>
    /// StreamID is unsigned. A negative int needs an explicit unchecked cast, and -1 becomes
    /// 4294967295.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(91)]
    void StopStreamingToProcessor(uint StreamID);
    
    [System.Runtime.InteropServices.DispIdAttribute(92)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetMapDefinition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);
    
    [System.Runtime.InteropServices.DispIdAttribute(93)]
    void DeleteMapDefinition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID);
    
    [System.Runtime.InteropServices.DispIdAttribute(94)]
    void SetMapLocation([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapLocation);
    
    [System.Runtime.InteropServices.DispIdAttribute(95)]
    void SetEventList([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string EventListXML);
    
    /// <summary>
    /// Seven arguments alternate between ints and BSTRs: an int flag, four strings with an int Port
    /// between them, then an int count. Port is a full 32-bit int with no range check on the
    /// managed side.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(96)]
    void SetSynopsisServers(int bEnabled, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string lServer, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Ip, int Port, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string User, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Pwd, int ServerCnt);
    
    /// <summary>
    /// All five parameters are ints. VideoHookPTZCommand has the same shape, except that its first
    /// parameter is a uint.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(97)]
    void PTZCommand(int viewport, int command, int value1, int value2, int value3);
    
    [System.Runtime.InteropServices.DispIdAttribute(98)]
    void ClearExternalRecipients();
    
    [System.Runtime.InteropServices.DispIdAttribute(99)]
    void DeleteSynopsisCams([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string lServer);
    
    /// <summary>
    /// Two BSTRs followed by an int. The int is passed as a number, not a bool.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(100)]
    void ToggleCameraAudio([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Camera, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, int b);
    
    [System.Runtime.InteropServices.DispIdAttribute(101)]
    void HandleMouseEvents([System.Runtime.InteropServices.In()] int bEnabled);
    
    [System.Runtime.InteropServices.DispIdAttribute(102)]
    void ExitBrowseMode();
    
    /// <summary>
    /// A ref int passes a pointer to the caller's variable. C# requires it to be assigned before
    /// the call, and the native side writes through that pointer, so the variable may hold a new
    /// value when the call returns.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(103)]
    void GetCurrentlyBrowsing(ref int bBrowsing);
    
    /// <summary>
    /// Same 19 arguments as StartDBExport, in the same order, but it returns a uint instead of
    /// void.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(104)]
    uint DoDBExport([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, [System.Runtime.InteropServices.In()] short StartYearUTC, [System.Runtime.InteropServices.In()] short StartMonthUTC, [System.Runtime.InteropServices.In()] short StartDayUTC, [System.Runtime.InteropServices.In()] short StartHourUTC, [System.Runtime.InteropServices.In()] short StartMinuteUTC, [System.Runtime.InteropServices.In()] short StartSecondUTC, [System.Runtime.InteropServices.In()] short StartMilisecondUTC, [System.Runtime.InteropServices.In()] short StopYearUTC, [System.Runtime.InteropServices.In()] short StopMonthUTC, [System.Runtime.InteropServices.In()] short StopDayUTC, [System.Runtime.InteropServices.In()] short StopHourUTC, [System.Runtime.InteropServices.In()] short StopMinuteUTC, [System.Runtime.InteropServices.In()] short StopSecondUTC, [System.Runtime.InteropServices.In()] short StopMilisecondUTC, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, [System.Runtime.InteropServices.In()] short EncryptData);
    
    /// <summary>
    /// Uses a ref int like GetCurrentlyBrowsing: the caller initialises the variable, and the
    /// native side may overwrite it through the pointer.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(105)]
    void GetDBPwdErrorCode(ref int error);
    
    [System.Runtime.InteropServices.DispIdAttribute(106)]
    void RestorePrevLayout();
    
    /// <summary>
    /// Extends Goto's argument list with an int TimeoutMS and a short Bias at the end. The date
    /// parts keep the same short types and order.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(107)]
    void SyncGoto([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] short Year, [System.Runtime.InteropServices.In()] short Month, [System.Runtime.InteropServices.In()] short Day, [System.Runtime.InteropServices.In()] short Hour, [System.Runtime.InteropServices.In()] short Minute, [System.Runtime.InteropServices.In()] short Second, [System.Runtime.InteropServices.In()] short Millisecond, [System.Runtime.InteropServices.In()] int TimeoutMS, [System.Runtime.InteropServices.In()] short Bias);
    
    /// <summary>
    /// Takes a URL and seven short date parts plus an int timeout, and returns a BSTR rather than a
    /// structured time.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(108)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string ProbeFrameTime([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL, [System.Runtime.InteropServices.In()] short Year, [System.Runtime.InteropServices.In()] short Month, [System.Runtime.InteropServices.In()] short Day, [System.Runtime.InteropServices.In()] short Hour, [System.Runtime.InteropServices.In()] short Minute, [System.Runtime.InteropServices.In()] short Second, [System.Runtime.InteropServices.In()] short Millisecond, [System.Runtime.InteropServices.In()] int TimeoutMS);
    
    [System.Runtime.InteropServices.DispIdAttribute(109)]
    void StartBookmarkEntry([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bsEntry);
    
    [System.Runtime.InteropServices.DispIdAttribute(110)]
    void EnableDateTimeOverlay([System.Runtime.InteropServices.In()] int bEnabled);
    
    [System.Runtime.InteropServices.DispIdAttribute(111)]
    void SetVIRules();
    
    [System.Runtime.InteropServices.DispIdAttribute(112)]
    void SetOverlay();
    
    [System.Runtime.InteropServices.DispIdAttribute(113)]
    void SetFastBrowseMode([System.Runtime.InteropServices.In()] int bEnabled);
    
    /// <summary>
    /// The iCamera object is passed as an IDispatch pointer. For a managed object the runtime hands
    /// out a COM-callable wrapper, and the native side sees only what that wrapper exposes through
    /// IDispatch.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(114)]
    void SetCameraIDispatch([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string cameraGuid, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object iCamera);
    
    [System.Runtime.InteropServices.DispIdAttribute(115)]
    void SetH264FrameSkip([System.Runtime.InteropServices.In()] int bEnabled);
    
    /// <summary>
    /// Returns the state as a raw int. The values are not mapped to a managed enum here.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(116)]
    int GetViewportPlayState([System.Runtime.InteropServices.In()] int ViewportID);
    
    /// <summary>
    /// StartDBExport with AudioURL inserted as the third argument, giving 20 arguments. OutputPath
    /// and every later argument sit one position further right than in StartDBExport.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(117)]
    void StartDBExportWithAudio([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, [System.Runtime.InteropServices.In()] short StartYearUTC, [System.Runtime.InteropServices.In()] short StartMonthUTC, [System.Runtime.InteropServices.In()] short StartDayUTC, [System.Runtime.InteropServices.In()] short StartHourUTC, [System.Runtime.InteropServices.In()] short StartMinuteUTC, [System.Runtime.InteropServices.In()] short StartSecondUTC, [System.Runtime.InteropServices.In()] short StartMilisecondUTC, [System.Runtime.InteropServices.In()] short StopYearUTC, [System.Runtime.InteropServices.In()] short StopMonthUTC, [System.Runtime.InteropServices.In()] short StopDayUTC, [System.Runtime.InteropServices.In()] short StopHourUTC, [System.Runtime.InteropServices.In()] short StopMinuteUTC, [System.Runtime.InteropServices.In()] short StopSecondUTC, [System.Runtime.InteropServices.In()] short StopMilisecondUTC, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, [System.Runtime.InteropServices.In()] short EncryptData);
    
    /// <summary>
    /// The dead zone is a single float, so a double value needs an explicit cast.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(118)]
    void SetJoystickDeadZone([System.Runtime.InteropServices.In()] float fJoystickDeadZone);
    
    /// <summary>
    /// Three ints, so CommandId and the two key codes can be swapped without a compile error.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(119)]
    void SetKeyboardShortcut([System.Runtime.InteropServices.In()] int CommandId, [System.Runtime.InteropServices.In()] int KeyCodeOne, [System.Runtime.InteropServices.In()] int KeyCodeTwo);
    
    /// <summary>
    /// The trailing parameter has a C# default of 0. A C# caller that omits it gets 0 compiled into
    /// its own call site, so changing the default here affects only callers recompiled afterwards.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(120)]
    void AddRemoteMonitorStation(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sStationID, int offsetX, int offsetY, int bIsOverlappingStation = 0);
    
    /// <summary>
    /// Takes seven arguments: an int, a BSTR, then five ints for the panel ID and its left, top,
    /// width and height.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(121)]
    void AddRemoteMonitorPanel(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sStationID, int iPanelID, int left, int top, int Width, int Height);
    
    [System.Runtime.InteropServices.DispIdAttribute(122)]
    void RemoveRemoteMonitorStation(int SiteID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sStationID);
    
    /// <summary>
    /// viewport is a uint here, while PTZCommand takes an int. Passing an int variable needs an
    /// explicit cast, and an unchecked cast maps -1 to 4294967295.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(123)]
    void VideoHookPTZCommand(uint viewport, int command, int value1, int value2, int value3);
    
    [System.Runtime.InteropServices.DispIdAttribute(124)]
    void SyncViewsForMap([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MapID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ViewDesc);
    
    [System.Runtime.InteropServices.DispIdAttribute(125)]
    void SetExportPathGuid([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ItemGuid);
    
    /// <summary>
    /// ButtonNo comes before CommandId here, while SetKeyboardShortcut puts CommandId first. Both
    /// are ints, so the order is checked only by position.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(126)]
    void SetJoystickShortcut([System.Runtime.InteropServices.In()] int ButtonNo, [System.Runtime.InteropServices.In()] int CommandId);
    
    [System.Runtime.InteropServices.DispIdAttribute(127)]
    void SetJoystickCommandsEnabled(int bSet);
    
    [System.Runtime.InteropServices.DispIdAttribute(128)]
    void ClearJoystickCommands();
    
    [System.Runtime.InteropServices.DispIdAttribute(129)]
    void ClearShortcutCommands();
    
    /// <summary>
    /// Like the DB exports, it takes three strings, fourteen short date parts, a password string
    /// and a short flag, and returns a uint. No parameter carries In, which leaves the direction
    /// unchanged.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(130)]
    uint DoAudioExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AudioURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string MetaDataURL, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password, short EncryptData);
    
    /// <summary>
    /// The result comes back through the trailing ref int. The caller must assign it before the
    /// call and read it afterwards.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(131)]
    void IsPasswordValid([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPassword, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strFilename, ref int bIsValid);
    
    [System.Runtime.InteropServices.DispIdAttribute(132)]
    void CancelExport([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strUrl);
    
    [System.Runtime.InteropServices.DispIdAttribute(133)]
    void SetMaskMode(int MaskModeOn);
    
    /// <summary>
    /// Takes no arguments and returns a BSTR converted into a managed string. DrawMaskPolygon takes
    /// a string argument in the other direction.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(134)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetMaskDefinition();
    
    [System.Runtime.InteropServices.DispIdAttribute(135)]
    void DrawMaskPolygon([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strTess);
    
    /// <summary>
    /// hookID is a uint, as in VideoHookGoto and VideoHookStep, while Mode is a signed int.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(136)]
    void VideoHookMode(uint hookID, [System.Runtime.InteropServices.In()] int Mode);
    
    /// <summary>
    /// Goto's seven short date parts follow a uint hookID, and a short PlaybackHint is added at the
    /// end.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(137)]
    void VideoHookGoto(uint hookID, [System.Runtime.InteropServices.In()] short Year, [System.Runtime.InteropServices.In()] short Month, [System.Runtime.InteropServices.In()] short Day, [System.Runtime.InteropServices.In()] short Hour, [System.Runtime.InteropServices.In()] short Minute, [System.Runtime.InteropServices.In()] short Second, [System.Runtime.InteropServices.In()] short Millisecond, [System.Runtime.InteropServices.In()] short PlaybackHint);
    
    [System.Runtime.InteropServices.DispIdAttribute(138)]
    void VideoHookStep(uint hookID, [System.Runtime.InteropServices.In()] int Direction);
    
    /// <summary>
    /// Carries the event as one IDispatch object instead of the strings and ints of NewEventInfo. A
    /// managed object passed here reaches the native side through a COM-callable wrapper.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(139)]
    void NewEventInfo2([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object eventDispatch);
    
    [System.Runtime.InteropServices.DispIdAttribute(140)]
    void SetLoopingViewportSource([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object videoLoopDispatch);
    
    [System.Runtime.InteropServices.DispIdAttribute(141)]
    void SetBlankScreenEvent([System.Runtime.InteropServices.In()] int ViewportID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object eventDispatch);
    
    /// <summary>
    /// Returns the viewport ID as a plain int.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(142)]
    int GetSelectedViewport();
    
    [System.Runtime.InteropServices.DispIdAttribute(143)]
    void SetOSBitSize([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OSBitSize);
    
    /// <summary>
    /// Path is a BSTR and visible is an int, not a bool.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(144)]
    void SetSnapshotsSettings([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, int visible);
    
    [System.Runtime.InteropServices.DispIdAttribute(145)]
    void SetPTZMode(int Mode);
    
    /// <summary>
    /// All three parameters are shorts, including the viewport ID, which is an int in most other
    /// members. An int viewport value must be cast explicitly.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(146)]
    void PlayBrowse([System.Runtime.InteropServices.In()] short sViewportID, [System.Runtime.InteropServices.In()] short sDirection, [System.Runtime.InteropServices.In()] short sSpeed);
    
    [System.Runtime.InteropServices.DispIdAttribute(147)]
    void SetEncryptionLevel(int lLevel);
    
    /// <summary>
    /// Inserts an int lEncryptionLevel between the password and the filename, compared with
    /// IsPasswordValid. The result still comes back through the trailing ref int.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(148)]
    void IsPasswordValid2([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPassword, int lEncryptionLevel, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strFilename, ref int bIsValid);
    
    [System.Runtime.InteropServices.DispIdAttribute(149)]
    void SetTimelineInfo([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string CameraURL, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object timelineInfo);
    
    /// <summary>
    /// The start and end are int seconds, with a signed 32-bit range up to 2147483647. The result
    /// is a BSTR returned as a managed string that the caller must parse.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(150)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetTimelineSegmentsAsJSON(uint StreamID, int startTimeInSeconds, int endTimeInSeconds);
    
    /// <summary>
    /// callbackObject is marshaled as an IDispatch pointer, unlike
    /// StartStreamingToProcessorCallback, which takes integer handles. The returned uint matches
    /// the StreamID type used elsewhere.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(151)]
    uint StartStreamingToProcessorObject([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object callbackObject, [System.Runtime.InteropServices.In()] int MaxWidth, [System.Runtime.InteropServices.In()] int MaxHeight, [System.Runtime.InteropServices.In()] int PixelFormat);
    
    /// <summary>
    /// frameData is an nint, a pointer-sized integer. The marshaler treats it as a plain number and
    /// neither pins nor converts any buffer behind it, so the caller must keep that memory valid
    /// for the whole call. frameSize is an int, which caps the stated size at 2147483647 bytes.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(152)]
    void SubmitFrame([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string VideoUrl, [System.Runtime.InteropServices.In()] int frameFormat, [System.Runtime.InteropServices.In()] int frameSize, [System.Runtime.InteropServices.In()] nint frameData);
    
    /// <summary>
    /// Returns the pin state as a raw int for the given int ViewportID.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(153)]
    int GetViewportPinState([System.Runtime.InteropServices.In()] int ViewportID);
    
    /// <summary>
    /// The last member, so it ends the vtable at DispId 153. A member appended after it leaves
    /// every earlier slot and DispId unchanged, whereas an insertion anywhere above shifts them.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(154)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetAudioExportStartTime();
}
