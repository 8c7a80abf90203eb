using System;
using System.Management;
using gallera;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public static class ArhDongle
    {
        public static Logger Log = LoggerFactory.GetLogger(typeof(VersatileApplicationBaseClass));

        /// <summary>
        /// Checks for the existance of a available ARH licence and returns the count of available ARH resources
        /// we assume one available ARH resource per found device, but max four
        /// </summary>
        public static int CheckforArh()
        {
            gxDeviceInfo[] infoArr = GetDevices();
            // One resource is counted for each listed device, capped at four.
            return Math.Min(infoArr.Length, 4);
        }

        /// <summary>
        /// resturns the count of physical available cores
        /// in case of hyerthreading is on you have two LOGICAL processors but one PHYSICAL
        /// </summary>
        public static int GetNumberOfPhysicalCores()
        {
            int coreCount = 0;
            int processorCount = 0;
            int logicalProcessorCount = 0;

            // Win32_ComputerSystem reports the socket count, while Win32_Processor gives cores and
            // logical processors per socket, so the sums cover multi-socket machines.
            foreach (var item in new ManagementObjectSearcher("Select * from Win32_ComputerSystem").Get())
            {
                processorCount += int.Parse(item["NumberOfProcessors"].ToString());
            }

            foreach (var item in new ManagementObjectSearcher("Select * from Win32_Processor").Get())
            {
                coreCount += int.Parse(item["NumberOfCores"].ToString());
                logicalProcessorCount += int.Parse(item["NumberOfLogicalProcessors"].ToString());
            }

            Log.Debug("CheckforARH", string.Format("Number of physical processors: {0}\n", processorCount));
            Log.Debug("CheckforARH", string.Format("Number of native cores:{0}\n", coreCount));
            Log.Debug("CheckforARH", string.Format("Number of Logical processors: {0}\n", logicalProcessorCount));
            // More logical processors than cores is taken as hyperthreading; for example, 4 cores
            // and 8 logical processors are logged as on.
            Log.Debug("CheckforARH", string.Format("Hyperthreading is {0}\n",
                                       logicalProcessorCount > coreCount ? "on" : "off"));

            // Only the physical core count is returned; the other values are logged and nothing
            // more.
            return coreCount;
        }

        private static gxDeviceInfo[] GetDevices()
        {
            gxSystem.ClearError();
            var device = new gxDeviceInfo();
            // The returned list is a weakly typed array, so each element is cast into a typed
            // gxDeviceInfo array.
            var list = gxSystem.ListDevices(0u, device);
            var list2 = new gxDeviceInfo[list.Length];
            for (int j = 0; j < list.Length; j++)
            {
                list2[j] = (gxDeviceInfo) list.GetValue(j);
            }
            return list2;
        }
    }
}
