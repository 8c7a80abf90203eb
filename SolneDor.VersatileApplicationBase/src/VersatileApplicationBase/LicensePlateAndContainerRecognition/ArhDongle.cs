/*
 * Gathers hardware and licence information for recognition engines from three sources: GX device
 * enumeration, WMI processor queries, and a native licence lookup that fills an unmanaged buffer.
 * The public methods hold no state beyond the shared logger and can be called in any order.
 * CheckforArh and GetDongleInformation both build on GetDevices.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using cm;
using gallera;
using SolneDor.Base;
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public static class ArhDongle
    {
        /// <summary>
        /// Capacity, in records, of the unmanaged buffer passed to FindLicenses4Engine.
        /// </summary>
        private static readonly int Maxlicenses = 32;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Runtime));

        /// <summary>
        /// The native function writes licence records into pLicenseInfo, and maxLicenses is passed
        /// by ref. It is declared with no explicit struct layout on the caller side, so
        /// ArhLicenseInfo must match the native record size.
        /// </summary>
        [DllImport(@"D:\svn\SolneDor6\Client\trunk\x64\Debug\cmanprDLL.dll", EntryPoint = "FindLicenses4Engine")]
        private static extern int FindLicenses4Engine([MarshalAs(UnmanagedType.LPWStr)] string engineNamae, ref int isLicensed, System.IntPtr pLicenseInfo, ref int maxLicenses);

        /// <summary>
        /// The licence description call's result is discarded. The return value is the GX device
        /// count capped at 4, so 6 devices give 4 and none give 0.
        /// </summary>
        public static int CheckforArh()
        {
            cmLicenseInfo licenseInfo = new cmLicenseInfo();
            licenseInfo.GetLicDesc();
            return Math.Min(GetDevices().Length, 4);

        }
        /// <summary>
        /// Sums across every processor and socket WMI reports. For example, 8 cores with 16 logical
        /// processors logs hyperthreading as on and returns 8.
        /// </summary>
        public static int GetNumberOfPhysicalCores()
        {
            int coreCount = 0;
            int processorCount = 0;
            int logicalUnits = 0;
            foreach (var item in new System.Management.ManagementObjectSearcher("Select * from Win32_ComputerSystem").Get())
            {
                processorCount += int.Parse(item["NumberOfProcessors"].ToString());
            }
            foreach (var item in new System.Management.ManagementObjectSearcher("Select * from Win32_Processor").Get())
            {
                coreCount += int.Parse(item["NumberOfCores"].ToString());
                logicalUnits += int.Parse(item["NumberOfLogicalProcessors"].ToString());
            }
            Log.Debug("CheckforARH", $"Number of physical processors: {processorCount}\n");
            Log.Debug("CheckforARH", $"Number of native cores:{coreCount}\n");
            Log.Debug("CheckforARH", $"Number of Logical processors: {logicalUnits}\n");
            Log.Debug("CheckforARH", $"Hyperthreading is {(logicalUnits > coreCount ? "on" : "off")}\n");

            return coreCount;
        }

        public static IEnumerable<string> GetDongleInformation()
        {
            var devices = GetDevices();

            // Chooses singular or plural for the header, so 1 gives "1 GX device" and 3 give "3 GX
            // devices".
            yield return $"{ devices.Length } GX {(devices.Length == 1 ? "device" : "devices")} in the system:";

            foreach (var device in devices)
                yield return $"  Name: {device.GetName()}, Type: {device.GetType()}, Serial: {device.GetSerial()}, Prio: {device.GetPriority()}";
        }

        private static gxDeviceInfo[] GetDevices()
        {
            // Clears any earlier GX error before listing, so a stale error does not carry into
            // this query.
            gxSystem.ClearError();
            var info = new gxDeviceInfo();
            var system = gxSystem.ListDevices(0, info);
            // ListDevices returns an untyped Array, so each element is cast into a typed array.
            var result = new gxDeviceInfo[system.Length];
            for (int i = 0; i < system.Length; i++)
            {
                result[i] = (gxDeviceInfo)system.GetValue(i);
            }
            return result;
        }
        private static List<ArhLicenseInfo> GetDevices2()
        {
            List<ArhLicenseInfo> licenseInfos = new List<ArhLicenseInfo>();

            try
            {
                int islicensed = 0;
                int maxlicenses = Maxlicenses;
                int structsize = Marshal.SizeOf(typeof(ArhLicenseInfo));

                // The buffer is sized for Maxlicenses records. The native call must not write more
                // than that.
                IntPtr licInfo = Marshal.AllocCoTaskMem(structsize * Maxlicenses);


                FindLicenses4Engine("cmanpr-7.2.7.108:general/", ref islicensed, licInfo, ref maxlicenses);

                IntPtr pLicInfo = licInfo;
                // Reads as many records as maxlicenses holds after the call, stepping one record
                // size at a time through the buffer.
                for (int i = 0; i < maxlicenses; i++)
                {
                    ArhLicenseInfo newLicinfo = (ArhLicenseInfo)Marshal.PtrToStructure(pLicInfo, typeof(ArhLicenseInfo));
                    licenseInfos.Add(newLicinfo);
                    pLicInfo += structsize;
                }
                Marshal.FreeCoTaskMem(licInfo);


            }
            catch (System.Exception e)
            {
                // On failure, the records read before the exception are still returned.
                Log.Error("GetDevices2", "Can't get number of devices from ARH system: " + e.Message);
            }

            return licenseInfos;
        }
    }



}
