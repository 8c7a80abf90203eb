/*
 * Exposes a COM control class to managed code: creating an AugaClass with new makes the runtime
 * create the COM object whose class identifier is in the Guid attribute, and every extern member
 * forwards to that object instead of running managed code. Callers pass strings as BSTRs, numbers
 * as plain integers or floats, and some objects as IDispatch pointers or a VARIANT. Results come
 * back through return values and through out and ref parameters. The COM object raises
 * notifications through the _IAugaEvents source interface, which the runtime surfaces as the
 * extern events at the end of the class. The class declares no fields, so no state is held on the
 * managed side; every call acts on the COM object behind the instance.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BralaTia
{
    /// <summary>
    /// ComImport means the class has no managed bodies and the runtime binds it to the COM class by
    /// the Guid. The TypeLibType flags mark it as creatable and as a control.
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so calls go
    /// through the implemented interfaces. The ComSourceInterfaces string is a list of interface
    /// names separated by a null character and ended by a double null; here it names just
    /// _IAugaEvents.
    /// </summary>
    [ComImport, Guid ("673C6987-4AB1-46E4-8EA4-DF9323371B4B"), TypeLibType (TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl), ClassInterface (ClassInterfaceType.None), ComSourceInterfaces ("BralaTia._IAugaEvents\0\0")]
    public class AugaClass : IAuga, Auga, _IAugaEvents_Event
    {
        // Methods
        [return: MarshalAs (UnmanagedType.BStr)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (22)]
        public virtual extern string AVI_GetCodecName ([In] int CodecNo);
        /// <summary>
        /// Takes a CodecNo index, as AVI_GetCodecName does, and returns a 32-bit int. AVI_Create,
        /// StartAVIExport and ExportFisheyeAVI each take an int codec argument of the same width,
        /// so the value needs no conversion before it is passed to them.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (23)]
        public virtual extern int AVI_GetCodecFourCC ([In] int CodecNo);
        /// <summary>
        /// Only a getter is declared, so the property is read-only. InternalCall sits on the
        /// accessor rather than on the property, so each read is a fresh call into the COM object
        /// and not a cached value. The result is a 16-bit short, not a bool.
        /// </summary>
        [DispId (24)]
        public virtual extern short AVI_IsEncoding { [MethodImpl (MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Takes no arguments, so it cannot name a particular export; CancelExport, further down,
        /// takes a URL string instead.
        /// </summary>
        [DispId (25)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AVI_Cancel ();
        [DispId (26)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void LiveVideo ([In] int ID);
        [DispId (27)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetLockedMode ([In] int ID, [In] short Mode);
        /// <summary>
        /// For each string marked In with MarshalAs BStr, the marshaller allocates a BSTR for the
        /// call and frees it afterward, and nothing is copied back. A null string goes across as a
        /// null BSTR, and the COM object decides how to handle it.
        /// </summary>
        [DispId (28)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddVideoSource ([In] int type, [MarshalAs (UnmanagedType.BStr), In] string CameraLabel, [MarshalAs (UnmanagedType.BStr), In] string CameraURL);
        /// <summary>
        /// The three capability arguments are 16-bit shorts rather than bools, so the caller
        /// supplies the numeric values the COM object expects. No managed code checks them.
        /// </summary>
        [DispId (29)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetPTZCaps ([In] int ID, [In] short CanRelative, [In] short CanZoomRect, [In] short CanJoy);
        [DispId (30)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddPresetToMenu ([In, MarshalAs (UnmanagedType.BStr)] string PresetLabel, [In, MarshalAs (UnmanagedType.BStr)] string PresetLayout);
        /// <summary>
        /// Init and ShutDown hold the two lowest dispatch identifiers, 1 and 2. The MonitorID
        /// string has no In attribute, but strings marshalled as BSTR are still only passed inward.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (1)]
        public virtual extern void Init ([MarshalAs (UnmanagedType.BStr)] string MonitorID);
        [DispId (2)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ShutDown ();
        /// <summary>
        /// The four position values are 32-bit floats. SetElementPixelPos and SetWindowPixelPos
        /// take int pixel positions instead. No managed code checks ranges, so out-of-range values
        /// reach the COM object unchanged.
        /// </summary>
        [DispId (3)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ShowPngImage ([MarshalAs (UnmanagedType.BStr)] string Filename, float fX, float fY, float fX2, float fY2, short PixelMode);
        [DispId (4)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ConnectVideo ();
        /// <summary>
        /// CreateVideoPort, SetViewportPosition and DestroyViewport all take a plain int ID.
        /// Nothing on this side tracks which IDs exist, so an unknown or repeated ID goes straight
        /// to the COM object.
        /// </summary>
        [DispId (5)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void CreateVideoPort (int ID);
        [DispId (6)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetViewportPosition (int ID, float x1, float y1, float x2, float y2);
        /// <summary>
        /// The third argument, lIive, is passed as a 32-bit int and not as a bool.
        /// </summary>
        [DispId (7)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetVideoSource ([In] int ID, [In, MarshalAs (UnmanagedType.BStr)] string CameraID, [In] int lIive);
        [DispId (8)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void DestroyViewport (int ID);
        [DispId (9)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void CreateElement ([In] int ID, [In, MarshalAs (UnmanagedType.BStr)] string PNGFile);
        [DispId (10)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void LoadLayoutFromFile ([MarshalAs (UnmanagedType.BStr)] string LayoutFile);
        /// <summary>
        /// Takes int pixel coordinates. SetViewportPosition takes floats, so the two methods are
        /// not interchangeable for the same position values.
        /// </summary>
        [DispId (11)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetElementPixelPos ([In] int ElementID, [In] int x, [In] int y);
        /// <summary>
        /// LoadLayoutFromString and LoadLayoutFromString2 both take a single BSTR.
        /// LoadLayoutFromString3 takes a VARIANT instead, so a caller choosing between them must
        /// supply matching argument shapes.
        /// </summary>
        [DispId (12)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void LoadLayoutFromString ([MarshalAs (UnmanagedType.BStr)] string LayoutConfig);
        [DispId (13)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void DeselectAllHotspots ();
        [DispId (14)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetHotspotSource ([MarshalAs (UnmanagedType.BStr)] string CameraURL);
        [DispId (15)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void LoadMapFromFile ([MarshalAs (UnmanagedType.BStr)] string Filename);
        [DispId (16)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void PauseVideo (int ID);
        /// <summary>
        /// The time is split into separate 16-bit shorts. A value above 32767 needs an explicit
        /// cast, and the cast wraps: (short)40000 becomes -25536, which the COM object would
        /// receive as a negative number.
        /// </summary>
        [DispId (17)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void Goto (int ID, [In] short Year, [In] short Month, [In] short Day, [In] short Hour, [In] short Minute, [In] short Second, [In] short Millisecond);
        /// <summary>
        /// Width and Height are out parameters, so the caller passes variables that need not be
        /// initialised. After the call they hold what the COM object wrote. The pixel bytes come
        /// back as the managed byte[] return value.
        /// </summary>
        [DispId (33)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern byte[] GetCurrentFrameFromSource ([In] int ID, out int Width, out int Height);
        /// <summary>
        /// Declared after the method with dispatch identifier 33 yet carries 31. The DispId
        /// attribute, not the position in this list, fixes each member's identifier. This method
        /// takes lPortID where GetCurrentFrameFromSource takes a source ID.
        /// </summary>
        [DispId (31)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern byte[] GetCurrentFrame ([In] int lPortID, out int Width, out int Height);
        [DispId (32)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddAudioSource ([In, MarshalAs (UnmanagedType.BStr)] string AudioLabel, [In, MarshalAs (UnmanagedType.BStr)] string AudioURL);
        [DispId (34)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ShowMenu ();
        [DispId (35)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetViewportSource (int ViewportID, [MarshalAs (UnmanagedType.BStr)] string CameraURL);
        /// <summary>
        /// TriggerID is an int chosen by the caller; the label and URL strings are passed as BSTRs.
        /// </summary>
        [DispId (36)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddTrigger (int TriggerID, [MarshalAs (UnmanagedType.BStr)] string TriggerLabel, [MarshalAs (UnmanagedType.BStr)] string TriggerURL);
        [DispId (37)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetRemoteMonitorInfo ([In] int SiteID, [In, MarshalAs (UnmanagedType.BStr)] string SiteLabel, [In, MarshalAs (UnmanagedType.BStr)] string SiteLayout);
        /// <summary>
        /// Takes four int coordinates for the given viewport. Nothing here checks their order or
        /// range.
        /// </summary>
        [DispId (38)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetZoomRect (int ViewportID, int x, int y, int x2, int y2);
        [DispId (39)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void MoveNext (int ViewportID);
        [DispId (40)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void MovePrev (int ViewportID);
        /// <summary>
        /// Direction and Multiplier are plain ints. Their accepted values are decided by the COM
        /// object, not by managed code.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (41)]
        public virtual extern void StartAutoplay (int ViewportID, int Direction, int Multiplier);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (42)]
        public virtual extern void NextSeq (int ViewportID);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (43)]
        public virtual extern void PrevSeq (int ViewportID);
        [DispId (44)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddRemoteMonitor (int SiteID, [MarshalAs (UnmanagedType.BStr)] string RemoteMonitorLabel);
        /// <summary>
        /// The start and stop instants are passed as separate components. The millisecond fields
        /// are int here while every other component is a short. StartAVIExport makes every
        /// millisecond field a short, so values cannot be forwarded between the two without
        /// attention to types.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (18)]
        public virtual extern void AVI_Create (int CodecFCC, short StartYear, short StartMonth, short StartDay, short StartHour, short StartMinute, short StartSecond, int StartMillisecond, short StopYear, short StopMonth, short StopDay, short StopHour, short StopMinute, short StopSecond, int StopMillisecond, [MarshalAs (UnmanagedType.BStr)] string URL, [MarshalAs (UnmanagedType.BStr)] string Filename, [MarshalAs (UnmanagedType.BStr)] string Preface, short ShowTimes);
        /// <summary>
        /// Read-only int getter. Each read calls into the COM object, so a polling loop crosses the
        /// interop boundary on every read.
        /// </summary>
        [DispId (19)]
        public virtual extern int AVI_Progress { [MethodImpl (MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Every UTC component is a short, including the milliseconds. The bShowTimestamp and
        /// bShowCameraName flags are 32-bit ints. The trailing four ints and lQuality are passed
        /// unchanged. Of this method's 30 parameters, 14 make up the two instants.
        /// </summary>
        [DispId (45)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StartAVIExport ([MarshalAs (UnmanagedType.BStr)] string CameraURL, [MarshalAs (UnmanagedType.BStr)] string MetaDataURL, [MarshalAs (UnmanagedType.BStr)] string AudioURL, int CodecFourCC, [MarshalAs (UnmanagedType.BStr)] string bstrPreamble, int bShowTimestamp, int bShowCameraName, [MarshalAs (UnmanagedType.BStr)] string Filename, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality);
        /// <summary>
        /// C# long is 64-bit, so ParentID and the returned value both travel as 64-bit integers.
        /// The return type matches ParentID, so a returned value can be passed back in without
        /// conversion.
        /// </summary>
        [DispId (46)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern long AddLayoutItem ([In] long ParentID, [In, MarshalAs (UnmanagedType.BStr)] string MenuLabel, [In, MarshalAs (UnmanagedType.BStr)] string CommandString);
        /// <summary>
        /// Has the same time layout as StartAVIExport, with all-short components. It adds a short
        /// Mode and takes a FilenamePath instead of an audio URL and codec.
        /// </summary>
        [DispId (47)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StartJPEGExport ([MarshalAs (UnmanagedType.BStr)] string CameraURL, [MarshalAs (UnmanagedType.BStr)] string MetaDataURL, int bShowTimestamp, int bShowCameraName, [MarshalAs (UnmanagedType.BStr)] string FilenamePath, short Mode, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, int x, int y, int x2, int y2, int lQuality);
        [DispId (48)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void PushCamera ([MarshalAs (UnmanagedType.BStr)] string URL);
        [DispId (49)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddExternalRecipient ([In] int type, [In, MarshalAs (UnmanagedType.BStr)] string RecipientLabel, [In, MarshalAs (UnmanagedType.BStr)] string ReceipientURL);
        [DispId (20)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetMetaDataSource (int ID, [MarshalAs (UnmanagedType.BStr)] string URL);
        /// <summary>
        /// Read-only int getter. Read it once into a local before looping over codec indexes for
        /// AVI_GetCodecName or AVI_GetCodecFourCC, so the loop does not call into the COM object on
        /// every test.
        /// </summary>
        [DispId (21)]
        public virtual extern int AVI_NoOfCodecs { [MethodImpl (MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Takes the same parameters in the same order as DoDBExport, but returns nothing.
        /// DoDBExport returns a ULONG_PTR-aliased uint, so only that form gives the caller a value
        /// back.
        /// </summary>
        [DispId (50)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StartDBExport ([MarshalAs (UnmanagedType.BStr)] string CameraURL, [MarshalAs (UnmanagedType.BStr)] string MetaDataURL, [MarshalAs (UnmanagedType.BStr)] string OutputPath, short StartYearUTC, short StartMonthUTC, short StartDayUTC, short StartHourUTC, short StartMinuteUTC, short StartSecondUTC, short StartMilisecondUTC, short StopYearUTC, short StopMonthUTC, short StopDayUTC, short StopHourUTC, short StopMinuteUTC, short StopSecondUTC, short StopMilisecondUTC, [MarshalAs (UnmanagedType.BStr)] string Password, short EncryptData);
        /// <summary>
        /// MaxTimeout is an int passed unchanged. As with the frame methods, Width and Height are
        /// out parameters written by the COM object, and the bytes come back as the return value.
        /// </summary>
        [DispId (51)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern byte[] GetSnapShot ([In, MarshalAs (UnmanagedType.BStr)] string CameraURL, out int Width, out int Height, [In] int MaxTimeout);
        [DispId (52)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetAdminMode (int AdminMode);
        [DispId (53)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void EnableJoystick (int Enable);
        /// <summary>
        /// Both node IDs are caller-chosen ints. No managed code checks that ParentNodeID already
        /// exists.
        /// </summary>
        [DispId (54)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddAlertNode (int ParentNodeID, int NodeID, [MarshalAs (UnmanagedType.BStr)] string NodeName);
        /// <summary>
        /// Same short-per-component time layout as Goto, with the last component named Ms.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (55)]
        public virtual extern void AddAlertTime (int NodeID, [In] short Year, [In] short Month, [In] short Day, [In] short Hour, [In] short Minute, [In] short Second, [In] short Ms);
        /// <summary>
        /// All three arguments are BSTRs marked In, so nothing is written back into the caller's
        /// strings.
        /// </summary>
        [DispId (56)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetExternalParameter ([MarshalAs (UnmanagedType.BStr), In] string Recipient, [MarshalAs (UnmanagedType.BStr), In] string Key, [In, MarshalAs (UnmanagedType.BStr)] string Value);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (57)]
        public virtual extern void SetWindowPixelPos (int x, int y, int x2, int y2);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (58)]
        public virtual extern void SetBrowseEnabled (int Mode);
        [DispId (59)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetSetupEnabled (int Mode);
        [DispId (60)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetSourcePrivilegeValue ([MarshalAs (UnmanagedType.BStr), In] string URL, [In, MarshalAs (UnmanagedType.BStr)] string PrivilegeName, int Value);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (61)]
        public virtual extern void SetCustomSkin ([MarshalAs (UnmanagedType.BStr)] string SkinFile);
        /// <summary>
        /// Read-only int getter; each read is a separate call into the COM object.
        /// </summary>
        [DispId (62)]
        public virtual extern int PluginCount { [MethodImpl (MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// GetPluginName and GetPluginID both take a single int and return a BSTR as a string. They
        /// differ only in parameter name and in whether the argument carries In.
        /// </summary>
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (63)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetPluginName ([In] int ID);
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (64)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetPluginID (int No);
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (65)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetViewportTime ([In] int ViewportID);
        [DispId (66)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void EnterBrowseMode ();
        /// <summary>
        /// The getter and setter both carry dispatch identifier 67 and InternalCall, matching the
        /// COM convention that a property's get and put share one identifier. The setter's value
        /// parameter is marked In.
        /// </summary>
        [DispId (67)]
        public virtual extern int AllowInteraction { [MethodImpl (MethodImplOptions.InternalCall)] get; [DispId (67)] [MethodImpl (MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId (68)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetNetswitcherLayoutMode (int OnOff);
        /// <summary>
        /// All three identifiers are strings here, unlike the many int IDs elsewhere in the class.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (69)]
        public virtual extern void SetPrimitive ([In, MarshalAs (UnmanagedType.BStr)] string ElementID, [In, MarshalAs (UnmanagedType.BStr)] string PrimitiveID, [In, MarshalAs (UnmanagedType.BStr)] string Definition);
        [DispId (70)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SelectPresetByName (int vPort, [MarshalAs (UnmanagedType.BStr)] string Name);
        /// <summary>
        /// Passes each event field as its own BSTR or int. NewEventInfo2 takes the same ID plus a
        /// single IDispatch object instead.
        /// </summary>
        [DispId (71)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void NewEventInfo ([In] int ID, [In, MarshalAs (UnmanagedType.BStr)] string Rule, [In, MarshalAs (UnmanagedType.BStr)] string Description, [MarshalAs (UnmanagedType.BStr), In] string Camera, [In, MarshalAs (UnmanagedType.BStr)] string Metadata, [In, MarshalAs (UnmanagedType.BStr)] string IncidentTime, [In] int Priority, [In] int Status);
        [DispId (72)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetSourcePrivilegeValueString ([In, MarshalAs (UnmanagedType.BStr)] string Key, [MarshalAs (UnmanagedType.BStr), In] string PrivilegeName, [MarshalAs (UnmanagedType.BStr), In] string Value);
        [DispId (73)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void LoadLayoutFromString2 ([MarshalAs (UnmanagedType.BStr)] string LayoutConfig);
        [DispId (74)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetAlertHandlerLayout ([MarshalAs (UnmanagedType.BStr)] string LayoutConfig);
        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT. A managed array
        /// passed here is carried inside the VARIANT as a SAFEARRAY, and a string is carried as a
        /// BSTR.
        /// </summary>
        [DispId (75)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void LoadLayoutFromString3 ([MarshalAs (UnmanagedType.Struct)] object sa);
        /// <summary>
        /// Declared between dispatch identifiers 75 and 76 but carries 88; the attribute alone
        /// decides the identifier.
        /// </summary>
        [DispId (88)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetPersistentMapAction ([In] int ID, [In, MarshalAs (UnmanagedType.BStr)] string Label, [MarshalAs (UnmanagedType.BStr), In] string ActionDefinition);
        /// <summary>
        /// ShutDownTapeRecorder and TurnOnTapeRecorder take no arguments and return nothing, so the
        /// caller gets no result back from them.
        /// </summary>
        [DispId (76)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ShutDownTapeRecorder ();
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (77)]
        public virtual extern void TurnOnTapeRecorder ();
        [DispId (78)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetMetaDataBoxes (int ID, int OnOff);
        [DispId (79)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetFixedQuality (int Quality);
        /// <summary>
        /// Unlike the other exports, the start and stop times are passed as two strings. The view
        /// is described by four Pan, Tilt and FOV int triples, making 12 ints, followed by
        /// lQuality.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (80)]
        public virtual extern void ExportFisheyeJpeg ([MarshalAs (UnmanagedType.BStr), In] string FilenamePath, [MarshalAs (UnmanagedType.BStr), In] string CameraURL, [In] int bShowTimestamp, [In] int bShowCameraName, [In, MarshalAs (UnmanagedType.BStr)] string StartTimeUTC, [In, MarshalAs (UnmanagedType.BStr)] string StopTimeUTC, [In] int ViewMode, [In] int Pan1, [In] int Tilt1, [In] int FOV1, [In] int Pan2, [In] int Tilt2, [In] int FOV2, [In] int Pan3, [In] int Tilt3, [In] int FOV3, [In] int Pan4, [In] int Tilt4, [In] int FOV4, [In] int lQuality);
        /// <summary>
        /// Takes the same view triples and string times as ExportFisheyeJpeg, with a codec int and
        /// a Preamble string added in front.
        /// </summary>
        [DispId (81)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ExportFisheyeAVI ([In] int CodecFourCC, [MarshalAs (UnmanagedType.BStr), In] string Preamble, [MarshalAs (UnmanagedType.BStr), In] string FilenamePath, [MarshalAs (UnmanagedType.BStr), In] string CameraURL, [In] int bShowTimestamp, [In] int bShowCameraName, [MarshalAs (UnmanagedType.BStr), In] string StartTimeUTC, [MarshalAs (UnmanagedType.BStr), In] string StopTimeUTC, [In] int ViewMode, [In] int Pan1, [In] int Tilt1, [In] int FOV1, [In] int Pan2, [In] int Tilt2, [In] int FOV2, [In] int Pan3, [In] int Tilt3, [In] int FOV3, [In] int Pan4, [In] int Tilt4, [In] int FOV4, [In] int lQuality);
        [DispId (82)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetDesignMode (int DesignModeOn);
        [DispId (83)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetPolygonAction ([In, MarshalAs (UnmanagedType.BStr)] string MapID, [In] int PolygonID, [In, MarshalAs (UnmanagedType.BStr)] string ActionString);
        [DispId (84)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StartDrawingPolygon ([MarshalAs (UnmanagedType.BStr)] string MapID);
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (85)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetMapLocation ([MarshalAs (UnmanagedType.BStr)] string MapID);
        [DispId (86)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetMapDefinition ([In, MarshalAs (UnmanagedType.BStr)] string MapID, [In, MarshalAs (UnmanagedType.BStr)] string MapDefinition);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (87)]
        public virtual extern void SetBookmarkList ([In, MarshalAs (UnmanagedType.BStr)] string BookmarkListXML);
        /// <summary>
        /// ComAliasName only records that the type library names these values ULONG_PTR; the
        /// managed type actually passed and returned is the 32-bit uint.
        /// StartStreamingToProcessorCallback2 carries the same kind of values as 64-bit ulong.
        /// </summary>
        [return: ComAliasName ("BralaTia.ULONG_PTR")]
        [DispId (89)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern uint StartStreamingToProcessorCallback ([ComAliasName ("BralaTia.ULONG_PTR")] uint CallBackAddress, [MarshalAs (UnmanagedType.BStr)] string VideoUrl, [ComAliasName ("BralaTia.ULONG_PTR")] uint CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat);
        /// <summary>
        /// Returns a ULONG_PTR-aliased uint, the same type that StopStreamingToProcessor takes as
        /// StreamID.
        /// </summary>
        [return: ComAliasName ("BralaTia.ULONG_PTR")]
        [DispId (90)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern uint StartStreamingToProcessor ([MarshalAs (UnmanagedType.BStr)] string Filename, [MarshalAs (UnmanagedType.BStr)] string VideoUrl, [ComAliasName ("BralaTia.ULONG_PTR")] uint CallbackHandle);
        /// <summary>
        /// Takes the uint type returned by StartStreamingToProcessor,
        /// StartStreamingToProcessorCallback and StartStreamingToProcessorObject.
        /// </summary>
        [DispId (91)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StopStreamingToProcessor ([ComAliasName ("BralaTia.ULONG_PTR")] uint StreamID);
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (92)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetMapDefinition ([MarshalAs (UnmanagedType.BStr)] string MapID);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (93)]
        public virtual extern void DeleteMapDefinition ([MarshalAs (UnmanagedType.BStr)] string MapID);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (94)]
        public virtual extern void SetMapLocation ([In, MarshalAs (UnmanagedType.BStr)] string MapID, [In, MarshalAs (UnmanagedType.BStr)] string MapLocation);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (95)]
        public virtual extern void SetEventList ([MarshalAs (UnmanagedType.BStr)] string EventListXML);
        /// <summary>
        /// Passes the server settings as separate BSTR and int arguments, including User and Pwd
        /// strings. ServerCnt is an int passed unchanged.
        /// </summary>
        [DispId (96)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetSynopsisServers ([In] int bEnabled, [MarshalAs (UnmanagedType.BStr), In] string lServer, [MarshalAs (UnmanagedType.BStr), In] string Ip, [In] int Port, [In, MarshalAs (UnmanagedType.BStr)] string User, [In, MarshalAs (UnmanagedType.BStr)] string Pwd, [In] int ServerCnt);
        /// <summary>
        /// Viewport, command and the three values are all plain ints. VideoHookPTZCommand takes the
        /// same shape, but with a ULONG_PTR-aliased uint in place of the viewport.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (97)]
        public virtual extern void PTZCommand (int viewport, int command, int value1, int value2, int value3);
        [DispId (98)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ClearExternalRecipients ();
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (99)]
        public virtual extern void DeleteSynopsisCams ([In, MarshalAs (UnmanagedType.BStr)] string lServer);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (100)]
        public virtual extern void ToggleCameraAudio ([In, MarshalAs (UnmanagedType.BStr)] string Camera, [In, MarshalAs (UnmanagedType.BStr)] string URL, int b);
        [DispId (101)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void HandleMouseEvents ([In] int bEnabled);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (102)]
        public virtual extern void ExitBrowseMode ();
        /// <summary>
        /// bBrowsing is passed by ref, so the marshaller hands over a pointer to the caller's int.
        /// The variable must be initialised before the call, and after the call it holds whatever
        /// the COM object wrote.
        /// </summary>
        [DispId (103)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void GetCurrentlyBrowsing (ref int bBrowsing);
        /// <summary>
        /// Same parameters as StartDBExport, but returns a ULONG_PTR-aliased uint, giving the
        /// caller a value back from the export request.
        /// </summary>
        [return: ComAliasName ("BralaTia.ULONG_PTR")]
        [DispId (104)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern uint DoDBExport ([MarshalAs (UnmanagedType.BStr), In] string CameraURL, [MarshalAs (UnmanagedType.BStr), In] string MetaDataURL, [MarshalAs (UnmanagedType.BStr), In] string OutputPath, [In] short StartYearUTC, [In] short StartMonthUTC, [In] short StartDayUTC, [In] short StartHourUTC, [In] short StartMinuteUTC, [In] short StartSecondUTC, [In] short StartMilisecondUTC, [In] short StopYearUTC, [In] short StopMonthUTC, [In] short StopDayUTC, [In] short StopHourUTC, [In] short StopMinuteUTC, [In] short StopSecondUTC, [In] short StopMilisecondUTC, [MarshalAs (UnmanagedType.BStr), In] string Password, [In] short EncryptData);
        /// <summary>
        /// error is passed by ref like bBrowsing above; it must be initialised before the call and
        /// holds the COM object's value afterwards.
        /// </summary>
        [DispId (105)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void GetDBPwdErrorCode (ref int error);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (106)]
        public virtual extern void RestorePrevLayout ();
        /// <summary>
        /// Extends the Goto parameter list with an int TimeoutMS and a short Bias; the date and
        /// time fields keep Goto's short layout and wrapping behaviour.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (107)]
        public virtual extern void SyncGoto (int ID, [In] short Year, [In] short Month, [In] short Day, [In] short Hour, [In] short Minute, [In] short Second, [In] short Millisecond, [In] int TimeoutMS, [In] short Bias);
        /// <summary>
        /// Takes the same short time components as Goto, plus a URL and an int timeout, and returns
        /// the COM object's answer as a string.
        /// </summary>
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (108)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string ProbeFrameTime ([In, MarshalAs (UnmanagedType.BStr)] string URL, [In] short Year, [In] short Month, [In] short Day, [In] short Hour, [In] short Minute, [In] short Second, [In] short Millisecond, [In] int TimeoutMS);
        [DispId (109)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StartBookmarkEntry ([MarshalAs (UnmanagedType.BStr), In] string bsEntry);
        [DispId (110)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void EnableDateTimeOverlay ([In] int bEnabled);
        [DispId (111)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetVIRules ();
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (112)]
        public virtual extern void SetOverlay ();
        [DispId (113)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetFastBrowseMode ([In] int bEnabled);
        /// <summary>
        /// An object marshalled as IDispatch must expose IDispatch. A managed object passed here is
        /// reached through a COM-callable wrapper that the runtime creates.
        /// </summary>
        [DispId (114)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetCameraIDispatch ([In, MarshalAs (UnmanagedType.BStr)] string cameraGuid, [In, MarshalAs (UnmanagedType.IDispatch)] object iCamera);
        [DispId (115)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetH264FrameSkip ([In] int bEnabled);
        /// <summary>
        /// Returns a plain int for the given viewport, with no managed conversion.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (116)]
        public virtual extern int GetViewportPlayState ([In] int ViewportID);
        /// <summary>
        /// Same time layout as StartDBExport, with an AudioURL string inserted after the metadata
        /// URL, shifting every later argument one place.
        /// </summary>
        [DispId (117)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StartDBExportWithAudio ([MarshalAs (UnmanagedType.BStr), In] string CameraURL, [MarshalAs (UnmanagedType.BStr), In] string MetaDataURL, [MarshalAs (UnmanagedType.BStr), In] string AudioURL, [MarshalAs (UnmanagedType.BStr), In] string OutputPath, [In] short StartYearUTC, [In] short StartMonthUTC, [In] short StartDayUTC, [In] short StartHourUTC, [In] short StartMinuteUTC, [In] short StartSecondUTC, [In] short StartMilisecondUTC, [In] short StopYearUTC, [In] short StopMonthUTC, [In] short StopDayUTC, [In] short StopHourUTC, [In] short StopMinuteUTC, [In] short StopSecondUTC, [In] short StopMilisecondUTC, [MarshalAs (UnmanagedType.BStr), In] string Password, [In] short EncryptData);
        /// <summary>
        /// The only float setting in the class besides the position methods; it is passed as a
        /// 32-bit float.
        /// </summary>
        [DispId (118)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetJoystickDeadZone ([In] float fJoystickDeadZone);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (119)]
        public virtual extern void SetKeyboardShortcut ([In] int CommandId, [In] int KeyCodeOne, [In] int KeyCodeTwo);
        /// <summary>
        /// bIsOverlappingStation has a default value, so callers may leave it out and the C#
        /// compiler supplies 0 at the call site.
        /// </summary>
        [DispId (120)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddRemoteMonitorStation (int SiteID, [MarshalAs (UnmanagedType.BStr)] string sStationID, int offsetX, int offsetY, int bIsOverlappingStation = 0);
        [DispId (121)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void AddRemoteMonitorPanel (int SiteID, [MarshalAs (UnmanagedType.BStr)] string sStationID, int iPanelID, int left, int top, int Width, int Height);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (122)]
        public virtual extern void RemoveRemoteMonitorStation (int SiteID, [MarshalAs (UnmanagedType.BStr)] string sStationID);
        /// <summary>
        /// The viewport is typed as a ULONG_PTR-aliased uint here, while PTZCommand takes an int
        /// viewport; values must match the type each method declares.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (123)]
        public virtual extern void VideoHookPTZCommand ([ComAliasName ("BralaTia.ULONG_PTR")] uint viewport, int command, int value1, int value2, int value3);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (124)]
        public virtual extern void SyncViewsForMap ([MarshalAs (UnmanagedType.BStr)] string MapID, [MarshalAs (UnmanagedType.BStr)] string ViewDesc);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (125)]
        public virtual extern void SetExportPathGuid ([MarshalAs (UnmanagedType.BStr)] string Path, [MarshalAs (UnmanagedType.BStr)] string ItemGuid);
        /// <summary>
        /// Maps a ButtonNo int to a CommandId int. ClearJoystickCommands, two members below, takes
        /// no arguments.
        /// </summary>
        [DispId (126)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetJoystickShortcut ([In] int ButtonNo, [In] int CommandId);
        [DispId (127)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetJoystickCommandsEnabled (int bSet);
        [DispId (128)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ClearJoystickCommands ();
        [DispId (129)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void ClearShortcutCommands ();
        /// <summary>
        /// Has the export parameter layout of DoDBExport, with an AudioURL in place of the camera
        /// URL, and returns a ULONG_PTR-aliased uint.
        /// </summary>
        [return: ComAliasName ("BralaTia.ULONG_PTR")]
        [DispId (130)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern uint DoAudioExport ([MarshalAs (UnmanagedType.BStr), In] string AudioURL, [MarshalAs (UnmanagedType.BStr), In] string MetaDataURL, [MarshalAs (UnmanagedType.BStr), In] string OutputPath, [In] short StartYearUTC, [In] short StartMonthUTC, [In] short StartDayUTC, [In] short StartHourUTC, [In] short StartMinuteUTC, [In] short StartSecondUTC, [In] short StartMilisecondUTC, [In] short StopYearUTC, [In] short StopMonthUTC, [In] short StopDayUTC, [In] short StopHourUTC, [In] short StopMinuteUTC, [In] short StopSecondUTC, [In] short StopMilisecondUTC, [MarshalAs (UnmanagedType.BStr), In] string Password, [In] short EncryptData);
        /// <summary>
        /// bIsValid is a ref int, so the result arrives in the caller's variable rather than as a
        /// return value.
        /// </summary>
        [DispId (131)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void IsPasswordValid ([MarshalAs (UnmanagedType.BStr)] string strPassword, [MarshalAs (UnmanagedType.BStr)] string strFilename, ref int bIsValid);
        /// <summary>
        /// Takes a URL string, unlike AVI_Cancel, which takes no arguments.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (132)]
        public virtual extern void CancelExport ([MarshalAs (UnmanagedType.BStr)] string strUrl);
        [DispId (133)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetMaskMode (int MaskModeOn);
        /// <summary>
        /// Takes no arguments and returns the COM object's answer as a string; DrawMaskPolygon,
        /// just below, takes a string in.
        /// </summary>
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (134)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetMaskDefinition ();
        [DispId (135)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void DrawMaskPolygon ([MarshalAs (UnmanagedType.BStr)] string strTess);
        /// <summary>
        /// VideoHookMode, VideoHookGoto and VideoHookStep take a ULONG_PTR-aliased uint hookID.
        /// Their 64-bit counterparts near the end of the class take a ulong StreamID.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (136)]
        public virtual extern void VideoHookMode ([ComAliasName ("BralaTia.ULONG_PTR")] uint hookID, [In] int Mode);
        /// <summary>
        /// Takes the same short time layout as Goto, followed by a short PlaybackHint.
        /// </summary>
        [DispId (137)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void VideoHookGoto ([ComAliasName ("BralaTia.ULONG_PTR")] uint hookID, [In] short Year, [In] short Month, [In] short Day, [In] short Hour, [In] short Minute, [In] short Second, [In] short Millisecond, [In] short PlaybackHint);
        [DispId (138)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void VideoHookStep ([ComAliasName ("BralaTia.ULONG_PTR")] uint hookID, [In] int Direction);
        /// <summary>
        /// The event is passed as a single IDispatch object rather than the separate strings and
        /// ints NewEventInfo takes.
        /// </summary>
        [DispId (139)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void NewEventInfo2 ([In] int ID, [In, MarshalAs (UnmanagedType.IDispatch)] object eventDispatch);
        [DispId (140)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetLoopingViewportSource ([MarshalAs (UnmanagedType.IDispatch)] object videoLoopDispatch);
        /// <summary>
        /// Both eventDispatch and videoLoopDispatch, above, are marshalled as IDispatch, so managed
        /// objects reach the COM object through COM-callable wrappers.
        /// </summary>
        [DispId (141)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetBlankScreenEvent ([In] int ViewportID, [In, MarshalAs (UnmanagedType.IDispatch)] object eventDispatch);
        [DispId (142)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern int GetSelectedViewport ();
        [DispId (143)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetOSBitSize ([MarshalAs (UnmanagedType.BStr)] string OSBitSize);
        [DispId (144)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetSnapshotsSettings ([MarshalAs (UnmanagedType.BStr)] string Path, int visible);
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (145)]
        public virtual extern void SetPTZMode (int Mode);
        /// <summary>
        /// All three arguments are 16-bit shorts, including the viewport ID, which is an int in
        /// most other viewport methods.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (146)]
        public virtual extern void PlayBrowse ([In] short sViewportID, [In] short sDirection, [In] short sSpeed);
        [DispId (147)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetEncryptionLevel (int lLevel);
        /// <summary>
        /// Adds an int encryption level to the IsPasswordValid arguments; the result still comes
        /// back through the ref int bIsValid.
        /// </summary>
        [DispId (148)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void IsPasswordValid2 ([MarshalAs (UnmanagedType.BStr)] string strPassword, int lEncryptionLevel, [MarshalAs (UnmanagedType.BStr)] string strFilename, ref int bIsValid);
        [DispId (149)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetTimelineInfo ([In, MarshalAs (UnmanagedType.BStr)] string CameraURL, [In, MarshalAs (UnmanagedType.IDispatch)] object timelineInfo);
        /// <summary>
        /// The start and end are int counts of seconds, and the result is returned as a string. The
        /// StreamID is the ULONG_PTR-aliased uint; GetTimelineSegmentsAsJSON2 takes a ulong.
        /// </summary>
        [return: MarshalAs (UnmanagedType.BStr)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (150)]
        public virtual extern string GetTimelineSegmentsAsJSON ([ComAliasName ("BralaTia.ULONG_PTR")] uint StreamID, int startTimeInSeconds, int endTimeInSeconds);
        /// <summary>
        /// Takes an IDispatch callback object in place of the raw uint callback address used by
        /// StartStreamingToProcessorCallback, and returns the same uint type.
        /// </summary>
        [return: ComAliasName ("BralaTia.ULONG_PTR")]
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (151)]
        public virtual extern uint StartStreamingToProcessorObject ([In, MarshalAs (UnmanagedType.BStr)] string VideoUrl, [In, MarshalAs (UnmanagedType.IDispatch)] object callbackObject, [In] int MaxWidth, [In] int MaxHeight, [In] int PixelFormat);
        /// <summary>
        /// frameData is an nint, so only a native-sized pointer value crosses the boundary and the
        /// bytes it points at are not marshalled. The caller must keep that memory valid, for
        /// example pinned or unmanaged, for the whole call, and frameSize must describe it.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        [DispId (152)]
        public virtual extern void SubmitFrame ([In, MarshalAs (UnmanagedType.BStr)] string VideoUrl, [In] int frameFormat, [In] int frameSize, [In] nint frameData);
        [DispId (153)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern int GetViewportPinState ([In] int ViewportID);
        /// <summary>
        /// Takes no arguments and returns a string.
        /// </summary>
        [return: MarshalAs (UnmanagedType.BStr)]
        [DispId (154)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetAudioExportStartTime ();

        /// <summary>
        /// This method and the ones below carry no DispId attribute. They take and return 64-bit
        /// ulong values where the earlier streaming and hook methods use the ULONG_PTR-aliased
        /// 32-bit uint.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern ulong StartStreamingToProcessorCallback2 (ulong CallBackAddress, [MarshalAs (UnmanagedType.BStr)] string VideoUrl, ulong CallbackHandle, int MaxWidth, int MaxHeight, int PixelFormat);
        /// <summary>
        /// Takes a ulong StreamID, the same type StartStreamingToProcessorCallback2 returns.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void StopStreamingToProcessor2 (ulong StreamID);
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void VideoHookPTZCommand2 (ulong StreamID, int command, int value1, int value2, int value3);
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void VideoHookMode2 (ulong StreamID, int Mode);
        /// <summary>
        /// Takes the same short time layout and PlaybackHint as VideoHookGoto, with a ulong in
        /// place of the uint hookID.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void VideoHookGoto2 (ulong StreamID, short Year, short Month, short Day, short Hour, short Minute, short Second, short Millisecond, short PlaybackHint);
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void VideoHookStep2 (ulong StreamID, int Direction);
        [return: MarshalAs (UnmanagedType.BStr)]
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern string GetTimelineSegmentsAsJSON2 (ulong StreamID, int startTimeInSeconds, int endTimeInSeconds);
        /// <summary>
        /// Value is a 64-bit ulong here, while SetSourcePrivilegeValue takes an int.
        /// </summary>
        [MethodImpl (MethodImplOptions.InternalCall)]
        public virtual extern void SetSourcePrivilegeValue2 ([MarshalAs (UnmanagedType.BStr)] string URL, [MarshalAs (UnmanagedType.BStr)] string PrivilegeName, ulong Value);

        /// <summary>
        /// The runtime supplies the add and remove accessors for these extern events. Adding a
        /// handler connects a sink to the COM object's _IAugaEvents source, and the COM object's
        /// notifications then reach the handler through the matching delegate type.
        /// </summary>
        public virtual extern event _IAugaEvents_ElementClickedEventHandler ElementClicked;
        public virtual extern event _IAugaEvents_HotspotSelectedEventHandler HotspotSelected;
        public virtual extern event _IAugaEvents_CameraClickedEventHandler CameraClicked;
        public virtual extern event _IAugaEvents_ZoomRectangleEventHandler ZoomRectangle;
        public virtual extern event _IAugaEvents_TriggerSelectedEventHandler TriggerSelected;
        public virtual extern event _IAugaEvents_NewLayoutEventHandler NewLayout;
        public virtual extern event _IAugaEvents_PrepareExportEventHandler PrepareExport;
        public virtual extern event _IAugaEvents_SoftButtonPushedEventHandler SoftButtonPushed;
        /// <summary>
        /// The RMon_ events run through to RMon_PrevSeq and use the same delegate-per-event pattern
        /// as the other events.
        /// </summary>
        public virtual extern event _IAugaEvents_RMon_SetMasterStreamEventHandler RMon_SetMasterStream;
        public virtual extern event _IAugaEvents_RMon_LockPanelEventHandler RMon_LockPanel;
        public virtual extern event _IAugaEvents_RMon_UnlockPanelEventHandler RMon_UnlockPanel;
        public virtual extern event _IAugaEvents_RMon_SetSourceEventHandler RMon_SetSource;
        public virtual extern event _IAugaEvents_RMon_SetZoomEventHandler RMon_SetZoom;
        public virtual extern event _IAugaEvents_RMon_LiveEventHandler RMon_Live;
        public virtual extern event _IAugaEvents_RMon_PauseEventHandler RMon_Pause;
        public virtual extern event _IAugaEvents_RMon_PrevEventHandler RMon_Prev;
        public virtual extern event _IAugaEvents_RMon_NextEventHandler RMon_Next;
        public virtual extern event _IAugaEvents_RMon_PlaybackEventHandler RMon_Playback;
        public virtual extern event _IAugaEvents_RMon_SetLayoutEventHandler RMon_SetLayout;
        public virtual extern event _IAugaEvents_RMon_NextSeqEventHandler RMon_NextSeq;
        public virtual extern event _IAugaEvents_RMon_PrevSeqEventHandler RMon_PrevSeq;
        /// <summary>
        /// NeedAlertList, PolygonCreated, ShowPolygonConfig, BookmarkBrowserReady,
        /// BrowseModeEntered and MouseClicked follow the same pattern; each takes a handler of its
        /// own delegate type from the _IAugaEvents set.
        /// </summary>
        public virtual extern event _IAugaEvents_NeedAlertListEventHandler NeedAlertList;
        public virtual extern event _IAugaEvents_PolygonCreatedEventHandler PolygonCreated;
        public virtual extern event _IAugaEvents_ShowPolygonConfigEventHandler ShowPolygonConfig;
        public virtual extern event _IAugaEvents_BookmarkBrowserReadyEventHandler BookmarkBrowserReady;
        public virtual extern event _IAugaEvents_BrowseModeEnteredEventHandler BrowseModeEntered;
        public virtual extern event _IAugaEvents_MouseClickedEventHandler MouseClicked;
    }


}
