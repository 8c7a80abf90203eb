/*
 * Finds ONVIF devices on the network through WS-Discovery (April 2005, over UDP) and turns each
 * answer's discovery metadata into a Device. Scan blocks for DeadTime seconds and converts all
 * endpoints at once. ScanAsync keeps its client in a field and converts endpoints one by one as
 * progress events arrive, adding devices with unseen IPs to Devices and NewDevicesProperty. Both
 * paths use GetDeviceFromMetaData, which picks a listen URI, reads the name and hardware scopes,
 * and matches the name against Manufacturers or a hard-coded fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel.Discovery;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.DeviceFinder
{
    /// <summary>Device finder for Onvif devices</summary>
    public class OnvifDeviceFinder : AbstractDeviceFinder
    {
        /// <summary>
        /// Set by ScanAsync so that Dispose can close it; it stays null until the first
        /// asynchronous scan.
        /// </summary>
        DiscoveryClient _discoveryClient;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(OnvifDeviceFinder));

        /// <summary>Constructor</summary>
        public OnvifDeviceFinder(List<string> manufacturers) : base(manufacturers) { }

        private List<Device> GetDevicesFromMetaData(List<EndpointDiscoveryMetadata> metaData)
        {
            List<Device> foundDevices = new List<Device>();

            if (metaData != null)
            {
                foreach (EndpointDiscoveryMetadata item in metaData)
                {
                    Device dev = GetDeviceFromMetaData(item);
                    if (dev != null) foundDevices.Add(dev);
                }
            }

            return foundDevices;
        }

        private Device GetDeviceFromMetaData(EndpointDiscoveryMetadata item)
        {
            // An endpoint without listen URIs yields null, which both callers drop.
            if (item.ListenUris.Count <= 0) return null;

            Uri iPv4Address = item.ListenUris.FirstOrDefault(x => !x.Host.StartsWith("169.254") && !x.Host.Contains(":"));

            if (iPv4Address == null)
            {
                Log.Error(nameof(GetDeviceFromMetaData), "No valid IPv4 address found for item " + item.ListenUris[0]);
                return null;
            }

            try
            {
                if (!iPv4Address.AbsoluteUri.Contains("onvif")) return null;

                Device Camera = new Device
                {
                    IP = iPv4Address.Host.Trim(),
                    SerialOrMac = item.Address.ToString()
                };

                foreach (Uri x in item.Scopes)
                {
                    if (x.AbsoluteUri.Contains("onvif://www.onvif.org/name/"))
                    {
                        // The text after the name-scope prefix is the model name; %20 is the only
                        // escape turned back into a character.
                        string modelname = x.AbsoluteUri.Substring("onvif://www.onvif.org/name/".Length);
                        if (modelname.Contains("%20")) modelname = modelname.Replace("%20", " ");
                        string modelLower = modelname.ToLower().Trim();

                        if (modelLower != "" && modelLower != string.Empty)
                        {

                            foreach (string man in Manufacturers)
                            {
                                string manLower = man.ToLower().Trim();
                                // Matches by substring in either direction, and the loop does not
                                // break, so the last match wins. Example: for the name "axis" and
                                // the list ["Axis", "Axis Communications"], both entries match and
                                // "Axis Communications" is kept.
                                if (manLower.Contains(modelLower) || modelLower.Contains(manLower)) Camera.Manufacturer = man;
                            }
                        }

                        // If no list entry matched, the keyword fallback is tried, and a null
                        // result becomes an empty string.
                        if (Camera.Manufacturer == "" || Camera.Manufacturer == string.Empty)
                        {
                            Camera.Manufacturer = GetManufacturerFallback(modelLower);
                            if (Camera.Manufacturer == null) Camera.Manufacturer = string.Empty;
                        }

                        Camera.ModelName = modelname;
                    }

                    else if (x.AbsoluteUri.Contains("onvif://www.onvif.org/hardware/"))
                    {
                        // The hardware suffix is stored as Type as is, without %20 decoding.
                        string hardware = x.AbsoluteUri.Substring("onvif://www.onvif.org/hardware/".Length);
                        Camera.Type = hardware;
                    }
                }

                return Camera;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method falls through to return null.
                Log.Error(nameof(GetDeviceFromMetaData), ex.Message);
            }

            return null;
        }

        /// <summary>
        /// This method is a workaround.
        /// Returns the name of the manufacturer if the name is known.
        /// </summary>
        public string GetManufacturerFallback(string nameToLower)
        {
            return GetManufacturerFallback(Manufacturers, nameToLower);
        }

        /// <summary>
        /// This method is a workaround.
        /// Returns the name of the manufacturer if the name is known.
        /// </summary>
        public static string GetManufacturerFallback(IEnumerable<string> manufacurerNames, string nameToLower)
        {
            // The keywords are checked in order, so a name containing both gives the Samsung
            // entry. The result is the first list entry that contains the word, or null.
            if (nameToLower.Contains("snb"))
            {
                return manufacurerNames.FirstOrDefault(i => i.ToLower().Contains("samsung"));
            }

            if (nameToLower.Contains("networkcamera"))
            {
                return manufacurerNames.FirstOrDefault(i => i.ToLower().Contains("vivotek"));
            }

            return null;
        }

        /// <summary>Scan the network asynchronous</summary>
        public override void ScanAsync()
        {
            // The device lists are cleared before the client starts so that duplicate checks in
            // the progress handler start from an empty list.
            IsScanning = true;

            Devices.Clear();
            NewDevicesProperty.Clear();

            _discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint(DiscoveryVersion.WSDiscoveryApril2005));
            _discoveryClient.FindProgressChanged += DiscoveryClient_FindProgressChanged;
            _discoveryClient.FindCompleted += DiscoveryClient_FindCompleted;

            FindCriteria findCriteria = new FindCriteria();
            findCriteria.Duration = TimeSpan.FromSeconds(DeadTime);
            // MaxResults is set to int.MaxValue so the search ends on Duration rather than on a
            // result count.
            findCriteria.MaxResults = int.MaxValue;

            // Returns at once; results arrive through FindProgressChanged and the end through
            // FindCompleted.
            _discoveryClient.FindAsync(findCriteria);
        }

        /// <summary>Scan the network synchronous</summary>
        public override List<Device> Scan()
        {
            IsScanning = true;

            IEnumerable<EndpointDiscoveryMetadata> metaData = null;

            List<Device> foundDevices = new List<Device>();
            DiscoveryClient discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint(DiscoveryVersion.WSDiscoveryApril2005));
            FindCriteria findCriteria = new FindCriteria();

            findCriteria.Duration = TimeSpan.FromSeconds(DeadTime);
            findCriteria.MaxResults = int.MaxValue;

            // Blocks for the whole Duration; the result list is returned without being added to
            // Devices.
            FindResponse fr = discoveryClient.Find(findCriteria);
            metaData = fr.Endpoints;

            foundDevices = GetDevicesFromMetaData(metaData.ToList());

            FireScanningDone();
            return foundDevices;
        }

        /// <summary>Stops the scan</summary>
        public override void Stop()
        {
            // The client is not cancelled; clearing IsScanning makes the progress handler ignore
            // any later answers.
            IsScanning = false;
            FireScanningDone();
        }

        // Handle Scanning event
        private void DiscoveryClient_FindCompleted(object sender, FindCompletedEventArgs e)
        {
            IsScanning = false;
            FireScanningDone();
        }

        // Handle Scanning process. Get every found device and report about it
        private void DiscoveryClient_FindProgressChanged(object sender, FindProgressChangedEventArgs e)
        {
            if (IsScanning)
            {
                Device device = GetDeviceFromMetaData(e.EndpointDiscoveryMetadata);

                // Duplicates are detected by IP only. The lock guards NewDevicesProperty, while
                // Devices is appended outside it.
                if (device != null && Devices.Find(item => item.IP.Equals(device.IP)) == null)
                {
                    lock (NewDevicesLockObject)
                    {
                        NewDevicesProperty.Add(device);
                    }

                    Devices.Add(device);
                    FireNewDevicesFound();
                }
            }
        }


        /// <inheritdoc />
        /// <summary>Dispose servicehost properly</summary>
        public override void Dispose()
        {
            base.Dispose();

            // Null-conditional because the client exists only after ScanAsync has run.
            _discoveryClient?.Close();
        }
    }
}
