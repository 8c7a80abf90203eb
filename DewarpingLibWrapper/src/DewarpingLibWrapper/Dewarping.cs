/*
 * Manages one native CDewarping object through a raw pointer, creating it in the constructor and
 * destroying it in Dispose. Every public operation forwards to a matching Module1.CDewarping_*
 * function, passing the stored pointer first and reinterpreting int and void* arguments as the
 * native enum and struct pointer types. After Dispose the stored pointer is null, so a second
 * Dispose call frees nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace DewarpingLibWrapper
{
    public class Dewarping : IDisposable
    {
        /// <summary>
        /// Owned pointer to the native object; null means none is held, either because construction
        /// produced none or because it has been freed.
        /// </summary>
        unsafe CDewarping* pDewarping = null;
        public unsafe Dewarping()
        {
            // Requests 8 bytes, matching the Size = 8 declared for CDewarping.
            CDewarping* pMemory = (CDewarping*)Module1.@new(8ul);
            CDewarping* pLocalDewarping = null;
            bool constructed = false;
            try
            {
                if (pMemory != null)
                {
                    pLocalDewarping = Module1.CDewarping_Construct(pMemory);
                }
                // Set even when allocation returned null, so the finally block does not free a
                // null block; pDewarping then stays null.
                constructed = true;
            }
            finally
            {
                // Reached with constructed false only when CDewarping_Construct throws: the raw
                // block is freed and the exception continues out of the constructor.
                if (!constructed)
                {
                    Module1.delete((void*)pMemory);
                }
            }
            pDewarping = pLocalDewarping;
        }
        /// <summary>
        /// Runs the same teardown as Dispose(true): destruct, free, then null the field so a repeat
        /// call skips both steps.
        /// </summary>
        private unsafe void Close()
        {
            CDewarping* pLocalDewarping = pDewarping;
            if (pLocalDewarping != null)
            {
                Module1.CDewarping_Destruct(pLocalDewarping);
                Module1.delete((void*)pLocalDewarping);
            }
            pDewarping = null;
        }

        public unsafe void Initialize()
        {
            Module1.CDewarping_Initialize(pDewarping);
        }
        public unsafe void Release()
        {
            Module1.CDewarping_Release(pDewarping);
        }
        public unsafe uint SetViewQuality(int viewQuality)
        {
            return Module1.CDewarping_SetViewQuality(pDewarping, viewQuality);
        }
        public unsafe uint SetFishEyeCameraParameters(double m_x, double m_y)
        {
            return Module1.CDewarping_SetFishEyeCameraParameters(pDewarping, m_x, m_y);
        }
        public unsafe uint SetCameraPosition(int Position)
        {
            // The int is cast to ePosition as is, so any value, including one with no named
            // member, reaches the native call unchanged.
            return Module1.CDewarping_SetCameraPosition(pDewarping, (ePosition)Position);
        }

        public unsafe uint SetViewType(int View)
        {
            return Module1.CDewarping_SetViewType(pDewarping, (eView)View);
        }
        public unsafe uint GetViewType(int* View)
        {
            return Module1.CDewarping_GetViewType(pDewarping, (eView*)View);
        }
        /// <summary>
        /// nPtzValue is reinterpreted as a tagPTZ_VALUE*, a type declared as 32 bytes.
        /// </summary>
        public unsafe uint SetPtzPosition(int View, int display_index, void* nPtzValue)
        {
            return Module1.CDewarping_SetPtzPosition(pDewarping, (eView)View, display_index, (tagPTZ_VALUE*)nPtzValue);
        }

        public unsafe uint GetPtzPosition(int View, int display_index, void* nPtzValue)
        {
            return Module1.CDewarping_GetPtzPosition(pDewarping, (eView)View, display_index, (tagPTZ_VALUE*)nPtzValue);
        }

        /// <summary>
        /// InBuffer is reinterpreted as a tagBuffer*, a type declared as 24 bytes.
        /// </summary>
        public unsafe uint SetInputParams(void* InBuffer)
        {
            return Module1.CDewarping_SetInputParams(pDewarping, (tagBuffer*)InBuffer);
        }
        public unsafe uint SetOutputParams(void* OutBuffer)
        {
            return Module1.CDewarping_SetOutputParams(pDewarping, (tagBuffer*)OutBuffer);
        }
        public unsafe uint SetZoomLimits(float zoomMin, float zoomMax)
        {
            return Module1.CDewarping_SetZoomLimits(pDewarping, zoomMin, zoomMax);
        }

        public unsafe uint GetZoomLimits(float* zoomMin, float* zoomMax)
        {
            return Module1.CDewarping_GetZoomLimits(pDewarping, zoomMin, zoomMax);
        }

        public unsafe uint SetPreset(int viewType, tagPTZ_VALUE* ptzValue)
        {
            return Module1.CDewarping_SetPreset(pDewarping, (eView)viewType, ptzValue);
        }
        public unsafe uint GetPreset(int* viewType, tagPTZ_VALUE* ptzValue)
        {
            return Module1.CDewarping_GetPreset(pDewarping, (eView*)viewType, ptzValue);
        }
        public unsafe int GetSubViewIndex(int m_x, int m_y)
        {
            return Module1.CDewarping_GetSubViewIndex(pDewarping, m_x, m_y);
        }
        public unsafe uint Update()
        {
            return Module1.CDewarping_Update(pDewarping);
        }
        /// <summary>
        /// Returns a raw char pointer; managed code can read it with new string(sbyte*) or
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        public unsafe sbyte* GetErrorString(uint eErrorCode)
        {

            return Module1.CDewarping_GetErrorString(pDewarping, eErrorCode);
        }

        public unsafe sbyte* GetVersion()
        {
            return Module1.CDewarping_GetVersion(pDewarping);
        }
        public unsafe sbyte* GetViewModeList(int LensType)
        {
            return Module1.CDewarping_GetViewModeList(pDewarping, (eLensType)LensType);
        }

        /// <summary>
        /// With disposing false nothing is freed; the class declares no finalizer, so only
        /// Dispose() calls this.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                CDewarping* pLocalDewarping, pLocalDewarping2 = pDewarping;
                if (pLocalDewarping2 != null)
                {
                    pLocalDewarping = pLocalDewarping2;
                    Module1.CDewarping_Destruct(pLocalDewarping);
                    Module1.delete((void*)pLocalDewarping);
                }
                pDewarping = null;
            }
        }

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
    }
}

/// <summary>
/// Its 8-byte size is what the Dewarping constructor allocates before calling CDewarping_Construct
/// on that memory.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
unsafe struct CDewarping
{
    private Int64 data;
}
