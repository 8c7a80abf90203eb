using System;
using System.Collections.Generic;
using System.Threading;
using ManagedUPnP;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Universal Plug and Play device finder implementation
    /// </summary>
    public class UPnPDeviceFinder : AbstractDeviceFinder
    {
        #region private fields

        private static ILogger Log = LoggerFactory.GetLogger(typeof(UPnPDeviceFinder));

        /// <summary>
        /// Timer to stop the scan after specified amount of time.
        /// </summary>
        private Timer _timeoutTimer;
       
        /// <summary>
        /// Discovery instance from the "ManagedUPnP.dll"
        /// Used to find the devices.
        /// </summary>
        private Discovery _discoverClient;

        /// <summary>
        /// Synchronization context to call back callbacks from _timeoutTimer to the UI thread
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// All device types that are in the black list, will not be discovered and added as a Device in the list.
        /// </summary>
        private List<string> _typeBlackList = new List<string>(new string[]{ "NAS:1", "MediaServer:1", "loader:1", "SparkDevice:1", "WFADevice:1", "SyncServer:1", "system:1"});

        #endregion

        #region public constructors
        public UPnPDeviceFinder(List<string> manufacturers) : base(manufacturers)
        {
            Devices = new List<Device>();

            // Captured at construction so the timer callback can post Stop back to the creating
            // thread. Without a context a default one is used, and Stop then runs on a thread-pool
            // thread.
            _context = SynchronizationContext.Current;
            if (_context == null)
            {
                _context = new SynchronizationContext();
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// The called method when the time of a scan has reached its end (when dead time isn't -1)
        /// </summary>
        private void TimeoutTimerCallback(object state)
        {
            // The timer fires on a thread-pool thread; posting keeps Stop and the events on the
            // captured context.
            _context.Post((o) => { Stop(); }, null);
        }

        /// <summary>
        /// Called when device has been added.
        /// </summary>
        /// <param name="sender">the discovery object from the copied "ManagedUPnP.dll" project</param>
        /// <param name="e">UPnP add event arguments with device meta data</param>
        private void DiscoverClient_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            if (IsScanning && !IsBlackListed(e))
            {
                Device newDevice = GetDeviceFromMetaData(e);
                // Devices are deduplicated by IP only, so a second UPnP root on the same host is
                // ignored.
                if (newDevice != null && Devices.Find((item) => { return item.IP.Equals(newDevice.IP); }) == null)
                {
                    // The new-devices buffer is locked because it is shared with base-class
                    // readers; Devices itself is not locked.
                    lock (NewDevicesLockObject)
                    {
                        NewDevicesProperty.Add(newDevice);
                    }
                    Devices.Add(newDevice);

                    // inform subscribers
                    FireNewDevicesFound();
                }
            }
        }

        /// <summary>
        /// Checks if a device should be added in the list or not.
        /// </summary>
        /// <param name="e">UPnP add event arguments with device meta data</param>
        /// <returns>true, if the device shouldn't be added in the list. Therefore, the rsult has to be true.</returns>
        private bool IsBlackListed(DeviceAddedEventArgs e)
        {
            string type = e.Device.Type;
            if (!string.IsNullOrEmpty(type) && type != "")
            {
                foreach (string blackItem in _typeBlackList)
                {
                    // One substring hit is enough to exclude the device. An empty or null type is
                    // never excluded.
                    if (type.Contains(blackItem))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an equal object to the call backs event arguments.
        /// </summary>
        /// <param name="e">UPnP add event arguments with device meta data</param>
        /// <returns>A device from the device discovery model.</returns>
        private Device GetDeviceFromMetaData(DeviceAddedEventArgs e)
        {
            Device device = new Device();

            device.ModelName = e.Device.ModelName;
            // Falls back to the model number when the model name is blank. Type prefers the model
            // number, so a device may show the same value in both fields.
            if (device.ModelName == null || device.ModelName == "" || device.ModelName == string.Empty)
            {
                device.ModelName = e.Device.ModelNumber;
            }
            if (e.Device.ModelNumber != null)
            {
                device.Type = e.Device.ModelNumber;
            }
            else
            {
                device.Type = device.ModelName;
            }
            // Compares against the literal text "null" that some devices report, not against a
            // null reference.
            if (e.Device.SerialNumber != "null")
            {
                device.SerialOrMac = e.Device.SerialNumber;
            }
            if (e.Device.RootHostAddresses.Length > 0)
            {
                device.IP = e.Device.RootHostAddresses[0].ToString().Trim();
            }
            string detectedManufacturer = e.Device.ManufacturerName.ToLower();
            foreach (string manu in Manufacturers)
            {
                string manufacturer = manu.ToLower().Trim();
                // Matching runs both ways, so "axis" matches "Axis Communications" and the
                // reverse. When several entries match, the last one in the list wins.
                if (manufacturer.Contains(detectedManufacturer) || detectedManufacturer.Contains(manufacturer))
                {
                    device.Manufacturer = manu;
                }
            }
            // With no configured match, the raw reported manufacturer is kept.
            if (device.Manufacturer == "" || device.Manufacturer == string.Empty)
            {
                device.Manufacturer = e.Device.ManufacturerName;
            }

            return device;
        }

        /// <summary>
        /// Called when the scann has been completed.
        /// </summary>
        /// <param name="sender">the discovery object from the copied "ManagedUPnP.dll" project</param>
        /// <param name="e">UPnP add event arguments with device meta data</param>
        private void DiscoverClient_SearchComplete(object sender, SearchCompleteEventArgs e)
        {
            // Scanning-done is raised here only while still scanning. Stop checks IsScanning again
            // before raising it, to avoid a second notification.
            if (IsScanning)
            {
                FireScanningDone();
            }
            Stop();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Start scanning asynchron for devices with the DiscoverClient.
        /// </summary>
        public override void ScanAsync()
        {
            // The base call runs first, so the IsScanning state it manages is in place before any
            // device callback arrives.
            base.ScanAsync();
            try
            {
                Log.Info("ScanAsync", "Scanning for UPnP devices started...");
                if (_discoverClient == null)
                {
                    // The client is created once and reused. A rescan stops the running search and
                    // restarts it instead of attaching the handlers twice.
                    _discoverClient = new Discovery(null, AddressFamilyFlags.IPv4, false);
                    _discoverClient.SearchComplete += new SearchCompleteEventHandler(DiscoverClient_SearchComplete);
                    _discoverClient.DeviceAdded += new DeviceAddedEventHandler(DiscoverClient_DeviceAdded);
                }
                else
                {
                    _discoverClient.Stop();
                }

                _discoverClient.Start();

                // create a timeout timer
                _timeoutTimer = new Timer(TimeoutTimerCallback);
                // DeadTime is in seconds; for example, 5 gives 5000 ms, fired once because the
                // period is -1.
                _timeoutTimer.Change(DeadTime * 1000, -1);
            }
            catch (Exception ex)
            {
                Log.Error("ScanAsync", "Scanning failed with the following error: " + ex);

                if (_timeoutTimer != null)
                {
                    _timeoutTimer.Change(-1, -1);
                    _timeoutTimer.Dispose();
                    _timeoutTimer = null;
                }
                // Dropping the client forces a fresh one, with new handlers, on the next scan.
                _discoverClient = null;

                Stop();
            }
        }

        /// <summary>
        /// Stops the scanning.
        /// </summary>
        public override void Stop()
        {
            try
            {
                Log.Info("Stop", "Scanning stopped.");
                // If no client exists, this throws a NullReferenceException, which is caught and
                // logged.
                _discoverClient.Stop();
            }
            catch(Exception ex)
            {
                _discoverClient = null;
                Log.Error("ScanAsync", "Stopping failed with the following error: " + ex);
            }
            
            if (_timeoutTimer != null)
            {
                try
                {
                    // Disarms the timer without disposing it, so a later scan can still replace
                    // it.
                    _timeoutTimer.Change(-1, -1);
                }
                catch (Exception ex)
                {
                    _timeoutTimer = null;
                    Log.Error("ScanAsync", "Changing the timer failed with the following error: " + ex);
                }
                
            }
            if (IsScanning)
            {
                FireScanningDone();
            }

            // The base call runs last, so the IsScanning check above still sees the scanning
            // state.
            base.Stop();
        }

        /// <summary>
        /// Dispose Method
        /// </summary>
        public override void Dispose()
        {
            // dispose DiscoverClient here
            if (_discoverClient != null)
            {
                _discoverClient.Stop();
                _discoverClient.Dispose();
                _discoverClient = null;
            }

            if (_timeoutTimer != null)
            {
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }

            base.Dispose();
        }
        #endregion
    }
}
