using System;
using CSExeComServer;

namespace OcularisEventServer
{
class Program
{
/// <summary>
/// The main entry point for the application.
/// </summary>
  static void Main()
  {
    try
    {
      System.Diagnostics.Trace.WriteLine("OcularisEventServer main()");
      // ------------------------------------------
      // create com class factory instance (once)
      // ------------------------------------------
      IClassFactory lClassFactory = new OcEvtFifoClassFactory();
      // One factory per COM class. NVRAdapterCacheFactory hands out the same NVRAdapterCache on
      // every request.
      IClassFactory dClassFactory = new cOcuProxyModuleClassFactory();
      IClassFactory fClassFactory = new NVRAdapterCacheFactory();

      //The following line must be added for win XP
      System.Windows.Forms.Application.EnableVisualStyles();
      // ------------------------------------------
      
      if(Properties.Settings.Default.showDebugGUI)
      {
        try
        {
          // show windows form to log
          InfoForm.getInstance().Show();
          // Hidden again because ShowDialog below throws for a form that is already visible.
          InfoForm.getInstance().Visible = false;
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine("Exception caught showing dialog: " + e.Message);
        }
      }

      // --------------------------
      // create a COM server object
      // --------------------------
      System.Diagnostics.Trace.WriteLine("Create COM factories");
      // Each entry pairs a factory with the CLSID string it is registered under.
      ComObjInstance ocEvtFifoSrvrObj = new ComObjInstance();
      ocEvtFifoSrvrObj.mClassFactory = lClassFactory;
      ocEvtFifoSrvrObj.mClsidStr = OcEvtFifo.ClassId;

      ComObjInstance cOcuProxyModuleSrvrObj = new ComObjInstance();
      cOcuProxyModuleSrvrObj.mClassFactory = dClassFactory;
      cOcuProxyModuleSrvrObj.mClsidStr = "E06666D5-8E60-434D-839D-C7C155BB4495";

      ComObjInstance nVRAdapterCacheSrvrObj = new ComObjInstance();
      nVRAdapterCacheSrvrObj.mClassFactory = fClassFactory;
      nVRAdapterCacheSrvrObj.mClsidStr = NVRAdapterCache.ClassId;

      // -------------------------------
      // create com server (only once)
      // -------------------------------
      System.Diagnostics.Trace.WriteLine("Create ExeCOMServer");
      ExeCOMServer comServerObj = ExeCOMServer.getInstance();

      // -----------------------------------------------------------------------------
      // run com server (all registered com class objects are registered and resumed)
      // the server is stopped if (last) IUnknown is freed
      // -----------------------------------------------------------------------------
      System.Diagnostics.Trace.WriteLine("Run COM threads");
      comServerObj.RunThread(ocEvtFifoSrvrObj, cOcuProxyModuleSrvrObj, nVRAdapterCacheSrvrObj);

    if(Properties.Settings.Default.showDebugGUI)
    {
      try
        {
          // ShowDialog runs a message loop and keeps Main alive until the window is closed.
          InfoForm.getInstance().ShowDialog();
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine("Exception caught ShowDialog: "+e.Message);
        }
      }
    }
    catch (Exception e)
    {
      // Any exception ends Main with only a trace line.
      System.Diagnostics.Trace.WriteLine("Exception in Main(): "+e.Message+" - InnerException: "+(e.InnerException != null ? e.InnerException.Message : ""));
    }
  }
}
}
