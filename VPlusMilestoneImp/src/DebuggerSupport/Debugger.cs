/*
 * Formats a message with its arguments and writes it to the Windows debug output through kernel32,
 * discarding any exception raised by formatting or by the call.
 */
using System;
using System.Runtime.InteropServices;

namespace DebuggerSupport
{
    public class Debugger
    {
        [DllImport("kernel32.dll")]
        private static extern void OutputDebugString(string lpOutputString);

        public static void OutputDebugStringVarArg(string format, params object[] args)
        {
            try
            {
                OutputDebugString(string.Format(format, args));
            }
            catch (Exception)
            {
            }
        }
    }
}
