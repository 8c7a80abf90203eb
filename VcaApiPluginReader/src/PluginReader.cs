/*
 * Inspects a folder of plugin DLLs and fills a VcaPluginInfo with their common architecture, the
 * plugin name, the manufacturer and capability flags. ReadPlugin runs the steps in a fixed order:
 * list the .dll files, derive one shared architecture, compare it with the running process's
 * bitness, then load the assemblies to find a type implementing ApiDevice. Each step appends text
 * to the shared status builder and rethrows on failure. ReadPlugin swallows those exceptions, so
 * callers learn about problems only through StatusMessage.
 */
using SolneDor.VcaApi;
using System.IO;
using System.Linq;
using System.Reflection;
using System;
using System.Text;

namespace VcaApiPluginReader
{
	public class PluginReader
	{
		private readonly string _pluginFolder;
		private string[] _dllFileNames;
		private VcaPluginInfo _pluginInfo = new VcaPluginInfo();
		private readonly StringBuilder _statusMessage = new StringBuilder();

		public PluginReader(string pluginFolder)
		{
			_pluginFolder = pluginFolder;
		}

		public VcaPluginInfo ReadPlugin()
		{
			// A fresh result object is created on each call, so plugin data from an earlier call
			// is not carried over.
			_pluginInfo = new VcaPluginInfo();

			try
			{
				GetDllFiles();

				SetArchitecture();

				// On a mismatch the result keeps its Architecture but leaves the name,
				// manufacturer and flags at their defaults.
				if (!CurrentProceesArchitectureEqualsDllArchitecture())
				{
					_statusMessage.AppendLine();
					_statusMessage.AppendLine("Cannot read dll, because of architecture missmatch with the running application.\nNo further information were configured.\nMay be supported in future versions");
					return _pluginInfo;
				}

				SetAllOtherInformation();
			}
			catch (Exception)
			{
				//Status will contain the problem -> no exception to upper layers needed currently
			}
			finally
			{
				// Runs on the early return as well, so StatusMessage is filled on every path.
				_pluginInfo.StatusMessage = _statusMessage.ToString();
			}

			return _pluginInfo;
		}

		private void SetAllOtherInformation()
		{
			Type apiDeviceType = null;
			try
			{
				//iterate all dll's as long as dll is found which provides any vca implementation
				foreach (var dllFileName in _dllFileNames)
				{
					// Takes the first type among all types of the loaded assembly whose interfaces
					// include ApiDevice; a later DLL is only loaded if earlier ones had no such
					// type.
					apiDeviceType = Assembly.LoadFrom(dllFileName).GetTypes().FirstOrDefault(t => t.GetInterfaces().Contains(typeof(ApiDevice)));
					if (apiDeviceType != null)
					{
						var apiInstance = Activator.CreateInstance(apiDeviceType) as ApiDevice;
						if (apiInstance == null)
						{
							break;
						}

						_pluginInfo.PluginName = apiInstance.PluginName;
						_pluginInfo.Manufacturer = apiInstance.PluginManufacture;

						if (apiInstance is IApiDevice2 device2)
						{
							_pluginInfo.CanLpr = device2.IsLPRAvailable;
							_pluginInfo.CanObjectTracking = device2.IsObjectTrackingAvailable;
						}
						else
						{
							// Plugins without IApiDevice2 are reported as having no LPR but having
							// object tracking.
							_pluginInfo.CanLpr = false;
							_pluginInfo.CanObjectTracking = true;
						}
						break;
					}
				}
			}
			catch (Exception)
			{
				_statusMessage.AppendLine();
				_statusMessage.AppendLine("An error occured while creating instance of the plugin.\nNo Further information were added");
				throw;
			}

			//did not find apiDevice type -> plugin does not provide any vca stuff ... status and throw
			if (apiDeviceType == null)
			{
				_statusMessage.AppendLine();
				_statusMessage.AppendLine("No dll found with implemented Vca interface");
				// The exception only ends the read; ReadPlugin's catch discards it and the status
				// text explains why.
				throw new FileLoadException();

			}

			_statusMessage.AppendLine("Plugin name, manufacturer, lpr and object tracking functionality were updated");
		}

		/// <summary>
		/// NONE, which comes from an empty folder, matches neither branch, so ReadPlugin stops
		/// before any assembly is loaded.
		/// </summary>
		private bool CurrentProceesArchitectureEqualsDllArchitecture()
		{
			//ANY and MSIL are not important because running reader should match xor architecture and others were already handled
			return Environment.Is64BitProcess && _pluginInfo.Architecture == Architecture.X64 ||
					!Environment.Is64BitProcess && _pluginInfo.Architecture == Architecture.X86;
		}

		private void SetArchitecture()
		{
			// NONE means no file has been seen yet; it stays NONE if the folder has no DLLs.
			Architecture architecture = Architecture.NONE;
			int counter = 0;
			try
			{
				foreach (var filename in _dllFileNames)
				{
					var asseblyName = AssemblyName.GetAssemblyName(filename);

					var dllArch = GetArchitectureEnum(asseblyName.ProcessorArchitecture);
					if (dllArch == Architecture.UNKNOWN)
					{
						_statusMessage.AppendLine($"Unknown architecture in file {filename}.\nDll architecture was {asseblyName.ProcessorArchitecture}\nNo information were configured.");
						throw new BadImageFormatException();
					}

					// Example: first file Amd64 gives X64; a second file with X86 differs and
					// aborts.
					if (architecture == Architecture.NONE)
					{
						architecture = dllArch;
					}
					else if (architecture != dllArch)//can only be of x64 or x86 - unknown handled before
					{
						_statusMessage.AppendLine($"Architecture missmatch in dlls.\nNo information were configured.");
						throw new BadImageFormatException();
					}

					counter++;
				}
			}
			catch (Exception e)
			{
				// counter is incremented only after a file passes, so it indexes the file that was
				// being processed.
				_statusMessage.AppendLine($"Error occured while getting assembly name for dll {_dllFileNames[counter]}.\nNo information about the functionality was provided {e}");
				throw;
			}

			_statusMessage.AppendLine($"Architecture information was updated to {architecture}");
			_pluginInfo.Architecture = architecture;
		}

		private Architecture GetArchitectureEnum(ProcessorArchitecture processorArchitecture)
		{
			// && binds tighter than ||, so MSIL takes the process bitness: it is X64 in a 64-bit
			// process and X86 otherwise; any other value becomes UNKNOWN.
			if (Is64BitArchitecture(processorArchitecture) || processorArchitecture == ProcessorArchitecture.MSIL
				&& Environment.Is64BitProcess)
			{
				return Architecture.X64;
			}

			if (processorArchitecture == ProcessorArchitecture.X86 ||
				processorArchitecture == ProcessorArchitecture.MSIL && !Environment.Is64BitProcess)
			{
				//x86 or currentArch -> because any information -> currentArch equals x86 
				return Architecture.X86;
			}

			return Architecture.UNKNOWN;
		}

		private bool Is64BitArchitecture(ProcessorArchitecture processorArchitecture)
		{
			return processorArchitecture == ProcessorArchitecture.Amd64 ||
					processorArchitecture == ProcessorArchitecture.IA64;
		}

		private void GetDllFiles()
		{
			try
			{
				// GetFiles is not recursive, and EndsWith is case-sensitive, so a name ending in
				// ".DLL" is skipped.
				_dllFileNames = Directory.GetFiles(_pluginFolder).Where(fileName => fileName.EndsWith(".dll")).ToArray();
			}
			catch (Exception e)
			{
				_statusMessage.AppendLine($"Error occured while accessing the dll folder.\nNo information about the functionality was provided {e}");
				throw;
			}
		}
	}

	public enum Architecture
	{
		/// <summary>
		/// NONE is the enum's default, so a new VcaPluginInfo starts with NONE.
		/// </summary>
		NONE,X64,X86,UNKNOWN
	}

	public class VcaPluginInfo
	{
		public Architecture Architecture { get; set; }
		/// <summary>
		/// Empty-string defaults keep these properties non-null when reading stops early.
		/// </summary>
		public string PluginName { get; set; } = "";
		public string Manufacturer { get; set; } = "";
		public string StatusMessage { get; set; } = "";
		public bool CanLpr { get; set; }
		public bool CanObjectTracking { get; set; }

	}
}
