/*
 * Reports the Windows product name, service pack and 32- or 64-bit platform, reading the first two
 * from the registry.
 */
using System;
using Microsoft.Win32;

namespace SolneDor.Base
{
	public class OperatingSystemEnvironment
	{
		public string GetOsVersion()
		{
			var os = (string) Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", "Unknown OS");
			var service = (string) Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CSDVersion", "");
			// The service pack is appended only when non-blank, giving "name , pack".
			return !string.IsNullOrWhiteSpace(service) ? os + " , " + service : os;
		}

		public string GetPlatform()
		{
			// Gives "64bit" or "32bit".
			return (Is64Bit() ? "64" : "32") + "bit";
		}

		public bool Is64Bit()
		{
			return Environment.Is64BitOperatingSystem;
		}
	}
}
