using Microsoft.Win32.SafeHandles;
using SolneDor.BusinessLogic.Interop.Win32;
using System;
using System.Linq;

namespace SolneDor.BusinessLogic.Interop.Handles
{
    /// <summary>
    /// A safe handle for preparsed data usually retrieved from Hid.HidD_GetPreparsedData via SafeHidDevice.HidD_GetPreparsedData.
    /// </summary>
    public class SafeHidPreparsedData : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Stays true when this instance wraps a pointer owned elsewhere, so disposal must never
        /// free it.
        /// </summary>
        private readonly bool _neverReleaseHandle;

        /// <summary>
        /// Instantiate from an existing pointer. On default, never releases the handle on disposal. Be careful!
        /// </summary>
        /// <param name="ptr">Pointer to HIDP_PREPARSED_DATA</param>
        /// <param name="neverReleaseHandle">TRUE to never release the provided handle, FALSE to release the handle upon disposal.</param>
        internal SafeHidPreparsedData(IntPtr ptr, bool neverReleaseHandle = true) : base(ownsHandle: !neverReleaseHandle)
        {
            // Must be set before SetHandle, because ReleaseHandle reads it to decide whether to
            // call HidD_FreePreparsedData.
            _neverReleaseHandle = neverReleaseHandle;
            // A zero or -1 pointer leaves the handle invalid, so ReleaseHandle is never called for
            // it.
            SetHandle(ptr);
        }

        /// <summary>
        /// Create a SafeHidPreparsedData from a raw pointer. The handle is released upon disposal.
        /// </summary>
        /// <param name="ptr">Pointer to HIDP_PREPARSED_DATA</param>
        /// <returns>Resulting SafeHidPreparsedData</returns>
        public static unsafe SafeHidPreparsedData CreateFromPointer(void* ptr) => new SafeHidPreparsedData((IntPtr)ptr, neverReleaseHandle: false);

        /// <summary>
        /// Convenience method for wrapping HidP_GetButtonCaps.
        /// </summary>
        /// <returns>TRUE if the call succeeded, FALSE otherwise.</returns>
        public unsafe bool TryGetButtonCaps(HIDP_REPORT_TYPE reportType,
                             HIDP_BUTTON_CAPS* buttonCaps,
                             ushort* buttonCapsLength)
            => Hid.HidP_GetButtonCaps(reportType, buttonCaps, buttonCapsLength, handle) == HIDP_STATUS.SUCCESS;

        /// <summary>
        /// Convenience method for wrapping HidP_GetCaps.
        /// </summary>
        /// <returns>TRUE if the call succeeded, FALSE otherwise.</returns>
        public unsafe bool TryGetCaps(HIDP_CAPS* pCaps)
            => Hid.HidP_GetCaps(handle, pCaps) == HIDP_STATUS.SUCCESS;

        /// <summary>
        /// Convenience method for wrapping HidP_GetUsages.
        /// </summary>
        /// <returns>TRUE if the call succeeded, FALSE otherwise.</returns>
        public unsafe bool TryGetUsages(HIDP_REPORT_TYPE reportType,
                             USAGE usagePage,
                             ushort* pUsageList,
                             uint* pUsageLength,
                             byte* pData,
                             uint dataLength)
            => Hid.HidP_GetUsages(reportType, usagePage, linkCollection: 0, pUsageList, pUsageLength, handle, pData, dataLength) == HIDP_STATUS.SUCCESS;
        
        /// <summary>
        /// Convenience method for wrapping HidP_GetUsageValue.
        /// </summary>
        /// <returns>TRUE if the call succeeded, FALSE otherwise.</returns>
        public unsafe bool TryGetUsageValue(HIDP_REPORT_TYPE reportType,
                             USAGE usagePage,
                             ushort usage,
                             uint* pUsageValue,
                             byte* pData,
                             uint dataLength)
            => Hid.HidP_GetUsageValue(reportType, usagePage, linkCollection: 0, usage, pUsageValue, handle, pData, dataLength) == HIDP_STATUS.SUCCESS;
        
        /// <summary>
        /// Convenience method for wrapping HidP_GetScaledUsageValue.
        /// </summary>
        /// <returns>TRUE if the call succeeded, FALSE otherwise.</returns>
        public unsafe bool TryGetScaledUsageValue(HIDP_REPORT_TYPE reportType,
                             USAGE usagePage,
                             ushort usage,
                             int* pUsageValue,
                             byte* pData,
                             uint dataLength)
            => Hid.HidP_GetScaledUsageValue(reportType, usagePage, linkCollection: 0, usage, pUsageValue, handle, pData, dataLength) == HIDP_STATUS.SUCCESS;


        /// <summary>
        /// Convenience method for wrapping HidP_GetValueCaps.
        /// </summary>
        /// <returns>TRUE if the call succeeded, FALSE otherwise.</returns>
        public unsafe bool TryGetValueCaps(HIDP_REPORT_TYPE reportType,
                             HIDP_VALUE_CAPS* valueCaps,
                             ushort* valueCapsLength)
                => Hid.HidP_GetValueCaps(reportType, valueCaps, valueCapsLength, handle) == HIDP_STATUS.SUCCESS;


        /// <summary>
        /// Wrapper method for Hid.HidD_FreePreparsedData.
        /// </summary>
        /// <returns>TRUE if the handle was released, FALSE otherwise.</returns>
        protected override bool ReleaseHandle() => _neverReleaseHandle || Hid.HidD_FreePreparsedData(handle) != 0;
    }

}
