using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.ConfigurationUI.ViewModels.Hardware;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Class DeviceFinderManager. Provides possibilities to scan for different types of devices
  /// inside the local area network with usage of various specified finders.
  /// </summary>
  public class DeviceFinderManager
  {
    #region Field(s)

    /// <summary>
    /// Filled by finder events and drained by the NewDevices getter, both under
    /// _newDevicesLockObject.
    /// </summary>
    private List<Device> _newDevicesProperty = new List<Device>();
    private object _newDevicesLockObject = new object();

    private List<Device> _devicesProperty = new List<Device>();

    /// <summary>
    /// Counter for the number of running finders
    /// </summary>
    private int _numberOfRunningFinders;

    /// <summary>
    /// Counter for the number of finished finders
    /// </summary>
    private int _numberOfFinishedFinders;

    private bool _scanAsyncButSequentially;

    /// <summary>
    /// Position in Finders of the sequential scan; reset to 0 on start and after the last finder.
    /// </summary>
    public int IndexOfCurrentFinderRunning = -1;

    private bool _ignoreScanningDone;

    #endregion Field(s)

    #region Event(s)

    /// <summary>
    /// Fired when a finder found new devices
    /// </summary>
    public event EventHandler NewDevicesFound;

    /// <summary>
    /// Fired when a finder is finished
    /// </summary>
    public event EventHandler ScanningDone;

    #endregion

    #region Propert(y/ies)

    /// <summary>
    /// Gets the finders
    /// </summary>
    public List<AbstractDeviceFinder> Finders { get; private set; }

    /// <summary>
    /// Gets the number of finders inside the list of finders
    /// </summary>
    public int NumberOfFinders
    {
      get
      {
        if (this.Finders != null)
        {
          return this.Finders.Count;
        }

        // -1 only when Finders is null, which the constructor never leaves it.
        return -1;
      }
    }

    /// <summary>
    /// Gets or sets the dead time for every finder
    /// </summary>
    public int DeadTime { get; set; }

    /// <summary>
    /// Gets new devices
    /// </summary>
    public List<Device> NewDevices
    {
      get
      {
        lock (_newDevicesLockObject)
        {
          // Reading returns a snapshot and empties the list, so each new device is handed out once
          // per read.
          var tmp = new List<Device>(_newDevicesProperty);
          _newDevicesProperty.Clear();
          return tmp;
        }
      }
      private set
      {
        _newDevicesProperty = value;
      }
    }

    /// <summary>
    /// Gets all found devices
    /// </summary>
    public List<Device> Devices
    {
      get { return this._devicesProperty; }
      private set { this._devicesProperty = value; }
    }

    public static List<string> Manufacturers { get; set; }

    #endregion Propert(y/ies)

    /// <summary>
    /// Creates the manager with the given list of manufacturers
    /// </summary>
    public DeviceFinderManager(List<string> manufacturers)
    {
      this.Finders = new List<AbstractDeviceFinder>();

      // Manufacturers is static, so only the first manager's list is kept; later constructor
      // arguments are ignored.
      if (Manufacturers == null)
      {
        Manufacturers = manufacturers;
      }

      this.DeadTime = 1;
    }

    public static void AddNewDevice(DeviceViewModel device)
    {
      AddHardwareHelper helper = new AddHardwareHelper();
      var deviceInfo = new CreateDeviceInfo();
      deviceInfo.Host = device.Address;
      deviceInfo.Name = device.ModelName;
      deviceInfo.Password = device.Password;
      deviceInfo.User = device.Username;
      if(device.Definition != null)
        deviceInfo.Type = (EntityType)device.Definition.EntityType;
      if(device.SelectedDeviceManagement != null)
        deviceInfo.ReID = device.SelectedDeviceManagement.ID;
      else
        deviceInfo.ReID = -1;
      DelegateUtils.SetWaitCursor();
    }

    public static bool IsNameValid(string name)
    {
      AddHardwareHelper checker = new AddHardwareHelper();
      string analyzerResult;
      string analyzerSuggestion;
      return checker.IsNameUnique(name, out analyzerResult, out analyzerSuggestion);
    }

    #region Public Method(s)

    /// <summary>
    /// Adds a finder
    /// </summary>
    /// <param name="finder">The finder to add</param>
    public void AddFinder(AbstractDeviceFinder finder)
    {
      if (this.Finders.Contains(finder) == false)
      {
        finder.NewDevicesFound += Finder_NewDevicesFound;
        finder.ScanningDone += Finder_ScanningDone;
        this.Finders.Add(finder);
      }
    }

    /// <summary>
    /// Clears the list of device finders
    /// </summary>
    public void ClearFinders()
    {
      foreach (AbstractDeviceFinder finder in this.Finders)
      {
        finder.NewDevicesFound -= Finder_NewDevicesFound;
        finder.ScanningDone -= Finder_ScanningDone;
      }

      this.Finders.Clear();
    }

    /// <summary>
    /// Runs all finders and collects all found devices.
    /// </summary>
    /// <returns>Returns the list of founded devices</returns>
    public List<Device> Scan()
    {
      this.Devices.Clear();
      List<Device> foundDevices = new List<Device>();

      foreach (AbstractDeviceFinder finder in this.Finders)
      {
        List<Device> currentFoundDevices = finder.Scan();
        foundDevices.AddRange(currentFoundDevices);
      }
      AddDevices(foundDevices);
      return this.Devices;
    }

    private void AddDevices(List<Device> devices)
    {
      foreach (Device dev in devices)
      {
        this.AddDevice(dev);
      }
    }

    private void AddDevice(Device device)
    {
      // Devices are unique by IP; a later device with the same IP, including an empty IP, is
      // dropped.
      if (this.Devices.Find(item => item.IP.Equals(device.IP)) == null)
      {
        this.Devices.Add(device);
      }
    }

    /// <summary>
    /// Asynchronous scan with every finder
    /// </summary>
    /// <returns>Returns if the scan was started</returns>
    public bool ScanAsync()
    {
      this.IndexOfCurrentFinderRunning = 0;

      if (this.Finders.Count > 0)
      {
        foreach (AbstractDeviceFinder finder in this.Finders)
        {
          // Running and finished counters are never reset, so a second ScanAsync on the same
          // manager compares totals across scans.
          this._numberOfRunningFinders++;
          finder.DeadTime = DeadTime;
          finder.ScanAsync();
        }

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Asynchronous scan with every finder
    /// </summary>
    /// <returns>Returns if the scan was started</returns>
    public bool ScanAsyncSequentially()
    {
      // This flag is never cleared, so later ScanningDone events keep following the sequential
      // path.
      _scanAsyncButSequentially = true;

      this.IndexOfCurrentFinderRunning = 0;

      if (this.Finders.Count > 0)
      {
        var finder = this.Finders[this.IndexOfCurrentFinderRunning];
        finder.DeadTime = DeadTime;
        finder.ScanAsync();

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Stops every finder
    /// </summary>
    public void Stop()
    {
      // Suppresses the ScanningDone events that each finder's Stop raises, so stopping does not
      // start the next sequential finder or report completion.
      _ignoreScanningDone = true;
      foreach (AbstractDeviceFinder finder in this.Finders)
      {
        finder.Stop();
        finder.Dispose();
      }

      this.Finders.Clear();
      _ignoreScanningDone = false;
    }

    /// <summary>
    /// Fired when a finder is done
    /// </summary>
    /// <param name="sender">The finder who actually finished</param>
    /// <param name="e">The arguments</param>
    private void Finder_ScanningDone(object sender, EventArgs e)
    {
      if (_ignoreScanningDone)
        return;

      this._numberOfFinishedFinders++;

      if (_scanAsyncButSequentially)
      {
        // Each finished finder starts the next; ScanningDone is raised only after the last one.
        this.IndexOfCurrentFinderRunning++;

        if (this.IndexOfCurrentFinderRunning < this.Finders.Count)
        {
          var finder = this.Finders[this.IndexOfCurrentFinderRunning];
          finder.DeadTime = DeadTime;
          finder.ScanAsync();
        }
        else
        {
          this.FireScanningDone();
          this.IndexOfCurrentFinderRunning = 0;
        }

      }
      else
      {
        if (this._numberOfFinishedFinders == this._numberOfRunningFinders)
        {
          this.FireScanningDone();
        }
      }
    }

    /// <summary>
    /// Fired when a finder found new devices
    /// </summary>
    /// <param name="sender">The finder who actually finished</param>
    /// <param name="e">The arguments</param>
    private void Finder_NewDevicesFound(object sender, EventArgs e)
    {
      AbstractDeviceFinder finder = sender as AbstractDeviceFinder;

      if (finder != null)
      {
        // Link-local 169.254.x.x addresses are self-assigned and dropped here; reading NewDevices
        // on the finder may drain its list.
        var result = finder.NewDevices.FindAll(item => !item.IP.StartsWith("169.254."));

        lock (_newDevicesLockObject)
        {
          _newDevicesProperty.AddRange(result);
        }

        // Added to the pending list and to Devices; Devices ignores duplicate IPs but the pending
        // list does not.
        AddDevices(result);
        this.FireNewDevicesFound();
      }
    }

    private void FireNewDevicesFound()
    {
      if (this.NewDevicesFound != null)
      {
        this.NewDevicesFound(this, null);
      }
    }

    private void FireScanningDone()
    {
      if (this.ScanningDone != null)
      {
        this.ScanningDone(this, null);
      }
    }

    #endregion Public Method(s)
  }
}
