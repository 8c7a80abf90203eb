/*
 * Declares the logging contract, exposed to COM under a fixed GUID, and its four message
 * severities.
 */
using System;
using System.Runtime.InteropServices;


namespace LANRINIX.Technology.Util
{
    public enum LogMessageType { Debug = 0, Information = 1, Warning = 2, Error = 3 }

    [Guid("8331008C-BF41-44AE-8E79-A20065054073")]
    [ComVisible(true)]
    public interface ILog
    {
        void Log(string message, LogMessageType type);
    }
}
