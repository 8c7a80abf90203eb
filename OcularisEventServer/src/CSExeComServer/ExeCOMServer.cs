using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CSExeComServer
{
  /// <summary>
  /// A class factory and the CLSID string it is registered under.
  /// </summary>
  internal class ComObjInstance
  {
    public IClassFactory mClassFactory;
    public string mClsidStr;
  }

  /// <summary>
  /// The out-of-process COM server: registers the class factories with COM, resumes them and runs the
  /// thread's message loop until WM_QUIT, then revokes them. COM class registration exists only on
  /// Windows; elsewhere the first ole32 call throws, which Main reports.
  /// </summary>
  internal class ExeCOMServer
  {
    private const uint CLSCTX_LOCAL_SERVER = 4;

    private static readonly ExeCOMServer sInstance = new ExeCOMServer();

    private ExeCOMServer() { }

    public static ExeCOMServer getInstance()
    {
      return sInstance;
    }

    public void RunThread(params ComObjInstance[] objects)
    {
      List<uint> cookies = new List<uint>();
      try
      {
        foreach (ComObjInstance obj in objects)
        {
          Guid clsid = new Guid(obj.mClsidStr);
          uint cookie;
          Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, obj.mClassFactory, CLSCTX_LOCAL_SERVER,
            REGCLS.MULTIPLEUSE | REGCLS.SUSPENDED, out cookie));
          cookies.Add(cookie);
        }
        Marshal.ThrowExceptionForHR(CoResumeClassObjects());

        MSG msg;
        while (GetMessage(out msg, IntPtr.Zero, 0, 0) > 0)
        {
          TranslateMessage(ref msg);
          DispatchMessage(ref msg);
        }
      }
      finally
      {
        foreach (uint cookie in cookies)
          CoRevokeClassObject(cookie);
      }
    }

    [DllImport("ole32.dll")]
    private static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnk,
      uint dwClsContext, REGCLS flags, out uint lpdwRegister);

    [DllImport("ole32.dll")]
    private static extern int CoResumeClassObjects();

    [DllImport("ole32.dll")]
    private static extern int CoRevokeClassObject(uint dwRegister);

    [DllImport("user32.dll")]
    private static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

    [DllImport("user32.dll")]
    private static extern bool TranslateMessage(ref MSG lpMsg);

    [DllImport("user32.dll")]
    private static extern IntPtr DispatchMessage(ref MSG lpMsg);
  }
}
