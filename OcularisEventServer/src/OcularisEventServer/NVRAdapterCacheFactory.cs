/*
 * Serves COM activation requests for NVRAdapterCache by handing out an interface to the one static
 * instance instead of constructing a new object, so every client shares the same cached adapter.
 * Aggregation is rejected by throwing the matching HRESULT. Any interface other than the class's
 * own CLSID, IDispatch or IUnknown is rejected the same way.
 */
using System;
using System.Runtime.InteropServices;


namespace OcularisEventServer
{
  class NVRAdapterCacheFactory : IClassFactory
  {
    /// <summary>
    /// Previous instance and interface pointer, kept only so the next call can log whether they
    /// changed.
    /// </summary>
    NVRAdapterCache m_SingletonObject;
    IntPtr m_PPVObject;
    
    public int CreateInstance(IntPtr pUnkOuter, ref System.Guid riid, out IntPtr ppvObject)
    {
      InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance....");
	  
      ppvObject = System.IntPtr.Zero;
      // COM aggregation is unsupported; ThrowExceptionForHR turns CLASS_E_NOAGGREGATION into an
      // exception.
      if (pUnkOuter != System.IntPtr.Zero)
      {
        InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - pUnkOuter parameter is not nul");
        Marshal.ThrowExceptionForHR(Constants.CLASS_E_NOAGGREGATION);
      }
      // ------------------------------------
      // get the NVRAdapterCache instance
      // ------------------------------------
      if (riid == new System.Guid(NVRAdapterCache.ClassId) ||
	      riid == System.Guid.Parse("{00020400-0000-0000-C000-000000000046}") ||  
	      riid == System.Guid.Parse("{00000000-0000-0000-C000-000000000046}"))
      {
        try
        {
          // We always use the same COM object, so grab it and return the interface to it, getInstance gives us interface to the Singleton
          InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - GETTING instance of NVRAdapterCache singleton...");
          NVRAdapterCache nVRAdapterCacheObject = NVRAdapterCache.getInstance();

          if (m_SingletonObject != nVRAdapterCacheObject)
          {
            InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - DIFFERENT instance of NVRAdapterCache singleton...");
          }

          m_SingletonObject = nVRAdapterCacheObject;

          InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - GETTING INVRAdapterCache interface for NVRAdapterCache...");
          // GetComInterfaceForObject returns an interface pointer with a reference already added,
          // which the caller takes over as ppvObject.
          ppvObject = Marshal.GetComInterfaceForObject(nVRAdapterCacheObject, typeof(ocul2sym.INVRAdapterCache));

          if (m_PPVObject != ppvObject)
          {
            InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - DIFFERENT INVRAdapterCache interface...");
          }

          m_PPVObject = ppvObject;

          InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - INVRAdapterCache interface successfully accessed...");
        }
        catch (System.Exception e)
        {
          InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - exception caught NVRAdapterCacheFactory" + e.Message);
          // Rethrown so activation fails instead of returning S_OK with a null pointer.
          throw;
        }
      }
      // ---------------------------------------------------
      // the class object does not support the interface that was requested
      // ---------------------------------------------------
      else
      {
        InfoForm.getInstance().showStatus("NVRAdapterCacheFactory::CreateInstance - throwing exception - no interface");
        Marshal.ThrowExceptionForHR(Constants.E_NOINTERFACE);
      }
      return Constants.S_OK;
    }

    /// <summary>
    /// Lock requests are accepted and ignored.
    /// </summary>
    public int LockServer(bool fLock)
    {
        return Constants.S_OK;
    }
  }
}
