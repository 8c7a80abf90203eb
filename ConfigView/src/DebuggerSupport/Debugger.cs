/*
 * Formats a message with string.Format and writes it to the debugger output through kernel32's
 * OutputDebugString, discarding any formatting error.
 */
using System;
using System.Runtime.InteropServices;

namespace DebuggerSupport
{
	public class Debugger
	{
		[DllImport("kernel32.dll")]
		static extern void OutputDebugString(string lpOutputString);

		public static void OutputDebugStringVarArg(string format, params object[] args)
		{
			
			try
			{
				OutputDebugString(string.Format(format, args));
			}
			catch (Exception ex)
			{
				
			}

		}


	}
}
