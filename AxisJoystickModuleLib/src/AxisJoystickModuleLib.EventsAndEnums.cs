/*
 * Declares the managed COM interop surface for a joystick, keypad and jog-dial device library: two
 * dual handler interfaces that look devices up and return them as COM interfaces, a keypad control
 * interface, three dispatch-only event interfaces, managed delegates matching each event method,
 * and enums for buttons, axes, status bits, display alignment and error codes. Every interface is
 * ComImport with runtime-supplied stubs, so nothing here has a body and each call goes to the
 * registered COM server. Calls are matched to that server by interface GUID and DispId, so those
 * values and the parameter order must stay as declared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AxisJoystickModuleLib
{
    /// <summary>
    /// Dual and non-extensible, so callers may bind by vtable or through IDispatch, and the member
    /// order here has to follow the server's vtable layout.
    /// </summary>
    [ComImport, Guid("45C79371-EDF2-4F9B-A927-25FFC2A9BDEF"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IAxisJoystickHandler
    {
        /// <summary>
        /// Returns a plain int; the lookups below find a device by index, by id, by name, or by
        /// instance or product GUID passed as BStr strings.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int EnumerateJoysticks();
        /// <summary>
        /// The result is marshaled as a COM interface pointer and wrapped in the AxisJoystick type,
        /// which is declared elsewhere.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisJoystick GetJoystick([In] int index);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisJoystick GetJoystickById([In] int joystickId);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisJoystick GetJoystickByName([In, MarshalAs(UnmanagedType.BStr)] string Name);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisJoystick GetJoystickByGuid([MarshalAs(UnmanagedType.BStr), In] string instanceGuid);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisJoystick GetJoystickByProductGuid([In, MarshalAs(UnmanagedType.BStr)] string ProductGuid);
    }

    /// <summary>
    /// Dispatch-only event interface for keypads, so each call is routed by DispId; its Error
    /// member sits at DispId 5, the same slot used by the jog-dial and joystick event interfaces,
    /// and DispIds 3 and 4 are left unused.
    /// </summary>
    [ComImport, Guid("788CB7CD-02F7-4414-9DB8-FC2904F30592"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IAxisKeyPadEvents
    {
        /// <summary>
        /// PreserveSig stops the marshaler from turning a failing HRESULT into an exception for
        /// these event calls.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ButtonDown([In] int keyPadId, [In] int buttonIndex);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void ButtonUp([In] int keyPadId, [In] int buttonIndex);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Error([In] int keyPadId, [In] int errorCode, [In, MarshalAs(UnmanagedType.BStr)] string errorInfo);
    }

    /// <summary>
    /// Hidden from COM; each keypad event method has one delegate whose parameters match it in
    /// order and type, so a managed handler can be attached per event.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IAxisKeyPadEvents_ButtonDownEventHandler([In] int keyPadId, [In] int buttonIndex);

    [ComVisible(false)]
    public delegate void _IAxisKeyPadEvents_ButtonUpEventHandler([In] int keyPadId, [In] int buttonIndex);
    
    [ComVisible(false)]
    public delegate void _IAxisKeyPadEvents_ErrorEventHandler([In] int keyPadId, [In] int errorCode, [In, MarshalAs(UnmanagedType.BStr)] string errorInfo);

    /// <summary>
    /// Follows the same lookup pattern as the joystick handler, with no GUID-based lookups; results
    /// are wrapped in the AxisKeyPad type.
    /// </summary>
    [Guid("15FCBDC0-CD5E-4CF1-B1FE-1C17162E572E"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface IAxisKeyPadHandler
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int EnumerateKeyPads();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisKeyPad GetKeyPad([In] int index);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisKeyPad GetKeyPadById([In] int keyPadId);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AxisKeyPad GetKeyPadByName([MarshalAs(UnmanagedType.BStr), In] string Name);
    }

    /// <summary>
    /// The five joystick delegates line up one for one with the five methods of the joystick event
    /// interface further down.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IAxisJoystickEvents_ButtonDownEventHandler([In] int joystickId, [In] int buttonIndex);

    [ComVisible(false)]
    public delegate void _IAxisJoystickEvents_ButtonUpEventHandler([In] int joystickId, [In] int buttonIndex);

    [ComVisible(false)]
    public delegate void _IAxisJoystickEvents_ErrorEventHandler([In] int joystickId, [In] int errorCode, [In, MarshalAs(UnmanagedType.BStr)] string errorInfo);

    /// <summary>
    /// Receives all three axis readings in a single call, ordered x, y, z, the same order as the
    /// JOYSTICK_AXIS values.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IAxisJoystickEvents_JoystickMoveEventHandler([In] int joystickId, [In] int xValue, [In] int yValue, [In] int zValue);

    /// <summary>
    /// Passes both statuses as plain ints rather than JOYSTICK_STATUS, so comparing them with the
    /// enum needs a cast.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IAxisJoystickEvents_StatusChangeEventHandler([In] int joystickId, [In] int oldStatus, [In] int newStatus);

    [ComVisible(false)]
    public delegate void _IAxisJogDialEvents_ButtonDownEventHandler([In] int jogDialId, [In] int buttonIndex);

    [ComVisible(false)]
    public delegate void _IAxisJogDialEvents_ButtonUpEventHandler([In] int jogDialId, [In] int buttonIndex);

    [ComVisible(false)]
    public delegate void _IAxisJogDialEvents_ErrorEventHandler([In] int jogDialId, [In] int errorCode, [In, MarshalAs(UnmanagedType.BStr)] string errorInfo);

    /// <summary>
    /// The five jog-dial delegates match the five jog-dial event methods, keeping their parameter
    /// names as written.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IAxisJogDialEvents_JogMoveEventHandler([In] int jogDialId, [In] int joggState);
   
    [ComVisible(false)]
    public delegate void _IAxisJogDialEvents_ShuttleMoveEventHandler([In] int jogDialId, [In] int DialState);

    /// <summary>
    /// Error codes stored as negative 32-bit ints, laid out in a run with gaps; a new member must
    /// not reuse a value already taken in this enum or in the other error enums.
    /// </summary>
    public enum JOGDIAL_ERROR
    {
        /// <summary>
        /// Consecutive members differ by one except for skipped values before FAILED_SET_PROPERTY
        /// and FAILED_REQUEST.
        /// </summary>
        JOGDIAL_E_FAILED_ACTIVATE = -2147154943,
        JOGDIAL_E_FAILED_DEACTIVATE = -2147154942,
        JOGDIAL_E_FAILED_SET_PROPERTY = -2147154940,
        JOGDIAL_E_FAILED_REQUEST = -2147154937,
        JOGDIAL_E_INTERNAL = -2147154936
    }

    /// <summary>
    /// Takes implicit values 0, 1 and 2 in declaration order, so reordering the members changes
    /// what each one means.
    /// </summary>
    public enum JOYSTICK_AXIS
    {
        JOYSTICK_AXIS_X,
        JOYSTICK_AXIS_Y,
        JOYSTICK_AXIS_Z
    }

    /// <summary>
    /// Runs over eight consecutive values with no gaps, from FAILED_ACTIVATE through INTERNAL.
    /// </summary>
    public enum JOYSTICK_ERROR
    {
        JOYSTICK_E_FAILED_ACTIVATE = -2147220479,
        JOYSTICK_E_FAILED_DEACTIVATE = -2147220478,
        JOYSTICK_E_FAILED_SEND = -2147220477,
        JOYSTICK_E_FAILED_SET_PROPERTY = -2147220476,
        JOYSTICK_E_FAILED_SET_CONFIGURATION = -2147220475,
        JOYSTICK_E_FAILED_SET_COOPERATIVELEVEL = -2147220474,
        JOYSTICK_E_FAILED_REQUEST = -2147220473,
        JOYSTICK_E_INTERNAL = -2147220472
    }

    /// <summary>
    /// Each value is a separate bit (1, 2, 4), so an int can hold several at once and be tested
    /// with bitwise AND; the enum has no Flags attribute, so ToString shows combined values only as
    /// numbers.
    /// </summary>
    public enum JOYSTICK_STATUS
    {
        JOYSTICK_CONNECTED = 1,
        JOYSTICK_ACQUIRED = 2,
        JOYSTICK_ACTIVE = 4
    }

    /// <summary>
    /// Button numbers are given explicitly; the ButtonDown and ButtonUp events carry them as a
    /// plain int index.
    /// </summary>
    public enum KEYPAD_BUTTON
    {
        KEYPAD_BUTTON_0 = 0,
        KEYPAD_BUTTON_1 = 1,
        KEYPAD_BUTTON_2 = 2,
        KEYPAD_BUTTON_3 = 3,
        KEYPAD_BUTTON_4 = 4,
        KEYPAD_BUTTON_5 = 5,
        KEYPAD_BUTTON_6 = 6,
        KEYPAD_BUTTON_7 = 7,
        KEYPAD_BUTTON_8 = 8,
        KEYPAD_BUTTON_9 = 9,
        KEYPAD_BUTTON_TAB = 10,
        KEYPAD_BUTTON_ALT = 11,
        KEYPAD_BUTTON_A = 12,
        KEYPAD_BUTTON_B = 13,
        KEYPAD_BUTTON_C = 14,
        KEYPAD_BUTTON_D = 15,
        KEYPAD_BUTTON_E = 16,
        KEYPAD_BUTTON_F1 = 17,
        KEYPAD_BUTTON_F2 = 18,
        KEYPAD_BUTTON_F3 = 19,
        KEYPAD_BUTTON_F4 = 20,
        KEYPAD_BUTTON_F5 = 21,
        KEYPAD_BUTTON_F6 = 22,
        KEYPAD_BUTTON_F7 = 23,
        KEYPAD_BUTTON_F8 = 24,
        KEYPAD_BUTTON_F9 = 25,
        /// <summary>
        /// Jumps from 25 to 28, so 26 and 27 match no named button, and casting such an index to
        /// this enum produces an unnamed value.
        /// </summary>
        KEYPAD_BUTTON_F10 = 28,
        KEYPAD_BUTTON_PLUS = 29,
        KEYPAD_BUTTON_MINUS = 30
    }

    /// <summary>
    /// Takes implicit values 0 to 2; SetDisplayTextRow takes its alignment as an int, so a member
    /// of this enum must be cast when passed.
    /// </summary>
    public enum KEYPAD_DISPLAY_ALLIGNMENT
    {
        LEFT,
        CENTER,
        RIGHT
    }

    /// <summary>
    /// Mostly follows the same pattern of offsets as the jog-dial error enum, but in its own range.
    /// </summary>
    public enum KEYPAD_ERROR
    {
        KEYPAD_E_FAILED_ACTIVATE = -2147089407,
        KEYPAD_E_FAILED_DEACTIVATE = -2147089406,
        KEYPAD_E_FAILED_SET_PROPERTY = -2147089404,
        KEYPAD_E_FAILED_REQUEST = -2147089401,
        KEYPAD_E_INTERNAL = -2147089400,
        /// <summary>
        /// Falls outside this enum's own range: it is one past JOGDIAL_E_INTERNAL, next to the
        /// jog-dial codes.
        /// </summary>
        KEYPAD_E_FAILED_SET_BACKLIGHT = -2147154935
    }

    /// <summary>
    /// Dual control interface for one keypad; the wrapper types and the order of calls it needs are
    /// not declared here.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("D481A319-5453-4514-B0AD-8A7A410FBBAC")]
    public interface IAxisKeyPad
    {
        /// <summary>
        /// Activate, DeActivate and Close match the FAILED_ACTIVATE and FAILED_DEACTIVATE codes in
        /// KEYPAD_ERROR by name; which errors they actually raise is decided by the server.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Activate();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void DeActivate();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
        /// <summary>
        /// theKey is a plain int, so a KEYPAD_BUTTON value needs a cast; bool in a COM interface
        /// method marshals as VARIANT_BOOL by default.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetBackLight(int theKey, bool theState);
        /// <summary>
        /// The keypad id that its events carry, in the DispId 5 and 6 gap; its own DispId is not in
        /// the files.
        /// </summary>
        int Id { get; }
        /// <summary>
        /// Unlike SetBackLight it takes no key and applies one state to all keys; brightness is set
        /// separately through an int level.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetAllKeysBackLight(bool theState);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void SetAllKeysBackLightBrightness(int theLevel);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void SetDisplayState(bool theState);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDisplayContrast(int theLevel);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearDisplay();
        /// <summary>
        /// Takes a row number, a BStr text and an int alignment in that order; SetDisplayText below
        /// takes only text and no row or alignment.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDisplayTextRow(int row, [MarshalAs(UnmanagedType.BStr)] string text, int allign);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDisplayText([MarshalAs(UnmanagedType.BStr)] string text);
    }

    /// <summary>
    /// Jog-dial event sink with five methods at DispIds 1 to 5, where ShuttleMove and JogMove carry
    /// one int state each.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("4F12A272-8D8F-48EA-BEC2-B89FB44A00AF"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IAxisJogDialEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ButtonDown([In] int jogDialId, [In] int buttonIndex);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void ButtonUp([In] int jogDialId, [In] int buttonIndex);
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShuttleMove([In] int jogDialId, [In] int DialState);
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void JogMove([In] int jogDialId, [In] int joggState);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void Error([In] int jogDialId, [In] int errorCode, [In, MarshalAs(UnmanagedType.BStr)] string errorInfo);
    }

    /// <summary>
    /// Joystick event sink; the DispIds run 1 to 5 with no gaps, and JoystickMove and StatusChange
    /// fill slots 3 and 4.
    /// </summary>
    [Guid("9BE025DF-EFB6-42AC-AADE-E57DDC13C4D5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IAxisJoystickEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ButtonDown([In] int joystickId, [In] int buttonIndex);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ButtonUp([In] int joystickId, [In] int buttonIndex);
        /// <summary>
        /// Every reading is an int; the range of axis values is set by the server.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void JoystickMove([In] int joystickId, [In] int xValue, [In] int yValue, [In] int zValue);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void StatusChange([In] int joystickId, [In] int oldStatus, [In] int newStatus);
        /// <summary>
        /// The errorCode parameter is a plain int, so matching it against JOYSTICK_ERROR needs a
        /// cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void Error([In] int joystickId, [In] int errorCode, [MarshalAs(UnmanagedType.BStr), In] string errorInfo);
    }
}
