/*
 * Provides the common state and notification plumbing for device scanners. Scan, ScanAsync and
 * Stop only switch IsScanning, and Scan also returns an empty list, so derived finders override
 * them to do the real scanning. Found devices are queued in NewDevicesProperty under
 * NewDevicesLockObject and announced through NewDevicesFound. Reading NewDevices drains that
 * queue.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI
{
    public class AbstractDeviceFinder
    {
        public event EventHandler NewDevicesFound;
        public event EventHandler ScanningDone;

        protected object NewDevicesLockObject = new object();
        protected List<Device> NewDevicesProperty = new List<Device>();

        public bool IsScanning { get; set; }

        public int DeadTime { get; set; }

        public List<Device> NewDevices
        {
            get
            {
                lock(NewDevicesLockObject)
                {
                    // The copy and the Clear run under the same lock that guards the queue, so
                    // each queued device is handed out by one read only. A second read right after
                    // the first returns an empty list.
                    var result = new List<Device>(NewDevicesProperty);
                    NewDevicesProperty.Clear();
                    return result;
                }
            }
        }

        public List<Device> Devices { get; protected set; }

        protected List<string> Manufacturers = new List<string>();

        public AbstractDeviceFinder(List<string> manufacturers)
        {
            Devices = new List<Device>();

            // A null argument keeps the empty default list instead of storing null.
            if (manufacturers != null)
            {
                Manufacturers = manufacturers;
            }
        }

        public virtual List<Device> Scan()
        {
            IsScanning = true;
            return new List<Device>();
        }

        public virtual void ScanAsync()
        {
            IsScanning = true;
        }

        public virtual void Stop()
        {
            IsScanning = false;
        }

        public virtual void Dispose()
        {
        }

        protected virtual void FireNewDevicesFound()
        {
            if (NewDevicesFound != null)
            {
                NewDevicesFound(this, null);
            }
        }


        protected virtual void FireScanningDone()
        {
            if (ScanningDone != null)
            {
                ScanningDone(this, null);
            }
        }
    }
}
