/*
 * Declares the managed call surface of a native library, covering memory setup, frame input and
 * processing, views, rules, events, targets, calibration, parameters, messages and storage.
 * Initialize returns an IntPtr, and most other members take an IntPtr ovHandle of the same type,
 * which DisposeOV also accepts. Larger data crosses as caller-supplied pointers paired with a
 * length or capacity, and results come back as OV_STATUS values or plain ints. The two Cdecl
 * delegates are callback types: GetTimeInMsFxn returns a UInt32 millisecond value, which wraps
 * after 4,294,967,295 ms, about 49.7 days. CreateGuidFxn receives a 16-byte array that [In, Out]
 * copies back after the callback returns.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneRia
{
    /// <summary>
    /// IGarneRia: Interface to the External GARNERIA_SDK Functions
    /// </summary>
    public interface IGarneRia
    {
        /// <summary>
        /// This query takes no ovHandle, and neither do GetLibraryVersion, GetUniqueLibraryID,
        /// GetTotalAnonParameters, GetParameterType, TransformImage, the storage calls,
        /// RegisterCallbacks, LoadLibrary or FreeLibrary.
        /// </summary>
        int GetMemoryResourceCount();
        int GetMemoryResourceList(OV_SystemConfig config, out OV_MemoryResources pMemRes);
        /// <summary>
        /// Because pKey is ref byte, callers pass ref key[0], so the call gets the address of the
        /// first key byte and keyLen says how many follow. An empty key array cannot be passed this
        /// way, since key[0] throws IndexOutOfRangeException. The IntPtr returned here is the only
        /// handle the interface hands out.
        /// </summary>
        IntPtr Initialize(OV_SystemConfig config,out OV_MemoryResources pMemRes, int numResources, ref byte pKey, int keyLen, int segId);
        OV_STATUS DisposeOV(IntPtr ovHandle);
        /// <summary>
        /// Raw byte* arguments need memory that does not move, so a managed array must be pinned
        /// with a fixed statement for at least the duration of the call. stSize gives the byte
        /// length, and pKey is passed the same way as in Initialize.
        /// </summary>
        unsafe int GetHeapSize(IntPtr ovHandle , byte* pStBase, int stSize, ref byte pKey, int keyLen);
        /// <summary>
        /// Takes two separate regions, heap and storage, each as a base pointer plus a byte size.
        /// Both follow the same pinning rule as GetHeapSize.
        /// </summary>
        unsafe int SetHeap(IntPtr ovHandle, byte* pHeapBase, int heapSize, byte* pStorageBase, int storageSize);
        int VideoBufferFrameRequested(IntPtr ovHandle);
        /// <summary>
        /// Both frame descriptions are out parameters, so the implementation cannot read what the
        /// caller stored in them beforehand. pCurTime is a raw pointer to a 64-bit value in caller
        /// memory.
        /// </summary>
        unsafe int SetInputs(IntPtr ovHandle, out OV_VideoFrame pVideoFrame, out OV_VideoBufferFrame pVideoBufferFrame, Int64* pCurTime, bool streamJpeg);
        int ProcessFrame(IntPtr ovHandle, UInt32 diffnl);
        IntPtr GetLibraryVersion();
        /// <summary>
        /// The value travels through an untyped pointer. For a set it points at memory holding the
        /// new value, and for a get at memory large enough to receive it. What type lives there
        /// depends on parameterKey, and the signature does not check it.
        /// </summary>
        OV_STATUS SetParameter(IntPtr ovHandle, OV_PARAMETER_KEY parameterKey, IntPtr voidPointer);
        OV_STATUS GetParameter(IntPtr ovHandle, OV_PARAMETER_KEY parameterKey,IntPtr voidPointer);
        OV_STATUS SaveParameters(IntPtr ovHandle);
        /// <summary>
        /// Same untyped-pointer contract as SetParameter, but keyed by a raw UInt32 rather than
        /// OV_PARAMETER_KEY, so any number can be passed.
        /// </summary>
        OV_STATUS SetNumberedParameter(IntPtr ovHandle, UInt32 parameterKey, IntPtr voidPointer);
        OV_STATUS GetNumberedParameter(IntPtr ovHandle, UInt32 parameterKey, IntPtr voidPointer);
        OV_STATUS SetScheduleTime(IntPtr ovHandle, OV_DAY_OF_WEEK day, UInt32 MillisOfDay);
        /// <summary>
        /// The Is* members report flags as int rather than bool, and the matching setters take int
        /// as well, so each flag is a four-byte value.
        /// </summary>
        int IsForensicsStreamingEnabled(IntPtr ovHandle);
        int IsSensorActivated(IntPtr ovHandle);
        int IsMetadataOutputAllowed(IntPtr ovHandle);
        int IsMultiViewAllowed(IntPtr ovHandle);
        int IsFrameStabilizationEnabled(IntPtr ovHandle);
        OV_STATUS SetForensicsStreaming(IntPtr ovHandle, int ovBool);
        OV_STATUS FactoryReset(IntPtr ovHandle);
        OV_STATUS SetConnected(IntPtr ovHandle, int isConnected);
        int IsConnected(IntPtr ovHandle);
        OV_STATUS SetAlertStreaming(IntPtr ovHandle, int ovBool);
        int IsAlertStreamingEnabled(IntPtr ovHandle);
        OV_STATUS SetStorageAccess(IntPtr ovHandle, OV_STORAGE_TYPE storageType, Int32 IsAccessAllowed);
        OV_STATUS SetDefaultParameters(IntPtr ovHandle);
        OV_STATUS SetGenerateDefaultView(IntPtr ovHandle, int isEnabled);
        OV_STATUS SetFrameStabilization(IntPtr ovHandle, int ovBool);
        OV_STATUS EnablePeopleOnlyTracker(IntPtr ovHandle, IntPtr pCalibrationSamples, UInt32 numSamples);
        OV_STATUS DisablePeopleOnlyTracker(IntPtr ovHandle);
        int IsSensorCalibrated(IntPtr ovHandle);
        int IsPeopleOnlyTrackerAllowed(IntPtr ovHandle);
        /// <summary>
        /// The caller owns the pLicenseName buffer and states its capacity in bufferLength.
        /// </summary>
        OV_STATUS GetLicenseType(IntPtr ovHandle, IntPtr pLicenseName, int bufferLength);
        OV_STATUS GetUniqueLibraryID(IntPtr pLibId);
        OV_STATUS GetDayNightState(IntPtr ovHandle, out OV_DAY_NIGHT_STATE DayNightState);
        int IsCountingSensor(IntPtr ovHandle);
        int IsTargetOutputAllowed(IntPtr ovHandle);
        int IsFlowViolationEnabled(IntPtr ovHandle);
        int IsForensicsAllowed(IntPtr ovHandle);
        int IsChangeMonitorEnabled(IntPtr ovHandle);
        int IsChangeMonitorAllowed(IntPtr ovHandle);
        /// <summary>
        /// All four view operations use an out OV_View, which the callee must assign, so the
        /// struct's earlier contents are never an input.
        /// </summary>
        OV_STATUS AddView(IntPtr ovHandle, out OV_View ovView);
        OV_STATUS ForceView(IntPtr ovHandle, out OV_View ovView);
        OV_STATUS DeleteView(IntPtr ovHandle, out OV_View ovView);
        OV_STATUS UpdateView(IntPtr ovHandle, out OV_View ovView);
        int GetAllViews(IntPtr ovHandle, IntPtr ovViews, int i);
        int GetViewSnapshot(IntPtr ovHandle, IntPtr pView, IntPtr pSnapshotBuffer, UInt32 sizeOfBuffer);

        /// <summary>
        /// Three overloads deliver the same ID in different forms: through a pointer slot updated
        /// by ref, as an out OV_GUID, or written into a byte array. The array must already be
        /// allocated, because it is passed as is.
        /// </summary>
        OV_VIEW_STATE GetViewState(IntPtr ovHandle);
        OV_STATUS GetViewID(IntPtr ovHandle, ref IntPtr ViewID);
        OV_STATUS GetViewID(IntPtr ovHandle, out OV_GUID ViewID);
        OV_STATUS GetViewID(IntPtr ovHandle, byte[] data);

        /// <summary>
        /// Accepts the ID either by pointer or as an OV_GUID value, mirroring the pointer and
        /// struct forms of GetViewID.
        /// </summary>
        OV_STATUS SetDefaultViewID(IntPtr ovHandle, IntPtr pGuid);
        OV_STATUS SetDefaultViewID(IntPtr ovHandle, OV_GUID ovGuid);
        OV_STATUS GetDaytimeReferenceSnapshot(IntPtr ovHandle, IntPtr pViewID, IntPtr pSnapshotBuffer, UInt32 sizeOfBuffer);
        OV_STATUS SaveView(IntPtr ovHandle, IntPtr ViewID);
        OV_STATUS SaveAllViews(IntPtr ovHandle);

        OV_STATUS GetView(IntPtr ovHandle, IntPtr pView, IntPtr pViewID);
        OV_STATUS SetToUnknownView(IntPtr ovHandle);
        /// <summary>
        /// The caller supplies parallel buffers for frames and their lengths, with capacity
        /// numOfRefVideoFrames. The out int then reports how many entries were set.
        /// </summary>
        OV_STATUS GetReferenceVideoFrames(IntPtr ovHandle, IntPtr pViewID, IntPtr pRefVideoFrame, IntPtr pLenOfRefFrames,
			 int numOfRefVideoFrames, out int pNumSetRefVideoFrames);
        OV_STATUS SetReferenceVideoFrames(IntPtr ovHandle, IntPtr pViewID, IntPtr pRefVideoFrames, int numOfRefVideoFrames);
        /// <summary>
        /// The flag comes back through the out int, while the method result is a separate
        /// OV_STATUS.
        /// </summary>
        OV_STATUS AreReferenceVideoFramesSet(IntPtr ovHandle, IntPtr pViewID, out int AreReferenceFramesSet);

        /// <summary>
        /// One overload fills an out OV_Rule, and the other takes a pointer to rule memory the
        /// caller prepared. Both return int rather than OV_STATUS.
        /// </summary>
        int AddRule(IntPtr ovHandle, out OV_Rule pRule);
        int AddRule(IntPtr ovHandle, IntPtr pRule);
        OV_STATUS EnableRule(IntPtr ovHandle, IntPtr RuleID, int ovBool);
        OV_STATUS GetRule(IntPtr ovHandle, IntPtr pRuleID, IntPtr pRule);
        /// <summary>
        /// One overload returns an out OV_Rule[], and the other fills the caller's pRuleBuffer. In
        /// both, MaxRules bounds how many rules are requested.
        /// </summary>
        int GetRulesForView(IntPtr ovHandle, OV_GUID ViewID, out OV_Rule[] RuleBuffer, int MaxRules);
        int GetRulesForView(IntPtr ovHandle, IntPtr ViewID, IntPtr pRuleBuffer, int MaxRules);
        int GetAllRulesForSensor(IntPtr ovHandle, IntPtr RuleBuffer, int MaxRules);

        OV_STATUS UpdateRule(IntPtr ovHandle, IntPtr pRule);
        OV_STATUS DeleteRule(IntPtr ovHandle, IntPtr RuleID);
        OV_STATUS DeleteAllRulesForView(IntPtr ovHandle, IntPtr pViewID);
        OV_STATUS DeleteAllRulesFromSensor(IntPtr ovHandle);

        int GetNumberOfRulesInView(IntPtr ovHandle, IntPtr ViewID);
        int GetNumberOfRulesInSensor(IntPtr ovHandle);
        OV_STATUS GetAllAllowedRuleTypes(IntPtr ovHandle, out OV_RULES_ALLOWED RulesAllowed);
        OV_STATUS GetAllAllowedFilterTypes(IntPtr ovHandle, out OV_FILTERS_ALLOWED RulesAllowes);

        OV_STATUS SaveAllRules(IntPtr ovHandle);
        OV_STATUS SetRuleScheduleActivation(IntPtr ovHandle, int ovBool);
        OV_STATUS SaveRules(IntPtr ovHandle, IntPtr pRuleID);
        int GetRuleCount(IntPtr ovHandle);
        int GetRules(IntPtr ovHandle, IntPtr pRuleBuffer, int MaxRules);
        int GetMaxNumOfRulesAllowedPerView(IntPtr ovHandle);
        OV_STATUS GetAOIChangeMonitorState(IntPtr ovHandle, IntPtr pRuleID, out int IsChanged);
        int GetEventOccurrenceCount(IntPtr ovHandle);
        int GetEventOccurrences(IntPtr ovHandle, IntPtr pEvocBuffer, int maxEvocs);
        OV_STATUS ResetEventsReturnedCount(IntPtr ovHandle);
        /// <summary>
        /// arrayCount is a byte, so at most 255 entries can be requested in one call.
        /// GetSupportedViewPlacements has the same byte limit.
        /// </summary>
        int GetLicensedClassifications(IntPtr ovHandle, IntPtr licensedClassifications, byte arrayCount);

        int GetTargetCount(IntPtr ovHandle);
        int GetAllTargetData(IntPtr ovHandle, ref OV_Target target, int maxTargets);
        OV_STATUS GetTargetDataForId(IntPtr ovHandle, UInt32 targetId, IntPtr pTargetTrackingdata);
        int GetTargetMaskSize(IntPtr ovHandle, OV_BINARY_MASK_FORMAT format, out OV_Target pTarget);
        /// <summary>
        /// Uses two caller-supplied locations: pNumPixelsInMask for the pixel count and pMaskBuffer
        /// of maskBufferLength bytes for the mask. format has only one distinct value, since the
        /// DEFAULT member equals BYPP.
        /// </summary>
        int GetTargetMask(IntPtr ovHandle, OV_BINARY_MASK_FORMAT format, UInt32 targetId,
		IntPtr pNumPixelsInMask, IntPtr pMaskBuffer, UInt32 maskBufferLength);
        OV_STATUS ResetTargetsReturnedCount(IntPtr ovHandle);

        /// <summary>
        /// sliderType selects the slider in each of these calls. Positions travel as
        /// OV_SLIDER_POSITION values, while descriptions are written to caller memory through
        /// pSlider or pSliders.
        /// </summary>
        OV_STATUS GetSliderDescription(IntPtr ovHandle, OV_SLIDER_TYPE sliderType, IntPtr pSlider);
        int GetAllSliderDescriptions(IntPtr ovHandle, IntPtr pSliders, UInt32 numSLiders);
        OV_STATUS GetSliderPosition(IntPtr ovHandle, OV_SLIDER_TYPE sliderType, out OV_SLIDER_POSITION sliderPosition);
        OV_STATUS SetSliderPosition(IntPtr ovHandle, OV_SLIDER_TYPE sliderType, OV_SLIDER_POSITION sliderPosition);

        int GetSnapshotByID(IntPtr ovHandle, IntPtr pSnapshotId, IntPtr pSnapshotBuffer, int SnapshotBufferSize);
        int GetLatestSnapshot(IntPtr ovHandle, IntPtr pSnapshotBuffer, int snapshotBufferSize);
        /// <summary>
        /// Message exchange is split over three calls. BufferMessages takes a receive buffer and
        /// its size, HandleMessages takes only the handle, and GenerateMessages fills a send buffer
        /// of sendBufferSize bytes and returns an int.
        /// </summary>
        OV_STATUS BufferMessages(IntPtr ovHandle, IntPtr pReceiveBuffer, UInt32 receiveBufferSize);
        OV_STATUS HandleMessages(IntPtr ovHandle);
        int GenerateMessages(IntPtr ovHandle, IntPtr pSendBuffer, UInt32 sendBufferSize);
        int GetForensicsDataSize(IntPtr ovHandle);
        int GetForensicsData(IntPtr ovHandle, out OV_ForensicsData ovForensics);
        OV_STATUS CalibratePeopleOnlyTracker(IntPtr ovHandle, IntPtr pCalibrationSamples, UInt32 numSamples);
        OV_STATUS CalibrateSensor(IntPtr ovHandle, IntPtr pCalibrationSamples,
            		UInt32 numSamples, OV_CAMERA_VIEW_TYPE viewType);
        /// <summary>
        /// Each buffer is paired with its length: the samples with numSamples, snapshots with
        /// snapshotBufferLen, and the per-snapshot lengths with snapshotLengthsBufferLen.
        /// </summary>
        OV_STATUS CalibrateView(IntPtr ovHandle, IntPtr viewID, IntPtr pCalibrationSamples, UInt32 numSamples, OV_CAMERA_VIEW_TYPE viewType, IntPtr pSnapshotBuffer, UInt32 snapshotBufferLen, IntPtr pSnapshotLengthsBuffer, UInt32 snapshotLengthsBufferLen);
        OV_STATUS CalibrateViewRaw(IntPtr ovHandle, IntPtr viewID, float cameraHeightInFeet, float cameraFocalLengthInMillimeters,
            float cameraAngleInDegrees, float ccdWidthInMillimeters, OV_CAMERA_VIEW_TYPE viewType);
        /// <summary>
        /// All five outputs are ref, so the caller's variables must be assigned before the call and
        /// can be overwritten in place.
        /// </summary>
        OV_STATUS GetViewCalibrationRaw(IntPtr ovHandle, IntPtr viewID, ref float cameraHeightInFeet, 
            ref float cameraFocalLengthInMillimeters, ref float cameraAngleInDegrees, ref float ccdWidthInMillimeters, ref OV_CAMERA_VIEW_TYPE viewType);
        /// <summary>
        /// Unlike CalibrateView, the counts and lengths here pass by ref or by pointer, so the
        /// callee can both read and rewrite numSamples and the buffer lengths.
        /// </summary>
        OV_STATUS GetViewCalibration(IntPtr ovHandle, IntPtr viewID, IntPtr pOVCalibrationSamples, ref UInt32 numSamples, ref OV_CAMERA_VIEW_TYPE viewType,
			        IntPtr pSnapshotBuffer, IntPtr pSnapshotBufferLen,
			        IntPtr pSnapshotLengthsBuffer, IntPtr pSnapshotLengthsBufferLen);

        OV_STATUS GetEstimatedHumanSample(IntPtr ovHandle, IntPtr viewID, IntPtr imageFootPoint, 
            IntPtr OVHumanSample, ref OV_CAMERA_VIEW_TYPE viewType);
        OV_STATUS GetEstimatedVehicleSample(IntPtr ovHandle, IntPtr viewID, IntPtr imageTopCenterPoint, IntPtr directionPoint, IntPtr OVVehicleSample, ref OV_CAMERA_VIEW_TYPE viewType);
        OV_STATUS IsViewCalibrated(IntPtr ovHandle, IntPtr viewID, ref int isCalibrated);
        OV_STATUS IsCurrentViewCalibrated(IntPtr ovHandle, ref int isCalibrated);
        int GetSupportedViewPlacements(IntPtr ovHandle, ref OV_CAMERA_VIEW_TYPE viewPlacements, byte arrayCount);
        OV_STATUS SetNamedParameter(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParam);
        OV_STATUS GetNamedParameter(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParam);
        OV_STATUS GetNamedParameterInformation(IntPtr ovHandle, OV_PARAMETER_KEY key, IntPtr pParamInfo);
        /// <summary>
        /// The caller's modifiedParameters buffer of arraySize entries and the numberModified
        /// pointer form a separate output pair beside pParam. SetAnonParameters repeats that pair.
        /// </summary>
        OV_STATUS SetAnonParameter(IntPtr ovHandle, IntPtr pParam, IntPtr modifiedParameters, IntPtr numberModified, int arraySize);
        OV_STATUS GetAnonParameter(IntPtr ovHandle, UInt32 paramNumber, IntPtr pParam);
        OV_STATUS GetAnonParameterInformation(IntPtr ovHandle, UInt32 paramNumber, IntPtr pParamInfo);
        OV_STATUS GetAnonParameters(IntPtr ovHandle, IntPtr paraNumberArray, IntPtr pParamArray, UInt32 numArrayElements);
        OV_STATUS SetAnonParameters(IntPtr ovHandle, IntPtr pParamArray, UInt32 numArrayElements, IntPtr modifiedParameters, IntPtr numberModified, int arraySize);
        int GetAllAnonParametersInfo(IntPtr ovHandle, IntPtr pParameterArray, UInt32 arraySize);
        int GetTotalAnonParameters();
        OV_STATUS GetParameterType(UInt32 parameterNumber, IntPtr type);
        int GetCrowdCount(IntPtr ovHandle);
        int GetCrowdData(IntPtr ovHandle, ref OV_CrowdData pCrowdData, int maxTargetsInCrowd);
        OV_STATUS ResetCrowdReturnedCount(IntPtr ovHandle);

        int TransformImage();
        int TransformImage(string ImageVersion);

        //---------------------- Storage ------------------
        int StorageOpen(ref OVR_StorageConfig stconfig);
        /// <summary>
        /// Takes the same OVR_StorageConfig by ref as StorageOpen, so its 128-byte flashfile buffer
        /// travels inline with the struct in both calls.
        /// </summary>
        int StorageClose(ref OVR_StorageConfig stconfig);
        /// <summary>
        /// The five delegates match, in order, the five IntPtr fields of OV_CallbackFxns. A
        /// delegate handed to native code must stay referenced from managed code for as long as it
        /// can be called. Otherwise the garbage collector may reclaim it and leave a dangling
        /// function pointer.
        /// </summary>
        void RegisterCallbacks(VaLogFxn logFxn,
            CreateGuidFxn guidFxn,
			StorageWriteFxn stWriteFxn,
			StorageReadFxn stReadFxn,
			GetTimeInMsFxn timeFxn);

		/// <summary>
		/// Here the key arrives as a managed byte[] with its length in keyLen, unlike the ref byte
		/// form used by Initialize and GetHeapSize.
		/// </summary>
		int LoadLibrary(byte[] unlockKey, int keyLen, IntPtr arg);
		int FreeLibrary(); 
    }

    /// <summary>
    /// Delegate for time function
    /// </summary>
    /// <returns>Time in ms</returns>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate UInt32 GetTimeInMsFxn();

	/// <summary>
	/// Delegate for creating GUID
	/// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CreateGuidFxn([In, Out][MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] byte[] guid);
}
