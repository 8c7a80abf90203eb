/*
 * Finds network video transmitters over ONVIF in one scan round and hands each reply to the base
 * finder as a Device. A reply's name is used as the manufacturer only when it is in the given
 * list. Otherwise GetManufacturerFallback looks for a known name inside it, and the view model's
 * import path reuses that fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.ONVIF;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.DeviceFinder
{
    public class OnvifDeviceFinder : BaseDeviceFinder
    {
        public OnvifDeviceFinder(List<string> manufacturers)
        {
            ManufacturersInFinder = manufacturers;
        }

        protected override string FinderName => Resource1.DeviceFinder_Onvif_Name;

        protected override void ExecuteDeviceFinder()
        {
            // The request's time limit is the DeadTickCount value from the base finder.
            var request = new DiscoverNetworkVideoTransmittersRequest(DeadTickCount);

            var result = request.Execute();
            if (result != null && result.OnvifDevices != null)
            {
                foreach (var entry in result.OnvifDevices)
                {
                    string manufacturer = entry.Name;
                    // The match here is exact and case-sensitive, so a name that merely contains a
                    // listed manufacturer still goes to the fallback.
                    if (!ManufacturersInFinder.Contains(manufacturer))
                    {
                        manufacturer = GetManufacturerFallback(AdditionalConstants.AllKnownDevices, entry.Name.ToLower()) ?? Resource1.Common_Unknown;
                    }

                    var d = new Device(entry.MAC, manufacturer, string.Empty, entry.Model, entry.Address);
                    AddDevice(d);
                }

                // Only rounds with a non-null device list count as succeeded, but every round
                // raises the total.
                SucceededDeviceFinderRounds++;
            }
            TotalDeviceFinderRounds++;
            _isScanning = false;
        }

        /// <summary>
        /// Returns the first entry, in list order, whose lowered text occurs in search, or null
        /// when nothing matches. Only the entries are lowered, so the caller must lower search.
        /// </summary>
        public static string GetManufacturerFallback(IEnumerable<string> list, string search)
        {
            foreach (var l in list)
            {
                if (search.IndexOf(l.ToLower(), StringComparison.Ordinal) != -1)
                {
                    return l;
                }
            }
            return null;
        }
    }
}
