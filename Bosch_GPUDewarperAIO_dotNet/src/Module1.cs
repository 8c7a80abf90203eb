internal partial class Module1 {
    /// <summary>
    /// FixedAddressValueType keeps each of these static value-type fields at one address for as
    /// long as the domain lives, so the address can be taken and stays valid. The four e.Progress
    /// fields are put back to zero by the Reset*Progress methods.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static e.Progress vtablesProgress;
    /// <summary>
    /// DomainUnload sets this to 1 with Interlocked.Exchange, and that exchange stops a second
    /// unload from running the exit callbacks again. ResetUninitialized clears it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int uninitialized;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static e.Progress nativeProgress;
    /// <summary>
    /// DomainUnload does nothing while this is 0. ResetInitialized writes 0 here.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int initialized;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static e.Progress perProcessProgress;
    /// <summary>
    /// Cleared to false by ResetIsDefaultDomain.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool isDefaultDomain;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static e.Progress perAppDomainProgress;
    /// <summary>
    /// Encoded pointer, made with EncodePointer, to one slot past the last registered exit function
    /// of the app-domain list. _initatexit_app_domain sets it equal to the begin pointer so the
    /// list starts empty. It must go through DecodePointer before it is read.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw pointer form of a GCHandle. GetLockHandle turns it back into a GCHandle only when it is
    /// not null, and SetLockObject clears it before handing over a new lock object.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// Reference count for the exit-list lock. AddLockReference resets it to 0 when it creates the
    /// lock object and then increments it. RemoveLockReference calls ahw when the count drops to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockCount;
    /// <summary>
    /// Capacity of the app-domain exit list counted in 4-byte entries, not bytes. It starts at 32
    /// for the 128-byte block from _initatexit_app_domain, and _atexit_helper raises it in place
    /// through the pointer it is given.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Encoded pointer to the first slot of the app-domain exit list. _atexit_helper decodes it,
    /// may replace the block with a reallocated one, and stores it encoded again.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Kernel32 DecodePointer. _atexit_helper uses it to undo EncodePointer on the stored begin and
    /// end pointers of an exit list before reading or growing that list.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    public extern static unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Kernel32 EncodePointer. The exit-list setup and _atexit_helper store the list ends only in
    /// this encoded form.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Native constructor for std.er storage. ConstructCompressedPair calls it on its own address.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe std.er* ConstructStringStorage(std.er* storage);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static void _invalid_parameter_noinfo_noreturn();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int _stat64i32(sbyte* fileName, _stat64i32* buffer);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void __ExceptionPtrDestroy(void* exceptionPtr);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe void delete(void* ptr, uint size);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void __std_exception_copy(__std_exception_data* source, __std_exception_data* destination);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void RaiseStdError(sbyte* message);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void __ExceptionPtrCopy(void* destination, void* source);

    /// <summary>
    /// Native allocator behind AllocateBytes, AllocateAny, AllocateChars, AllocateBuffer and
    /// AllocateAligned. AllocateAligned treats a zero return as failure.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe void* @new(uint size);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void* memmove(void* destination, void* source, uint count);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe void DeallocateBytes(void* ptr, uint bytes);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void __std_exception_destroy(__std_exception_data* data);

    /// <summary>
    /// Direct3D 11 device creation. It returns an HRESULT and hands back the device, the chosen
    /// feature level and the immediate context through the last three pointers.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int D3D11CreateDevice(IDXGIAdapter* adapter, D3D_DRIVER_TYPE driverType, HINSTANCE__* software, uint flags, D3D_FEATURE_LEVEL* featureLevels, uint featureLevelCount, uint sdkVersion, ID3D11Device** device, D3D_FEATURE_LEVEL* featureLevel, ID3D11DeviceContext** context);

    /// <summary>
    /// Returns a native dewarper interface pointer. DestroyDewarperInterface below takes the same
    /// pointer type.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe MireLix.IAIODewarperIfc* CreateDewarperInterface([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe void DestroyDewarperInterface(MireLix.IAIODewarperIfc* dewarper);

    /// <summary>
    /// In-place constructors: each writes into the storage passed first and returns that same
    /// pointer.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe ixdalin.security.dewarping.PanTiltZoom* ConstructPanTiltZoom(ixdalin.security.dewarping.PanTiltZoom* ptz);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe ixdalin.security.dewarping.Point* ConstructPoint(ixdalin.security.dewarping.Point* point, uint x, uint y, uint imageWidth, uint imageHeight);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe ixdalin.security.dewarping.Rectangle* ConstructRectangle(ixdalin.security.dewarping.Rectangle* rectangle, int x, int y, uint width, uint height, uint imageWidth, uint imageHeight);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static ixdalin.security.dewarping.ReturnCode PtzOperationA(ixdalin.security.dewarping.PanTiltZoom* source, ixdalin.security.dewarping.PanTiltZoom* target);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static ixdalin.security.dewarping.ReturnCode PtzOperationB(ixdalin.security.dewarping.PanTiltZoom* source, ixdalin.security.dewarping.PanTiltZoom* target);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static ixdalin.security.dewarping.Image* ConstructImage(ixdalin.security.dewarping.Image* image);

    /// <summary>
    /// Builds a configuration from a lens data buffer and its size plus a mounting type, and
    /// reports a status through returnCode. CpuRelease passes such configurations to
    /// DestroyConfiguration.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static ixdalin.security.dewarping.IConfiguration* CreateConfiguration(byte* lensData, uint lensDataSize, ixdalin.security.dewarping.CameraMounting.Type mounting, ixdalin.security.dewarping.FactoryReturnCode.Type* returnCode);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void DestroyConfiguration(ixdalin.security.dewarping.IConfiguration* configuration);

    /// <summary>
    /// Both creators take a configuration and return a dewarper with PTZ. CpuRelease releases the
    /// dewarper slots through DestroyDewarper.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static ixdalin.security.dewarping.IDewarperWithPtz* CreateDewarperWithPtz(ixdalin.security.dewarping.IConfiguration* configuration);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static ixdalin.security.dewarping.IDewarperWithPtz* CreateDewarperWithPtzAlt(ixdalin.security.dewarping.IConfiguration* configuration);

    /// <summary>
    /// Takes the base IDewarper pointer. CpuRelease passes both of its dewarper slots to it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void DestroyDewarper(ixdalin.security.dewarping.IDewarper* dewarper);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static int __CxxQueryExceptionSize();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int __CxxDetectRethrow(void* exception);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void __CxxUnregisterExceptionObject(void* storage, int rethrow);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int __CxxExceptionFilter(void* exception, void* type, int adjectives, void* handler);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void* __RTDynamicCast(void* obj, int vfDelta, void* sourceType, void* targetType, int isReference);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* section);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void EnterCriticalSection(_RTL_CRITICAL_SECTION* section);

    /// <summary>
    /// Sse2Available reads bit 26 of this result directly. SetupJpegKernels reads the same bit
    /// through the mask 67108864, which is 1 &lt;&lt; 26.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static int GetCpuFeatures();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int DecodeJpegImage(stbi__jpeg* jpeg);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void* malloc(uint size);

    /// <summary>
    /// StdioRead calls this with an element size of 1, so the count returned is a number of bytes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static uint fread(void* buffer, uint size, uint count, _iobuf* stream);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int feof(_iobuf* stream);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void free(void* ptr);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static double ldexp(double value, int exponent);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int strtol(sbyte* text, sbyte** end, int radix);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int fopen_s(_iobuf** stream, sbyte* fileName, sbyte* mode);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int strncmp(sbyte* left, sbyte* right, uint count);

    /// <summary>
    /// StdioSkip calls this with origin 1, which the C runtime defines as relative to the current
    /// position.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int fseek(_iobuf* stream, int offset, int origin);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static void* realloc(void* ptr, uint size);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int fclose(_iobuf* stream);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int ftell(_iobuf* stream);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static unsafe void* _getFiberPtrId();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static void _cexit();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static void Sleep(uint milliseconds);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static void abort();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static void __security_init_cookie();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern unsafe static int __FrameUnwindFilter(_EXCEPTION_POINTERS* pointers);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal extern static void terminate();

    /// <summary>
    /// Computes in double and narrows back to float. Every float converts exactly both ways, so the
    /// result equals the float absolute value, and NaN passes through as NaN.
    /// </summary>
    internal static float fabsf(float _X) {
        return (float)System.Math.Abs((double)_X);
    }

    /// <summary>
    /// Placement form: nothing is allocated and _Size is ignored. The caller gets back _Where and
    /// constructs into storage it already owns.
    /// </summary>
    internal static unsafe void* @new(uint _Size, void* _Where) {
        return _Where;
    }

    /// <summary>
    /// Same computation as fabsf.
    /// </summary>
    internal static float abs(float _Xx) {
        return (float)System.Math.Abs((double)_Xx);
    }

    internal unsafe static void DestroyExceptionPtr(std.exception_ptr* self) {
        __ExceptionPtrDestroy((void*)self);
    }

    /// <summary>
    /// Copy assignment. The native copy writes _Rhs into self, and self is returned so assignments
    /// can be chained.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs) {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    /// <summary>
    /// Reinterprets the stat buffer as the _stat64i32 layout, so the two structures must share that
    /// layout. The native result comes back unchanged: 0 on success, -1 on failure.
    /// </summary>
    internal unsafe static int Stat(sbyte* _FileName, stat* _Stat) {
        return _stat64i32(_FileName, (_stat64i32*)_Stat);
    }

    internal static int MaxIntValue() {
        return int.MaxValue;
    }

    /// <summary>
    /// Walks to the terminating zero byte and returns the distance to it. An empty string returns 0
    /// without entering the loop. Example: "abc" stops at offset 3 and returns 3. _First must point
    /// at a zero-terminated buffer.
    /// </summary>
    internal unsafe static uint CStringLength(sbyte* _First) {
        sbyte* cursor = _First;
        if (*(sbyte*)_First != 0) {
            do {
                cursor = (sbyte*)((nint)cursor + 1);
            } while (*(sbyte*)cursor != 0);
        }
        return (uint)(int)((nint)cursor - (nint)_First);
    }

    /// <summary>
    /// Goes through memmove, so the source and destination ranges may overlap. Returns the
    /// destination.
    /// </summary>
    internal unsafe static sbyte* MoveChars(sbyte* _First1, sbyte* _First2, uint _Count) {
        return (sbyte*)memmove((void*)_First1, (void*)_First2, _Count);
    }

    internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right) {
        *(sbyte*)_Left = *(sbyte*)_Right;
    }

    internal unsafe static void OrphanAllNoop(std._Container_base0* self) {
    }

    /// <summary>
    /// Copy constructor that does not copy. other is never read, and the new container base starts
    /// with its first 32-bit field set to 0.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std._Container_base12* InitContainerBase12(std._Container_base12* self, std._Container_base12* other) {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Copies the parent's first 32-bit field into the iterator. With a null parent the iterator is
    /// left exactly as it was.
    /// </summary>
    internal unsafe static void AdoptParent(std._Iterator_base12* self, std._Container_base12* _Parent) {
        if (_Parent != null) {
            *(int*)self = *(int*)_Parent;
        }
    }

    internal static uint IdentityCount(uint _Count) {
        return _Count;
    }

    /// <summary>
    /// Plain call to the native allocator. Unlike AllocateAny, it gives no special treatment to 0
    /// or to sizes of 4096 and above.
    /// </summary>
    internal unsafe static void* AllocateBytes(uint _Bytes) {
        return @new(_Bytes);
    }

    internal static uint IdentityLength(uint _Len) {
        return _Len;
    }

    internal unsafe static std.de* IdentityAllocator(std.de* self) {
        return self;
    }

    /// <summary>
    /// The 32-bit value at byte offset 20 decides where the characters live; ResetToEmpty sets it
    /// to 15 for an empty string. Below 16, the characters sit inline starting at self. At 16 or
    /// more, the first 32-bit field holds a pointer to a separate buffer. Example: 15 returns self,
    /// and 31 returns the stored pointer.
    /// </summary>
    internal unsafe static sbyte* GetStringData(std.cr* self) {
        sbyte* data = (sbyte*)self;
        int isLarge;
        if (16u > (uint)(*(int*)((nint)self + 20))) {
            isLarge = 0;
        } else {
            isLarge = 1;
        }
        if ((byte)isLarge != 0) {
            data = (sbyte*)*(int*)self;
        }
        return data;
    }

    internal unsafe static void BxtyNoop(std.eh._Bxty* self) {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool IsLargeString(std.eh* self) {
        int isLarge;
        if (16u > (uint)(*(int*)((nint)self + 20))) {
            isLarge = 0;
        } else {
            isLarge = 1;
        }
        return (byte)isLarge != 0;
    }

    /// <summary>
    /// Same inline-or-pointer choice as GetStringData, applied to the std.eh view of the same
    /// layout.
    /// </summary>
    internal unsafe static sbyte* GetStringDataEh(std.eh* self) {
        sbyte* data = (sbyte*)self;
        int isLarge;
        if (16u > (uint)(*(int*)((nint)self + 20))) {
            isLarge = 0;
        } else {
            isLarge = 1;
        }
        if ((byte)isLarge != 0) {
            data = (sbyte*)*(int*)self;
        }
        return data;
    }

    /// <summary>
    /// Const twin of GetStringDataEh with identical logic.
    /// </summary>
    internal unsafe static sbyte* GetStringDataEhConst(std.eh* self) {
        sbyte* data = (sbyte*)self;
        int isLarge;
        if (16u > (uint)(*(int*)((nint)self + 20))) {
            isLarge = 0;
        } else {
            isLarge = 1;
        }
        if ((byte)isLarge != 0) {
            data = (sbyte*)*(int*)self;
        }
        return data;
    }

    /// <summary>
    /// _Al is not read; self is returned as it is.
    /// </summary>
    internal unsafe static std.el* CopyAllocator(std.el* self, std.el* _Al) {
        return self;
    }

    /// <summary>
    /// These getters reinterpret one address as another type without adjusting it, so std.eh and
    /// std.el must sit at offset 0 of std.ef. The Eg variants further down rely on the same for
    /// std.eg.
    /// </summary>
    internal unsafe static std.eh* GetEhFromEf(std.ef* self) {
        return (std.eh*)self;
    }

    internal unsafe static std.eh* GetEhFromEfConst(std.ef* self) {
        return (std.eh*)self;
    }

    internal unsafe static std.el* GetElFromEf(std.ef* self) {
        return (std.el*)self;
    }

    internal unsafe static std.el* GetElFromEfConst(std.ef* self) {
        return (std.el*)self;
    }

    internal unsafe static void EfNoop(std.ef* self) {
    }

    /// <summary>
    /// Puts the string into its empty inline state. The size at offset 16 becomes 0, and the
    /// offset-20 value becomes 15 so the 16-or-more test reads as inline. A zero terminator goes
    /// into the first inline byte. No buffer that the first field may have pointed to is freed
    /// here.
    /// </summary>
    internal unsafe static void ResetToEmpty(std.cr* self) {
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 15;
        *(sbyte*)self = 0;
    }

    /// <summary>
    /// Fixed limit of 2147483647 (int.MaxValue); self is not read.
    /// </summary>
    internal unsafe static uint MaxStringSize(std.cr* self) {
        return 2147483647u;
    }

    /// <summary>
    /// Compares the pointed-to values as unsigned and returns one of the two pointers, not a value.
    /// On a tie, _Left wins. Example: 5 and 5 returns _Left; 3 and 7 returns _Right.
    /// </summary>
    internal unsafe static uint* MaxOf(uint* _Left, uint* _Right) {
        uint* result;
        if ((uint)(*(int*)_Left) >= (uint)(*(int*)_Right)) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// Measures _Ptr the same way as CStringLength, then passes the pointer and that length to xp.
    /// An empty string passes length 0.
    /// </summary>
    internal unsafe static std.cr* AssignCString(std.cr* self, sbyte* _Ptr) {
        sbyte* cursor;
        cursor = _Ptr;
        if (*(sbyte*)_Ptr != 0) {
            do {
                cursor = (sbyte*)((nint)cursor + 1);
            } while (*(sbyte*)cursor != 0);
        }
        int length = (int)((nint)cursor - (nint)_Ptr);
        return xp(self, _Ptr, (uint)length);
    }

    internal unsafe static sbyte* AllocateChars(std.el* self, uint _Count) {
        void* block;
        if (_Count >= 4096u) {
            block = AllocateAligned(_Count);
        } else if (_Count != 0u) {
            block = @new(_Count);
        } else {
            block = default(void*);
        }
        return (sbyte*)block;
    }

    internal unsafe static std.eh* GetEhFromEg(std.eg* self) {
        return (std.eh*)self;
    }

    internal unsafe static std.eh* GetEhFromEgConst(std.eg* self) {
        return (std.eh*)self;
    }

    internal unsafe static std.el* GetElFromEg(std.eg* self) {
        return (std.el*)self;
    }

    internal unsafe static std.el* GetElFromEgConst(std.eg* self) {
        return (std.el*)self;
    }

    /// <summary>
    /// Reports uint.MaxValue whatever the allocator.
    /// </summary>
    internal unsafe static uint MaxAllocSize(std.el* allocator) {
        return uint.MaxValue;
    }

    /// <summary>
    /// Casts between the std.et wrapper and the std.er and std.de types at the same address; no
    /// offset is applied.
    /// </summary>
    internal unsafe static std.er* GetErFromEt(std.et* self) {
        return (std.er*)self;
    }

    internal unsafe static std.er* GetErFromEtConst(std.et* self) {
        return (std.er*)self;
    }

    internal unsafe static std.de* GetDeFromEt(std.et* self) {
        return (std.de*)self;
    }

    /// <summary>
    /// Mirror of MaxOf. The test is _Right &gt;= _Left, so on a tie _Left wins. Example: 4 and 9
    /// returns _Left; 9 and 4 returns _Right.
    /// </summary>
    internal unsafe static uint* MinOf(uint* _Left, uint* _Right) {
        uint* result;
        if ((uint)(*(int*)_Right) >= (uint)(*(int*)_Left)) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }

    internal unsafe static sbyte* IdentityPtr(sbyte* _Ptr) {
        return _Ptr;
    }

    internal unsafe static sbyte** IdentityPtrPtr(sbyte** _Val) {
        return _Val;
    }

    internal unsafe static void DestroyPointerNoop(std.el* allocator, sbyte** _Ptr) {
    }

    /// <summary>
    /// Stores the 32-bit pointer value read from source into the slot at _Ptr. The allocator is not
    /// used.
    /// </summary>
    internal unsafe static void ConstructPointer(std.el* allocator, sbyte** _Ptr, sbyte** source) {
        *(int*)_Ptr = *(int*)source;
    }

    internal unsafe static void* AllocateAny(uint _Bytes) {
        if (_Bytes >= 4096u) {
            return AllocateAligned(_Bytes);
        }
        if (_Bytes != 0u) {
            return @new(_Bytes);
        }
        return default(void*);
    }

    internal unsafe static void DestroyRangeNoop(byte* _First, byte* _Last, std.de* _Al) {
    }

    internal unsafe static std.el* IdentityEl(std.el* self) {
        return self;
    }

    internal unsafe static std.eh._Bxty* IdentityBxty(std.eh._Bxty* self) {
        return self;
    }

    internal unsafe static void VerifyRangeNoop(byte** _First, byte** _Last) {
    }

    internal unsafe static byte* UnfancyPtr(byte* _Ptr) {
        return _Ptr;
    }

    internal unsafe static std.el* ForwardEl(std.el* _Arg) {
        return _Arg;
    }

    internal unsafe static sbyte** ForwardPtrPtr(sbyte** _Arg) {
        return _Arg;
    }

    /// <summary>
    /// Returns a 32-byte-aligned block and stores the real allocation address in the 4 bytes just
    /// before it. Any code releasing such a block has to read that stored address rather than free
    /// the aligned pointer.
    /// </summary>
    internal unsafe static void* AllocateAligned(uint _Bytes) {
        uint padded, checkedSize, raw;
        // The 35 extra bytes are 31 for rounding up to a multiple of 32 plus 4 for the stored raw
        // address.
        padded = _Bytes + 35u;
        // If _Bytes + 35 wrapped past uint.MaxValue, the sum is smaller than _Bytes. In that case
        // the request becomes uint.MaxValue, so the allocator is asked for the largest size rather
        // than a tiny one.
        if (padded > _Bytes) {
            checkedSize = padded;
        } else {
            checkedSize = uint.MaxValue;
        }
        padded = checkedSize;
        raw = (uint)@new(padded);
        if (raw != 0u) {
            // Clearing the low five bits with mask 4294967264 rounds raw + 35 down to a multiple
            // of 32. That always leaves at least 4 bytes between raw and the aligned start.
            // Example: raw 4096 becomes 4131, which rounds down to 4128, and 4096 is stored at
            // 4124.
            void* aligned = (void*)(raw + 35u & 4294967264u);
            *(int*)((nint)aligned - 4) = (int)raw;
            return aligned;
        }
        // A zero allocation is reported through the runtime's invalid-parameter path. The null
        // return after it is reached only if that call comes back.
        _invalid_parameter_noinfo_noreturn();
        return default(void*);
    }

    internal unsafe static void DestroyRangeTaggedNoop(byte* first, byte* last, std.de* allocator, std.bi tag) {
    }

    /// <summary>
    /// Same size rule as AllocateChars, returning byte storage instead of chars.
    /// </summary>
    internal unsafe static byte* AllocateBuffer(std.de* self, uint _Count) {
        void* block;
        if (_Count >= 4096u) {
            block = AllocateAligned(_Count);
        } else if (_Count != 0u) {
            block = @new(_Count);
        } else {
            block = default(void*);
        }
        return (byte*)block;
    }

    internal unsafe static uint MaxBufferSize(std.de* allocator) {
        return uint.MaxValue;
    }

    internal unsafe static std.de* GetDeFromEtConst(std.et* self) {
        return (std.de*)self;
    }

    internal unsafe static std.de* ForwardDe(std.de* _Arg) {
        return _Arg;
    }

    /// <summary>
    /// The tag and _Val1 are not read; only the string storage at self is constructed natively.
    /// </summary>
    internal unsafe static std.et* ConstructCompressedPair(std.et* self, std._One_then_variadic_args_t tag, std.de* _Val1) {
        ConstructStringStorage((std.er*)self);
        return self;
    }

    internal unsafe static void VerifyPtrRangeNoop(byte** first, byte** last, std.bv tag) {
    }

    /// <summary>
    /// Byte distance _Last - _First, truncated to int. It is 0 for an empty range and negative if
    /// _Last comes before _First.
    /// </summary>
    internal unsafe static int Distance(byte* _First, byte* _Last) {
        return (int)((nint)_Last - (nint)_First);
    }

    internal unsafe static int DistanceTagged(byte* _First, byte* _Last, std.random_access_iterator_tag tag) {
        return (int)((nint)_Last - (nint)_First);
    }

    /// <summary>
    /// For bytes, moving is a plain copy, done with memmove so overlapping ranges are handled.
    /// Returns the position just past the last byte written. Example: 10 bytes copied to _Dest
    /// return _Dest + 10.
    /// </summary>
    internal unsafe static byte* UninitializedMove(byte* _First, byte* _Last, byte* _Dest, std.de* _Al) {
        uint byteCount;
        byteCount = (uint)(int)((nint)_Last - (nint)_First);
        memmove((void*)_Dest, (void*)_First, byteCount);
        return (byte*)((int)byteCount + (nint)_Dest);
    }

    /// <summary>
    /// Unlike Distance, this takes the addresses of two pointers and subtracts the 32-bit values
    /// stored there.
    /// </summary>
    internal unsafe static int DistancePtrPtr(byte** _First, byte** _Last) {
        return *(int*)_Last - *(int*)_First;
    }

    internal unsafe static int DistancePtrPtrTagged(byte** _First, byte** _Last, std.random_access_iterator_tag tag) {
        return *(int*)_Last - *(int*)_First;
    }

    internal unsafe static byte* IdentitySrc(byte* _Src, int unused) {
        return _Src;
    }

    internal unsafe static std._Really_trivial_ptr_iterator_tag* IteratorTag(std._Really_trivial_ptr_iterator_tag* self, byte** first, byte** last) {
        return self;
    }

    /// <summary>
    /// Tagged form of UninitializedMove with the same memmove and return rule. The iterator tag and
    /// the allocator are not read.
    /// </summary>
    internal unsafe static byte* UninitializedMoveTagged(byte* _First, byte* _Last, byte* _Dest, std.de* allocator, std._Really_trivial_ptr_iterator_tag iteratorTag, std.bi tag) {
        uint byteCount;
        byteCount = (uint)(int)((nint)_Last - (nint)_First);
        memmove((void*)_Dest, (void*)_First, byteCount);
        return (byte*)((int)byteCount + (nint)_Dest);
    }

    /// <summary>
    /// Writes _UIt back into the iterator slot as a 32-bit value.
    /// </summary>
    internal unsafe static void SeekIterator(byte** _It, byte* _UIt) {
        *(int*)_It = (int)_UIt;
    }

    /// <summary>
    /// Copy by memmove, returning _Dest advanced by the byte count. An empty range copies nothing
    /// and returns _Dest.
    /// </summary>
    internal unsafe static byte* CopyMemmove(byte* _First, byte* _Last, byte* _Dest) {
        uint byteCount;
        byteCount = (uint)(int)((nint)_Last - (nint)_First);
        memmove((void*)_Dest, (void*)_First, byteCount);
        return (byte*)((int)byteCount + (nint)_Dest);
    }

    /// <summary>
    /// acos(0) is π/2, so nz receives π computed in float.
    /// </summary>
    internal static void InitPiFirst() {
        nz = acos(0f) * 2f;
    }

    internal unsafe static void DestroyEfNoop(std.ef* self) {
    }

    internal unsafe static void DestroyEgNoop(std.eg* self) {
    }

    internal unsafe static void DestroyEhNoop(std.eh* self) {
    }

    /// <summary>
    /// These float wrappers compute in double and round the result to float. Input out of range,
    /// such as acos of 1.5 or sqrt of a negative, gives NaN rather than an exception.
    /// </summary>
    internal static float acosf(float _X) {
        return (float)System.Math.Acos((double)_X);
    }

    internal static float sqrtf(float _X) {
        return (float)System.Math.Sqrt((double)_X);
    }

    internal static float acos(float _Xx) {
        return (float)System.Math.Acos((double)_Xx);
    }

    internal static float sqrt(float _Xx) {
        return (float)System.Math.Sqrt((double)_Xx);
    }

    /// <summary>
    /// Stores π in pd. ClampTilt and WrapPan read pd, so this has to run before either of them is
    /// used.
    /// </summary>
    internal static void InitPiSecond() {
        pd = (float)System.Math.Acos((double)0) * 2f;
    }

    /// <summary>
    /// other is not read; self is returned unchanged.
    /// </summary>
    internal unsafe static ixdalin.security.dewarping.PtzConverter* CopyPtzConverter(ixdalin.security.dewarping.PtzConverter* self, ixdalin.security.dewarping.PtzConverter* other) {
        return self;
    }

    internal unsafe static ixdalin.security.dewarping.PtzConverter* CopyPtzConverterAlt(ixdalin.security.dewarping.PtzConverter* self, ixdalin.security.dewarping.PtzConverter* other) {
        return self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuInitialize(MireLix.C_AIOD_CPU* self) {
        return true;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuSetup(MireLix.C_AIOD_CPU* self, HWND__* hWnd, MireLix._EDewarpingMode mode, byte* lensConfigData, uint* configDataSize) {
        return false;
    }

    internal unsafe static void CpuSetVisible(MireLix.C_AIOD_CPU* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isVisible) {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuUpdate(MireLix.C_AIOD_CPU* self) {
        return false;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuAttachWindow(MireLix.C_AIOD_CPU* self, HWND__* hWnd) {
        return true;
    }

    /// <summary>
    /// Releases the two dewarper slots at byte offsets 32 and 36, then the configuration at 40,
    /// skipping any slot that is 0. Afterwards all three slots are zeroed, so a second call finds
    /// nothing to destroy and still returns true. The dewarpers go first, and the
    /// CreateDewarperWithPtz functions take a configuration as input.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuRelease(MireLix.C_AIOD_CPU* self) {
        uint dewarper;
        uint dewarperWithPtz;
        uint configuration;
        dewarper = (uint)(*(int*)((nint)self + 32));
        if (dewarper != 0u) {
            DestroyDewarper((ixdalin.security.dewarping.IDewarper*)dewarper);
        }
        dewarperWithPtz = (uint)(*(int*)((nint)self + 36));
        if (dewarperWithPtz != 0u) {
            DestroyDewarper((ixdalin.security.dewarping.IDewarper*)dewarperWithPtz);
        }
        configuration = (uint)(*(int*)((nint)self + 40));
        if (configuration != 0u) {
            DestroyConfiguration((ixdalin.security.dewarping.IConfiguration*)configuration);
        }
        *(int*)((nint)self + 32) = 0;
        *(int*)((nint)self + 36) = 0;
        *(int*)((nint)self + 40) = 0;
        return true;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuGetMode(MireLix.C_AIOD_CPU* self, MireLix._EDewarpingMode* mode) {
        return false;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuGetImage(MireLix.C_AIOD_CPU* self, byte* imageData, uint* width, uint* height, uint* stride, uint boundsX, uint boundsY, uint boundsW, uint boundsH) {
        return false;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuSelectOverlay(MireLix.C_AIOD_CPU* self, int overlay_id) {
        return false;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuClearOverlays(MireLix.C_AIOD_CPU* self) {
        return false;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuGetOverlayImage(MireLix.C_AIOD_CPU* self, int overlay_id, byte* imageData, uint* width, uint* height, uint* stride, uint boundsX1, uint boundsY1, uint boundsW, uint boundsH) {
        return false;
    }

    /// <summary>
    /// Keeps tilt inside a symmetric band that narrows as zoom grows. The band is half of pd minus
    /// 0.01, minus a margin of 0.45/zoom.
    /// </summary>
    internal unsafe static float ClampTilt(MireLix.C_AIOD_CPU* self, float newtilt, float zoom) {
        double upperLimit;
        float clamped, lowerClamped, candidate;
        double lowerLimit;
        float zoomMargin;
        // The margin shrinks as zoom rises: zoom 1 gives 0.45, zoom 2 gives 0.225. A zoom of 0
        // gives an infinite margin through float division rather than an exception.
        zoomMargin = (float)(0.44999998807907104 / zoom);
        // Example with pd = π and zoom 1: 1.5708 - 0.01 - 0.45 = 1.1108, so tilt is held within
        // [-1.1108, 1.1108].
        upperLimit = pd * 0.5 - 0.009999999776482582 - zoomMargin;
        lowerLimit = -upperLimit;
        // The lower bound is applied first, then the upper. A NaN newtilt fails the > test and
        // becomes lowerLimit. If zoom is small enough that upperLimit goes negative, the bounds
        // cross and upperLimit wins.
        if (newtilt > lowerLimit) {
            candidate = (float)(double)newtilt;
        } else {
            candidate = (float)lowerLimit;
        }
        lowerClamped = candidate;
        if (upperLimit < lowerClamped) {
            clamped = (float)upperLimit;
        } else {
            clamped = (float)(double)lowerClamped;
        }
        return clamped;
    }

    /// <summary>
    /// Moves pan back toward [-π, π] by one turn of 2·pd. Each test runs once, so a value more than
    /// one turn outside stays outside. Example: 4.0 becomes -2.2832, -3.5 becomes 2.7832, and 10.0
    /// becomes 3.7168.
    /// </summary>
    internal unsafe static float WrapPan(MireLix.C_AIOD_CPU* self, float newpan) {
        if ((double)newpan > (double)pd) {
            newpan = (float)(newpan - pd * 2d);
        }
        if ((double)newpan < (double)(-pd)) {
            newpan = (float)(pd * 2d + newpan);
        }
        return newpan;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuSaveToFile(MireLix.C_AIOD_CPU* self, sbyte* filename) {
        return false;
    }

    internal unsafe static uint CpuGetVersion(MireLix.C_AIOD_CPU* self) {
        return 49u;
    }

    internal unsafe static uint CpuGetImageSize(MireLix.C_AIOD_CPU* self, uint* width, uint* height, uint* stride) {
        return default;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool CpuSetImage(MireLix.C_AIOD_CPU* self, MireLix.AIODewarperImage* image) {
        return false;
    }

    internal unsafe static void CpuSetResourceDir(MireLix.C_AIOD_CPU* self, sbyte* relative_dir) {
    }

    /// <summary>
    /// Returns bit 26 of GetCpuFeatures as 0 or 1.
    /// </summary>
    internal static int Sse2Available() {
        return GetCpuFeatures() >>> 26 & 1;
    }

    /// <summary>
    /// Points the context at an in-memory buffer. The fields at 16 and 32 are zeroed. The read
    /// position at 168 and its saved copy at 176 both take buffer. The limit at 172 and its copy at
    /// 180 both take buffer + len. Rewind and the *Test functions later restore 168 and 172 from
    /// those copies.
    /// </summary>
    internal unsafe static void StartMemory(stbi__context* s, byte* buffer, int len) {
        *(int*)((nint)s + 16) = 0;
        *(int*)((nint)s + 32) = 0;
        *(int*)((nint)s + 176) = (int)buffer;
        *(int*)((nint)s + 168) = (int)buffer;
        int end = (int)(len + (nint)buffer);
        *(int*)((nint)s + 180) = end;
        *(int*)((nint)s + 172) = end;
    }

    /// <summary>
    /// Reads with element size 1, so the result is a byte count; 0 means nothing was read.
    /// </summary>
    internal unsafe static int StdioRead(void* user, sbyte* data, int size) {
        return (int)fread((void*)data, 1u, (uint)size, (_iobuf*)user);
    }

    /// <summary>
    /// Skips n bytes from the current position, since origin 1 is relative. The fseek result is
    /// ignored.
    /// </summary>
    internal unsafe static void StdioSkip(void* user, int n) {
        fseek((_iobuf*)user, n, 1);
    }

    internal unsafe static int StdioEof(void* user) {
        return feof((_iobuf*)user);
    }

    /// <summary>
    /// Restores the read position and limit from the copies at 176 and 180 set by StartMemory. Data
    /// read since then will be read again.
    /// </summary>
    internal unsafe static void Rewind(stbi__context* s) {
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
    }

    /// <summary>
    /// Returns the last text stored by SetError.
    /// </summary>
    internal unsafe static sbyte* stbi_failure_reason() {
        return tq;
    }

    /// <summary>
    /// Records str as the failure text and returns 0, so a caller can fail with return
    /// SetError(...). Only the pointer is kept, so str must stay valid for as long as it may be
    /// read.
    /// </summary>
    internal unsafe static int SetError(sbyte* str) {
        tq = str;
        return 0;
    }

    internal unsafe static void* Malloc(uint size) {
        return malloc(size);
    }

    internal unsafe static void stbi_image_free(void* retval_from_stbi_load) {
        free((void*)retval_from_stbi_load);
    }

    /// <summary>
    /// LoadAndFlip and FlipFloatResult flip rows only while this flag is nonzero.
    /// </summary>
    internal static void stbi_set_flip_vertically_on_load(int flag_true_if_should_flip) {
        tu = flag_true_if_should_flip;
    }

    /// <summary>
    /// Loads through abe, then mirrors the image top to bottom in place when the flip flag tu is
    /// set and a buffer came back. The same pointer is returned either way, and null passes through
    /// untouched.
    /// </summary>
    internal unsafe static byte* LoadAndFlip(stbi__context* s, int* x, int* y, int* comp, int req_comp) {
        int channels, column, channel, width;
        byte* result;
        uint rowsLeft;
        int topRow;
        int bottomRow;
        byte* bottomPixel;
        byte* topPixel;
        int height;
        int halfHeight;
        result = abe(s, x, y, comp, req_comp);
        if (tu != 0 && result != null) {
            width = *(int*)x;
            // Bytes per pixel follow req_comp when one was requested, otherwise the count reported
            // through comp.
            if (req_comp != 0) {
                channels = req_comp;
            } else {
                channels = *(int*)comp;
            }
            height = *(int*)y;
            // Only the top half of the rows is walked, each row swapped with its mirror, so an odd
            // middle row stays put. Example: height 5 gives halfHeight 2, swapping rows 0 and 4
            // and rows 1 and 3 while row 2 is unchanged. Height 1 swaps nothing.
            halfHeight = height >> 1;
            if (0 < halfHeight) {
                topRow = 0;
                // topRow and bottomRow are pixel indices of row starts. bottomRow moves back one
                // row width per pass while topRow moves forward one.
                bottomRow = (height - 1) * width;
                byte swap;
                int rowStep = -width;
                rowsLeft = (uint)halfHeight;
                do {
                    column = 0;
                    if (0 < width) {
                        do {
                            channel = 0;
                            if (0 < channels) {
                                topPixel = (byte*)((nint)result + (topRow + column) * channels);
                                bottomPixel = (byte*)((nint)result + (bottomRow + column) * channels);
                                do {
                                    swap = *(byte*)(channel + (nint)topPixel);
                                    *(byte*)(channel + (nint)topPixel) = *(byte*)(channel + (nint)bottomPixel);
                                    *(byte*)(channel + (nint)bottomPixel) = swap;
                                    channel = channel + 1;
                                } while (channel < channels);
                            }
                            column = column + 1;
                        } while (column < width);
                    }
                    topRow = width + topRow;
                    bottomRow = rowStep + bottomRow;
                    rowsLeft = rowsLeft - 1u;
                } while (rowsLeft > 0u);
            }
        }
        return result;
    }

    /// <summary>
    /// Same row mirroring as LoadAndFlip, done on 4-byte floats of a result that is already loaded.
    /// Nothing happens when tu is 0 or result is null.
    /// </summary>
    internal unsafe static void FlipFloatResult(float* result, int* x, int* y, int* comp, int req_comp) {
        int width, channels, halfHeight, rowStep, column, topRow, bottomRow, height;
        int channelsLeft;
        float* topPixel;
        float* bottomPixel;
        uint rowsLeft;
        if (tu != 0 && result != null) {
            width = *(int*)x;
            if (req_comp != 0) {
                channels = req_comp;
            } else {
                channels = *(int*)comp;
            }
            height = *(int*)y;
            halfHeight = height >> 1;
            if (0 < halfHeight) {
                topRow = 0;
                bottomRow = (height - 1) * width;
                float swap;
                rowStep = -width;
                rowsLeft = (uint)halfHeight;
                do {
                    column = 0;
                    if (0 < width) {
                        do {
                            if (0 < channels) {
                                // Offsets are multiplied by 4 because each channel is a float.
                                bottomPixel = (float*)((bottomRow + column) * channels * 4 + (nint)result);
                                topPixel = (float*)((topRow + column) * channels * 4 + (nint)result);
                                channelsLeft = channels;
                                do {
                                    swap = *(float*)topPixel;
                                    *(float*)topPixel = *(float*)bottomPixel;
                                    *(float*)bottomPixel = swap;
                                    topPixel = (float*)((nint)topPixel + 4);
                                    bottomPixel = (float*)((nint)bottomPixel + 4);
                                    channelsLeft = channelsLeft - 1;
                                } while ((uint)channelsLeft > 0u);
                            }
                            column = column + 1;
                        } while (column < width);
                    }
                    topRow = width + topRow;
                    bottomRow = rowStep + bottomRow;
                    rowsLeft = rowsLeft - 1u;
                } while (rowsLeft > 0u);
            }
        }
    }

    /// <summary>
    /// Stores gamma as given. The hdr_to_ldr setters below store reciprocals instead.
    /// </summary>
    internal static void stbi_ldr_to_hdr_gamma(float gamma) {
        tp = gamma;
    }

    internal static void stbi_ldr_to_hdr_scale(float scale) {
        tl = scale;
    }

    /// <summary>
    /// Stores 1/gamma computed in double. Example: 2.2 becomes about 0.4545. A gamma of 0 gives
    /// positive infinity, not an exception.
    /// </summary>
    internal static void stbi_hdr_to_ldr_gamma(float gamma) {
        tx = (float)(1d / gamma);
    }

    /// <summary>
    /// Stores the reciprocal, just as the gamma setter does. Example: scale 4 becomes 0.25.
    /// </summary>
    internal static void stbi_hdr_to_ldr_scale(float scale) {
        tz = (float)(1d / scale);
    }

    /// <summary>
    /// Two 16-bit reads through abo, and the first one becomes the high half. Example: 0x1234 then
    /// 0x5678 gives 0x12345678.
    /// </summary>
    internal unsafe static uint Get32Be(stbi__context* s) {
        uint high = (uint)abo(s);
        return (uint)abo(s) + high * 65536u;
    }

    /// <summary>
    /// Opposite order through abq: the first 16-bit read becomes the low half. Example: 0x5678 then
    /// 0x1234 gives 0x12345678.
    /// </summary>
    internal unsafe static uint Get32Le(stbi__context* s) {
        uint low = (uint)abq(s);
        return (uint)(abq(s) * 65536) + low;
    }

    /// <summary>
    /// The weights 77, 150 and 29 add up to 256, so &gt;&gt; 8 divides by 256 and white (255, 255,
    /// 255) maps to 255. Example: (255, 0, 0) gives 19635 &gt;&gt; 8 = 76.
    /// </summary>
    internal static byte ComputeY(int r, int g, int b) {
        return (byte)(g * 150 + r * 77 + b * 29 >> 8);
    }

    /// <summary>
    /// Fills 512 shorts, one per 9-bit peek of the bit stream. Each entry decodes a code plus its
    /// magnitude bits in one step when both fit. Entries that cannot be handled this way stay 0.
    /// </summary>
    internal unsafe static void BuildFastAc(short* fast_ac, stbi__huffman* h) {
        int index = 0;
        do {
            int magBits, value, length, runAndBits;
            stbi__huffman* entry;
            // The first 512 bytes of h map a 9-bit peek to a symbol index. A value of 255 is
            // skipped, leaving the entry at 0.
            byte symbol = *(byte*)(index + (nint)h);
            *(short*)(index * 2 + (nint)fast_ac) = 0;
            if (symbol < 255u) {
                // Per-symbol data follows at byte offsets 1024 (run in the high nibble, magnitude
                // size in the low) and 1280 (code length).
                entry = (stbi__huffman*)((nint)h + symbol);
                runAndBits = *(byte*)((nint)entry + 1024);
                int run = runAndBits >> 4 & 15;
                magBits = runAndBits & 15;
                length = *(byte*)((nint)entry + 1280);
                // Only when the code length plus the magnitude bits fits within the 9 peeked bits
                // can the value be taken from the peek.
                if (magBits != 0 && length + magBits <= 9) {
                    // Shifts off the code's own bits from the top of the 9-bit window and keeps
                    // the next magBits bits as the raw value.
                    value = (index << length & 511) >> 9 - magBits;
                    // Values in the lower half of their range are negative, so 1 - 2^magBits is
                    // added. Example: magBits 3 and bits 010 = 2, which is below 4, gives 2 + 1 -
                    // 8 = -5.
                    if (value < 1 << magBits - 1) {
                        value = 1 - (1 << magBits) + value;
                    }
                    // Only values in -128..127 are stored, packed as value·256 + run·16 + total
                    // bits. The low 4 bits tell how many bits to consume. Example: value -5, run
                    // 2, length 4, magBits 3 gives -1280 + 32 + 7 = -1241.
                    if ((uint)(value + 128) <= 255u) {
                        *(short*)(index * 2 + (nint)fast_ac) = (short)((value * 16 + run) * 16 + length + magBits);
                    }
                }
            }
            index = index + 1;
        } while (index < 512);
    }

    /// <summary>
    /// Returns the top bit of the 32-bit buffer at 18108 as int.MinValue when set and 0 when clear,
    /// not as 1 or 0, so callers test for nonzero. abz tops up the buffer when the bit count at
    /// 18112 is below 1. The buffer then shifts left and the count drops by one.
    /// </summary>
    internal unsafe static int GetBit(stbi__jpeg* j) {
        if (*(int*)((nint)j + 18112) < 1) {
            abz(j);
        }
        uint buffer = (uint)(*(int*)((nint)j + 18108));
        *(int*)((nint)j + 18108) = (int)buffer << 1;
        *(int*)((nint)j + 18112) = *(int*)((nint)j + 18112) + -1;
        return (int)buffer & int.MinValue;
    }

    /// <summary>
    /// The unsigned compare catches both negatives and values above 255 in one test; the sign then
    /// decides between 0 and 255. Example: -5 gives 0, 300 gives 255, and 128 stays 128.
    /// </summary>
    internal static byte Clamp(int x) {
        if ((uint)x > 255u) {
            if (x < 0) {
                return 0;
            }
            if (x > 255) {
                return 255;
            }
        }
        return (byte)(x);
    }

    /// <summary>
    /// Zeroes the bit buffer (18108), its bit count (18112), the fields at 18120 and 18144, and
    /// three 32-bit fields spaced 72 bytes apart (17844, 17916, 17988). It also sets the byte at
    /// 18116 to 255.
    /// </summary>
    internal unsafe static void ResetJpeg(stbi__jpeg* j) {
        *(int*)((nint)j + 18112) = 0;
        *(int*)((nint)j + 18108) = 0;
        *(int*)((nint)j + 18120) = 0;
        *(int*)((nint)j + 17988) = 0;
        *(int*)((nint)j + 17916) = 0;
        *(int*)((nint)j + 17844) = 0;
        *(sbyte*)((nint)j + 18116) = unchecked((sbyte)255);
        int restartInterval = *(int*)((nint)j + 18168);
        int todo;
        // A value of 0 at 18168 stores int.MaxValue as the countdown at 18172, so that countdown
        // practically never runs out. Any other value becomes the countdown itself.
        if (restartInterval == 0) {
            todo = int.MaxValue;
        } else {
            todo = restartInterval;
        }
        *(int*)((nint)j + 18172) = todo;
        *(int*)((nint)j + 18144) = 0;
    }

    /// <summary>
    /// Multiplies 64 coefficients in place by their byte factors at the same positions, four per
    /// pass over 16 passes. Products are truncated to 16 bits. Example: coefficient -3 with factor
    /// 16 becomes -48.
    /// </summary>
    internal unsafe static void Dequantize(short* data, byte* dequant) {
        short* coefficient;
        byte* factor;
        uint groupsLeft;
        // factor starts one byte in and coefficient two shorts in, so the negative offsets reach
        // element 0 of each group of four.
        factor = (byte*)((nint)dequant + 1);
        coefficient = (short*)((nint)data + 4);
        groupsLeft = 16u;
        do {
            *(short*)((nint)coefficient - 4) = (short)(*(byte*)((nint)factor - 1) * *(short*)((nint)coefficient - 4));
            *(short*)((nint)coefficient - 2) = (short)(*(byte*)factor * *(short*)((nint)coefficient - 2));
            *(short*)coefficient = (short)(*(byte*)((nint)factor + 1) * *(short*)coefficient);
            *(short*)((nint)coefficient + 2) = (short)(*(byte*)((nint)factor + 2) * *(short*)((nint)coefficient + 2));
            factor = (byte*)((nint)factor + 4);
            coefficient = (short*)((nint)coefficient + 8);
            groupsLeft = groupsLeft - 1u;
        } while (groupsLeft > 0u);
    }

    internal unsafe static byte* ResampleRow1(byte* @out, byte* in_near, byte* in_far, int w, int hs) {
        return in_near;
    }

    /// <summary>
    /// Vertical doubling: each output is (3·near + far + 2) &gt;&gt; 2, a rounded 3:1 blend.
    /// Example: near 100 and far 200 give 502 &gt;&gt; 2 = 125. When w is 0 or less, nothing is
    /// written.
    /// </summary>
    internal unsafe static byte* ResampleRowV2(byte* @out, byte* in_near, byte* in_far, int w, int hs) {
        byte* farCursor;
        int nearOffset, remaining, outOffset;
        if (0 < w) {
            farCursor = in_far;
            // The near row and the output are addressed as offsets from farCursor, so only one
            // pointer has to advance.
            nearOffset = (int)((nint)in_near - (nint)in_far);
            outOffset = (int)((nint)@out - (nint)in_far);
            remaining = w;
            do {
                *(byte*)(outOffset + (nint)farCursor) = (byte)((*(byte*)farCursor + *(byte*)(nearOffset + (nint)farCursor) * 3 + 2) >> 2);
                farCursor = (byte*)((nint)farCursor + 1);
                remaining = remaining - 1;
            } while ((uint)remaining > 0u);
        }
        return @out;
    }

    internal unsafe static byte* ResampleRowH2(byte* @out, byte* in_near, byte* in_far, int w, int hs) {
        int index = 0;
        int center = 0;
        // A single sample is simply duplicated into both outputs.
        if (w == 1) {
            byte single = *(byte*)in_near;
            *(byte*)((nint)@out + 1) = single;
            *(byte*)@out = single;
            return @out;
        }
        *(byte*)@out = *(byte*)in_near;
        *(byte*)((nint)@out + 1) = unchecked((byte)(*(byte*)((nint)in_near + 1) + *(byte*)in_near * 3 + 2 >> 2));
        index = 1;
        // For w = 2 the loop is skipped, and index is already w - 1 for the final pair.
        if (1 < w - 1) {
            do {
                center = *(byte*)(index + ((nint)in_near - 1) + 1) * 3 + 2;
                *(byte*)(index * 2 + (nint)@out) = (byte)((*(byte*)(index + ((nint)in_near - 1)) + center) >> 2);
                *(byte*)(index * 2 + ((nint)@out + 1)) = (byte)((*(byte*)(index + ((nint)in_near - 1) + 2) + center) >> 2);
                index = index + 1;
            } while (index < w - 1);
        }
        *(byte*)(index * 2 + (nint)@out) = (byte)((*(byte*)(w + (nint)in_near - 1) + *(byte*)(w + (nint)in_near - 2) * 3 + 2) >> 2);
        *(byte*)(index * 2 + (nint)@out + 1) = *(byte*)(w + (nint)in_near - 1);
        return @out;
    }

    internal unsafe static byte* ResampleRowHv2(byte* @out, byte* in_near, byte* in_far, int w, int hs) {
        int current, index;
        int previous = 0;
        byte* farCursor;
        int nearOffset;
        if (w == 1) {
            byte single = (byte)((*(byte*)in_far + *(byte*)in_near * 3u + 2u) >> 2);
            *(byte*)((nint)@out + 1) = single;
            *(byte*)@out = single;
            return @out;
        }
        // current holds 3·near + far, four times the vertical blend. The first output divides it
        // back with rounding.
        current = *(byte*)in_near * 3 + *(byte*)in_far;
        *(byte*)@out = (byte)((current + 2) >> 2);
        index = 1;
        if (1 < w) {
            farCursor = (byte*)((nint)in_far + 1);
            nearOffset = (int)((nint)in_near - (nint)in_far);
            do {
                previous = current;
                current = *(byte*)(nearOffset + (nint)farCursor) * 3 + *(byte*)farCursor;
                *(byte*)((nint)@out + index * 2 - 1) = (byte)((current + previous * 3 + 8) >> 4);
                *(byte*)(index * 2 + (nint)@out) = (byte)((previous + current * 3 + 8) >> 4);
                index = index + 1;
                farCursor = (byte*)((nint)farCursor + 1);
            } while (index < w);
        }
        *(byte*)(w * 2 + (nint)@out - 1) = (byte)((current + 2) >> 2);
        return @out;
    }

    internal unsafe static byte* ResampleRowGeneric(byte* @out, byte* in_near, byte* in_far, int w, int hs) {
        int repeat;
        int index = 0;
        if (0 < w) {
            byte* outCursor = @out;
            do {
                repeat = 0;
                if (0 < hs) {
                    do {
                        *(byte*)((nint)outCursor + repeat) = *(byte*)(index + (nint)in_near);
                        repeat = repeat + 1;
                    } while (repeat < hs);
                }
                index = index + 1;
                outCursor = (byte*)(hs + (nint)outCursor);
            } while (index < w);
        }
        return @out;
    }

    /// <summary>
    /// Converts count pixels from separate Y, Cb and Cr rows to four-byte R, G, B, 255 pixels, with
    /// the output moving step bytes per pixel. Example: Y, Cb and Cr all at 128 give (128, 128,
    /// 128, 255).
    /// </summary>
    internal unsafe static void YcbcrToRgbRow(byte* @out, byte* y, byte* pcb, byte* pcr, int count, int step) {
        int blue, green, red, cb, remaining, yFixed, cr, cbOffset;
        int yOffset;
        byte* outCursor;
        byte* crCursor;
        if (0 < count) {
            outCursor = (byte*)((nint)@out + 2);
            crCursor = pcr;
            // The Y and Cb rows are read through byte offsets from crCursor, so only one input
            // pointer advances.
            yOffset = (int)((nint)y - (nint)pcr);
            cbOffset = (int)((nint)pcb - (nint)pcr);
            remaining = count;
            do {
                // Luma is scaled by 2^20 (1048576), and half of that (524288) is added so the
                // final >> 20 rounds to the nearest value.
                yFixed = *(byte*)(yOffset + (nint)crCursor) * 1048576 + 524288;
                // Chroma is centred on zero by subtracting 128.
                cr = *(byte*)crCursor - 128;
                cb = *(byte*)(cbOffset + (nint)crCursor) - 128;
                red = cr * 1470208 + yFixed >> 20;
                // The Cb term for green has its low 16 bits cleared before it is combined.
                green = (cb * -360960 & -65536) - cr * 748800 + yFixed >> 20;
                blue = cb * 1858048 + yFixed >> 20;
                // An unsigned compare catches both underflow and overflow. The sign then picks 0
                // or 255, and the same holds for each channel below.
                if ((uint)red > 255u) {
                    int clampedRed;
                    if (red >= 0) {
                        clampedRed = 255;
                    } else {
                        clampedRed = 0;
                    }
                    red = clampedRed;
                }
                if ((uint)green > 255u) {
                    int clampedGreen;
                    if (green >= 0) {
                        clampedGreen = 255;
                    } else {
                        clampedGreen = 0;
                    }
                    green = clampedGreen;
                }
                if ((uint)blue > 255u) {
                    int clampedBlue;
                    if (blue >= 0) {
                        clampedBlue = 255;
                    } else {
                        clampedBlue = 0;
                    }
                    blue = clampedBlue;
                }
                *(byte*)((nint)outCursor - 2) = (byte)(red);
                *(byte*)((nint)outCursor - 1) = (byte)(green);
                *(byte*)outCursor = (byte)(blue);
                *(byte*)((nint)outCursor + 1) = unchecked((byte)255u);
                outCursor = (byte*)(step + (nint)outCursor);
                crCursor = (byte*)((nint)crCursor + 1);
                remaining = remaining - 1;
            } while ((uint)remaining > 0u);
        }
    }

    /// <summary>
    /// Stores three values at 18176, 18180 and 18184: ub, uh and uf by default, replaced by ui, uj
    /// and uk when bit 26 of GetCpuFeatures is set. That is the same bit Sse2Available reads. The
    /// CPU is queried again on every call.
    /// </summary>
    internal unsafe static void SetupJpegKernels(stbi__jpeg* j) {
        *(int*)((nint)j + 18176) = ub;
        *(int*)((nint)j + 18180) = uh;
        *(int*)((nint)j + 18184) = uf;
        if ((GetCpuFeatures() & 67108864) != 0) {
            *(int*)((nint)j + 18176) = ui;
            *(int*)((nint)j + 18180) = uj;
            *(int*)((nint)j + 18184) = uk;
        }
    }

    /// <summary>
    /// Reverses the low 16 bits by swapping adjacent bits, then pairs, then nibbles, then bytes.
    /// Bits above 15 are dropped by the masks. Example: 1 gives 32768, and 0x00F0 gives 0x0F00.
    /// </summary>
    internal static int BitReverse16(int n) {
        n = n >> 1 & 21845 | (n & 21845) << 1;
        n = n >> 2 & 13107 | (n & 13107) << 2;
        n = n >> 4 & 3855 | (n & 3855) << 4;
        return n >> 8 & 255 | (n & 255) << 8;
    }

    /// <summary>
    /// Reverses the low 16 bits, then shifts right so only the reversed low bits of v remain.
    /// Example: v = 1 with bits 3 gives 32768 &gt;&gt; 13 = 4; v = 6 (110) with bits 3 gives 3
    /// (011).
    /// </summary>
    internal static int BitReverse(int v, int bits) {
        int reversed;
        reversed = v >> 1 & 21845 | (v & 21845) << 1;
        reversed = reversed >> 2 & 13107 | (reversed & 13107) << 2;
        reversed = reversed >> 4 & 3855 | (reversed & 3855) << 4;
        return ((reversed >> 8 & 255 | (reversed & 255) << 8)) >> 16 - bits;
    }

    /// <summary>
    /// Takes the lowest n bits of the buffer at 12 first, after adk tops it up when the count at 8
    /// is below n. The buffer then shifts right by n and the count drops by n. Example: a buffer
    /// ending in 101101 with n = 3 gives 5 and leaves ...101.
    /// </summary>
    internal unsafe static uint ZReceive(stbi__zbuf* z, int n) {
        if (*(int*)((nint)z + 8) < n) {
            adk(z);
        }
        uint buffer = (uint)(*(int*)((nint)z + 12));
        int value = ((1 << n) - 1 & (int)buffer);
        *(int*)((nint)z + 12) = (int)buffer >>> n;
        *(int*)((nint)z + 8) = *(int*)((nint)z + 8) - n;
        return (uint)value;
    }

    /// <summary>
    /// Slow path for codes longer than 9 bits. It searches code lengths 10 to 15 against per-length
    /// limits and maps the match to a symbol.
    /// </summary>
    internal unsafe static int ZHuffmanDecodeSlow(stbi__zbuf* a, stbi__zhuffman* z) {
        int reversed, symbolIndex;
        stbi__zhuffman* maxCode;
        stbi__zhuffman* cursor;
        int buffer = *(int*)((nint)a + 12);
        int length = buffer;
        // Reverses the low 16 bits so the buffered bits can be compared most significant first
        // against the per-length limits.
        length = length >> 1 & 21845 | (length & 21845) << 1;
        length = length >> 2 & 13107 | (length & 13107) << 2;
        length = length >> 4 & 3855 | (length & 3855) << 4;
        reversed = length >> 8 & 255 | (length & 255) << 8;
        // Lengths up to 9 are left to the fast table in ZHuffmanDecode, so the search starts at 10
        // with the limit at offset 1096. Each further 4-byte entry belongs to the next length.
        length = 10;
        maxCode = (stbi__zhuffman*)((nint)z + 1096);
        if (reversed >= *(int*)maxCode) {
            cursor = maxCode;
            do {
                length = length + 1;
                cursor = (stbi__zhuffman*)((nint)cursor + 4);
            } while (reversed >= *(int*)cursor);
            // Reaching 16 means no length matched. -1 reports an invalid code, and no bits are
            // consumed.
            if (length == 16) {
                return -1;
            }
        }
        // Position of the code among codes of its length, shifted by the per-length tables at 1024
        // and 1124 into an index into the symbol table at 1444.
        symbolIndex = (reversed >> 16 - length) - *(ushort*)(length * 2 + (nint)z + 1024) + *(ushort*)(length * 2 + (nint)z + 1124);
        *(int*)((nint)a + 12) = buffer >>> length;
        *(int*)((nint)a + 8) = *(int*)((nint)a + 8) - length;
        return *(ushort*)(symbolIndex * 2 + (nint)z + 1444);
    }

    /// <summary>
    /// Makes sure at least 16 bits are buffered, then looks up the low 9 bits in the fast table at
    /// offset 0. A nonzero entry holds the code length from bit 9 upward and the symbol in the low
    /// 9 bits. Example: (5 &lt;&lt; 9) | 65 consumes 5 bits and returns 65. A zero entry falls back
    /// to the slow search.
    /// </summary>
    internal unsafe static int ZHuffmanDecode(stbi__zbuf* a, stbi__zhuffman* z) {
        int buffer, length, fast;
        if (*(int*)((nint)a + 8) < 16) {
            adk(a);
        }
        buffer = *(int*)((nint)a + 12);
        fast = *(ushort*)((buffer & 511) * 2 + (nint)z);
        if (fast != 0) {
            length = fast >> 9;
            *(int*)((nint)a + 12) = buffer >>> length;
            *(int*)((nint)a + 8) = *(int*)((nint)a + 8) - length;
            return fast & 511;
        }
        return ZHuffmanDecodeSlow(a, z);
    }

    /// <summary>
    /// Sets the output window before adu runs. The fields at 16 and 20 both start at obuf, 24 marks
    /// obuf + olen, and 28 records exp. parse_header is passed through unchanged.
    /// </summary>
    internal unsafe static int ZDoDecode(stbi__zbuf* a, sbyte* obuf, int olen, int exp, int parse_header) {
        *(int*)((nint)a + 20) = (int)obuf;
        *(int*)((nint)a + 16) = (int)obuf;
        *(int*)((nint)a + 24) = (int)((nint)obuf + olen);
        *(int*)((nint)a + 28) = exp;
        return adu(a, parse_header);
    }

    /// <summary>
    /// Starts with an output size guess of 16384 bytes.
    /// </summary>
    internal unsafe static sbyte* stbi_zlib_decode_malloc(sbyte* buffer, int len, int* outlen) {
        return stbi_zlib_decode_malloc_guesssize(buffer, len, 16384, outlen);
    }

    /// <summary>
    /// Predicts a + b - c and returns whichever of a, b or c is nearest to it, preferring a on ties
    /// and then b. Example: a = 10, b = 20, c = 15 predicts 15 with distances 5, 5 and 0, so c is
    /// returned.
    /// </summary>
    internal static int Paeth(int a, int b, int c) {
        int distanceC;
        int estimate;
        estimate = a - c + b;
        int distanceA = System.Math.Abs((int)(estimate - a));
        int distanceB = System.Math.Abs((int)(estimate - b));
        distanceC = System.Math.Abs((int)(estimate - c));
        if (distanceA <= distanceB && distanceA <= distanceC) {
            return a;
        }
        int result;
        if (distanceB > distanceC) {
            result = c;
        } else {
            result = b;
        }
        return result;
    }

    /// <summary>
    /// Marks pixels that match the transparent colour tc by writing 0 into their alpha byte,
    /// working in place on the decoded buffer. The result is always 1.
    /// </summary>
    internal unsafe static int ComputeTransparency(stbi__png* z, byte* tc, int out_n) {
        uint pixelCount;
        byte* cursor;
        uint remaining = 0;
        stbi__context* context;
        context = (stbi__context*)*(int*)z;
        // Pixel count is width times height, taken from the first two 32-bit fields of the
        // context. The pixels are at the pointer held at offset 12 of z.
        pixelCount = (uint)(*(int*)((nint)context + 4) * *(int*)context);
        cursor = (byte*)*(int*)((nint)z + 12);
        // Two-byte pixels: the second byte becomes 0 when the first matches tc[0] and 255
        // otherwise, so every alpha is rewritten.
        if (out_n == 2) {
            if (0u < pixelCount) {
                remaining = pixelCount;
                do {
                    int alpha;
                    if (*(byte*)cursor != *(byte*)tc) {
                        alpha = 255;
                    } else {
                        alpha = 0;
                    }
                    int alphaValue = alpha;
                    *(byte*)((nint)cursor + 1) = (byte)(alphaValue);
                    cursor = (byte*)((nint)cursor + 2);
                    remaining = remaining - 1u;
                } while (remaining > 0u);
            }
        } else if (0u < pixelCount) {
            // Four-byte pixels: only an exact RGB match with tc clears alpha, and all other pixels
            // keep their alpha.
            remaining = pixelCount;
            do {
                if (*(byte*)cursor == *(byte*)tc && *(byte*)((nint)cursor + 1) == *(byte*)((nint)tc + 1) && *(byte*)((nint)cursor + 2) == *(byte*)((nint)tc + 2)) {
                    *(byte*)((nint)cursor + 3) = unchecked((byte)0u);
                }
                cursor = (byte*)((nint)cursor + 4);
                remaining = remaining - 1u;
            } while (remaining > 0u);
        }
        return 1;
    }

    internal static void stbi_set_unpremultiply_on_load(int flag_true_if_should_unpremultiply) {
        ua = flag_true_if_should_unpremultiply;
    }

    internal static void stbi_convert_iphone_png_to_rgb(int flag_true_if_should_convert) {
        to = flag_true_if_should_convert;
    }

    /// <summary>
    /// Works in place on the pixels at offset 12 of z and swaps bytes 0 and 2 of every pixel. The
    /// value at offset 12 of the context picks three-byte or four-byte pixels.
    /// </summary>
    internal unsafe static void DeIphone(stbi__png* z) {
        byte* cursor;
        uint pixelCount;
        byte alpha;
        uint remainingRgba, remainingPremultiplied, remainingRgb;
        stbi__context* context;
        context = (stbi__context*)*(int*)z;
        pixelCount = (uint)(*(int*)((nint)context + 4) * *(int*)context);
        cursor = (byte*)*(int*)((nint)z + 12);
        // Three-byte pixels: swap bytes 0 and 2 only.
        if (*(int*)((nint)context + 12) == 3) {
            if (0u < pixelCount) {
                remainingRgb = pixelCount;
                do {
                    byte first = *(byte*)cursor;
                    *(byte*)cursor = *(byte*)((nint)cursor + 2);
                    *(byte*)((nint)cursor + 2) = first;
                    cursor = (byte*)((nint)cursor + 3);
                    remainingRgb = remainingRgb - 1u;
                } while (remainingRgb > 0u);
            }
        } else if (ua != 0) {
            if (0u < pixelCount) {
                remainingPremultiplied = pixelCount;
                do {
                    alpha = *(byte*)((nint)cursor + 1 + 2);
                    byte first = *(byte*)cursor;
                    if (alpha != 0) {
                        *(byte*)cursor = (byte)(*(byte*)((nint)cursor + 2) * 255 / alpha);
                        *(byte*)((nint)cursor + 1) = (byte)(*(byte*)((nint)cursor + 1) * 255 / alpha);
                        *(byte*)((nint)cursor + 2) = (byte)(first * 255 / alpha);
                    } else {
                        *(byte*)cursor = *(byte*)((nint)cursor + 2);
                        *(byte*)((nint)cursor + 2) = first;
                    }
                    cursor = (byte*)((nint)cursor + 4);
                    remainingPremultiplied = remainingPremultiplied - 1u;
                } while (remainingPremultiplied > 0u);
            }
        } else if (0u < pixelCount) {
            remainingRgba = pixelCount;
            do {
                byte first = *(byte*)cursor;
                *(byte*)cursor = *(byte*)((nint)cursor + 2);
                *(byte*)((nint)cursor + 2) = first;
                cursor = (byte*)((nint)cursor + 4);
                remainingRgba = remainingRgba - 1u;
            } while (remainingRgba > 0u);
        }
    }

    /// <summary>
    /// Runs the format check, then restores the read position from the copies saved by StartMemory.
    /// The check therefore consumes no input before the next loader is tried. BmpTest, PicTest,
    /// GifTest and HdrTest follow the same pattern.
    /// </summary>
    internal unsafe static int PngTest(stbi__context* s) {
        int result = adx(s);
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return result;
    }

    internal unsafe static int BmpTest(stbi__context* s) {
        int result = aek(s);
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return result;
    }

    /// <summary>
    /// Index of the highest set bit, found by halving the search range. 0 returns -1. Example: 768
    /// reaches bit 8 after the 256 test, leaving 3, which adds 1 for a result of 9; 1 returns 0.
    /// </summary>
    internal static int HighBit(uint z) {
        int bit = 0;
        if (z == 0u) {
            return -1;
        }
        if (z >= 65536u) {
            bit = 16;
            z = z >> 16;
        }
        if (z >= 256u) {
            bit = bit + 8;
            z = z >> 8;
        }
        if (z >= 16u) {
            bit = bit + 4;
            z = z >> 4;
        }
        if (z >= 4u) {
            bit = bit + 2;
            z = z >> 2;
        }
        if (z >= 2u) {
            bit = bit + 1;
        }
        return bit;
    }

    /// <summary>
    /// Counts the set bits by summing in parallel: pairs, then nibbles, then bytes, then the final
    /// total read from the low byte. Example: 0xF0F0 gives 8, and uint.MaxValue gives 32.
    /// </summary>
    internal static int BitCount(uint a) {
        a = (a >> 1 & 1431655765u) + (a & 1431655765u);
        a = (a >> 2 & 858993459u) + (a & 858993459u);
        a = (a >> 4) + a & 252645135u;
        a = (a >> 8) + a;
        return ((int)a >>> 16) + (int)a & 255;
    }

    /// <summary>
    /// Moves a bit field so its top lines up with bit 7, then fills the lower bits by adding copies
    /// of itself shifted down by bits. Example: 31 with shift -3 and bits 5 gives 248 + 7 = 255. A
    /// full field therefore maps to 255.
    /// </summary>
    internal static int ShiftSigned(int v, int shift, int bits) {
        int offset;
        int result;
        int shifted;
        if (shift < 0) {
            shifted = v << -shift;
        } else {
            shifted = v >> shift;
        }
        result = shifted;
        offset = bits;
        if (bits < 8) {
            do {
                result = (shifted >> offset) + result;
                offset = bits + offset;
            } while (offset < 8);
        }
        return result;
    }

    /// <summary>
    /// Builds a big-endian 32-bit value from two 16-bit reads and compares it with a fixed
    /// signature. The stream is rewound whatever the answer.
    /// </summary>
    internal unsafe static int PsdTest(stbi__context* s) {
        uint high = (uint)abo(s);
        bool matches = abo(s) + (int)(high * 65536u) == 943870035;
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return matches ? 1 : 0;
    }

    /// <summary>
    /// Bits 128, 64, 32 and 16 of channel select bytes 0, 1, 2 and 3; other bits are ignored.
    /// Example: 0xF0 copies all four bytes, and 0x80 copies only byte 0.
    /// </summary>
    internal unsafe static void CopyChannels(int channel, byte* dest, byte* src) {
        if ((channel & 128) != 0) {
            *(byte*)dest = *(byte*)src;
        }
        if ((channel & 64) != 0) {
            *(byte*)((nint)dest + 1) = *(byte*)((nint)src + 1);
        }
        if ((channel & 32) != 0) {
            *(byte*)((nint)dest + 2) = *(byte*)((nint)src + 2);
        }
        if ((channel & 16) != 0) {
            *(byte*)((nint)dest + 3) = *(byte*)((nint)src + 3);
        }
    }

    internal unsafe static int PicTest(stbi__context* s) {
        int result = aew(s);
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return result;
    }

    internal unsafe static int GifTest(stbi__context* s) {
        int result = afc(s);
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return result;
    }

    /// <summary>
    /// Writes the pixels of one code into the frame. It recurses through the prefix chain so the
    /// string comes out first character first, then advances the output position across rows and
    /// passes.
    /// </summary>
    internal unsafe static void GifOutCode(stbi__gif* g, ushort code) {
        byte* color;
        byte* target;
        int lineLimit, currentY, step, row;
        // Each code has a 4-byte entry starting at 2088: a signed 16-bit prefix, then bytes of
        // which the one at 2091 indexes the palette. A negative prefix ends the chain, and
        // recursion depth equals the chain length.
        short prefix = *(short*)(code * 4 + (nint)g + 2088);
        if (prefix >= 0) {
            GifOutCode(g, (ushort)(prefix));
        }
        row = *(int*)((nint)g + 18508);
        // Once the row offset at 18508 reaches the limit at 18500, nothing is written and the
        // position no longer advances.
        if (row < *(int*)((nint)g + 18500)) {
            target = (byte*)(*(int*)((nint)g + 8) + row + *(int*)((nint)g + 18504));
            color = (byte*)(*(byte*)(code * 4 + (nint)g + 2091) * 4 + *(int*)((nint)g + 18472));
            // A palette entry with alpha below 128 leaves the pixel as it was. Otherwise the entry
            // is copied with bytes 0 and 2 swapped.
            if (*(byte*)((nint)color + 3) >= 128u) {
                *(byte*)target = *(byte*)((nint)color + 2);
                *(byte*)((nint)target + 1) = *(byte*)((nint)color + 1);
                *(byte*)((nint)target + 2) = *(byte*)color;
                *(byte*)((nint)target + 3) = *(byte*)((nint)color + 3);
            }
            *(int*)((nint)g + 18504) = *(int*)((nint)g + 18504) + 4;
            // The column offset at 18504 moves 4 bytes per pixel. At the limit held at 18496 it
            // returns to the start at 18488, and the row offset grows by the step at 18480.
            if (*(int*)((nint)g + 18504) >= *(int*)((nint)g + 18496)) {
                *(int*)((nint)g + 18504) = *(int*)((nint)g + 18488);
                *(int*)((nint)g + 18508) = *(int*)((nint)g + 18508) + *(int*)((nint)g + 18480);
                currentY = *(int*)((nint)g + 18508);
                lineLimit = *(int*)((nint)g + 18500);
                // Past the last row, while the counter at 18476 is still positive, the step
                // becomes (1 << counter) times the value at 18512. The row restarts at 18492 plus
                // half that step, and the counter drops by one. Example: counter 3 with 4000 gives
                // step 32000 and a row offset of 16000 past the start.
                if (currentY >= lineLimit) {
                    do {
                        step = *(int*)((nint)g + 18476);
                        if (step <= 0) {
                            break;
                        }
                        int newStep = (1 << step) * *(int*)((nint)g + 18512);
                        *(int*)((nint)g + 18480) = newStep;
                        *(int*)((nint)g + 18508) = (newStep >> 1) + *(int*)((nint)g + 18492);
                        *(int*)((nint)g + 18476) = step - 1;
                    } while (*(int*)((nint)g + 18508) >= lineLimit);
                }
            }
        }
    }

    /// <summary>
    /// x0..x1 and y0..y1 are byte offsets into the output at offset 8, not pixel coordinates. x
    /// steps by 4 and y by four times the width held at offset 0. The fill colour is the palette
    /// entry selected by offset 20, written with bytes 0 and 2 swapped and alpha 0.
    /// </summary>
    internal unsafe static void GifFillBackground(stbi__gif* g, int x0, int y0, int x1, int y1) {
        int x;
        byte* pixel;
        int y = 0;
        byte* color = (byte*)(*(int*)((nint)g + 20) * 4 + (nint)g + 40);
        y = y0;
        if (y0 < y1) {
            do {
                x = x0;
                if (x0 < x1) {
                    byte* green;
                    byte* red;
                    stbi__gif* outField;
                    outField = (stbi__gif*)((nint)g + 8);
                    red = (byte*)((nint)color + 2);
                    green = (byte*)((nint)color + 1);
                    do {
                        pixel = (byte*)(x + y + *(int*)outField);
                        *(byte*)pixel = *(byte*)red;
                        *(byte*)((nint)pixel + 1) = *(byte*)green;
                        *(byte*)((nint)pixel + 2) = *(byte*)color;
                        *(byte*)((nint)pixel + 3) = unchecked((byte)0u);
                        x = x + 4;
                    } while (x < x1);
                }
                y = *(int*)g * 4 + y;
            } while (y < y1);
        }
    }

    internal unsafe static int HdrTest(stbi__context* s) {
        int result = afn(s);
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return result;
    }

    /// <summary>
    /// Turns one four-byte shared-exponent pixel into req_comp floats.
    /// </summary>
    internal unsafe static void HdrConvert(float* output, byte* input, int req_comp) {
        float scale;
        byte exponent = *(byte*)((nint)input + 3);
        if (exponent != 0) {
            // Scale is 2^(exponent - 136). Example: exponent 136 gives 1.0, so bytes (10, 20, 30)
            // become 10, 20 and 30, or their mean 20 when one or two components are requested.
            scale = (float)(ldexp((double)1, exponent - 136));
            if (req_comp <= 2) {
                *(float*)output = (float)((double)(float)(*(byte*)((nint)input + 2) + *(byte*)((nint)input + 1) + *(byte*)input) * (double)scale / 3d);
            } else {
                *(float*)output = (float)((double)(uint)(*(byte*)input) * (double)scale);
                *(float*)((nint)output + 4) = (float)((double)(uint)(*(byte*)((nint)input + 1)) * (double)scale);
                *(float*)((nint)output + 8) = (float)((double)(uint)(*(byte*)((nint)input + 2)) * (double)scale);
            }
            // The second slot for 2 components and the fourth for 4 are set to 1.
            if (req_comp == 2) {
                *(float*)((nint)output + 4) = 1f;
            } else if (req_comp == 4) {
                *(float*)((nint)output + 12) = 1f;
            }
        } else {
            // An exponent of 0 gives zeros, with 1 in the same slots as above. Any req_comp
            // outside 1 to 4 leaves output untouched.
            switch (req_comp) {
            case 4:
                *(float*)((nint)output + 12) = 1f;
                *(float*)((nint)output + 8) = 0f;
                *(float*)((nint)output + 4) = 0f;
                *(float*)output = 0f;
                break;
            case 3:
                *(float*)((nint)output + 8) = 0f;
                *(float*)((nint)output + 4) = 0f;
                *(float*)output = 0f;
                break;
            case 2:
                *(float*)((nint)output + 4) = 1f;
                *(float*)output = 0f;
                break;
            case 1:
                *(float*)output = 0f;
                break;
            }
        }
    }

    /// <summary>
    /// Reads the header for size and component count without decoding pixels, rewinding the stream
    /// on every failure path.
    /// </summary>
    internal unsafe static int PsdInfo(stbi__context* s, int* x, int* y, int* comp) {
        uint heightHigh, widthHigh;
        uint signatureHigh = (uint)abo(s);
        if (abo(s) + (int)(signatureHigh * 65536u) != 943870035) {
            *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
            *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
            return 0;
        }
        // The next 16-bit field must be 1.
        if (abo(s) != 1) {
            *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
            *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
            return 0;
        }
        // Skips 6 bytes.
        abm(s, 6);
        // A following 16-bit field above 16 rejects the file.
        if ((uint)abo(s) <= 16u) {
            // Height and then width each come from two 16-bit reads, high half first.
            heightHigh = (uint)abo(s);
            *(int*)y = abo(s) + (int)heightHigh * 65536;
            widthHigh = (uint)abo(s);
            *(int*)x = abo(s) + (int)widthHigh * 65536;
            // Only 8 in the next field and 3 in the one after are accepted, and comp is then
            // reported as 4.
            if (abo(s) != 8) {
                *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
                *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
                return 0;
            }
            if (abo(s) != 3) {
                *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
                *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
                return 0;
            }
            *(int*)comp = 4;
            // The success path returns without rewinding, leaving the stream just after the fields
            // read.
            return 1;
        }
        *(int*)((nint)s + 168) = *(int*)((nint)s + 176);
        *(int*)((nint)s + 172) = *(int*)((nint)s + 180);
        return 0;
    }

    /// <summary>
    /// Space, tab, LF, VT, FF and CR give 1. Every other value, including negative bytes, gives 0.
    /// </summary>
    internal static int IsSpace(sbyte c) {
        int result = 0;
        switch (c) {
        case 32:
        case 9:
        case 10:
        case 11:
        case 12:
        case 13:
            result = 1;
            break;
        }
        return result;
    }

    /// <summary>
    /// Adding 208 and truncating to a byte is c - 48 wrapped modulo 256, so only '0' to '9' land in
    /// 0..9. Example: '5' (53) gives 5, so 1; '/' (47) gives 255, so 0.
    /// </summary>
    internal static int IsDigit(sbyte c) {
        int result;
        if ((byte)(c + 208) > 9u) {
            result = 0;
        } else {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Frees the buffer in the first field, then the buffer at offset 20 only when it is non-null,
    /// and finally the structure itself. imgData must not be used afterwards.
    /// </summary>
    internal unsafe static void ImageDataRGBAFree(ImageDataRGBA* imgData) {
        free(*(void**)imgData);
        uint extraData = (uint)(*(int*)((nint)imgData + 20));
        if (extraData != 0u) {
            free((void*)extraData);
        }
        free((void*)imgData);
    }

    /// <summary>
    /// Carries both the exception that stopped the load and the one raised while cleaning up after
    /// it.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException) {
        throw new e.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new e.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException) {
        throw new e.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// InitializeUninitializer registers DomainUnload through this.
    /// </summary>
    internal static void RegisterModuleUninitializer(System.EventHandler handler) {
        e.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Rebuilds a System.Guid from the 16-byte native layout: a 32-bit field, two 16-bit fields,
    /// then eight single bytes, read in that order.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static System.Guid FromGuid(_GUID* guid) {
        return new System.Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
    }

    /// <summary>
    /// True only when __scrt_native_dllmain_reason is greater than 1.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() {
        int isSafe;
        if (__scrt_native_dllmain_reason > 1) {
            isSafe = 1;
        } else {
            isSafe = 0;
        }
        return isSafe != 0;
    }

    [System.Security.SecuritySafeCritical]
    internal unsafe static int KeepAliveCallback(void* cookie) {
        System.GC.KeepAlive((object)int.MaxValue);
        return default(int);
    }

    /// <summary>
    /// NativeExitCallback clears us and uz, so after it runs this can again report that native
    /// initialization is needed.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool NeedsNativeInit() {
        int needed;
        if (agm() && !us || agn() && !uz && (int)__scrt_current_native_startup_state == 0) {
            needed = 1;
        } else {
            needed = 0;
        }
        return (byte)needed != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool GetInitFlag() {
        return uq;
    }

    /// <summary>
    /// Each Reset method puts one module-state field back to 0 or false and takes no lock.
    /// </summary>
    internal static void ResetInitialized() {
        initialized = 0;
    }

    internal static void ResetUninitialized() {
        uninitialized = 0;
    }

    internal static void ResetIsDefaultDomain() {
        isDefaultDomain = false;
    }

    internal static void ResetPerAppDomainProgress() {
        perAppDomainProgress = (e.Progress)0;
    }

    internal static void ResetPerProcessProgress() {
        perProcessProgress = (e.Progress)0;
    }

    internal static void ResetVtablesProgress() {
        vtablesProgress = (e.Progress)0;
    }

    internal static void ResetNativeProgress() {
        nativeProgress = (e.Progress)0;
    }

    /// <summary>
    /// The message is stored first, so a failure reported through GetErrorMessage names this stage.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static void InitializeDefaultAppDomain(e.LanguageSupport* self) {
        SetErrorMessage((ko*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        agq();
    }

    /// <summary>
    /// Records the stage message, then registers DomainUnload so the exit callbacks run when the
    /// domain unloads.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static void InitializeUninitializer(e.LanguageSupport* self) {
        SetErrorMessage((ko*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new System.EventHandler(DomainUnload));
    }

    /// <summary>
    /// Runs the app-domain exit callbacks; DomainUnload and Cleanup call it.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void RunAppExitCallbacks() {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the native exit callbacks and clears us and uz so later checks see native state as
    /// gone. Always returns 0.
    /// </summary>
    [System.Security.SecurityCritical]
    internal unsafe static int NativeExitCallback(void* cookie) {
        _exit_callback();
        us = false;
        // _cexit and the startup-state reset happen only while uw is set. Clearing uw makes a
        // second call skip them.
        if (uw) {
            _cexit();
            __scrt_current_native_startup_state = (__scrt_native_startup_state)0;
            uw = false;
        }
        uz = false;
        return 0;
    }

    /// <summary>
    /// Unload handler that runs the exit callbacks at most once, and only after initialization.
    /// </summary>
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static void DomainUnload(object sender, System.EventArgs args) {
        // Interlocked.Exchange lets only the first caller past this point; later calls see 1 and
        // return.
        if (initialized != 0 && System.Threading.Interlocked.Exchange(ref uninitialized, 1) == 0) {
            // The shared count ut is decremented before the callbacks run. ahh runs after them,
            // and only for the call that brought the count to zero.
            bool lastReference = System.Threading.Interlocked.Decrement(ref ut) == 0;
            RunAppExitCallbacks();
            if (lastReference) {
                ahh();
            }
        }
    }

    /// <summary>
    /// Undoes the count taken in InitializeLanguageSupport and runs the exit callbacks. Any
    /// exception it raises is rethrown as a nested load exception that keeps innerException.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal unsafe static void Cleanup(e.LanguageSupport* self, System.Exception innerException) {
        try {
            bool lastReference = System.Threading.Interlocked.Decrement(ref ut) == 0;
            RunAppExitCallbacks();
            if (lastReference) {
                ahh();
            }
        } catch (System.Exception nestedException) {
            ThrowNestedModuleLoadException(innerException, nestedException);
        } catch {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [System.Security.SecurityCritical]
    internal unsafe static e.LanguageSupport* ConstructLanguageSupport(e.LanguageSupport* self) {
        AllocErrorMessageHandle((ko*)self);
        return self;
    }

    [System.Security.SecurityCritical]
    internal unsafe static void DestroyLanguageSupport(e.LanguageSupport* self) {
        FreeErrorMessageHandle((ko*)self);
    }

    /// <summary>
    /// Sets the default failure message, takes one count on ut, then calls ahe. On any failure it
    /// undoes the count if it was taken and throws a ModuleLoadException carrying the latest stored
    /// message.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static void InitializeLanguageSupport(e.LanguageSupport* self) {
        bool counted = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try {
            // Later SetErrorMessage calls replace this text, and the catch reports whichever one
            // was stored last.
            SetErrorMessage((ko*)self, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in a finally inside a constrained region, so an asynchronous
            // abort cannot separate it from setting counted. counted then tells the catch whether
            // Cleanup must undo it.
            try {
            } finally {
                System.Threading.Interlocked.Increment(ref ut);
                counted = true;
            }
            ahe(self);
        } catch (System.Exception exception) {
            if (counted) {
                Cleanup(self, exception);
            }
            // Cleanup runs before the throw. If Cleanup itself fails, its nested exception is
            // thrown instead of this one.
            ThrowModuleLoadException(GetErrorMessage((ko*)self), exception);
        } catch {
            if (counted) {
                Cleanup(self, null);
            }
            ThrowModuleLoadException(GetErrorMessage((ko*)self), (System.Exception)(null));
        }
    }

    /// <summary>
    /// The first 32-bit field of ko holds a GCHandle as an integer, so AllocErrorMessageHandle must
    /// have run first. Returns the string SetErrorMessage last stored, or null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static string GetErrorMessage(ko* self) {
        nint pointer = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        return (string)handle.Target;
    }

    /// <summary>
    /// Replaces the handle's target with t, so only the latest message is kept.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal unsafe static ko* SetErrorMessage(ko* self, string t) {
        nint pointer = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Target = (object)t;
        return self;
    }

    /// <summary>
    /// Frees the handle and zeroes the field. Get and Set must not be called afterwards, since the
    /// field no longer holds a handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static void FreeErrorMessageHandle(ko* self) {
        nint pointer = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores it in the first field, which keeps
    /// the message string reachable between Set and Get.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal unsafe static ko* AllocErrorMessageHandle(ko* self) {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(int*)self = (int)handle.ToPointer();
        return self;
    }

    /// <summary>
    /// Forwards to the overload that takes a uint count, reinterpreting the int count as unsigned.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal unsafe static void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor) {
        __ehvec_dtor(ptr, size, (uint)(count), destructor);
    }

    /// <summary>
    /// Returns the GCHandle boxed as a ValueType, or null when lockHandle is null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static System.ValueType GetLockHandle() {
        if (lockHandle != null) {
            nint pointer = new System.IntPtr((void*)lockHandle);
            return (System.ValueType)(System.Runtime.InteropServices.GCHandle.FromIntPtr(pointer));
        }
        return default(System.ValueType);
    }

    /// <summary>
    /// Clears the raw handle before ahu receives the new lock object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static void SetLockObject(object value) {
        lockHandle = default(void*);
        ahu(value);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLockInitialized() {
        int hasLock;
        if (ahv() == null) {
            hasLock = 0;
        } else {
            hasLock = 1;
        }
        return (byte)hasLock != 0;
    }

    /// <summary>
    /// The first reference creates the lock object and resets the count to 0 before incrementing it
    /// to 1. Later calls only increment.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void AddLockReference() {
        if (!IsLockInitialized()) {
            SetLockObject(new object());
            lockCount = 0;
        }
        lockCount = lockCount + 1;
    }

    /// <summary>
    /// ahw runs when the count reaches 0. A call with the count already at 0 takes it to -1 without
    /// running ahw.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void RemoveLockReference() {
        lockCount = lockCount - 1;
        if (lockCount == 0) {
            ahw();
        }
    }

    /// <summary>
    /// Monitor.Enter and Monitor.Exit on the object from ahv. Each Enter needs a matching Exit on
    /// the same thread.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnterLock() {
        System.Threading.Monitor.Enter(ahv());
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLock() {
        System.Threading.Monitor.Exit(ahv());
    }

    /// <summary>
    /// Enters only when a lock object exists. The result tells the caller whether a matching
    /// TryExitLock is needed.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool entered = false;
        if (IsLockInitialized()) {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool exited = false;
        if (IsLockInitialized()) {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Adds a reference and reports whether a lock object now exists. DeleteLock below releases
    /// that reference.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool InitializeLock() {
        AddLockReference();
        return IsLockInitialized();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void DeleteLock() {
        RemoveLockReference();
    }

    /// <summary>
    /// Appends func to an exit list whose encoded begin and end pointers and capacity are passed
    /// in, growing the block when it is full. Returns 0 on success and -1 when func is null, no
    /// lock exists or memory runs out.
    /// </summary>
    [System.Security.SecurityCritical]
    internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e) {
        bool expected = true;
        delegate*<void>* end;
        delegate*<void>* begin;
        uint count;
        uint bytes;
        uint growth;
        uint increment;
        int usedBytes;
        delegate*<void> registered = null;
        if (func == null) {
            return -1;
        }
        // Without a lock object nothing is registered and -1 is returned.
        if (TryEnterLock() == expected) {
            try {
                try {
                    // Both list ends are stored encoded and are decoded before use.
                    begin = (delegate*<void>*)DecodePointer(*(void**)__ponexitbegin_e);
                    end = (delegate*<void>*)DecodePointer(*(void**)__ponexitend_e);
                    usedBytes = (int)((nint)end - (nint)begin);
                    // Growth is triggered when the used entries (bytes / 4) reach the capacity.
                    // Example: capacity 32 with 32 used makes 31 < 32 true, so the list grows.
                    if ((uint)(*(int*)__pexit_list_size - 1) < (uint)(usedBytes >>> 2)) {
                        System.IntPtr newBlock;
                        try {
                            // The block grows by its current byte size but by no more than 2048
                            // bytes (512 entries), and the capacity rises by the same number of
                            // entries. Example: 32 entries (128 bytes) become a 256-byte block
                            // with capacity 64; 1024 entries gain 2048 bytes for capacity 1536.
                            bytes = (uint)(*(int*)__pexit_list_size * 4);
                            if (bytes < 2048u) {
                                growth = bytes;
                            } else {
                                growth = 2048u;
                            }
                            newBlock = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr((void*)begin), new System.IntPtr((int)(bytes + growth)));
                            // end is rebuilt from the byte offset because ReAllocHGlobal may move
                            // the block.
                            end = (delegate*<void>*)((nint)newBlock.ToPointer() + usedBytes);
                            begin = (delegate*<void>*)newBlock.ToPointer();
                            count = (uint)(*(int*)__pexit_list_size);
                            if (512u < count) {
                                increment = 512u;
                            } else {
                                increment = count;
                            }
                            *(int*)__pexit_list_size = (int)(count + increment);
                        } catch (System.OutOfMemoryException) {
                            // If the larger block is not available, the retry asks for room for
                            // just two more entries.
                            newBlock = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr((void*)begin), new System.IntPtr(*(int*)__pexit_list_size * 4 + 8));
                            // end moves by the same distance the block moved.
                            end = (delegate*<void>*)((nint)newBlock.ToPointer() - (nint)begin + (nint)end);
                            begin = (delegate*<void>*)newBlock.ToPointer();
                            *(int*)__pexit_list_size = *(int*)__pexit_list_size + 2;
                        }
                    }
                    *(int*)end = (int)(void*)func;
                    // func is stored in the free slot and end advances one 4-byte slot. Both ends
                    // are then stored encoded again.
                    end = (delegate*<void>*)((nint)end + 4);
                    registered = func;
                    *(int*)__ponexitbegin_e = (int)EncodePointer((void*)begin);
                    *(int*)__ponexitend_e = (int)EncodePointer((void*)end);
                } catch (System.OutOfMemoryException) {
                }
            } finally {
                // If memory runs out on the retry, the error is swallowed, registered stays null
                // and -1 is returned. The finally releases the lock in every case.
                TryExitLock();
            }
            if (registered != null) {
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Sets up an empty process-level list. The 128-byte block holds 32 four-byte entries, vj and
    /// vn both get its encoded address, and vk becomes 32. Returns 0, allocating nothing, when the
    /// lock cannot be set up.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static int _initatexit_m() {
        bool expected = true;
        int result = 0;
        if (InitializeLock() == expected) {
            System.IntPtr block = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            vj = (delegate*<void>*)EncodePointer(block.ToPointer());
            vn = vj;
            vk = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup for the app-domain list. It returns 1 even when the lock could not be set up, in
    /// which case the list fields stay unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static int _initatexit_app_domain() {
        bool expected = true;
        if (InitializeLock() == expected) {
            System.IntPtr block = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle() {
        return typeof(e.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the incoming value as a metadata token of this module, resolves it to a method and
    /// returns that method's native entry point.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
        System.IntPtr pointer;
        System.RuntimeMethodHandle handle;
        System.ModuleHandle module = GetThisModuleHandle();
        handle = module.ResolveMethodHandle((int)(void*)methodToken);
        pointer = handle.GetFunctionPointer();
        return (delegate*<void*>)(pointer.ToPointer());
    }
}
