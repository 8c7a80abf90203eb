/*
 * Declares the managed view of a COM client API. ICOMClient is the interface through which callers
 * connect, fetch objects by ID, type, subtype or relation, check privileges and manage
 * subscriptions. _ICOMClientEvents and _IAsynchLoadEvents declare the notification methods for
 * client state, event batches, alarms, subscription events and load results. Each interface is
 * ComImport and IUnknown-based, so the runtime dispatches every call by vtable slot in declaration
 * order, and no member has a managed body. The ComVisible(false) delegates repeat each
 * notification signature for managed handlers, and eObjState numbers the object states.
 */
namespace COMClientAPILib
{
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Casting a COM object to this interface issues QueryInterface with this GUID, so an altered
    /// GUID makes the cast throw InvalidCastException even when the methods match.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("3510DCD2-6CA1-43B0-B3DC-C7D3C3E4BD48")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.ComImport()]
    public interface _IAsynchLoadEvents
    {
        
        /// <summary>
        /// Objects is passed by ref, so whatever array the callee leaves in it is what the caller
        /// holds afterwards. Because PreserveSig is not set, the bool is the method's retval, and a
        /// failing HRESULT surfaces as an exception instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool OnLoad(ref System.Array Objects);
    }
    
    /// <summary>
    /// Mirrors OnLoad parameter for parameter, including the ref array. ComVisible(false) keeps it
    /// out of anything exported to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate bool _IAsynchLoadEvents_OnLoadEventHandler(ref System.Array Objects);
    
    /// <summary>
    /// Slots follow the three IUnknown entries in declaration order: OnClientState at index 3,
    /// OnEvent 4, OnAlarm 5 and OnSubscriptionEvent 6. Moving a method here shifts every later
    /// slot.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("7693BC24-6C0A-41A8-A697-09F1B8920C46")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.ComImport()]
    public interface _ICOMClientEvents
    {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnClientState(EClientState State);
        
        /// <summary>
        /// Unlike OnLoad, Events is not passed by ref, so no replacement array flows back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEvent(System.Array Events);
        
        /// <summary>
        /// UnmanagedType.Interface passes Alarm as a pointer to its own interface rather than as a
        /// bare IUnknown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnAlarm([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Alarm Alarm);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSubscriptionEvent([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] SubscriptionEvent SubEvent);
    }
    
    /// <summary>
    /// One delegate per _ICOMClientEvents method, each with the same parameters and marshalling as
    /// the method it copies.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ICOMClientEvents_OnClientStateEventHandler(EClientState State);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ICOMClientEvents_OnEventEventHandler(System.Array Events);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ICOMClientEvents_OnAlarmEventHandler([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Alarm Alarm);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ICOMClientEvents_OnSubscriptionEventEventHandler([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] SubscriptionEvent SubEvent);
    
    /// <summary>
    /// Slot indices after IUnknown run Connect 3, Disconnect 4, Process 5, GetByID 6, GetByType 7,
    /// GetBySubType 8, GetRelatives 9, CheckPrivilege 10, Subscribe 11, Unsubscribe 12 and the
    /// State getter 13. Inserting a member anywhere above State makes every later call land on the
    /// wrong native method.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("DEF9C730-C13E-4886-86BF-38B1643ED3B2")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.ComImport()]
    public interface ICOMClient
    {
        
        /// <summary>
        /// Both strings go across as BSTRs, and a null string passes a null BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Connect([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Operator, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Disconnect();
        
        /// <summary>
        /// The argument goes across as a plain IUnknown pointer, so no particular interface is
        /// requested on the managed side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Process([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object Object);
        
        /// <summary>
        /// The result comes back as IUnknown. Casting it to a specific interface triggers
        /// QueryInterface, which throws InvalidCastException if that interface is not supported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object GetByID(EObjType Type, int ObjID);
        
        /// <summary>
        /// Loader defaults to null, so callers may omit it, and a null reference crosses as a null
        /// interface pointer. GetBySubType and GetRelatives take Loader the same way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array GetByType(EObjType Type, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] AsynchLoad Loader = null);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array GetBySubType(ESubType SubType, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] AsynchLoad Loader = null);
        
        /// <summary>
        /// The object is picked out by Type together with ObjID, the same pair GetByID takes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array GetRelatives(EObjType Type, int ObjID, ERelation Relation, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] AsynchLoad Loader = null);
        
        /// <summary>
        /// The bool is the retval, so a failing HRESULT throws rather than returning false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool CheckPrivilege(EOpPriv Privilege, EPrivLevel Level);
        
        /// <summary>
        /// Subscribe and Unsubscribe both take the object type and ID as a pair, and each call
        /// identifies one object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Subscribe(EObjType pObjType, int pId);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Unsubscribe(EObjType pObjType, int pId);
        
        /// <summary>
        /// The connection state that OnClientState reports. Its slot is not in the files; it stands
        /// last so that it moves no member above.
        /// </summary>
        EClientState State { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
    }

    /// <summary>
    /// Because dispatch is by vtable slot, where GetDoorSets sits depends on how the IGenericObj
    /// members are laid out ahead of it; COM interop does not take them from the base, so they are
    /// declared again here first, in their order.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("6BBB9103-518E-40A6-9BEE-1865D9F083D3")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.ComImport()]
    public interface IDevice : IGenericObj
    {
        /// <summary>
        /// The new modifier hides the inherited member, so calls through an IDevice reference use
        /// this interface's own slot 3.
        /// </summary>
        new int ID { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        
        /// <summary>
        /// The getter's BSTR result is converted to a managed string.
        /// </summary>
        new string Name { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        new EObjType Type { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        
        /// <summary>
        /// Following ID, Name and Type after the three IUnknown slots, GetDoorSets sits at index 6
        /// of IDevice's vtable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array GetDoorSets();
    }

    /// <summary>
    /// Every member carries an explicit value, so reordering lines never changes a number. Apart
    /// from 0 and 1, the values come in blocks that start at 1000, 2000 and so on up to 10000, with
    /// gaps between the blocks.
    /// </summary>
    public enum eObjState
    {
        /// <summary>
        /// Zero is default(eObjState), so an uninitialised field or array element of this type
        /// reads as eNoState.
        /// </summary>
        eNoState = 0,
        eStateUnknown = 1,
        eCommsLost = 1000,
        eCommsBack = 1001,
        eDailyCode = 2000,
        eLowBattery = 2001,
        eGoodAccess = 2002,
        eDuress = 2003,
        eSoftAPMode = 2004,
        eHardAPMode = 2005,
        eCardAtDisabled = 2006,
        eGroupError = 2007,
        eVoidCard = 2008,
        eInvalidFacility = 2009,
        eCardLimit = 2010,
        eInvalidPIN = 2011,
        eBadDailyCode = 2012,
        eAccessToAPArea = 2013,
        eIndependentService = 2014,
        eElevatorAlarm = 2015,
        eCardAPAreaOn = 2016,
        eCardAPAreaOff = 2017,
        eCardActFloor = 2018,
        eCardNotActFloor = 2019,
        eDoorTSActive = 2020,
        eDoorFree = 2021,
        eDoorSecured = 2022,
        eTamperActive = 2023,
        eTamperInactive = 2024,
        eReaderOffline = 2025,
        eReaderOnline = 2026,
        eChecksumError = 2027,
        eReaderTimeout = 2028,
        eBadgeCollision = 2029,
        eAccessGranted = 2030,
        eAccessNotGranted = 2031,
        eDoorLocked = 2032,
        eDoorUnlocked = 2033,
        eReentryError = 2034,
        eHardAPError = 2035,
        eSoftAPError = 2036,
        eNotYetActive = 2037,
        eCardExpired = 2038,
        eTSViolation = 2039,
        eAccessDenied = 2040,
        eReaderDisabled = 2041,
        eReaderEnabled = 2042,
        eSelfAuthorize = 2043,
        /// <summary>
        /// The 3000 block begins here, directly after eSelfAuthorize at 2043, which ends the 2000
        /// block.
        /// </summary>
        eInputPassback = 3000,
        ePointNormal = 3001,
        ePointAlarm = 3002,
        ePointTamper = 3003,
        eDoorClosed = 3004,
        eDoorHeld = 3005,
        eDoorForced = 3006,
        eFireOverrideOff = 3007,
        eFireOverrideOn = 3008,
        eBatteryOK = 3009,
        eBatteryFailed = 3010,
        eBatteryLow = 3011,
        eACPowerBack = 3012,
        eACPowerFailed = 3013,
        eInputTamper = 3014,
        eInputClosed = 3015,
        eInputOpen = 3016,
        eCardLimitReached = 3017,
        ePassbackTamper = 3018,
        eInputDisabled = 3019,
        eInputEnabled = 3020,
        eInputFaulty = 3021,
        ePhysicallyDisabled = 3022,
        ePhysicallyEnabled = 3023,
        eFaultCleared = 3024,
        eLocked = 4000,
        eUnlocked = 4001,
        eOutputDisabled = 4002,
        eOutputEnabled = 4003,
        /// <summary>
        /// Names in the 5000 block repeat some that appear in earlier blocks, such as the comms and
        /// tamper pairs, but every value is distinct.
        /// </summary>
        eUnitCommsLost = 5000,
        eUnitCommsBack = 5001,
        eUnitReset = 5002,
        eUnitTamperActive = 5003,
        eUnitTamperInactive = 5004,
        eMemoryFull = 5005,
        ePowerLost = 5006,
        ePowerBack = 5007,
        eMemoryWarning = 5008,
        eMemoryOverflow = 5009,
        eUnitNoPrimaryDB = 5010,
        eUnitIncmpPrimaryDB = 5011,
        eBusAlive = 6000,
        eBusDown = 6001,
        eIntrusionAreaArmed = 7000,
        eIntrusionAreaDisarmed = 7001,
        eIntrusionAreaAlarm = 7002,
        eIntrusionAreaNormal = 7003,
        eIntrusionAreaArmingFailed = 7004,
        eIntrusionAreaArmingActionComplete = 7005,
        eIntrusionAreaPartArmed = 7006,
        eIntrusionAreaPartBArmed = 7007,
        eAPBAreaCapacityFull = 8000,
        eAPBAreaCapacityExceeded = 8001,
        eAPBAreaCapacityNotFull = 8002,
        eAPBAreaCapacityEmpty = 8003,
        eAPBAreaCapacityNotEmpty = 8004,
        eAPBAreaFourEyesAccessAlarm = 8005,
        eAPBAreaFourEyesAccessNormal = 8006,
        eAPBAreaWorkgroupCapacityFull = 8007,
        eAPBAreaWorkgroupCapacityExceeded = 8008,
        eAPBAreaWorkgroupCapacityNotFull = 8009,
        eAPBAreaWorkgroupCapacityEmpty = 8010,
        eAPBAreaWorkgroupCapacityNotEmpty = 8011,
        eAPBAreaCountReset = 8012,
        eAPBAreaModeChanged = 8013,
        eFlagStateTrue = 9000,
        eFlagStateFalse = 9001,
        /// <summary>
        /// The last block starts at 10000 and, like every member, fits well within int, the enum's
        /// underlying type.
        /// </summary>
        eFloorSecured = 10000,
        eFloorUnsecured = 10001,
    }
}
