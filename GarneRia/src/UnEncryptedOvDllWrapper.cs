#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Text;

#endregion

namespace GarneRia
{
    /// <summary>
    /// Class to provide Object Video OnBoard DLL Interface
    /// </summary>
    public class UnEncryptedOvDllWrapper : IGarneRia
    /// <summary>
    /// Class to provide the object video onboard wrapper for un encrypted object video dll
    /// </summary>
    /// <seealso cref="T:GarneRia.IGarneRia"/>
    {
        /// <summary>
        /// DLL name
        /// </summary>
        public const string DLL_NAME = "ObjectVideoOnBoard.dll";

        #region Callbacks
        /// <summary>
        /// Holds the native pointers for the five callbacks. Its fields persist across calls to
        /// RegisterCallbacks, so a callback passed as null there keeps whatever pointer an earlier
        /// call stored.
        /// </summary>
        OV_CallbackFxns callbacks;         // callback functions for the onboard library
        #endregion Callbacks

        #region AppData
        /// <summary>
        /// Calls this method
        /// </summary>
        /// <param name="appData">Pass by reference app data</param>
        [DllImport("ImageSupport.dll", ExactSpelling = true)]
        public static extern void ImageSupportSetup(ref byte appData);              // appData is changed and can't be constant
        #endregion AppData

        #region Library Resource API

        /// <summary>
        /// Get the number of system memory resources required for this library version and battery cycle
        /// Call this function to get the number of required heaps (memory resources). After retrieving 
        /// this value, you should allocate an area of memory that is appropriately aligned and at least 
        /// the size given by the sum of the size variable in each of the OV_MemoryResource structures. 
        /// You should then call OV_GetMemoryResourceList() to retrieve the information needed to 
        /// subsequently pass to OV_Initialize().
        /// </summary>
        /// <returns>The number of memory resources</returns>          
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OV_GetMemoryResourceCount();

        /// <summary>
        /// Gets the memory resource list
        /// Calling this function will fill the pMemRes MemoryResources structure with information 
        /// needed to pass in to OV_Initialize(). This information includes the number of memory resources 
        /// and the size each memory resource should be. To determine the number of memory resources and 
        /// required heap size, this function takes as input a ovConfig parameter. The ovconfig parameter 
        /// needs to reflect the system configuration to be initialized with on the call to this function.
        /// </summary>
        /// <param name="ovConfig">OV config</param>       
        /// <returns>The Memory Resource List</returns>            
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OV_GetMemoryResourceList(OV_SystemConfig config, out OV_MemoryResources pMemRes);

        /// <summary>
        /// Initializes this instance
        /// To initialize a library instance, you must provide it with previously allocated runtime memory and 
        /// an unlock key (key and keyLen). The call to initialize the library may require the storage memory 
        /// pointer to point to a valid persistent storage area if a non-null persistent storage area was 
        /// provided in the OVR_StorageConfig structure on onboard system initialization. During the execution 
        /// of the initialize call, the library will make a storage read call to determine the links to 
        /// configuration data and library version history that is stored in persistent storage.
        /// </summary>
        /// <param name="ovConfig">OV config</param>
        /// <param name="pMemRes">Memory resource</param>
        /// <param name="pKey">P key.</param>
        /// <param name="keyLen">Length of the key</param>
        /// <param name="segId">Segment id</param>    
        /// <returns>The handle </returns>  
        ///  To destroy a library instance and release all associated memory resources, call the 
        /// destroy function passing in the library instance handle. If a persistent storage 
        /// memory resource was provided during library initialization, this call will cause the 
        /// library instance to do a storage write call to save data in persistent storage to 
        /// be saved across power cycles. You may re-initialize the library instance if desired 
        /// by destroying it, and then calling OV_Initialize() on the original library instance again.
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OV_Initialize(OV_SystemConfig config, out OV_MemoryResources pMemRes,
             int numResources, ref byte pKey, int keyLen, int segId);

        /// <summary>
        /// OVs the dispose.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The dispose</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_Dispose(IntPtr ovHandle);

        #endregion Library Resource API

        #region Library Configure

        /// <summary>
        /// Get RAM heap size.
        /// 
        /// The recommended size for internal RAM heap (used to store rules, views, etc) is a minimum of 128kB
        /// 
        /// This will return a size recommendation based on the available system memory and the
        /// number of rules, views, inputs, outputs, and listeners that will be supported when the library
        /// is executed. If a persistent storage area is backing the provided stBase memory and it has been
        /// properly formatted by initializing the library with the system, the library will return the size
        /// required to format the memory with any currently configured persistent data (rules, views) restored
        /// 
        /// </summary>
        /// <param name="ovHandle">Handle.</param>
        /// <param name="pStBase">Storage base.</param>
        /// <param name="stSize">Storage size.</param>
        /// <param name="pKey">Unlock key.</param>
        /// <param name="keyLen">Unlock key length.</param>
        /// <returns>The required RAM heap size in bytes.</returns> 
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern Int32 OV_GetHeapSize(IntPtr ovHandle, byte* pStBase, int stSize, 
            ref byte pKey, int keyLen);

        /// <summary>
        /// Set heaps for the library instance.
        /// 
        /// The recommended size for internal RAM heap (used to store rules, views, etc) is a minimum of 128kB.
        /// 
        /// If a persistent storage memory resource was associated with the library instance during instance
        /// creation, and if new heaps are created which delete any currently stored persistent data, this function
        /// will cause persistent storage to be written (see Library_Initialization)
        /// </summary>
        /// <param name="ovHandle">Handle.</param>
        /// <param name="pHeapBase">Heap base.</param>
        /// <param name="heapSize">Heap size.</param>
        /// <param name="pStorageBase">Storage base.</param>
        /// <param name="storageSize">Storage size.</param>
        /// <returns>If the function succeeds, the return value is nonzero.</returns>
        /// <code>
        /// IntPtr heap = Marshal.AllocHGlobal(memRes.heapSize);
        /// IntPtr storageBase = IntPtr.Zero;
        /// OV.OV_SetHeap(ovHandle, heap, memRes.heapSize, storageBase, 0);
        /// </code> 
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern Int32 OV_SetHeap(IntPtr ovHandle, byte* pHeapBase, Int32 heapSize, byte* pStorageBase, Int32 storageSize);

        #endregion Library Configure

        #region Video Frame API

        /// <summary>
        /// Video buffer frame requested
        /// </summary>
        /// <param name="ovHandle">OV handle</param>
        /// <returns>The number of bytes of video data is required to run the next frame of analytics</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OV_VideoBufferFrameRequested(IntPtr ovHandle);

        /// <summary>
        /// Sets the inputs
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pVideoFrame">The p video frame.</param>
        /// <param name="pVideoBufferFrame">The p video buffer frame.</param>
        /// <param name="pCurTime">The p current time.</param>
        /// <param name="streamJpeg">if set to <c>true</c> [stream jpeg].</param>
        /// <returns>Zero error, otherwise the number bytes required to run the next frame of analytics (OV_VideoBufferFrameRequested()).</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int OV_SetInputs(IntPtr ovHandle, out OV_VideoFrame pVideoFrame, out OV_VideoBufferFrame pVideoBufferFrame, long* pCurTime, Boolean streamJpeg);

        /// <summary>
        /// Processes the frame
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="diffnl">The diffnl.</param>
        /// <returns>The process frame</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OV_ProcessFrame(IntPtr ovHandle, uint diffnl);

        #endregion Video Frame API

        #region Library Version

        /// <summary>
        /// Gets the library version
        /// </summary>
        /// <returns>The library version</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OV_GetLibraryVersion();

        #endregion Library Version

        #region Settings

        /// <summary>
        /// Sets the parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The parameter status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetParameter(IntPtr ovHandle, OV_PARAMETER_KEY parameterKey, IntPtr voidPointer);

        /// <summary>
        /// Gets the parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The parameter status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetParameter(IntPtr ovHandle, OV_PARAMETER_KEY parameterKey, IntPtr voidPointer);


        /// <summary>
        /// Calling this function causes the library to write parameter settings to non-volatile storage, if non-volatile storage was configured.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The save parameters</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SaveParameters(IntPtr ovHandle);



        /// <summary>
        /// This API function provides a method to set a numbered parameter using the numeric value assigned to the parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The set number parameter</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetNumberedParameter(IntPtr ovHandle, uint parameterKey, IntPtr voidPointer);


        /// <summary>
        /// This API function provides a method to retrieve a numbered parameter using the numeric value assigned to the parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The get number parameter</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetNumberedParameter(IntPtr ovHandle, uint parameterKey, IntPtr voidPointer);





        /// <summary>
        /// This API function sets system schedule time values.
        //To enable the schedule functionality, use the OV_SetParameter() API function with the OV_KEY_SCHEDULE_ENABLED key.
        //Since the hhmm parameters are 24 hour times they must be one of the following 
        //0, 30, 100, ... 2330 (i.e.large jumps are not allowed) and 2400
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="day">The day.</param>        
        /// <param name="MillisOfDay">Value of the millis of day.</param>
        /// <returns>The set schedule time</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetScheduleTime(IntPtr ovHandle, OV_DAY_OF_WEEK day, uint MillisOfDay);

        /// <summary>
        /// Determines whether [is forensics streaming enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The forensics streaming enabled</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsForensicsStreamingEnabled(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is sensor activated].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The sensor activated</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsSensorActivated(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is metadata output allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The metadata output allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsMetadataOutputAllowed(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is Multi Viewallowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>A bool indicating multi view allowed?</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsMultiViewAllowed(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is frame stabilization enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The frame stabilization enabled</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsFrameStabilizationEnabled(IntPtr ovHandle);



        /// <summary>
        /// Sets the forensics streaming.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>
        /// <returns>The forensics streaming status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetForensicsStreaming(IntPtr ovHandle, Int32 ovBool);

        /// <summary>
        /// Sets factory defaults
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>    
        /// <returns>Set factory reset status</returns> 
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_FactoryReset(IntPtr ovHandle);

        /// <summary>
        /// Informs the library whether it's network connection is up or not. If connected, the AD timestamp will be 
        /// based on network time queried from NTP servers. If disconnected, it will be based on the SDK tick counter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="isConnected">Bool value 0/1 signifying network connectivity states.</param>
        /// <returns>Indicates whether function succeeded or not.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetConnected(IntPtr ovHandle, Int32 isConnected);

        /// <summary>
        /// Queries the library how it whether library thinks it has an internet connection or not.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>A boolean integer 1 for connected and 0 for not connected.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsConnected(IntPtr ovHandle);



        /// <summary>
        /// Sets the alert streaming.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>
        /// <returns>The alert streaming status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetAlertStreaming(IntPtr ovHandle, Int32 ovBool);

        /// <summary>
        /// Determines whether [is alert streaming enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The alert streaming enabled</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsAlertStreamingEnabled(IntPtr ovHandle);
        #endregion Settings

        #region Storage APIs
        /// <summary>
        /// Sets the storage access.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="storageType">Type of the storage.</param>
        /// <param name="IsAccessAllowed">if set to <c>true</c> [is access allowed].</param>
        /// <returns>The storage access status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetStorageAccess(IntPtr ovHandle, OV_STORAGE_TYPE storageType, Int32 IsAccessAllowed);
        #endregion

        #region Default Parameters/Default View/Frame Stablization

        /// <summary>
        /// Sets the default parameters.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The default parameters</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetDefaultParameters(IntPtr ovHandle);


        /// <summary>
        /// Sets the generate default view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        /// <returns>The generate default view</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetGenerateDefaultView(IntPtr ovHandle, Int32 isEnabled);



        /// <summary>
        /// Sets the frame stabilization.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>        
        /// <returns>The frame stabilization status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetFrameStabilization(IntPtr ovHandle, Int32 ovBool);

        #endregion Default Parameters/Default View/Frame Stablization

        #region Sensor calibration
        /// <summary>
        /// Turns on OV-Human kind of classification and tracking and turns off normal analytics.
        /// To calibrate before hand, construct OV_CalibrationSample (You can do this offline. You must 
        /// have a particular scene in mind when providing these calibration data points).
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pCalibrationSamples">The calibration samples.</param>
        /// <param name="numSamples">The number samples.</param>
        /// <returns>The enable people only tracker status.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_EnablePeopleOnlyTracker(IntPtr ovHandle, IntPtr pCalibrationSamples, uint numSamples);

        /// <summary>
        /// Turns off OV-Human kind of classification and tracking and turns on normal analytics.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The disable people only tracker status.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_DisablePeopleOnlyTracker(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is sensor calibrated].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The sensor calibrated status.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsSensorCalibrated(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is people only trackerallowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>A bool indicating whether people only tracker is allowed?</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsPeopleOnlyTrackerAllowed(IntPtr ovHandle);

        #endregion Sensor calibration

        #region Info APIs
        /// <summary>
        /// Gets the type of the license.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="LicenseName">Name of the license.</param>
        /// <param name="bufferLength">Length of the buffer.</param>
        /// <returns>The license type</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetLicenseType(IntPtr ovHandle, IntPtr LicenseName, Int32 bufferLength);

        /// <summary>
        /// Gets the unique library ID.
        /// </summary>
        /// <param name="pLibId">The p lib id.</param>
        /// <returns>The unique library from library ID Status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetUniqueLibraryID(IntPtr pLibId);

        /// <summary>
        /// Gets the state of the day night.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="DayNightState">State of the day night.</param>
        /// <returns>day or night</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetDayNightState(IntPtr ovHandle, out OV_DAY_NIGHT_STATE DayNightState);
    
        /// <summary>
        /// Determines whether [is counting sensor].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The counting sensor</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsCountingSensor(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is target output allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The target allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsTargetOutputAllowed(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is flow violation enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>       
        /// <returns>The flow allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsFlowViolationEnabled(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is forensics allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The forensics allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsForensicsAllowed(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is change monitor enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The change monitor allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsChangeMonitorEnabled(IntPtr ovHandle);

        /// <summary>
        /// Determines whether [is change monitor allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The change monitor allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_IsChangeMonitorAllowed(IntPtr ovHandle);
        #endregion Info APIs

        #region View Functions

        /// <summary>
        /// Adds the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>The add view from Add View status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_AddView(IntPtr ovHandle, out OV_View ovView);

        /// <summary>
        /// Forces the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>The force view</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_ForceView(IntPtr ovHandle, out OV_View ovView);


        /// <summary>
        /// Deletes the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>The delete view status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_DeleteView(IntPtr ovHandle, out OV_View ovView);

        /// <summary>
        /// Updates the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>The update view status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_UpdateView(IntPtr ovHandle, out OV_View ovView);

        /// <summary>
        /// Gets all views.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <param name="i">The i.</param>
        /// <returns>The all view value</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetAllViews(IntPtr ovHandle, IntPtr ovView, Int32 i);

        /// <summary>
        /// Gets the view snapshot.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pView">The p view.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer.</param>
        /// <param name="sizeOfBuffer">Size of the buffer.</param>
        /// <returns>The view snapshot value</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetViewSnapshot(IntPtr ovHandle, IntPtr pView, IntPtr pSnapshotBuffer, UInt32 sizeOfBuffer);



        /// <summary>
        /// Gets the view state.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>From get view state return view</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_VIEW_STATE OV_GetViewState(IntPtr ovHandle);


        /// <summary>
        /// Gets the view id
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="data">The data.</param>
        /// <returns>The view Id status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetViewID(IntPtr ovHandle, [In][Out][MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] Byte[] data);

        /// <summary>
        /// Sets the default view id
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="data">The data.</param>
        /// <returns>Set default view Id status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetDefaultViewID(IntPtr ovHandle, IntPtr pGuid);

        /// <summary>
        /// This overload passes the OV_GUID structure by value instead of through a pointer. Both
        /// overloads bind to the same exported entry point.
        /// </summary>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetDefaultViewID(IntPtr ovHandle, OV_GUID ovGuid);

        /// <summary>
        /// Gets the daytime ref snapshot
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view ID.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer.</param>
        /// <param name="sizeOfBuffer">Size of the buffer.</param>
        /// <returns>The get daytime reference snapshot following the return of OV_STATUS</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetDaytimeReferenceSnapshot(IntPtr ovHandle, IntPtr pViewID, IntPtr pSnapshotBuffer, UInt32 sizeOfBuffer);


        /// <summary>
        /// Saves the view
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ViewID">The view ID.</param>
        /// <returns>Save view status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SaveView(IntPtr ovHandle, IntPtr ViewID);



        /// <summary>
        /// Saves all views.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Save all views</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SaveAllViews(IntPtr ovHandle);



        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pView">The p view.</param>
        /// <param name="pViewID">The p view ID.</param>
        /// <returns>Get view status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetView(IntPtr ovHandle, IntPtr pView, IntPtr pViewID);



        /// <summary>
        /// Sets to unknown view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Unknown view status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetToUnknownView(IntPtr ovHandle);





        /// <summary>
        /// Gets the reference video frames.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view ID.</param>
        /// <param name="pRefVideoFrame">The p reference video frame.</param>
        /// <param name="pLenOfRefFrames">The p length of reference frames.</param>
        /// <param name="numOfRefVideoFrames">The number of reference video frames.</param>
        /// <param name="pNumSetRefVideoFrames">The p number set reference video frames.</param>
        /// <returns>The reference video frames</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetReferenceVideoFrames(IntPtr ovHandle, IntPtr pViewID,
            IntPtr pRefVideoFrame, IntPtr pLenOfRefFrames, Int32 numOfRefVideoFrames, out Int32 pNumSetRefVideoFrames);


        /// <summary>
        /// Sets the reference video frames.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view ID.</param>
        /// <param name="pRefVideoFrames">The p reference video frames.</param>
        /// <param name="numOfRefVideoFrames">The number of reference video frames.</param>
        /// <returns>Set reference video frames</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetReferenceVideoFrames(IntPtr ovHandle, IntPtr pViewID,
            IntPtr pRefVideoFrames, Int32 numOfRefVideoFrames);


        /// <summary>
        /// Determines whether [is reference video frames set].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view ID.</param>
        /// <param name="AreReferenceFramesSet">The are reference frames set.</param>
        /// <returns>The is reference video frames set</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_AreReferenceVideoFramesSet(IntPtr ovHandle, IntPtr pViewID,
            out Int32 AreReferenceFramesSet);
        #endregion View Functions

        #region Rule Functions

        /// <summary>
        /// Adds the rule.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRule">The p rule.</param>
        /// <returns>Add rule status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_AddRule(IntPtr ovHandle, out OV_Rule pRule);

        /// <summary>
        /// Adds the rule.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRule">The p rule.</param>
        /// <returns>The add rule</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_AddRule(IntPtr ovHandle, IntPtr pRule);

        /// <summary>
        /// Enables the rule
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="RuleID">The rule to be enabled RuleID</param>
        /// <param name="ovBool">A bool indicating whether to disable or enable the rule.</param>
        /// <returns>Returns a STATUS value.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_EnableRule(IntPtr ovHandle, IntPtr RuleID, Int32 ovBool);

        /// <summary>
        /// Gets the rule
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRuleID">The p rule ID.</param>
        /// <param name="pRule">The p rule.</param>
        /// <returns>Returns a STATUS value</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetRule(IntPtr ovHandle, IntPtr pRuleID, IntPtr pRule);


        /// <summary>
        /// Gets the rules for view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ViewID">The view ID.</param>
        /// <param name="RuleBuffer">The rule buffer.</param>
        /// <param name="MaxRules">The maximum rules.</param>
        /// <returns>The rules for multiple views</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetRulesForView(IntPtr ovHandle, OV_GUID ViewID, out OV_Rule[] RuleBuffer, Int32 MaxRules);

        /// <summary>
        /// Gets the rules for view into a caller-sized unmanaged buffer.
        /// </summary>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OV_GetRulesForView")]
        private static extern Int32 OV_GetRulesForViewBuffer(IntPtr ovHandle, OV_GUID ViewID, IntPtr pRuleBuffer, Int32 MaxRules);


        /// <summary>
        /// Gets the rules for view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ViewID">The view ID.</param>
        /// <param name="pRuleBuffer">The p rule buffer.</param>
        /// <param name="MaxRules">The maximum rules.</param>
        /// <returns>The rules for multiple views</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetRulesForView(IntPtr ovHandle, IntPtr ViewID, IntPtr pRuleBuffer, Int32 MaxRules);

        /// <summary>
        /// Gets all rules for sensor.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="RuleBuffer">The rule buffer.</param>
        /// <param name="MaxRules">The maximum rules.</param>
        /// <returns>All rules for sensors</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetAllRulesForSensor(IntPtr ovHandle, IntPtr RuleBuffer, Int32 MaxRules);


        /// <summary>
        /// Updates the rule
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRule">The p rule.</param>
        /// <returns>The update rule</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_UpdateRule(IntPtr ovHandle, IntPtr pRule);

        /// <summary>
        /// Deletes the rule
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="RuleID">The rule ID.</param>
        /// <returns>The delete rule</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_DeleteRule(IntPtr ovHandle, IntPtr RuleID);


        /// <summary>
        /// Deletes all rules for view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view ID.</param>
        /// <returns>The delete all rules for view.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_DeleteAllRulesForView(IntPtr ovHandle, IntPtr pViewID);

        /// <summary>
        /// Deletes all rules from sensors.        
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The delete all rules from sensor</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_DeleteAllRuleFromSensor(IntPtr ovHandle);

        /// <summary>
        /// Gets the number of rules in view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ViewID">The view ID.</param>
        /// <returns>The rules for view</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetNumberOfRulesInView(IntPtr ovHandle, IntPtr ViewID);

        /// <summary>
        /// Gets the number of rules in sensor.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The number of rules in</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetNumberOfRulesInSensor(IntPtr ovHandle);

        /// <summary>
        /// Gets all allowed rule types.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="RulesAllowed">The rules allowed.</param>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetAllAllowedRuleTypes(IntPtr ovHandle, out OV_RULES_ALLOWED RulesAllowed);

        /// <summary>
        /// Gets all allowed filter types.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="RulesAllowes">The rules allowes.</param>        
        /// <returns>All allowed fits</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetAllAllowedFilterTypes(IntPtr ovHandle, out OV_FILTERS_ALLOWED RulesAllowes);

        /// <summary>
        /// Saves all rules
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The save all rules</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SaveAllRules(IntPtr ovHandle);

        /// <summary>
        /// Sets the rule schedule activation.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>        
        /// <returns>The rule schedule activation</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetRuleScheduleActivation(IntPtr ovHandle, Int32 ovBool);

        /// <summary>
        /// Saves the rules
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRuleID">The p rule ID.</param>        
        /// <returns>Save rules</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SaveRules(IntPtr ovHandle, IntPtr pRuleID);


        /// <summary>
        /// Gets the rule count.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The rule count</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetRuleCount(IntPtr ovHandle);


        /// <summary>
        /// Gets the rules.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRuleBuffer">The p rule buffer.</param>
        /// <param name="MaxRules">The maximum rules.</param>        
        /// <returns>The rules</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetRules(IntPtr ovHandle, IntPtr pRuleBuffer, Int32 MaxRules);


        /// <summary>
        /// Gets the maximum number of rules allowed per view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The maximum number of rules allowed</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetMaxNumOfRulesAllowedPerView(IntPtr ovHandle);


        /// <summary>
        /// Gets the aoi change monitor state.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pRuleID">The p rule ID.</param>
        /// <param name="IsChanged">The is changed.</param>
        /// <returns>The aoi change monitor state</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetAOIChangeMonitorState(IntPtr ovHandle, IntPtr pRuleID, out Int32 IsChanged);
        #endregion Rule Functions

        #region Target Functions

        /// <summary>
        /// Gets the target count.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The target count</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetTargetCount(IntPtr ovHandle);

        /// <summary>
        /// Gets all target data.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="target">The target.</param>
        /// <param name="maxTargets">The maximum targets.</param>
        /// <returns>All targets</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetAllTargetData(IntPtr ovHandle, [In, Out]ref OV_Target target, Int32 maxTargets);

        /// <summary>
        /// Gets the target data for identifier.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="targetId">The target identifier.</param>
        /// <param name="pTargetTrackingdata">The p target trackingdata.</param>
        /// <returns>Targets for Identifier</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetTargetDataForId(IntPtr ovHandle, UInt32 targetId, IntPtr pTargetTrackingdata);


        /// <summary>
        /// Gets the size of the target mask.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="format">The format.</param>
        /// <param name="pTarget">The p target.</param>
        /// <returns>Target for size</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetTargetMaskSize(IntPtr ovHandle, OV_BINARY_MASK_FORMAT format, out OV_Target pTarget);

        /// <summary>
        /// Gets the target mask.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="format">The format.</param>
        /// <param name="targetId">The target identifier.</param>
        /// <param name="pNumPixelsInMask">The p number pixels in mask.</param>
        /// <param name="pMaskBuffer">The p mask buffer.</param>
        /// <param name="maskBufferLength">Length of the mask buffer.</param>
        /// <returns>Targets for mask</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetTargetMask(IntPtr ovHandle, OV_BINARY_MASK_FORMAT format, UInt32 targetId,
            IntPtr pNumPixelsInMask, IntPtr pMaskBuffer, UInt32 maskBufferLength);


        /// <summary>
        /// Resets the targets returned count.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Restore targets count</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_ResetTargetsReturnedCount(IntPtr ovHandle);


        #endregion Target Functions

        #region Event Functions
        /// <summary>
        /// Gets the event occurrences count.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Event occurrence returned count.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetEventOccurrenceCount(IntPtr ovHandle);


        /// <summary>
        /// Gets the event occurrences.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pEvocBuffer">The p evoc buffer.</param>
        /// <param name="maxEvocs">The maximum evocs.</param>        
        /// <returns>Event occurrences</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetEventOccurrences(IntPtr ovHandle, IntPtr pEvocBuffer, Int32 maxEvocs);


        /// <summary>
        /// Resets the events returned count.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Events returned count</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_ResetEventsReturnedCount(IntPtr ovHandle);



        /// <summary>
        /// Gets the licensed classifications.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="licensedClassifications">Licensed classifications.</param>
        /// <param name="arrayCount">Number of elements in the licensedClassifications array.</param>
        /// <returns>Indicates whether the function succeeded or not.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetLicensedClassifications(IntPtr ovHandle, IntPtr licensedClassifications, Byte arrayCount);
        #endregion Event Functions

        #region Slider Functions
        /// <summary>
        /// Gets the slider description.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="sliderType">Type of the slider.</param>
        /// <param name="pSlider">The p slider.</param>
        /// <returns>Slider description null pointer</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetSliderDescription(IntPtr ovHandle, OV_SLIDER_TYPE sliderType,
             IntPtr pSlider);         // out

        /// <summary>
        /// Gets all slider descriptions.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pSliders">The p sliders.</param>
        /// <param name="numSLiders">The number sliders.</param>
        /// <returns>All slider descriptions</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetAllSliderDescriptions(IntPtr ovHandle, IntPtr pSliders, UInt32 numSLiders);      // out

        /// <summary>
        /// Gets the slider position.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="sliderType">Type of the slider.</param>
        /// <param name="sliderPosition">The slider position.</param>
        /// <returns>Slider position NULL</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetSliderPosition(IntPtr ovHandle, OV_SLIDER_TYPE sliderType,
            out OV_SLIDER_POSITION sliderPosition);     // out

        /// <summary>
        /// Sets the slider position.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="sliderType">Type of the slider.</param>
        /// <param name="sliderPosition">The slider position.</param>
        /// <returns>Slider Position STATUS</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetSliderPosition(IntPtr ovHandle, OV_SLIDER_TYPE sliderType,
            OV_SLIDER_POSITION sliderPosition);
        #endregion Slider Functions

        #region Snapshot Functions

        /// <summary>
        /// Gets the snapshot by ID
        /// </summary>
        /// <param name="ovHandle">Handle to the library instance.</param>
        /// <param name="pSnapshotId">Pointer to the ID of the snapshot of interest.</param>
        /// <param name="pSnapshotBuffer">Pointer to the snapshot buffer.</param>
        /// <param name="SnapshotBufferSize">Size of the snapshot buffer.</param>
        /// <returns>A pointer to zero on failure, or the value to the length of the retrieved snapshot buffer. </returns>
        /// <code>
        /// IntPtr testBuffer = Marshal.AllocHGlobal(100);
        ///int retrievedBytes = OV.OV_GetSnapshotByID(ovHandle, testBuffer, 100);
        /// </code>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OV_GetSnapshotByID(IntPtr ovHandle, IntPtr pSnapshotId, IntPtr pSnapshotBuffer, Int32 SnapshotBufferSize);

        /// <summary>
        /// Gets the latest snapshot
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer of type IntPtr.</param>
        /// <param name="snapshotBufferSize">Size of the snapshot buffer of type Int32.</param>
        /// <returns> Pointer to zero on failure, or the value to the length of the retrieved snapshot buffer.</returns>
        /// <code>
        /// IntPtr testBuffer = Marshal.AllocHGlobal(100);
        ///int retrievedBytes = OV.OV_GetLatestSnapshot(ovHandle, testBuffer, 100);
        /// </code>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetLatestSnapshot(IntPtr ovHandle, IntPtr pSnapshotBuffer, Int32 snapshotBufferSize);


        #endregion Snapshot Functions

        #region Message Functions

        /// <summary>
        /// Buffers the messages.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pReceiveBuffer">The p receive buffer.</param>
        /// <param name="receiveBufferSize">Size of the receive buffer.</param>
        /// <returns>Returns a STATUS value.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_BufferMessages(IntPtr ovHandle, IntPtr pReceiveBuffer, UInt32 receiveBufferSize);

        /// <summary>
        /// Handles the messages.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_HandleMessages(IntPtr ovHandle);

        /// <summary>
        /// Generates the messages.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pSendBuffer">The p send buffer.</param>
        /// <param name="sendBufferSize">Size of the send buffer.</param>
        /// <returns>Generate messages count</returns>

        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GenerateMessages(IntPtr ovHandle, IntPtr pSendBuffer, UInt32 sendBufferSize);

        #endregion Message Functions

        #region Forensic Functions
        /// <summary>
        /// Gets the forensics data size
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>Returns the number of bytes needed to hold the data.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetForensicsDataSize(IntPtr ovHandle);
        /// <summary>
        /// Gets the forensics data.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovForensics">The ov forensics.</param>
        /// <returns>Gets forensics data count</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetForensicsData(IntPtr ovHandle, out OV_ForensicsData ovForensics);

        #endregion Forensic Functions

        #region Calibration Functions
        /// <summary>
        /// Enables the people only tracker.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pCalibrationSamples">The p calibration samples.</param>
        /// <param name="numSamples">The number samples.</param>
        /// <returns>The calibrate people only tracker status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_CalibratePeopleOnlyTracker(IntPtr ovHandle, IntPtr pCalibrationSamples,
            uint numSamples);


        /// <summary>
        /// Calibrates the sensor
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pCalibrationSamples">The p calibration samples.</param>
        /// <param name="numSamples">The number samples.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>The calibrate sensor status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_CalibrateSensor(IntPtr ovHandle, IntPtr pCalibrationSamples, uint numSamples,
            OV_CAMERA_VIEW_TYPE viewType);
        /// <summary>
        /// Calibrates the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="pCalibrationSamples">The p calibration samples.</param>
        /// <param name="numSamples">The number samples.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer.</param>
        /// <param name="snapshotBufferLen">Length of the snapshot buffer.</param>
        /// <param name="pSnapshotLengthsBuffer">The p snapshot lengths buffer.</param>
        /// <param name="snapshotLengthsBufferLen">Length of the snapshot lengths buffer.</param>
        /// <returns>The calibrate view returned by calibrate view</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_CalibrateView(IntPtr ovHandle, IntPtr viewID, IntPtr pCalibrationSamples, uint numSamples, 
            OV_CAMERA_VIEW_TYPE viewType, IntPtr pSnapshotBuffer, uint snapshotBufferLen, IntPtr pSnapshotLengthsBuffer, uint snapshotLengthsBufferLen);

        /// <summary>
        /// Calibrates the view raw.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="cameraHeightInFeet">The camera height in feet.</param>
        /// <param name="cameraFocalLengthInMillimeters">The camera focal length in millimeters.</param>
        /// <param name="cameraAngleInDegrees">The camera angle in degrees.</param>
        /// <param name="ccdWidthInMillimeters">The CCD width in millimeters.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>The calibrate view raw</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_CalibrateViewRaw(IntPtr ovHandle, IntPtr viewID, float cameraHeightInFeet, 
            float cameraFocalLengthInMillimeters, float cameraAngleInDegrees, float ccdWidthInMillimeters, OV_CAMERA_VIEW_TYPE viewType);
        /// <summary>
        /// Gets the view calibration raw.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="cameraHeightInFeet">The camera height in feet.</param>
        /// <param name="cameraFocalLengthInMillimeters">The camera focal length in millimeters.</param>
        /// <param name="cameraAngleInDegrees">The camera angle in degrees.</param>
        /// <param name="ccdWidthInMillimeters">The CCD width in millimeters.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>In focal length on millimeters of viewID.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetViewCalibrationRaw(IntPtr ovHandle, IntPtr viewID, ref float cameraHeightInFeet, 
            ref float cameraFocalLengthInMillimeters, ref float cameraAngleInDegrees, ref float ccdWidthInMillimeters, ref OV_CAMERA_VIEW_TYPE viewType);
        /// <summary>
        /// Gets the view calibration.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="pOVCalibrationSamples">The p ov calibration samples.</param>
        /// <param name="numSamples">The number samples.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer.</param>
        /// <param name="pSnapshotBufferLen">The p snapshot buffer body.</param>
        /// <param name="pSnapshotLengthsBuffer">The p snapshot lengths buffer.</param>
        /// <param name="pSnapshotLengthsBufferLen">The p snapshot lengths buffer.</param>
        /// <returns>The view calibration.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetViewCalibration(IntPtr ovHandle, IntPtr viewID, IntPtr pOVCalibrationSamples, ref uint numSamples, ref OV_CAMERA_VIEW_TYPE viewType, IntPtr pSnapshotBuffer, IntPtr pSnapshotBufferLen, IntPtr pSnapshotLengthsBuffer, IntPtr pSnapshotLengthsBufferLen);
        /// <summary>
        /// Gets the estimated human sample.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="imageFootPoint">The image foot point.</param>
        /// <param name="OVHumanSample">The ov human sample.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>Estimated human samples.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetEstimatedHumanSample(IntPtr ovHandle, IntPtr viewID, IntPtr imageFootPoint, IntPtr OVHumanSample, ref OV_CAMERA_VIEW_TYPE viewType);

        /// <summary>
        /// Gets the estimated vehicle sample.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="imageTopCenterPoint">The image top center point.</param>
        /// <param name="directionPoint">The direction point.</param>
        /// <param name="OVVehicleSample">The ov vehicle sample.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>The estimated vehicle sample</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetEstimatedVehicleSample(IntPtr ovHandle, IntPtr viewID, IntPtr imageTopCenterPoint, IntPtr directionPoint, IntPtr OVVehicleSample, ref OV_CAMERA_VIEW_TYPE viewType);

        /// <summary>
        /// Determines whether [is view calibrated] [the specified ov handle].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="isCalibrated">The is calibrated.</param>
        /// <returns>Return statues of IsViewCalibrated.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_IsViewCalibrated(IntPtr ovHandle, IntPtr viewID, ref Int32 isCalibrated);

        /// <summary>
        /// Determines whether [is current view calibrated] [the specified ov handle].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="isCalibrated">The bool "isCalibrated".</param>
        /// <returns>Returns the result of the function as an OV_STATUS type.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_IsCurrentViewCalibrated(IntPtr ovHandle, ref Int32 isCalibrated);
        /// <summary>
        /// Gets the supported view placements.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="viewPlacements">The view placements.</param>        
        /// <param name="arrayCount">The array count.</param>
        /// <returns>Returns zero for the supported view placements</returns> 
        
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetSupportedViewPlacements(IntPtr ovHandle, ref OV_CAMERA_VIEW_TYPE viewPlacements, Byte arrayCount);
        #endregion Calibration Functions

        #region Named Parameters

        /// <summary>
        /// Sets the named parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="key">The key.</param>
        /// <param name="pParam">The param.</param>
        /// <returns>The named parameter</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetNamedParameter(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParam);

        /// <summary>
        /// Gets the named parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="key">The key.</param>
        /// <param name="pParam">The param.</param>
        /// <returns>The named parameter</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)] 
        public static extern OV_STATUS OV_GetNamedParameter(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParam);

        /// <summary>
        /// Gets the named parameter information
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="key">The key.</param>
        /// <param name="pParamInfo">The p parameter information.</param>
        /// <returns>The named parameter information</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetNamedParameterInformation(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParamInfo);

        #endregion Named Parameters

        #region Anonymous Parameters

        /// <summary>
        /// Sets the anonymous parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pParam">The p parameter.</param>
        /// <param name="modifiedParameters">The modified parameters.</param>
        /// <param name="numberModified">The number modified.</param>
        /// <param name="arraySize">Size of the array.</param>
        /// <returns>Anonymous parameter status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetAnonParameter(IntPtr ovHandle, IntPtr pParam, IntPtr modifiedParameters, IntPtr numberModified, Int32 arraySize);

        /// <summary>
        /// Gets the anonymous parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="paramNumber">The parameter number.</param>
        /// <param name="pParam">The p parameter.</param>
        /// <returns>The anonymous parameter</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetAnonParameter(IntPtr ovHandle, UInt32 paramNumber, IntPtr pParam);

        /// <summary>
        /// Gets the anonymous parameter information
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="paramNumber">The parameter number.</param>
        /// <param name="pParamInfo">The p parameter information.</param>
        /// <returns>The anonymous parameter information</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetAnonParameterInformation(IntPtr ovHandle, UInt32 paramNumber, IntPtr pParamInfo);

        /// <summary>
        /// Gets the anonymous parameters
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="paraNumberArray">The para number array.</param>
        /// <param name="pParamArray">The p parameter array.</param>
        /// <param name="numArrayElements">The number array elements.</param>
        /// <returns>The anonymous parameters</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetAnonParameters(IntPtr ovHandle, IntPtr paraNumberArray, IntPtr pParamArray, UInt32 numArrayElements);

        /// <summary>
        /// Sets the anonymous parameters
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pParamArray">The p parameter array.</param>
        /// <param name="numArrayElements">The number array elements.</param>
        /// <param name="modifiedParameters">The modified parameters.</param>
        /// <param name="numberModified">The number modified.</param>
        /// <param name="arraySize">Size of the array.</param>
        /// <returns>The anonymous parameters</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_SetAnonParameters(IntPtr ovHandle, IntPtr pParamArray, UInt32 numArrayElements, IntPtr modifiedParameters, IntPtr numberModified, Int32 arraySize);

        /// <summary>
        /// Gets the anonymous parameters information
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pParameterArray">The p parameter array.</param>
        /// <param name="arraySize">Size of the array.</param>
        /// <returns>Gets anonymous parameters information</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetAllAnonParametersInfo(IntPtr ovHandle, IntPtr pParameterArray, UInt32 arraySize);

        /// <summary>
        /// Gets total the anonymous parameters.
        /// </summary>
        /// <returns>Gets the total number of parameters.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetTotalAnonParameters();

        /// <summary>
        /// Gets the type of the parameter
        /// </summary>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="type">The type.</param>
        /// <returns>The parameter type</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_GetParameterType(UInt32 parameterNumber, IntPtr type);

        #endregion Anonymous Parameters

        #region Crowd Release Functions

        /// <summary>
        /// Gets the crowd count
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>If the function succeeds, the return value is the count.</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetCrowdCount(IntPtr ovHandle);

        /// <summary>
        /// Gets the crowd data
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="crowdData">The crowd data.</param>
        /// <param name="maxTargetsInCrowd">The maximum targets in crowd.</param>
        /// <returns>Gets the crowd data</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_GetCrowdData(IntPtr ovHandle, [In, Out] ref OV_CrowdData crowdData, Int32 maxTargetsInCrowd);

        /// <summary>
        /// Resets the crowd count
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Reset crowd status</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern OV_STATUS OV_ResetCrowdReturnedCount(IntPtr ovHandle);
        #endregion Crowd Release Functions

        #region Entry Functions

        /// <summary>
        /// Loads the library, decrypt/verifies path files in secure mode
        /// and loads the main dll library.  Upon success, the primary unmanaged
        /// vasnapi function pointers are wrapped to a managed equivelant
        /// </summary>
        /// <param name="unlockKey">The unlock key.</param>
        /// <param name="keyLen">Length of the key.</param>
        /// <param name="arg">The argument.</param>
        /// <returns>
        /// Zero if successful, -1 otherwise
        /// </returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_LoadLibrary([In][MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] Byte[] unlockKey, Int32 keyLen, IntPtr arg);

        /// <summary>
        /// Gets free library.
        /// </summary>
        /// <returns>Gets free library count</returns>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 OV_FreeLibrary();

        /// <summary>
        /// Registers the callbacks.
        /// </summary>
        /// <param name="callbackfxns">The callbackfxns.</param>
        [DllImport("ObjectVideoOnBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void OV_RegisterCallbacks(IntPtr callbackfxns);
        #endregion Entry Functions

        #region Utilities Functions
        /// <summary>
        /// Gets the memory resource count
        /// </summary>
        /// <returns>The number of memory resources</returns>
        public int GetMemoryResourceCount()
        {
            // Call this before OV_GetMemoryResourceList so the caller knows how many memory
            // resources the list will describe.
            return OV_GetMemoryResourceCount();
        }

        /// <summary>
        /// Gets the memory resource list
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="pMemRes">The p memory resource.</param>
        /// <returns>The memory resource list</returns>
        public int GetMemoryResourceList(OV_SystemConfig config, out OV_MemoryResources pMemRes)
        {
            // The config passed here must match the one later given to Initialize, because the
            // resource sizes are computed from it.
            return OV_GetMemoryResourceList(config, out pMemRes);
        }

        /// <summary>
        /// Initializes the object video dll.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="pMemRes">The p memory resource.</param>
        /// <param name="numResources">The number resources.</param>
        /// <param name="pKey">The p key.</param>
        /// <param name="keyLen">Length of the key.</param>
        /// <param name="segId">The segment identifier.</param>
        /// <returns>An IntPtr.</returns>
        public IntPtr Initialize(OV_SystemConfig config, out OV_MemoryResources pMemRes, int numResources, ref byte pKey,
            int keyLen, int segId)
        {
            // pKey is passed by reference to its first byte, so the native side reads keyLen bytes
            // starting there. keyLen must not exceed the length of the array that pKey came from.
            return OV_Initialize(config, out pMemRes, numResources, ref pKey, keyLen, segId);
        }

        /// <summary>
        /// Disposes of the ov handle
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The dispose of the object videoandle</returns>
        public OV_STATUS DisposeOV(IntPtr ovHandle)
        {
            // After this call, ovHandle must not be passed to any other method. Re-initializing
            // needs a fresh call to Initialize.
            return OV_Dispose(ovHandle);
        }

        /// <summary>
        /// Gets the heap size
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pStBase">The p st base.</param>
        /// <param name="stSize">Size of the st.</param>
        /// <param name="pKey">The p key.</param>
        /// <param name="keyLen">Length of the key.</param>
        /// <returns>The required RAM heap size in bytes.</returns>
        public unsafe int GetHeapSize(IntPtr ovHandle, byte* pStBase, int stSize,
            ref byte pKey, int keyLen)
        {
            // pStBase may be null when no persistent storage backs the heap. In that case stSize
            // should be zero.
            return OV_GetHeapSize(ovHandle, pStBase, stSize, ref pKey, keyLen);
        }

        /// <summary>
        /// Sets the heap
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pHeapBase">The p heap base.</param>
        /// <param name="heapSize">Size of the heap.</param>
        /// <param name="pStorageBase">The p storage base.</param>
        /// <param name="storageSize">Size of the storage.</param>
        /// <returns>If the function succeeds, the return value is nonzero.</returns>
        public unsafe int SetHeap(IntPtr ovHandle, byte* pHeapBase, int heapSize, byte* pStorageBase, int storageSize)
        {
            // The heap memory stays owned by the caller and must stay allocated while the handle
            // is in use. The native side keeps the pointer rather than a copy.
            return OV_SetHeap(ovHandle, pHeapBase, heapSize, pStorageBase, storageSize);
        }

        /// <summary>
        /// Video buffer Frame requested
        /// </summary>  
        /// <param name="ovHandle">Handle to the library instance.</param>
        /// <returns>A value that that has a -1 if there is an error. If a 0 is returned, there is no error.</returns>
        /// <code>
        /// handle = OV.OV_Initialize(ovConfig, out memRes, memRes.numResources, ref key, key.Length, 0);
        /// OV.VideoBufferFrameRequested(handle);
        /// </code>
        public int VideoBufferFrameRequested(IntPtr ovHandle)
        {
            // The returned byte count sizes the video buffer handed to SetInputs for the next
            // frame.
            return OV_VideoBufferFrameRequested(ovHandle);
        }

        /// <summary>
        /// Sets the input frame for the OV processing core.  
        /// The onboarding software may also specify the timestamp for the input frame (optional, pass a null pointer for default behavior).        ///  
        /// </summary>
        /// <param name="ovHandle">Handle provided by library when intialized.</param>
        /// <param name="pVideoFrame">The p video frame.</param>
        /// <param name="pVideoBufferFrame">The p video buffer frame.</param>
        /// <param name="pCurTime">A pointer to a time value.</param>
        /// <param name="streamJpeg">If true, and if there is a listener registered for streaming video frames over the comm pipe, send the video frame as a jpeg buffer.</param>
        /// <returns>Zero if success positive numer if input required negative number if error</returns>
        /// <code>
        /// IntPtr buffer = Marshal.AllocHGlobal(2000);
        /// OV_VideoBufferFrame videoBufferFrame = new OV_VideoBufferFrame();
        /// videoBufferFrame.size = (UInt32)memRes.requiredVideoBufferSize;
        /// videoBufferFrame.pVideoBuffer = buffer;
        /// OV.OV_VideoBufferFrameRequested(handle);
        /// OV.OV_SetInputs(handle, out videoFrame, out videoBufferFrame, null, false);
        /// </code>
        public unsafe int SetInputs(IntPtr ovHandle, out OV_VideoFrame pVideoFrame, out OV_VideoBufferFrame pVideoBufferFrame, long* pCurTime, Boolean streamJpeg)
        {
            // pCurTime may be null, in which case the library chooses the timestamp. A nonzero
            // positive return is a byte count for the next frame's buffer, not an error.
            return OV_SetInputs(ovHandle, out pVideoFrame, out pVideoBufferFrame, pCurTime, streamJpeg);
        }

        /// <summary>
        /// Processes the frame.
        /// </summary>
        /// <param name="ovHandle">Handle provided by library when intialized.</param>
        /// <param name="diffnl">The diffrence that will be used for processing compression.</param>
        /// <returns>Zero if success. If the function returns a positive number it is a request for more memory. If a negative number is returned it is an error.</returns>
        /// <code>
        /// OV_VideoFrame videFrame = new OV_VideoFrame();
        /// videFrame.format = OV_VIDEO_FORMAT.OV_VIDEO_FORMAT_GREY;
        /// videFrame.size = inputScalarImage.Length;
        /// videFrame.width = (UInt32)mWidth;
        /// videFrame.height = (UInt32)mHeight;
        /// IntPtr ScalarPointer = Marshal.AllocHGlobal(inputScalarImage.Length);
        /// Marshal.Copy(inputScalarImage, 0, ScalarPointer, inputScalarImage.Length);
        /// videFrame.pVideoFrame = ScalarPointer;
        /// IntPtr buffer = Marshal.AllocHGlobal(2000);
        /// OV_VideoBufferFrame videoBufferFrame = new OV_VideoBufferFrame();
        /// videoBufferFrame.size = (UInt32)memRes.requiredVideoBufferSize;
        /// videoBufferFrame.pVideoBuffer = buffer;
        /// OV.OV_VideoBufferFrameRequested(handle);
        /// OV.OV_SetInputs(handle, out videoFrame, out videoBufferFrame, null, false);
        /// OV.OV_ProcessFrame(ovHandle, 0);
        /// </code>
        public unsafe int ProcessFrame(IntPtr ovHandle, UInt32 diffnl)
        {
            // call the native OV API
            return OV_ProcessFrame(ovHandle, diffnl);
        }

        /// <summary>
        /// Gets the library version
        /// </summary>
        /// <returns>The library version</returns>
        public IntPtr GetLibraryVersion()
        {
            // The returned pointer refers to memory owned by the native library. The caller reads
            // it but must not free it.
            return OV_GetLibraryVersion();
        }

        /// <summary>
        /// Sets the parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The parameter</returns>
        public OV_STATUS SetParameter(IntPtr ovHandle, OV_PARAMETER_KEY parameterKey, IntPtr voidPointer)
        {
            // The cast is a no-op because parameterKey is already of type OV_PARAMETER_KEY.
            return OV_SetParameter(ovHandle, (OV_PARAMETER_KEY)parameterKey, voidPointer);
        }

        /// <summary>
        /// Gets the parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>THe parameter</returns>
        public OV_STATUS GetParameter(IntPtr ovHandle, OV_PARAMETER_KEY parameterKey, IntPtr voidPointer)
        {
            // voidPointer must point to a buffer of the type and size that the key expects. The
            // native side writes into it.
            return OV_GetParameter(ovHandle, parameterKey, voidPointer);
        }

        /// <summary>
        /// Saves the parameters
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>The parameter</returns>
        public OV_STATUS SaveParameters(IntPtr ovHandle)
        {
            return OV_SaveParameters(ovHandle);
        }


        /// <summary>
        /// Sets the numbered parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The numbered parameter</returns>
        public OV_STATUS SetNumberedParameter(IntPtr ovHandle, uint parameterKey, IntPtr voidPointer)
        {
            // The cast to uint has no effect because parameterKey is already a uint.
            return OV_SetNumberedParameter(ovHandle, (uint)parameterKey, voidPointer);
        }


        /// <summary>
        /// Gets the numbered parameter
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="parameterKey">The parameter key.</param>
        /// <param name="voidPointer">The void pointer.</param>
        /// <returns>The numbered parameter</returns>
        public OV_STATUS GetNumberedParameter(IntPtr ovHandle, uint parameterKey, IntPtr voidPointer)
        {
            return OV_GetNumberedParameter(ovHandle, parameterKey, voidPointer);
        }





        /// <summary>
        /// Sets the schedule time
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="day">The day.</param>
        /// <param name="MillisOfDay">The millis of day.</param>
        /// <returns>The schedule time</returns>
        public OV_STATUS SetScheduleTime(IntPtr ovHandle, OV_DAY_OF_WEEK day, uint MillisOfDay)
        {
            // MillisOfDay counts milliseconds from midnight. For example, 13:30 is 13 × 3,600,000
            // + 30 × 60,000 = 48,600,000.
            return OV_SetScheduleTime(ovHandle, day, MillisOfDay);
        }

        /// <summary>
        /// Determines whether [is forensics streaming enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The forensics streaming enabled</returns>
        public Int32 IsForensicsStreamingEnabled(IntPtr ovHandle)
        {
            // Returns an integer flag in which nonzero means enabled, not a managed bool.
            return OV_IsForensicsStreamingEnabled(ovHandle);
        }


        /// <summary>
        /// Determines whether [is sensor activated].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The sensor activated</returns>
        public Int32 IsSensorActivated(IntPtr ovHandle)
        {
            return OV_IsSensorActivated(ovHandle);
        }


        /// <summary>
        /// Determines whether [is metadata output allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The metadata output</returns>
        public Int32 IsMetadataOutputAllowed(IntPtr ovHandle)
        {
            return OV_IsMetadataOutputAllowed(ovHandle);
        }

        /// <summary>
        /// Determines whether [is Multi Viewallowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The Multi View</returns>
        public Int32 IsMultiViewAllowed(IntPtr ovHandle)
        {
            return OV_IsMultiViewAllowed(ovHandle);
        }


        /// <summary>
        /// Determines whether [is frame stabilization enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The stabilization frame</returns>
        public Int32 IsFrameStabilizationEnabled(IntPtr ovHandle)
        {
            return OV_IsFrameStabilizationEnabled(ovHandle);
        }



        /// <summary>
        /// Sets the forensics streaming.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>
        /// <returns>The forensics streaming status.</returns>
        public OV_STATUS SetForensicsStreaming(IntPtr ovHandle, Int32 ovBool)
        {
            // ovBool is an integer flag: 0 turns streaming off and nonzero turns it on.
            return OV_SetForensicsStreaming(ovHandle, ovBool);
        }

        /// <summary>
        /// Tells the library to reset all factory defaults.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The return status of the the FactoryReset method.</returns>
        public OV_STATUS FactoryReset(IntPtr ovHandle)
        {
            return OV_FactoryReset(ovHandle);
        }


        /// <summary>
        /// Tells the library that the networking connection is available.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="isConnected">Boolean value signifying network availability.</param>
        /// <returns>Returns the result of the call.</returns>
        public OV_STATUS SetConnected(IntPtr ovHandle, Int32 isConnected)
        {
            // Pass 1 when the network is up and 0 when it is down. This choice decides whether
            // timestamps come from network time or from the tick counter.
            return OV_SetConnected(ovHandle, isConnected);
        }


        /// <summary>
        /// Queries the library to determine whether it currently believes it has an internet connection.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>A boolean integer 1 or 0.</returns>
        public Int32 IsConnected(IntPtr ovHandle)
        {
            // Returns 1 for connected and 0 for not connected.
            return OV_IsConnected(ovHandle);
        }



        /// <summary>
        /// Setss the alert streaming.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>
        /// <returns>The alert streaming status</returns>
        public OV_STATUS SetAlertStreaming(IntPtr ovHandle, Int32 ovBool)
        {
            return OV_SetAlertStreaming(ovHandle, ovBool);
        }

        /// <summary>
        /// Determines whether [is alert streaming enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The alert streaming enabled</returns>
        public Int32 IsAlertStreamingEnabled(IntPtr ovHandle)
        {
            return OV_IsAlertStreamingEnabled(ovHandle);
        }

        /// <summary>
        /// Sets the storage access.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="storageType">Type of the storage.</param>
        /// <param name="IsAccessAllowed">if set to <c>true</c> [is access allowed].</param>
        /// <returns>The storage access</returns>
        public OV_STATUS SetStorageAccess(IntPtr ovHandle, OV_STORAGE_TYPE storageType, Int32 IsAccessAllowed)
        {
            // IsAccessAllowed is an integer flag, not a managed bool.
            return OV_SetStorageAccess(ovHandle, storageType, IsAccessAllowed);
        }




        /// <summary>
        /// Sets the default parameters.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Gives back the parameter status.</returns>
        public OV_STATUS SetDefaultParameters(IntPtr ovHandle)
        {
            return OV_SetDefaultParameters(ovHandle);
        }

        /// <summary>
        /// Sets the generate default view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        /// <returns>Gives back the generated view status.</returns>
        public OV_STATUS SetGenerateDefaultView(IntPtr ovHandle, Int32 isEnabled)
        {
            return OV_SetGenerateDefaultView(ovHandle, isEnabled);
        }


        /// <summary>
        /// Sets the frame stabilization.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovBool">The ov bool.</param>        
        /// <returns>Gives back the stabilization frame status</returns>
        public OV_STATUS SetFrameStabilization(IntPtr ovHandle, Int32 ovBool)
        {
            return OV_SetFrameStabilization(ovHandle, ovBool);
        }

        /// <summary>
        /// Enables the people only tracker.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pCalibrationSamples">The p calibration samples.</param>
        /// <param name="numSamples">The number samples.</param>
        /// <returns>The calibrate people only tracker status</returns>
        public OV_STATUS EnablePeopleOnlyTracker(IntPtr ovHandle, IntPtr pCalibrationSamples, uint numSamples)
        {
            // pCalibrationSamples must point to numSamples contiguous samples in unmanaged memory.
            return OV_EnablePeopleOnlyTracker(ovHandle, pCalibrationSamples, numSamples);
        }

        /// <summary>
        /// Disables the people only tracker.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Disable people only tracker status</returns>
        public OV_STATUS DisablePeopleOnlyTracker(IntPtr ovHandle)
        {
            return OV_DisablePeopleOnlyTracker(ovHandle);
        }

        /// <summary>
        /// Determines whether [is sensor calibrated].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>Sensor calibrated</returns>
        public Int32 IsSensorCalibrated(IntPtr ovHandle)
        {
            return OV_IsSensorCalibrated(ovHandle);
        }

        /// <summary>
        /// Determines whether [is people only trackerallowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>People only trackerallowed</returns>
        public Int32 IsPeopleOnlyTrackerAllowed(IntPtr ovHandle)
        {
            return OV_IsPeopleOnlyTrackerAllowed(ovHandle);
        }


        /// <summary>
        /// Gets the type of the license.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pLicenseName">Name of the license.</param>
        /// <param name="bufferLength">Length of the buffer.</param>
        /// <returns>The license type</returns>
        public OV_STATUS GetLicenseType(IntPtr ovHandle, IntPtr pLicenseName, Int32 bufferLength)
        {
            // bufferLength must not exceed the bytes actually allocated at pLicenseName, because
            // the native side writes up to that length.
            return OV_GetLicenseType(ovHandle, pLicenseName, bufferLength);
        }

        /// <summary>
        /// Gets the unique library ID.
        /// </summary>
        /// <param name="pLibId">The p lib id.</param>
        /// <returns>The library ID</returns>
        public OV_STATUS GetUniqueLibraryID(IntPtr pLibId)
        {
            // This call needs no library handle, so it can be made before Initialize.
            return OV_GetUniqueLibraryID(pLibId);
        }

        /// <summary>
        /// Gets the state of the day night.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="DayNightState">State of the day night.</param>
        /// <returns>The state based on day and night</returns>
        public OV_STATUS GetDayNightState(IntPtr ovHandle, out OV_DAY_NIGHT_STATE DayNightState)
        {
            return OV_GetDayNightState(ovHandle, out DayNightState);
        }

        /// <summary>
        /// Determines whether [is counting sensor].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The counting handle.</returns>
        public Int32 IsCountingSensor(IntPtr ovHandle)
        {
            return OV_IsCountingSensor(ovHandle);
        }

        /// <summary>
        /// Determines whether [is target output allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The target output handle.</returns>
        public Int32 IsTargetOutputAllowed(IntPtr ovHandle)
        {
            return OV_IsTargetOutputAllowed(ovHandle);
        }

        /// <summary>
        /// Determines whether [is flow violation enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The flow violation enabled</returns>
        public Int32 IsFlowViolationEnabled(IntPtr ovHandle)
        {
            return OV_IsFlowViolationEnabled(ovHandle);
        }

        /// <summary>
        /// Determines whether [is forensics allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The forensics allowed</returns>
        public Int32 IsForensicsAllowed(IntPtr ovHandle)
        {
            return OV_IsForensicsAllowed(ovHandle);
        }

        /// <summary>
        /// Determines whether [is change monitor enabled].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The change monitor enabled</returns>
        public Int32 IsChangeMonitorEnabled(IntPtr ovHandle)
        {
            return OV_IsChangeMonitorEnabled(ovHandle);
        }

        /// <summary>
        /// Determines whether [is change monitor allowed].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <returns>The change monitor allowed</returns>
        public Int32 IsChangeMonitorAllowed(IntPtr ovHandle)
        {
            return OV_IsChangeMonitorAllowed(ovHandle);
        }

        /// <summary>
        /// Adds the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>add view</returns>
        public OV_STATUS AddView(IntPtr ovHandle, out OV_View ovView)
        {
            return OV_AddView(ovHandle, out ovView);
        }

        /// <summary>
        /// Forces the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>The force view</returns>
        public OV_STATUS ForceView(IntPtr ovHandle, out OV_View ovView)
        {
            return OV_ForceView(ovHandle, out ovView);
        }



        /// <summary>
        /// Deletes the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>Delete view status</returns>
        public OV_STATUS DeleteView(IntPtr ovHandle, out OV_View ovView)
        {
            return OV_DeleteView(ovHandle, out ovView);
        }

        /// <summary>
        /// Updates the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <returns>The update view status</returns>
        public OV_STATUS UpdateView(IntPtr ovHandle, out OV_View ovView)
        {
            return OV_UpdateView(ovHandle, out ovView);
        }

        /// <summary>
        /// Gets all views.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovView">The ov view.</param>
        /// <param name="i">Array index.</param>
        /// <returns>Gets all views</returns>
        public Int32 GetAllViews(IntPtr ovHandle, IntPtr ovView, Int32 i)
        {
            // The index i picks which view is written to ovView. Valid indices run from zero up to
            // the number of views minus one.
            return OV_GetAllViews(ovHandle, ovView, i);
        }

        /// <summary>
        /// Gets the view snapshot.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pView">The p view.</param>
        /// <param name="pSnapshotBuffer">Pointer to the snapshot buffer.</param>
        /// <param name="sizeOfBuffer">Size of the buffer.</param>
        /// <returns>The get view snapshot call</returns>
        public Int32 GetViewSnapshot(IntPtr ovHandle, IntPtr pView, IntPtr pSnapshotBuffer, UInt32 sizeOfBuffer)
        {
            // sizeOfBuffer must match the bytes allocated at pSnapshotBuffer.
            return OV_GetViewSnapshot(ovHandle, pView, pSnapshotBuffer, sizeOfBuffer);
        }



        /// <summary>
        /// Gets the state of the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Gets view state from OV Handle.</returns>
        public OV_VIEW_STATE GetViewState(IntPtr ovHandle)
        {
            return OV_GetViewState(ovHandle);
        }


        /// <summary>
        /// Gets the view ID.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="data">The data.</param>
        /// <returns>The view identifier.</returns>
        public OV_STATUS GetViewID(IntPtr ovHandle, Byte[] data)
        {
            // The interop declaration marshals data as a 16-byte array, so the caller should pass
            // at least 16 bytes.
            return OV_GetViewID(ovHandle, data);
        }

        /// <summary>
        /// This overload never calls the native library. It returns OV_STATUS_FAIL with an empty
        /// OV_GUID.
        /// </summary>
        public OV_STATUS GetViewID(IntPtr ovHandle, out OV_GUID ViewID)
        {
            // An out parameter must be assigned before returning, so a zeroed OV_GUID is supplied.
            ViewID = new OV_GUID();
            return OV_STATUS.OV_STATUS_FAIL;
        }

        /// <summary>
        /// This overload leaves ViewID unchanged and always returns OV_STATUS_FAIL.
        /// </summary>
        public OV_STATUS GetViewID(IntPtr ovHandle, ref IntPtr ViewID)
        {
            // The native library is not called on this path.
            return OV_STATUS.OV_STATUS_FAIL;
        }


        /// <summary>
        /// Sets the default view ID
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pGuid">The unique global ID.</param>
        /// <returns>OV Handle </returns>
        public OV_STATUS SetDefaultViewID(IntPtr ovHandle, IntPtr pGuid)
        {
            // pGuid must point to the unmanaged bytes of a view ID.
            return OV_SetDefaultViewID(ovHandle, pGuid);
        }
        /// <summary>
        /// Sets the default view ID
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ovGuid">a OV_GUID structure that contains the unique global ID returned from GetViewID()</param>
        /// <returns>OV Handle </returns>
        public OV_STATUS SetDefaultViewID(IntPtr ovHandle, OV_GUID ovGuid)
        {
            // ovGuid is copied into the call by value.
            return OV_SetDefaultViewID(ovHandle, ovGuid);
        }

        /// <summary>
        /// Gets the daytime reference snapshot.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view identifier.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer.</param>
        /// <param name="sizeOfBuffer">Size of the buffer.</param>
        /// <returns>Daytime reference snapshot</returns>
        public OV_STATUS GetDaytimeReferenceSnapshot(IntPtr ovHandle, IntPtr pViewID, IntPtr pSnapshotBuffer, UInt32 sizeOfBuffer)
        {
            // sizeOfBuffer must not exceed the allocation at pSnapshotBuffer.
            return OV_GetDaytimeReferenceSnapshot(ovHandle, pViewID, pSnapshotBuffer, sizeOfBuffer);
        }


        /// <summary>
        /// Saves the view
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="ViewID">The view identifier.</param>
        /// <returns>Calls SaveView from ov handle.</returns>
        public OV_STATUS SaveView(IntPtr ovHandle, IntPtr ViewID)
        {
            return OV_SaveView(ovHandle, ViewID);
        }



        /// <summary>
        /// Saves all views.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Saves all views</returns>
        public OV_STATUS SaveAllViews(IntPtr ovHandle)
        {
            return OV_SaveAllViews(ovHandle);
        }


        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pView">The p view.</param>
        /// <param name="pViewID">The p view identifier.</param>
        /// <returns>The view id from ov handle</returns>
        public OV_STATUS GetView(IntPtr ovHandle, IntPtr pView, IntPtr pViewID)
        {
            return OV_GetView(ovHandle, pView, pViewID);
        }


        /// <summary>
        /// Sets to unknown view.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>        
        /// <returns>Returns OV Handle unknown view</returns>
        public OV_STATUS SetToUnknownView(IntPtr ovHandle)
        {
            return OV_SetToUnknownView(ovHandle);
        }


        /// <summary>
        /// Gets the reference video frames.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view identifier.</param>
        /// <param name="pRefVideoFrame">The p reference video frame.</param>
        /// <param name="pLenOfRefFrames">The p length of reference frames.</param>
        /// <param name="numOfRefVideoFrames">The number of reference video frames.</param>
        /// <param name="pNumSetRefVideoFrames">The p number set reference video frames.</param>
        /// <returns>Gets reference video frame result as an OV_STATUS type</returns>
        public OV_STATUS GetReferenceVideoFrames(IntPtr ovHandle, IntPtr pViewID, IntPtr pRefVideoFrame, IntPtr pLenOfRefFrames, Int32 numOfRefVideoFrames, out Int32 pNumSetRefVideoFrames)
        {
            // pNumSetRefVideoFrames reports how many frames were written. It is at most
            // numOfRefVideoFrames.
            return OV_GetReferenceVideoFrames(ovHandle, pViewID, pRefVideoFrame, pLenOfRefFrames, numOfRefVideoFrames, out pNumSetRefVideoFrames);
        }

        /// <summary>
        /// Sets the reference video frames.
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view identifier.</param>
        /// <param name="pRefVideoFrames">The p reference video frames.</param>
        /// <param name="numOfRefVideoFrames">The number of reference video frames.</param>
        /// <returns>Sets reference video frame result as an OV_STATUS type.</returns>
        public OV_STATUS SetReferenceVideoFrames(IntPtr ovHandle, IntPtr pViewID, IntPtr pRefVideoFrames, Int32 numOfRefVideoFrames)
        {
            // pRefVideoFrames must hold numOfRefVideoFrames entries.
            return OV_SetReferenceVideoFrames(ovHandle, pViewID, pRefVideoFrames, numOfRefVideoFrames);
        }


        /// <summary>
        /// Determines whether [is reference video frames set].
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pViewID">The p view identifier.</param>
        /// <param name="AreReferenceFramesSet">The are reference frames set.</param>
        /// <returns>Returns result of last call as an OVSTATUS type.</returns>
        public OV_STATUS AreReferenceVideoFramesSet(IntPtr ovHandle, IntPtr pViewID, out Int32 AreReferenceFramesSet)
        {
            return OV_AreReferenceVideoFramesSet(ovHandle, pViewID, out AreReferenceFramesSet);
        }
        #endregion View Functions

        #region Rule Functions
        /// <summary>
        /// Adds the rule
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pRule">The external data structure; Constructed by MDS GUI.</param>
        /// <returns>returns an OV_STATUS value.</returns>
        public Int32 AddRule(IntPtr ovHandle, out OV_Rule pRule)
        {
            // This overload marshals a managed OV_Rule. The IntPtr overload below takes a rule
            // that is already in unmanaged memory.
            return OV_AddRule(ovHandle, out pRule);
        }

        /// <summary>
        /// Adds the rule
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pRule">The  data structure; Constructed by MDS GUI.</param>
        /// <returns>returns an OV_STATUS value.</returns>
        public Int32 AddRule(IntPtr ovHandle, IntPtr pRule)
        {
            // pRule must point to a complete rule structure laid out in unmanaged memory.
            return OV_AddRule(ovHandle, pRule);
        }

        /// <summary>
        /// Enables the rule
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="RuleID">The rule to be enabled RuleID or (GUID unique)</param>
        /// <param name="ovBool">A bool indicating whether to disable or enable the rule.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS EnableRule(IntPtr ovHandle, IntPtr RuleID, Int32 ovBool)
        {
            // ovBool is an integer flag in which 0 disables the rule and nonzero enables it.
            return OV_EnableRule(ovHandle, RuleID, ovBool);
        }

        /// <summary>
        /// Gets the rule
        /// </summary>
        /// <param name="ovHandle">Handle to library instance.</param>
        /// <param name="pRuleID">Rule ID or guid.</param>
        /// <param name="pRule">Rule ouput.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetRule(IntPtr ovHandle, IntPtr pRuleID, IntPtr pRule)
        {
            return OV_GetRule(ovHandle, pRuleID, pRule);
        }

        /// <summary>
        /// Gets the rules for view.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="ViewID">The array of rules that belong to the view..</param>
        /// <param name="RuleBuffer">A buffer to hold the incoming rules.</param>
        /// <param name="MaxRules">The maximum rules.</param>
        /// <returns>The rule buffer's count.</returns>
        public Int32 GetRulesForView(IntPtr ovHandle, OV_GUID ViewID, out OV_Rule[] RuleBuffer, int MaxRules)
        {
            // This overload fills an unmanaged buffer sized for MaxRules rules and copies the
            // returned rules into a managed array. Use the IntPtr overload when the caller owns
            // the memory.
            int ruleSize = Marshal.SizeOf(typeof(OV_Rule));
            IntPtr pBuffer = Marshal.AllocHGlobal(ruleSize * MaxRules);
            try
            {
                Int32 count = OV_GetRulesForViewBuffer(ovHandle, ViewID, pBuffer, MaxRules);
                RuleBuffer = new OV_Rule[Math.Max(0, Math.Min(count, MaxRules))];
                for (int i = 0; i < RuleBuffer.Length; i++)
                {
                    RuleBuffer[i] = (OV_Rule)Marshal.PtrToStructure(new IntPtr(pBuffer.ToInt64() + (long)i * ruleSize), typeof(OV_Rule));
                }
                return count;
            }
            finally
            {
                Marshal.FreeHGlobal(pBuffer);
            }
        }


        /// <summary>
        /// Gets the rules for view.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="ViewID">The array of rules that belong to the view.</param>
        /// <param name="pRuleBuffer">A buffer to hold the incoming rules.</param>
        /// <param name="MaxRules">The maximum rules.</param>
        /// <returns>The count of rule buffer.</returns>
        public Int32 GetRulesForView(IntPtr ovHandle, IntPtr ViewID, IntPtr pRuleBuffer, Int32 MaxRules)
        {
            // pRuleBuffer must have room for MaxRules rules. The return value is the number of
            // rules written.
            return OV_GetRulesForView(ovHandle, ViewID, pRuleBuffer, MaxRules);
        }

        /// <summary>
        /// Gets all rules for sensor.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="RuleBuffer">The array of ALL rules that belong to the sensor.</param>
        /// <param name="MaxRules">The maximum number of rules</param>
        /// <returns>The count of rule buffer</returns>
        public Int32 GetAllRulesForSensor(IntPtr ovHandle, IntPtr RuleBuffer, Int32 MaxRules)
        {
            // RuleBuffer must have room for MaxRules rules.
            return OV_GetAllRulesForSensor(ovHandle, RuleBuffer, MaxRules);
        }


        /// <summary>
        /// Updates the rule
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pRule">The new rule.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS UpdateRule(IntPtr ovHandle, IntPtr pRule)
        {
            return OV_UpdateRule(ovHandle, pRule);
        }

        /// <summary>
        /// Deletes the rule
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="RuleID">The rule ID.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS DeleteRule(IntPtr ovHandle, IntPtr RuleID)
        {
            return OV_DeleteRule(ovHandle, RuleID);
        }


        /// <summary>
        /// Deletes all rules for view.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pViewID">ID of the view to delete rules from.</param>
        /// <returns>The delete view delete rule.s</returns>
        public OV_STATUS DeleteAllRulesForView(IntPtr ovHandle, IntPtr pViewID)
        {
            return OV_DeleteAllRulesForView(ovHandle, pViewID);
        }

        /// <summary>
        /// Deletes all rule from sensor.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>True or False.</returns>
        public OV_STATUS DeleteAllRulesFromSensor(IntPtr ovHandle)
        {
            // This forwards to an entry point whose name is spelled with singular "Rule" even
            // though the wrapper method uses "Rules".
            return OV_DeleteAllRuleFromSensor(ovHandle);
        }

        /// <summary>
        /// Gets the number of rules in view.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="ViewID">The view ID.</param>
        /// <returns>Integer count of rules</returns>
        public Int32 GetNumberOfRulesInView(IntPtr ovHandle, IntPtr ViewID)
        {
            return OV_GetNumberOfRulesInView(ovHandle, ViewID);
        }

        /// <summary>
        /// Gets the number of rules in sensor.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <returns>The number of rules in sensor</returns>
        public Int32 GetNumberOfRulesInSensor(IntPtr ovHandle)
        {
            return OV_GetNumberOfRulesInSensor(ovHandle);
        }

        /// <summary>
        /// Gets all allowed rule types.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="RulesAllowed">OV_RULES_ALLOWED enum.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetAllAllowedRuleTypes(IntPtr ovHandle, out OV_RULES_ALLOWED RulesAllowed)
        {
            return OV_GetAllAllowedRuleTypes(ovHandle, out RulesAllowed);
        }

        /// <summary>
        /// Gets all allowed filter types.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="RulesAllowes">OV_FILTER_ALLOWED enum.</param>       
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetAllAllowedFilterTypes(IntPtr ovHandle, out OV_FILTERS_ALLOWED RulesAllowes)
        {
            return OV_GetAllAllowedFilterTypes(ovHandle, out RulesAllowes);
        }

        /// <summary>
        /// Saves all rules
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS SaveAllRules(IntPtr ovHandle)
        {
            return OV_SaveAllRules(ovHandle);

        }

        /// <summary>
        /// Sets the rule schedule activation.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="ovBool">A bool indicating whether to turn on or off the rule schedule.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS SetRuleScheduleActivation(IntPtr ovHandle, Int32 ovBool)
        {
            return OV_SetRuleScheduleActivation(ovHandle, ovBool);
        }

        /// <summary>
        /// Saves the rules
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pRuleID">The array RuleId</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS SaveRules(IntPtr ovHandle, IntPtr pRuleID)
        {
            // pRuleID points to the ID of the rule to persist.
            return OV_SaveRules(ovHandle, pRuleID);
        }


        /// <summary>
        /// Gets the rule count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>The number of rules.</returns>
        public Int32 GetRuleCount(IntPtr ovHandle)
        {
            return OV_GetRuleCount(ovHandle);
        }

        /// <summary>
        /// Gets the rules.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pRuleBuffer">The p rule buffer.</param>
        /// <param name="MaxRules">The maximum rules.</param>        
        /// <returns>The OV Handle.</returns>
        public Int32 GetRules(IntPtr ovHandle, IntPtr pRuleBuffer, Int32 MaxRules)
        {
            // pRuleBuffer must have room for MaxRules rules.
            return OV_GetRules(ovHandle, pRuleBuffer, MaxRules);
        }


        /// <summary>
        /// Gets the maximum number of rules allowed per view.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Returns the maximum number of rules allowed per view.</returns>
        public Int32 GetMaxNumOfRulesAllowedPerView(IntPtr ovHandle)
        {
            return OV_GetMaxNumOfRulesAllowedPerView(ovHandle);
        }


        /// <summary>
        /// Gets the aoi change monitor state.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pRuleID">ID of the rule.</param>
        /// <param name="IsChanged">if set to <c>true</c> [is changed].</param>
        /// <returns>Returns number of AOI change monitor rules.</returns>
        public OV_STATUS GetAOIChangeMonitorState(IntPtr ovHandle, IntPtr pRuleID, out Int32 IsChanged)
        {
            // IsChanged is an integer flag that the library writes.
            return OV_GetAOIChangeMonitorState(ovHandle, pRuleID, out IsChanged);
        }
        #endregion Rule Functions

        #region Target Functions

        /// <summary>
        /// Gets the target count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Returns the number of targets.</returns>
        public Int32 GetTargetCount(IntPtr ovHandle)
        {
            return OV_GetTargetCount(ovHandle);
        }

        /// <summary>
        /// Gets all target data.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="target">The OV_Target.</param>
        /// <param name="maxTargets">The maximum targets.</param>        
        /// <returns>ID.</returns>
        public Int32 GetAllTargetData(IntPtr ovHandle, ref OV_Target target, Int32 maxTargets)
        {
            // target is passed by reference as the first element. The native side may write up to
            // maxTargets consecutive entries, so the storage behind it must hold that many.
            return OV_GetAllTargetData(ovHandle, ref target, maxTargets);
        }



        /// <summary>
        /// Gets the target data for identifier.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="targetId">The target identifier.</param>
        /// <param name="pTargetTrackingdata">The p target trackingdata.</param>        
        /// <returns>Returns the r esults of the operation</returns>
        public OV_STATUS GetTargetDataForId(IntPtr ovHandle, UInt32 targetId, IntPtr pTargetTrackingdata)
        {
            return OV_GetTargetDataForId(ovHandle, targetId, pTargetTrackingdata);
        }

        /// <summary>
        /// Gets the size of the target mask.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="format">The format.</param>
        /// <param name="pTarget">The p target.</param>        
        /// <returns>Returns the number of pixels in SVO format.</returns>
        public Int32 GetTargetMaskSize(IntPtr ovHandle, OV_BINARY_MASK_FORMAT format, out OV_Target pTarget)
        {
            // The mask size returned here sizes the buffer passed to GetTargetMask for the same
            // format.
            return OV_GetTargetMaskSize(ovHandle, format, out pTarget);
        }

        /// <summary>
        /// Gets the target mask.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="format">The format.</param>
        /// <param name="targetId">The target identifier.</param>
        /// <param name="pNumPixelsInMask">The p number pixels in mask.</param>
        /// <param name="pMaskBuffer">The p mask buffer.</param>
        /// <param name="maskBufferLength">Length of the mask buffer.</param>        
        /// <returns>Returns the number of pixels in SVO format.</returns>
        public Int32 GetTargetMask(IntPtr ovHandle, OV_BINARY_MASK_FORMAT format, UInt32 targetId, IntPtr pNumPixelsInMask, IntPtr pMaskBuffer, UInt32 maskBufferLength)
        {
            // maskBufferLength must not exceed the bytes allocated at pMaskBuffer.
            return OV_GetTargetMask(ovHandle, format, targetId, pNumPixelsInMask, pMaskBuffer, maskBufferLength);
        }


        /// <summary>
        /// Resets the targets returned count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Result of operation.</returns>
        public OV_STATUS ResetTargetsReturnedCount(IntPtr ovHandle)
        {
            // This resets the counter that tracks which targets have already been returned, so the
            // next fetch starts over.
            return OV_ResetTargetsReturnedCount(ovHandle);
        }
        #endregion Target Functions

        #region Event Functions

        /// <summary>
        /// Gets the event occurrences count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Number of events that have occurred.</returns>
        public Int32 GetEventOccurrenceCount(IntPtr ovHandle)
        {
            return OV_GetEventOccurrenceCount(ovHandle);
        }

        /// <summary>
        /// Gets the event occurrences.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pEvocBuffer">The p evoc buffer.</param>
        /// <param name="maxEvocs">The maximum evocs.</param>        
        /// <returns>Array of event occurrences.</returns>
        public Int32 GetEventOccurrences(IntPtr ovHandle, IntPtr pEvocBuffer, Int32 maxEvocs)
        {
            // pEvocBuffer must have room for maxEvocs event occurrences.
            return OV_GetEventOccurrences(ovHandle, pEvocBuffer, maxEvocs);
        }


        /// <summary>
        /// Resets the events returned count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Integer.</returns>
        public OV_STATUS ResetEventsReturnedCount(IntPtr ovHandle)
        {
            // This resets the counter for returned events, so the next fetch starts over.
            return OV_ResetEventsReturnedCount(ovHandle);
        }


        /// <summary> 
        ///  Get the licensed classifications of the given OV Handle.
        /// </summary>
        /// <param name="ovHandle">The OV handle.</param>
        /// <param name="licensedClassifications">Licensed classifications.</param>
        /// <param name="arrayCount">Number of elements in the licensedClassifications array.</param>
        public Int32 GetLicensedClassifications(IntPtr ovHandle, IntPtr licensedClassifications, Byte arrayCount)
        {
            // arrayCount is a Byte, so at most 255 elements can be requested.
            return OV_GetLicensedClassifications(ovHandle, licensedClassifications, arrayCount);
        }

        #endregion Event Functions

        #region Slider Functions

        /// <summary>
        /// Gets the slider description.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="sliderType">Type of the slider.</param>
        /// <param name="pSlider">The p slider.</param>
        /// <returns>Result of operation.</returns>
        public OV_STATUS GetSliderDescription(IntPtr ovHandle, OV_SLIDER_TYPE sliderType, IntPtr pSlider)
        {
            // pSlider receives the description and must be sized for a single slider structure.
            return OV_GetSliderDescription(ovHandle, sliderType, pSlider);
        }

        /// <summary>
        /// Gets all slider descriptions.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pSliders">The p sliders.</param>
        /// <param name="numSLiders">The number sliders.</param>
        /// <returns>Number of sliders with descriptions.</returns>
        public Int32 GetAllSliderDescriptions(IntPtr ovHandle, IntPtr pSliders, UInt32 numSLiders)
        {
            // pSliders must have room for numSLiders entries.
            return OV_GetAllSliderDescriptions(ovHandle, pSliders, numSLiders);
        }


        /// <summary>
        /// Gets the slider position.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="sliderType">Type of the slider.</param>
        /// <param name="sliderPosition">The slider position.</param>
        /// <returns>Result of the operation.</returns>
        public OV_STATUS GetSliderPosition(IntPtr ovHandle, OV_SLIDER_TYPE sliderType, out OV_SLIDER_POSITION sliderPosition)
        {
            return OV_GetSliderPosition(ovHandle, sliderType, out sliderPosition);
        }



        /// <summary>
        /// Sets the slider position.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="sliderType">Type of the slider.</param>
        /// <param name="sliderPosition">The slider position.</param>
        /// <returns>Integer.</returns>
        public OV_STATUS SetSliderPosition(IntPtr ovHandle, OV_SLIDER_TYPE sliderType, OV_SLIDER_POSITION sliderPosition)
        {
            // The position is passed by value as the enum type.
            return OV_SetSliderPosition(ovHandle, sliderType, sliderPosition);
        }


        #endregion Slider Functions

        #region Snapshot Functions
        /// <summary> 
        /// Gets a snapshot buffer for the specified ID
        /// </summary>
        /// <param name="ovHandle">The OV Handle</param>
        /// <param name="pSnapshotId">Pointer to the ID of the event occurrence you want the snapshot for (from a call to OV_GetEventOccurrences() or OV_GetEvent())</param>
        /// <param name="pSnapshotBuffer">Pointer to the snapshot buffer to fill</param>
        /// <param name="SnapshotBufferSize">The number of bytes available in the buffer for storing the snapshot</param>
        /// <returns>The function returns zero on failure, or the number of bytes available in the snapshot buffer</returns>
        /// <code>
        /// IntPtr testBuffer = Marshal.AllocHGlobal(100);
        ///int retrievedBytes = OV.OV_GetSnapshotByID(ovHandle, testBuffer, 100);
        /// </code>
        public Int32 GetSnapshotByID(IntPtr ovHandle, IntPtr pSnapshotId, IntPtr pSnapshotBuffer, Int32 SnapshotBufferSize)
        {
            // Returns zero on failure. Otherwise it returns a byte count bounded by
            // SnapshotBufferSize.
            return OV_GetSnapshotByID(ovHandle, pSnapshotId, pSnapshotBuffer, SnapshotBufferSize);
        }


        /// <summary>
        /// Gets the latest snapshot
        /// </summary>
        /// <param name="ovHandle">The OV Handle</param>
        /// <param name="pSnapshotBuffer">Pointer to the snapshot buffer to fill</param>
        /// <param name="snapshotBufferSize">The number of bytes available in the buffer for storing the snapshot</param>
        /// <returns>The function returns zero on failure, or the number of bytes available in the snapshot buffer</returns>
        /// <code>
        /// IntPtr testBuffer = Marshal.AllocHGlobal(100);
        ///int retrievedBytes = OV.OV_GetLatestSnapshot(ovHandle, testBuffer, 100);
        /// </code>
        public Int32 GetLatestSnapshot(IntPtr ovHandle, IntPtr pSnapshotBuffer, Int32 snapshotBufferSize)
        {
            // Returns zero on failure, so zero does not mean an empty snapshot succeeded.
            return OV_GetLatestSnapshot(ovHandle, pSnapshotBuffer, snapshotBufferSize);
        }
        #endregion Snapshot Functions

        #region Message Functions

        /// <summary>
        /// Buffers the messages from the control. For systems using a CommPipe for message you have to Tell the library what messages were received from the control
        /// </summary>
        /// <param name="ovHandle">The ov handle.</param>
        /// <param name="pReceiveBuffer">The p receive buffer.</param>
        /// <param name="receiveBufferSize">Size of the receive buffer.</param>
        /// <returns>Returns a STATUS value. </returns>
        public OV_STATUS BufferMessages(IntPtr ovHandle, IntPtr pReceiveBuffer, UInt32 receiveBufferSize)
        {
            // receiveBufferSize must match the valid bytes at pReceiveBuffer. Call this before
            // HandleMessages so there is something to process.
            return OV_BufferMessages(ovHandle, pReceiveBuffer, receiveBufferSize);
        }

        /// <summary>
        /// Handles the received message. For systems USING a CommPipe you have to Tell the library to handle the messages 
        /// </summary>
        /// <param name="ovHandle">The OV Handle</param>
        /// <returns>Return values of OV_STATUS for OV_HandleMessages</returns>
        public OV_STATUS HandleMessages(IntPtr ovHandle)
        {
            // This processes whatever was handed in by BufferMessages.
            return OV_HandleMessages(ovHandle);
        }

        /// <summary>
        /// Generates an outgoing message or gets the next outgoing message for non-callback, blocking communication devices
        /// </summary>
        /// <param name="ovHandle">The OV handle</param>
        /// <param name="pSendBuffer">The buffer to hold the outgoing message.</param>
        /// <param name="sendBufferSize">The size of the supplied buffer.</param>
        /// <returns>Returns the total number of bytes available for the next message (regardless of whether the provided buffer is sufficient to hold the message). Returns zero if there are no pending message.</returns>
        public Int32 GenerateMessages(IntPtr ovHandle, IntPtr pSendBuffer, UInt32 sendBufferSize)
        {
            // The returned size can be larger than sendBufferSize. If so, the message did not fit
            // and a larger buffer is needed.
            return OV_GenerateMessages(ovHandle, pSendBuffer, sendBufferSize);
        }


        #endregion Message Functions

        #region Forensic Functions

        /// <summary>
        /// Get the size of the forensics data of the given OV Handle.
        /// </summary>
        /// <param name="ovHandle">The OV handle.</param>        
        /// <returns>Returns the number of bytes needed to hold the data.</returns>
        public Int32 GetForensicsDataSize(IntPtr ovHandle)
        {
            // Use this size to allocate storage before calling GetForensicsData.
            return OV_GetForensicsDataSize(ovHandle);
        }

        /// <summary>
        /// Gets forensic data from the library.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="ovForensics">The ov forensics.</param>
        /// <returns>Returns the number of bytes filled in the buffer</returns>
        public Int32 GetForensicsData(IntPtr ovHandle, out OV_ForensicsData ovForensics)
        {
            // The OV_ForensicsData structure is marshaled out by value.
            return OV_GetForensicsData(ovHandle, out ovForensics);
        }


        #endregion Forensic Functions

        #region Calibration Functions

        /// <summary>
        /// Enables the People Only Tracker - Turns on OV-Human kind of classification and tracking and turns off normal analytics.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pCalibrationSamples">Calibration samples</param>
        /// <param name="numSamples">The number of  samples.</param>        
        /// <returns>Returns an OV_STATUS value</returns>
        public OV_STATUS CalibratePeopleOnlyTracker(IntPtr ovHandle, IntPtr pCalibrationSamples, uint numSamples)
        {
            // pCalibrationSamples must hold numSamples samples.
            return OV_CalibratePeopleOnlyTracker(ovHandle, pCalibrationSamples, numSamples);
        }

        /// <summary>
        /// Calibrates the on-board system to the specific scene and camera configuration.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pCalibrationSamples">A pointer to OV_CalibrationSample samples.</param>
        /// <param name="numSamples">The number of  sample points in pCalibrationSamples.</param>
        /// <param name="viewType">Type of the view.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS CalibrateSensor(IntPtr ovHandle, IntPtr pCalibrationSamples, uint numSamples, OV_CAMERA_VIEW_TYPE viewType)
        {
            // pCalibrationSamples must hold numSamples samples, and viewType must name the camera
            // placement those samples were taken from.
            return OV_CalibrateSensor(ovHandle, pCalibrationSamples, numSamples, viewType);
        }
        /// <summary>
        /// Calibrates the view.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">The i d of the view to calibrate.</param>
        /// <param name="pCalibrationSamples">A pointer to OV_CalibrationSample samples.</param>
        /// <param name="numSamples">The number of sample points in pCalibrationSamples.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="pSnapshotBuffer">The view snapshot buffer.</param>
        /// <param name="snapshotBufferLen">Length of the snapshot buffer.</param>
        /// <param name="pSnapshotLengthsBuffer">The view snapshot lengths buffer. array of ints giving the length of the snapshots in the snapshot buffer.</param>
        /// <param name="snapshotLengthsBufferLen">Length of the snapshot lengths buffer.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS CalibrateView(IntPtr ovHandle, IntPtr viewID, IntPtr pCalibrationSamples, uint numSamples, OV_CAMERA_VIEW_TYPE viewType,
            IntPtr pSnapshotBuffer, uint snapshotBufferLen, IntPtr pSnapshotLengthsBuffer, uint snapshotLengthsBufferLen)
        {
            // The snapshot buffer and the lengths buffer go together. The lengths buffer lists the
            // size of each snapshot packed into the snapshot buffer.
            return OV_CalibrateView(ovHandle, viewID, pCalibrationSamples, numSamples,
                viewType, pSnapshotBuffer, snapshotBufferLen, pSnapshotLengthsBuffer, snapshotLengthsBufferLen);
        }

        /// <summary>
        /// Calibrates the view raw.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">The ID of the view to calibrate.</param>
        /// <param name="cameraHeightInFeet">Height of the camera in feet.</param>
        /// <param name="cameraFocalLengthInMillimeters">The camera focal length in millimeters.</param>
        /// <param name="cameraAngleInDegrees">The camera angle in degrees.</param>
        /// <param name="ccdWidthInMillimeters">The CCD width in millimeters.</param>
        /// <param name="viewType">Type of the view.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS CalibrateViewRaw(IntPtr ovHandle, IntPtr viewID, Single cameraHeightInFeet, Single cameraFocalLengthInMillimeters,
            Single cameraAngleInDegrees, Single ccdWidthInMillimeters, OV_CAMERA_VIEW_TYPE viewType)
        {
            // The units are fixed by the parameter names: height in feet, focal length and CCD
            // width in millimeters, and angle in degrees.
            return OV_CalibrateViewRaw(ovHandle, viewID, cameraHeightInFeet, cameraFocalLengthInMillimeters,
                cameraAngleInDegrees, ccdWidthInMillimeters, viewType);
        }

        /// <summary>
        /// Gets the view calibration raw.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">The ID of the view pertaining to the camera position information.</param>
        /// <param name="cameraHeightInFeet">Height of the camera in feet.</param>
        /// <param name="cameraFocalLengthInMillimeters">The camera focal length in millimeters.</param>
        /// <param name="cameraAngleInDegrees">The camera angle in degrees.</param>
        /// <param name="ccdWidthInMillimeters">The CCD width in millimeters.</param>
        /// <param name="viewType">Type of the view.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetViewCalibrationRaw(IntPtr ovHandle, IntPtr viewID, ref Single cameraHeightInFeet, ref Single cameraFocalLengthInMillimeters,
            ref Single cameraAngleInDegrees, ref Single ccdWidthInMillimeters, ref OV_CAMERA_VIEW_TYPE viewType)
        {
            // Every ref argument is overwritten with the stored calibration for viewID.
            return OV_GetViewCalibrationRaw(ovHandle, viewID, ref cameraHeightInFeet, ref cameraFocalLengthInMillimeters,
                ref cameraAngleInDegrees, ref ccdWidthInMillimeters, ref viewType);
        }

        /// <summary>
        /// Gets the view calibration.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">The ID of the view to retrieve calibration data from.</param>
        /// <param name="pOVCalibrationSamples">Pointer to an array of OV_CalibrationSamples.</param>
        /// <param name="numSamples">In paramater (client request) to number of calibration samples available in the pOVCalibrationSample array, out parameter (library)
        /// the number of calibration samples (whether or not there is sufficient space in the provided mem array).</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="pSnapshotBuffer">The p snapshot buffer.</param>
        /// <param name="pSnapshotBufferLen">The p snapshot buffer body.</param>
        /// <param name="pSnapshotLengthsBuffer">The p snapshot lengths buffer.</param>
        /// <param name="pSnapshotLengthsBufferLen">The p snapshot lengths buffer.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetViewCalibration(IntPtr ovHandle, IntPtr viewID, IntPtr pOVCalibrationSamples,
            ref uint numSamples, ref OV_CAMERA_VIEW_TYPE viewType, IntPtr pSnapshotBuffer, IntPtr pSnapshotBufferLen, IntPtr pSnapshotLengthsBuffer, IntPtr pSnapshotLengthsBufferLen)
        {
            // On input, numSamples is the capacity of pOVCalibrationSamples. On return, it is the
            // library's total number of samples, which can be larger than that capacity.
            return OV_GetViewCalibration(ovHandle, viewID, pOVCalibrationSamples,
                ref numSamples, ref viewType, pSnapshotBuffer, pSnapshotBufferLen, pSnapshotLengthsBuffer, pSnapshotLengthsBufferLen);
        }

        /// <summary>
        /// Gets the estimated human sample.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="imageFootPoint">The image foot point.</param>
        /// <param name="OVHumanSample">The ov human sample.</param>
        /// <param name="viewType">Type of the view.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetEstimatedHumanSample(IntPtr ovHandle, IntPtr viewID, IntPtr imageFootPoint, IntPtr OVHumanSample, ref OV_CAMERA_VIEW_TYPE viewType)
        {
            // viewType is passed by reference and may be updated by the library.
            return OV_GetEstimatedHumanSample(ovHandle, viewID, imageFootPoint, OVHumanSample, ref viewType);
        }

        /// <summary>
        /// Gets the estimated vehicle sample.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">The view ID.</param>
        /// <param name="imageTopCenterPoint">The image top center point.</param>
        /// <param name="directionPoint">The direction point.</param>
        /// <param name="OVVehicleSample">The ov vehicle sample.</param>
        /// <param name="viewType">Type of the view.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetEstimatedVehicleSample(IntPtr ovHandle, IntPtr viewID, IntPtr imageTopCenterPoint, IntPtr directionPoint, IntPtr OVVehicleSample, ref OV_CAMERA_VIEW_TYPE viewType)
        {
            // viewType is passed by reference and may be updated by the library.
            return OV_GetEstimatedVehicleSample(ovHandle, viewID, imageTopCenterPoint, directionPoint,
                OVVehicleSample, ref viewType);
        }
        /// <summary>
        /// Determines whether [is view calibrated] [the specified ov handle].
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewID">ID of the view to test in question.</param>
        /// <param name="isCalibrated">if set to <c>true</c> [is calibrated].</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS IsViewCalibrated(IntPtr ovHandle, IntPtr viewID, ref Int32 isCalibrated)
        {
            // isCalibrated is only meaningful when the returned status reports success.
            return OV_IsViewCalibrated(ovHandle, viewID, ref isCalibrated);
        }

        /// <summary>
        /// Determines whether [is current view calibrated] [the specified ov handle].
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="isCalibrated">if set to <c>true</c> [is calibrated].</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS IsCurrentViewCalibrated(IntPtr ovHandle, ref Int32 isCalibrated)
        {
            // This checks the active view rather than an explicit view ID.
            return OV_IsCurrentViewCalibrated(ovHandle, ref isCalibrated);
        }

        /// <summary>
        /// Gets the supported view placements.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="viewPlacements">The view placements.</param>        
        /// <param name="arrayCount">The number of elements in the viewPlacement array</param>        
        /// <returns>Returns 0 for Supported view placements.</returns>
        public Int32 GetSupportedViewPlacements(IntPtr ovHandle, ref OV_CAMERA_VIEW_TYPE viewPlacements, Byte arrayCount)
        {
            // viewPlacements refers to the first element of an array with arrayCount entries.
            return OV_GetSupportedViewPlacements(ovHandle, ref viewPlacements, arrayCount);
        }
        #endregion Calibration Functions

        #region Named Parameters

        /// <summary>
        /// Sets the named parameter.
        /// </summary>
        /// <param name="ovHandle">Handle to library instance.</param>
        /// <param name="key">The parameter identification key.</param>
        /// <param name="pParam">Pointer to the parameter value of the correct type for the parameter.</param>        
        /// <returns> returns node, or value specified by ovHandle, key, and pParam.</returns>
        public OV_STATUS SetNamedParameter(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParam)
        {
            // pParam must point to a value of the type the key expects.
            return OV_SetNamedParameter(ovHandle, key, pParam);
        }

        /// <summary>
        /// Gets the named parameter.
        /// </summary>
        /// <param name="ovHandle">Handle to library instance.</param>
        /// <param name="key">The parameter identification key.</param>
        /// <param name="pParam">B Buffer to receive the parameter value.</param>        
        /// <returns>Returns the availability of named parameters.</returns>
        public OV_STATUS GetNamedParameter(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParam)
        {
            // pParam must be large enough for the type of the key.
            return OV_GetNamedParameter(ovHandle, key, pParam);
        }

        /// <summary>
        /// Gets the named parameter information.
        /// </summary>
        /// <param name="ovHandle">Handle to library instance.</param>
        /// <param name="key">The parameter identification key.</param>
        /// <param name="pParamInfo">Buffer to receive the query operation description for the desired parameter.</param>        
        /// <returns>Returns name parameter information.</returns>
        public OV_STATUS GetNamedParameterInformation(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParamInfo)
        {
            // pParamInfo receives a description structure for the key.
            return OV_GetNamedParameterInformation(ovHandle, key, pParamInfo);
        }

        #endregion Named Parameters

        #region Anonymous Parameters

        /// <summary>
        /// Sets the anonymous parameter.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pParam">Buffer containing the new parameter information.</param>
        /// <param name="modifiedParameters">Pointer to an array of ints.</param>
        /// <param name="numberModified">Pointer to the number of modified parameters.</param>
        /// <param name="arraySize">Size of the array.</param>
        /// <returns>Returns the library error code if unsuccessful, or OV_STATUS_SUCCESS on successfully updating the parameter value.</returns>
        public OV_STATUS SetAnonParameter(IntPtr ovHandle, IntPtr pParam, IntPtr modifiedParameters, IntPtr numberModified, Int32 arraySize)
        {
            // modifiedParameters must hold arraySize ints. numberModified receives how many were
            // written.
            return OV_SetAnonParameter(ovHandle, pParam, modifiedParameters, numberModified, arraySize);
        }

        /// <summary>
        /// Gets the anonymous parameter.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="paramNumber">The parameter number.</param>
        /// <param name="pParam">The p parameter.</param>        
        /// <returns>Returns the library error code if unsuccessful, or OV_STATUS_SUCCESS on a successful retrieval.</returns>

        public OV_STATUS GetAnonParameter(IntPtr ovHandle, UInt32 paramNumber, IntPtr pParam)
        {
            // pParam must be sized for the parameter's type, which can be looked up with
            // GetParameterType.
            return OV_GetAnonParameter(ovHandle, paramNumber, pParam);
        }

        /// <summary>
        /// Gets the anonymous parameter information.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="paramNumber">The parameter number.</param>
        /// <param name="pParamInfo">The p parameter information.</param>        
        /// <returns>Returns the library error code if unsuccessful, or OV_STATUS_SUCCESS on a successful retrieval.</returns>

        public OV_STATUS GetAnonParameterInformation(IntPtr ovHandle, UInt32 paramNumber, IntPtr pParamInfo)
        {
            // pParamInfo receives the information record for paramNumber.
            return OV_GetAnonParameterInformation(ovHandle, paramNumber, pParamInfo);
        }

        /// <summary>
        /// GEt anonymous parameters.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="paraNumberArray">An array of the parameter numbers to get values for. Limited to OV_MAX_ANON_PARAMETER_GET_SET (5).</param>
        /// <param name="pParamArray">A buffer to receive the anonymous parameters..</param>
        /// <param name="numArrayElements">The number array elements.</param>        
        /// <returns>Returns the library error code if unsuccessful, or OV_STATUS_SUCCESS on a successful retrieval.</returns>
        public OV_STATUS GetAnonParameters(IntPtr ovHandle, IntPtr paraNumberArray, IntPtr pParamArray, UInt32 numArrayElements)
        {
            // paraNumberArray and pParamArray must each hold numArrayElements entries.
            return OV_GetAnonParameters(ovHandle, paraNumberArray, pParamArray, numArrayElements);
        }

        /// <summary>
        /// Sets the anonymous parameters.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pParamArray">An array of parameter values including the id for each parameter. Maximum number of OV_MAX_ANON_PARAMETER_GET_SET (5).</param>
        /// <param name="numArrayElements">The number of optimal array elements.</param>
        /// <param name="modifiedParameters">Pointer to an array of ints.</param>
        /// <param name="numberModified">Pointer to the number of modified parameters.</param>
        /// <param name="arraySize">Size of the array.</param>
        /// <returns>Returns the library error code if unsuccessful, or OV_STATUS_SUCCESS on successfully updating for the specified parameter values.</returns>

        public OV_STATUS SetAnonParameters(IntPtr ovHandle, IntPtr pParamArray, UInt32 numArrayElements, IntPtr modifiedParameters, IntPtr numberModified, Int32 arraySize)
        {
            // modifiedParameters must hold arraySize ints.
            return OV_SetAnonParameters(ovHandle, pParamArray, numArrayElements, modifiedParameters, numberModified, arraySize);
        }

        /// <summary>
        /// Gets the anonymous parameters information.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pParameterArray">Pointer to an array of OV_Anon_Param_Info.</param>
        /// <param name="arraySize">Size of the array you give the library to write anon param info into.</param>        
        /// <returns>Returns the number of parameters for which information is copied.</returns>
        public Int32 GetAllAnonParametersInfo(IntPtr ovHandle, IntPtr pParameterArray, UInt32 arraySize)
        {
            // The return value is the number of records copied, which is at most arraySize.
            return OV_GetAllAnonParametersInfo(ovHandle, pParameterArray, arraySize);
        }

        /// <summary>
        /// Gets the total the anonymous parameters.
        /// </summary>        
        /// <returns>Returns the number of anonymous parameters in parameter manager.</returns>
        public Int32 GetTotalAnonParameters()
        {
            // This call needs no handle, so it can be used to size the array passed to
            // GetAllAnonParametersInfo.
            return OV_GetTotalAnonParameters();
        }

        /// <summary>
        /// Gets the type of the parameter.
        /// </summary>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="type">The type.</param>
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS GetParameterType(UInt32 parameterNumber, IntPtr type)
        {
            // type receives the type of the parameter. This call also needs no handle.
            return OV_GetParameterType(parameterNumber, type);
        }


        #endregion Anonymous Parameters

        #region Crowd Release Functions

        /// <summary>
        /// Gets the crowd count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Integer for crowd count.</returns>
        public Int32 GetCrowdCount(IntPtr ovHandle)
        {
            // The count returned here sizes the subsequent crowd data request.
            return OV_GetCrowdCount(ovHandle);
        }

        /// <summary>
        /// Gets the crowd data.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>
        /// <param name="pCrowdData">The p crowd data.</param>
        /// <param name="maxTargetsInCrowd">The maximum targets in crowd.</param>        
        /// <returns>Returns the max osd crowd.</returns>
        public Int32 GetCrowdData(IntPtr ovHandle, ref OV_CrowdData pCrowdData, Int32 maxTargetsInCrowd)
        {
            // pCrowdData is passed by reference. Up to maxTargetsInCrowd targets may be written.
            return OV_GetCrowdData(ovHandle, ref pCrowdData, maxTargetsInCrowd);
        }

        /// <summary>
        /// Resets the crowd count.
        /// </summary>
        /// <param name="ovHandle">The OV Handle.</param>        
        /// <returns>Returns an OV_STATUS value.</returns>
        public OV_STATUS ResetCrowdReturnedCount(IntPtr ovHandle)
        {
            // This resets the counter for crowds already returned.
            return OV_ResetCrowdReturnedCount(ovHandle);
        }
        #endregion Crowd Release Functions

        #region Storage Functions

        /// <summary>
        /// Intiliaze the number of storage configurations.
        /// </summary>
        /// <param name="stconfig">The OV StorageConfig.</param>
        /// <returns>Zero if successful.</returns>
        public Int32 StorageOpen(ref OVR_StorageConfig stconfig)
        {
            // The allocation is not zeroed. The unchecked cast to Int32 means storageSize must not
            // exceed Int32.MaxValue. The struct now owns this memory until StorageClose.
            stconfig.pStorageBase = Marshal.AllocHGlobal((Int32)(stconfig.storageSize));
            // Returns 0 whenever AllocHGlobal succeeds. A failed allocation throws instead of
            // returning a status.
            return 0;
        }

        /// <summary>
        /// Closes the specified storage location.
        /// </summary>
        /// <param name="stconfig">The OV StorageConfig.</param>
        /// <returns>Zero if successful.</returns>
        public Int32 StorageClose(ref OVR_StorageConfig stconfig)
        {
            // Each StorageOpen must be matched by exactly one StorageClose. pStorageBase still
            // holds the freed address afterwards.
            Marshal.FreeHGlobal(stconfig.pStorageBase);
            // Always returns 0.
            return 0;
        }

        #endregion Storage Functions

        #region Entry Functions

        /// <summary>
        /// Load Library, decrypt/verifies path files in secure mode
        /// and loads the main dll library.Upon success,
        /// the primary unmanaged vasnapi function pointers are wrapped to a managed equivelant.
        /// </summary>
        /// <param name="unlockKey">The unlock key.</param>
        /// <param name="keyLen">Length of the key.</param>
        /// <param name="arg">The argument.</param>
        public Int32 LoadLibrary(Byte[] unlockKey, Int32 keyLen, IntPtr arg)
        {
            // unlockKey is marshaled with a SizeConst of 16, and keyLen tells the native side how
            // many of those bytes to use.
            return OV_LoadLibrary(unlockKey, keyLen, arg);
        }

        /// <summary>
        /// Free the library-do not call.
        /// </summary>
        /// <returns>Zero if successful.</returns>
        public Int32 FreeLibrary()
        {
            // Handles obtained before this call must not be used afterwards.
            return OV_FreeLibrary();
        }

        /// <summary>
        /// Use this function to register callbacks to be invoked by the VASN Library.
        /// </summary>

        /// <param name="logFxn">Log callback</param>
        /// <param name="guidFxn">GUID callback</param>
        /// <param name="stWriteFxn">Storage write callback</param>
        /// <param name="stReadFxn">Storage read callback</param>
        /// <param name="timeFxn">GetTime in ms callback</param>
        /// <code>
        ///     //Register callbacks
        ///            OV.VaLogFxn VaLogDelegate = LogMessage;
        ///            OV.CreateGuidFxn CreateGuidDelegate = CreateGuid;
        ///            OV.StorageWriteFxn StorageWriteDelegate = StorageWrite;
        ///            OV.StorageReadFxn StorageReadDelegate = StorageRead;
        ///            OV.GetTimeInMsFxn GetTimeFxn = GetTime;
        ///            OV.OV_RegisterCallbacks(VaLogDelegate, CreateGuidDelegate, StorageWriteDelegate,
        ///                StorageReadDelegate, GetTimeFxn);
        ///            return 1;
        /// </code>
        public void RegisterCallbacks(VaLogFxn logFxn, CreateGuidFxn guidFxn, StorageWriteFxn stWriteFxn,
            StorageReadFxn stReadFxn, GetTimeInMsFxn timeFxn)
        {
            // Any exception thrown while building or registering the callback table is caught here
            // and not rethrown.
            try
            {
                // transfer the Delegate fcn (if any) to the unmanged function pointers
                // for the API structures

                if (logFxn != null)
                {
                    // The function pointer is only valid while the delegate stays reachable, so
                    // the caller must keep logFxn referenced for as long as the library may call
                    // it.
                    callbacks.logFxn =
                        System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(logFxn);
                }

                // A null guidFxn leaves the previously stored pointer in place.
                if (guidFxn != null)
                {
                    // The caller must keep guidFxn alive for as long as the library may call it.
                    callbacks.guidFxn =
                        System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(guidFxn);
                }

                // A null stWriteFxn leaves the previous storage write pointer unchanged.
                if (stWriteFxn != null)
                {
                    // The caller must keep stWriteFxn reachable for as long as the library may
                    // call it.
                    callbacks.storageWriteFxn =
                        System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(stWriteFxn);
                }

                // A null stReadFxn leaves the previous storage read pointer unchanged.
                if (stReadFxn != null)
                {
                    // The caller must keep stReadFxn reachable for as long as the library may call
                    // it.
                    callbacks.storageReadFxn =
                        System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(stReadFxn);
                }

                // A null timeFxn leaves the previous time pointer unchanged.
                if (timeFxn != null)
                {
                    // The caller must keep timeFxn reachable for as long as the library may call
                    // it.
                    callbacks.timeFxn =
                        System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(timeFxn);
                }

                // reserve some unmanaged memory
                IntPtr cbPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Marshal.SizeOf(typeof(OV_CallbackFxns)));
                // This copies the managed struct into the unmanaged block using the
                // OV_CallbackFxns layout.
                System.Runtime.InteropServices.Marshal.StructureToPtr(callbacks, cbPtr, true);

                // The library receives the table as a pointer to the unmanaged copy.
                OV_RegisterCallbacks(cbPtr);

                // The unmanaged copy of the table is released right after registration returns.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(cbPtr);
            }
            catch
            {
            }

        }

        #endregion Entry Functions

        #region Image Transformation

        /// <summary>
        /// Transforms the image.
        /// </summary>
        /// <returns>Always 1.</returns>
        public Int32 TransformImage()
        {
            // default user variable
            String key = "abcdefghijklmnop";
            // ASCII encoding gives one byte per character, so the 16-character string becomes 16
            // bytes.
            Byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            // Only the first element is passed by reference, and the native side reads onward from
            // that address. The array must stay as long as the native side expects.
            ImageSupportSetup(ref keyBytes[0]);
            return 1;
        }

        /// <summary>
        /// Transforms the image.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Always 1.</returns>
        public Int32 TransformImage(String key)
        {
            // provided user variable
            Byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            // An empty key makes keyBytes empty, so indexing [0] throws IndexOutOfRangeException.
            // A null key makes GetBytes throw ArgumentNullException.
            ImageSupportSetup(ref keyBytes[0]);
            // Always returns 1, whatever ImageSupportSetup did.
            return 1;
        }

        #endregion Image Transformation
    }
}
