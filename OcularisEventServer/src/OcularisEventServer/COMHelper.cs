using System;
using Microsoft.Win32;

namespace OcularisEventServer
{
  /// <summary>
  /// Called by RegAsm's register and unregister functions: makes a class COM serves from this EXE
  /// (LocalServer32) instead of from the assembly in-process (InprocServer32, as RegAsm writes).
  /// </summary>
  internal static class COMHelper
  {
    public static void RegasmRegisterLocalServer(Type t)
    {
      using (RegistryKey clsid = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + t.GUID.ToString("B")))
      {
        clsid.DeleteSubKeyTree("InprocServer32", false);
        using (RegistryKey local = clsid.CreateSubKey("LocalServer32"))
          local.SetValue("", t.Assembly.Location);
      }
    }

    public static void RegasmUnregisterLocalServer(Type t)
    {
      Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B"), false);
    }
  }
}
