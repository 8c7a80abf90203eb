/*
 * Declares the managed side of a native video ActiveX control: a COM-created class, the dispatch
 * interface it implements, the outgoing event interface, and one delegate per event. A host
 * creates MxPEG_ActiveXClass, sets its properties, and either feeds stream data with the
 * PushStreamPart calls or moves through loaded clips with the nav, Goto and time methods. Every
 * call is forwarded through COM by DispId. The control reports back by calling the event
 * interface, and the runtime turns those calls into the class's C# events, which run handlers of
 * the matching delegate types. Because PreserveSig is set on every method, native status comes
 * back as plain return values and is not turned into exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace MXPEG_ACTIVEXLib{
    /// <summary>
    /// Runtime-callable wrapper for the native control; every member is implemented by COM, so
    /// signatures and DispIds must match the type library exactly or late-bound calls reach the
    /// wrong method.
    /// </summary>
    [ComImport]
    [ComSourceInterfaces("MXPEG_ACTIVEXLib._DMxPEG_ActiveXEvents\0\0")]
    [Guid("304171C0-65EA-4B51-B5D9-93A311E26EB1")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class MxPEG_ActiveXClass : _DMxPEG_ActiveX, MxPEG_ActiveX, _DMxPEG_ActiveXEvents_Event
    {
        /// <summary>
        /// The properties that the control's hosts set. Their DispIds (1 to 48 come before ResX) are not
        /// in the files; without a DispId the runtime asks the control for the id by name.
        /// </summary>
        public virtual extern bool EnableClickInterface { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern bool EnablePopupmenu { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern bool Audio { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// EnableDraw and GoodRender are typed short, not bool, so they carry a numeric setting;
        /// which values the control accepts is decided inside the control.
        /// </summary>
        public virtual extern short EnableDraw { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern bool UseMMTimer { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern bool NoTimerDraw { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern short GoodRender { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// The interop marshaller converts these strings to and from COM BSTRs in both directions,
        /// so the getter returns a managed string and the setter takes one.
        /// </summary>
        public virtual extern string ScaleImage { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern string DisplayStrategy { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// Adding a handler to one of these events subscribes to the control's outgoing interface
        /// named in ComSourceInterfaces, and the control then calls it with the arguments of the
        /// method of the same name on _DMxPEG_ActiveXEvents below. The double null at the end of
        /// that attribute's string terminates its list of source interfaces.
        /// </summary>
        public virtual extern event _DMxPEG_ActiveXEvents_ResChangedEventHandler ResChanged;
        public virtual extern event _DMxPEG_ActiveXEvents_FinishedFrameEventHandler FinishedFrame;
        public virtual extern event _DMxPEG_ActiveXEvents_ConnectedEventHandler Connected;
        public virtual extern event _DMxPEG_ActiveXEvents_ConnectionLostEventHandler ConnectionLost;
        /// <summary>
        /// Cliploaded passes the clip number and total as shorts, while ClipBorderReached passes
        /// frame numbers as ints, so handlers for the two must use the matching widths.
        /// </summary>
        public virtual extern event _DMxPEG_ActiveXEvents_CliploadedEventHandler Cliploaded;
        public virtual extern event _DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler ClipBorderReached;
        public virtual extern event _DMxPEG_ActiveXEvents_FocusLostEventHandler FocusLost;
        public virtual extern event _DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler AudioStatusChanged;
        public virtual extern event _DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler AudioStatusContextChanged;
        /// <summary>
        /// The three mouse events share one signature of x, y and a flags int; the meaning of the
        /// flag bits is set by the control, not here.
        /// </summary>
        public virtual extern event _DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler MouseBtnLDown;
        public virtual extern event _DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler MouseBtnRDown;
        public virtual extern event _DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler MouseBtnMDown;
        public virtual extern event _DMxPEG_ActiveXEvents_CameraEventEventHandler CameraEvent;
        
        /// <summary>
        /// ResX and ResY come back as 16-bit shorts, so any value above 32767 cannot be represented
        /// in the result.
        /// </summary>
        [DispId(49)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short ResX();
        
        [DispId(50)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short ResY();
        
        /// <summary>
        /// PreserveSig means the int is the native return code, not a translated HRESULT, so
        /// failures do not raise exceptions and callers must check the value.
        /// </summary>
        [DispId(51)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int PushStreamPart([ComAliasName("stdole.OLE_HANDLE")] int hInData, int inDataLen, [ComAliasName("stdole.OLE_HANDLE")] ref int phOutData, ref int pOutDataLen, ref int pOutResX, ref int pOutResY);
        
        /// <summary>
        /// Takes the same input handle and length as PushStreamPart but returns no output buffer;
        /// only the two resolution values are written back through the ref parameters, and the int
        /// result is the control's own code.
        /// </summary>
        [DispId(52)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int PushStreamPartOnlyPush([ComAliasName("stdole.OLE_HANDLE")] int hInData, int inDataLen, ref int pOutResX, ref int pOutResY);
        
        /// <summary>
        /// Like every int-returning method here, Draw hands back the native code unchanged, so a
        /// failed draw shows only in the returned value.
        /// </summary>
        [DispId(53)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int Draw();
        
        /// <summary>
        /// GetStatus returns a raw int whose meanings are defined by the control; this wrapper does
        /// not map them to any enum.
        /// </summary>
        [DispId(54)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetStatus();
        
        /// <summary>
        /// The nav methods take no arguments and each returns the native int code; none of them
        /// throws on failure, so callers decide what a nonzero or negative code means.
        /// </summary>
        [DispId(55)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navGotoNext();
        
        [DispId(56)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navGotoPrev();
        
        [DispId(57)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navGotoBegin();
        
        [DispId(58)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navGotoEnd();
        
        [DispId(59)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navPlay();
        
        [DispId(60)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navStop();
        
        [DispId(61)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navPlayRev();
        
        [DispId(62)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navPlayFF();
        
        [DispId(63)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navPlayREW();
        
        /// <summary>
        /// The at sign lets the C# keyword event be used as the parameter name; IDispatch passes
        /// arguments by position, so the name does not affect the call.
        /// </summary>
        [DispId(64)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int navGotoEventNo(int @event, int story);
        
        /// <summary>
        /// The four ref ints are both sent and written back: the caller supplies variables, and
        /// after the call they hold the output handle, its length and the resolution, in the same
        /// shape as the output half of PushStreamPart.
        /// </summary>
        [DispId(65)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetAktBitMap([ComAliasName("stdole.OLE_HANDLE")] ref int phOutData, ref int pOutDataLen, ref int pOutResX, ref int pOutResY);
        
        /// <summary>
        /// Each time is split into a seconds call and a microseconds call that must be combined by
        /// the caller; for example 10 seconds and 250000 microseconds give 10.25 seconds.
        /// </summary>
        [DispId(66)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetCurrentTimeSec();
        
        [DispId(67)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetCurrentTimeMircoSec();
        
        /// <summary>
        /// GetFirstTime and GetLastTime give the two ends of the loaded range in the same seconds
        /// plus microseconds form that GotoTime accepts.
        /// </summary>
        [DispId(68)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetFirstTimeSec();
        
        [DispId(69)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetFirstTimeMircoSec();
        
        [DispId(70)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetLastTimeSec();
        
        [DispId(71)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetLastTimeMircoSec();
        
        /// <summary>
        /// GetFrameCount and GetCurrentFrameNr return plain ints, and GotoFrameNo takes the same
        /// kind of frame number back.
        /// </summary>
        [DispId(72)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetFrameCount();
        
        [DispId(73)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetCurrentFrameNr();
        
        /// <summary>
        /// Reports success as a bool instead of throwing; a false result must be checked by the
        /// caller.
        /// </summary>
        [DispId(74)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool GotoFrameNo(int FrameNo);
        
        /// <summary>
        /// The position is split into whole seconds plus a microsecond part, matching the paired
        /// Get*TimeSec and Get*TimeMircoSec readers.
        /// </summary>
        [DispId(75)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool GotoTime(int sec, int microSec);
        
        /// <summary>
        /// Takes the target time as a BSTR; the string format is whatever the native control
        /// parses.
        /// </summary>
        [DispId(76)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool GotoTimeStr([MarshalAs(UnmanagedType.BStr)] string Time);
        
        /// <summary>
        /// Returns a short, not a bool, so callers must compare against the values the control uses
        /// rather than treat any nonzero result as true.
        /// </summary>
        [DispId(77)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short IsSoundInLiveStream();
        
        /// <summary>
        /// DispId -552 is the standard OLE id for the About box, so containers can invoke it
        /// without knowing this control's own ids.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
    }
    
    /// <summary>
    /// Dispatch-only interface: calls go through IDispatch by DispId, so the DispIds, not the
    /// declaration order, must stay in step with the class above.
    /// </summary>
    [ComImport]
    [TypeLibType(4112)]
    [Guid("FBFF1008-5C69-4F88-9187-A1178606FAF9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DMxPEG_ActiveX
    {
        /// <summary>
        /// Set by the control's hosts; declared without DispIds, which are not in the files, so the
        /// runtime looks each one up by name.
        /// </summary>
        bool EnableClickInterface { get; set; }
        /// <summary>
        /// These property declarations must match the class's in name and type, because the class
        /// implements this interface and the lookups by name resolve against the same control.
        /// </summary>
        bool EnablePopupmenu { get; set; }
        bool Audio { get; set; }
        short EnableDraw { get; set; }
        bool UseMMTimer { get; set; }
        bool NoTimerDraw { get; set; }
        short GoodRender { get; set; }
        /// <summary>
        /// The BStr marshalling on getter return and setter parameter repeats the class's
        /// attributes; if the two disagree, the interface and the class would marshal the same
        /// property differently.
        /// </summary>
        string ScaleImage { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        string DisplayStrategy { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        
        /// <summary>
        /// The TypeLibType value 4112 on this interface is FDispatchable plus FHidden from
        /// TypeLibTypeFlags. From here on each member repeats the DispId used on the class, and
        /// changing one without the other would send calls to different native members depending on
        /// which type the caller holds.
        /// </summary>
        [DispId(49)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short ResX();
        
        [DispId(50)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short ResY();
        
        /// <summary>
        /// The interface declaration of PushStreamPart carries the same six parameters, OLE_HANDLE
        /// aliases and ref directions as the class, because IDispatch packs arguments by position
        /// and type.
        /// </summary>
        [DispId(51)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int PushStreamPart([ComAliasName("stdole.OLE_HANDLE")] int hInData, int inDataLen, [ComAliasName("stdole.OLE_HANDLE")] ref int phOutData, ref int pOutDataLen, ref int pOutResX, ref int pOutResY);

        /// <summary>
        /// Same rule as the class version: the two ref outputs are the only data written back, and
        /// the int is returned without HRESULT translation.
        /// </summary>
        [DispId(52)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int PushStreamPartOnlyPush([ComAliasName("stdole.OLE_HANDLE")] int hInData, int inDataLen, ref int pOutResX, ref int pOutResY);
        
        [DispId(53)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int Draw();
        
        [DispId(54)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetStatus();
        
        [DispId(55)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navGotoNext();
        
        [DispId(56)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navGotoPrev();
        
        [DispId(57)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navGotoBegin();
        
        [DispId(58)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navGotoEnd();
        
        /// <summary>
        /// navPlay, navStop, navPlayRev, navPlayFF and navPlayREW take DispIds 59 to 63 in a
        /// continuous run, matching the class one for one.
        /// </summary>
        [DispId(59)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navPlay();
        
        [DispId(60)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navStop();
        
        [DispId(61)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navPlayRev();
        
        [DispId(62)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navPlayFF();
        
        [DispId(63)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navPlayREW();
        
        [DispId(64)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int navGotoEventNo(int @event, int story);
        
        /// <summary>
        /// GetAktBitMap here must keep the OLE_HANDLE alias on its first ref parameter, as on the
        /// class, so both describe the output handle the same way.
        /// </summary>
        [DispId(65)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetAktBitMap([ComAliasName("stdole.OLE_HANDLE")] ref int phOutData, ref int pOutDataLen, ref int pOutResX, ref int pOutResY);
        
        [DispId(66)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetCurrentTimeSec();
        
        [DispId(67)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetCurrentTimeMircoSec();
        
        [DispId(68)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetFirstTimeSec();
        
        [DispId(69)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetFirstTimeMircoSec();
        
        [DispId(70)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetLastTimeSec();
        
        [DispId(71)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetLastTimeMircoSec();
        
        [DispId(72)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetFrameCount();
        
        [DispId(73)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetCurrentFrameNr();
        
        /// <summary>
        /// The three Goto methods return bool under PreserveSig, so a refused position arrives as
        /// false rather than as an exception.
        /// </summary>
        [DispId(74)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool GotoFrameNo(int FrameNo);
        
        [DispId(75)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool GotoTime(int sec, int microSec);
        
        [DispId(76)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool GotoTimeStr([MarshalAs(UnmanagedType.BStr)] string Time);
        
        [DispId(77)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short IsSoundInLiveStream();
        
        /// <summary>
        /// AboutBox keeps the standard -552 id here as well, so a container invoking the About box
        /// through this interface reaches the same native member.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AboutBox();
    }
    
    /// <summary>
    /// Outgoing event interface the control calls on its sinks; DispIds 1 to 13 must match the ids
    /// the control fires.
    /// </summary>
    [ComImport]
    [Guid("64F43A01-4BA5-4C58-977E-BC419F55AED5")]
    [TypeLibType(4096)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DMxPEG_ActiveXEvents
    {
        
        /// <summary>
        /// TypeLibType 4096 is FDispatchable. The control calls these members on its sinks;
        /// ResChanged reports the new size as two shorts, the same width ResX and ResY return.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ResChanged(short x, short y);

        /// <summary>
        /// FinishedFrame passes two separate frame counters, one per frame number the control
        /// keeps, each as an int.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void FinishedFrame(int DMAFrameNr, int JPGFrameNr);
        
        /// <summary>
        /// Connected and ConnectionLost carry no data, so a handler learns only that the connection
        /// state changed and must query the control for anything more.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Connected();
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ConnectionLost();
        
        /// <summary>
        /// ClipNo and ClipTotal are shorts; a handler comparing them can tell when the last clip of
        /// a set has loaded.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Cliploaded(short ClipNo, short ClipTotal);
        
        /// <summary>
        /// ClipBorderReached gives the frame number on each side of a border between clips, as
        /// ints.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ClipBorderReached(int LastFrameNo, int NextFrameNo);
        
        /// <summary>
        /// FocusLost carries no arguments; it only signals the event.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void FocusLost();
        
        /// <summary>
        /// AudioStatusChanged passes its status as a short, while AudioStatusContextChanged passes
        /// an int, so the two values are not interchangeable without conversion.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AudioStatusChanged(short newStatus);
        
        [DispId(9)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AudioStatusContextChanged(int audioStatus);

        /// <summary>
        /// Mouse-down events give x, y and flags as ints; which coordinate space x and y use is set
        /// by the control.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void MouseBtnLDown(int x, int y, int flags);

        [DispId(11)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void MouseBtnRDown(int x, int y, int flags);

        [DispId(12)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void MouseBtnMDown(int x, int y, int flags);

        /// <summary>
        /// CameraEvent carries no payload, so a handler gets only notice that it occurred.
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void CameraEvent();
    }

    /// <summary>
    /// Delegates are hidden from COM because they exist only to bind managed handlers to the event
    /// interface.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_ResChangedEventHandler(short x, short y);

    /// <summary>
    /// Each delegate's parameter list must match its event method's types and order exactly, since
    /// the runtime forwards the control's arguments positionally to the handler.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_FinishedFrameEventHandler(int DMAFrameNr, int JPGFrameNr);

    /// <summary>
    /// Parameterless events use parameterless delegates, matching the empty argument lists of
    /// Connected, ConnectionLost, FocusLost and CameraEvent.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_ConnectedEventHandler();

    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_ConnectionLostEventHandler();

    /// <summary>
    /// Keeps the short widths of Cliploaded; a handler written with ints would not match this
    /// delegate.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_CliploadedEventHandler(short ClipNo, short ClipTotal);

    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler(int LastFrameNo, int NextFrameNo);

    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_FocusLostEventHandler();

    /// <summary>
    /// The short newStatus here and the int audioStatus in the next delegate mirror the two audio
    /// event methods above.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler(short newStatus);

    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler(int audioStatus);

    /// <summary>
    /// The three mouse delegates share one shape, so one method with that signature can handle
    /// left, right and middle clicks.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler(int x, int y, int flags);

    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler(int x, int y, int flags);

    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler(int x, int y, int flags);

    /// <summary>
    /// The last delegate matches CameraEvent with DispId 13, which closes the run of event ids from
    /// 1 to 13.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DMxPEG_ActiveXEvents_CameraEventEventHandler();
}
