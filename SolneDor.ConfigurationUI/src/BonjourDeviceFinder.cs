using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using Bonjour;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Browses for "_http._tcp" services, resolves each one found and turns it into a Device on a
  /// background loop until Stop or the dead-time timer ends the scan.
  /// </summary>
  public class BonjourDeviceFinder : AbstractDeviceFinder
  {
    #region Field(s)

    private static ILogger Log = LoggerFactory.GetLogger(typeof(BonjourDeviceFinder));

    private Timer _timeoutTimer;

    private Dictionary<string, string> _manufacturerDictionary;

    private Queue<BonjourResolveData> _resolveDataQueue;

    private SynchronizationContext _context;

    /// <summary>
    /// Needed for receiving result of DNSSDService instances
    /// </summary>
    private DNSSDEventManager _manager;

    /// <summary>
    /// The DNSSDService instance
    /// </summary>
    private DNSSDService _service;

    /// <summary>
    /// The browser instance
    /// </summary>
    private DNSSDService _browser;

    /// <summary>
    /// The resolver instance
    /// </summary>
    private DNSSDService _resolver;

    /// <summary>
    /// All resolver instances started during the scan
    /// </summary>
    private List<DNSSDService> _resolvers = new List<DNSSDService>();

    #endregion Field(s)

    #region Private Method(s)

    private void TimeoutTimerCallback(object state)
    {
      // The timer fires on a thread-pool thread; posting to the captured context runs Stop, and
      // with it the ScanningDone event, on that context instead.
      _context.Post((object o) =>
      {
        Stop();
      }, null);
    }

    /// <summary>
    /// Fired when an operation failed
    /// </summary>
    /// <param name="service">The service instance</param>
    /// <param name="error">The error occured</param>
    private void BonjourManager_OperationFailed(DNSSDService service, DNSSDError error)
    {
      Log.Info("BonjourManager_OperationFailed", "An operation failed with the following error: " + error.ToString());
    }

    /// <summary>
    /// Fired when a service got resolved
    /// </summary>
    /// <param name="service">The service instance</param>
    /// <param name="flags">The flags</param>
    /// <param name="ifIndex">The Index of the interface</param>
    /// <param name="fullName">The fullname</param>
    /// <param name="hostName">The hostname</param>
    /// <param name="port">The port</param>
    /// <param name="txtRecord">The TxtRecord</param>
    private void BonjourManager_ServiceResolved(DNSSDService service, DNSSDFlags flags, uint ifIndex, String fullName, String hostName, ushort port, TXTRecord txtRecord)
    {
      // Runs on the Bonjour callback while DoWork dequeues on a task thread; the queue is shared
      // between them under a lock on the queue.
      BonjourResolveData data = new BonjourResolveData();
      data.InterfaceIndex = ifIndex;
      data.FullName = fullName;
      data.IP = hostName;
      data.Port = port;
      data.TxtRecord = txtRecord;
      lock (_resolveDataQueue)
      {
        _resolveDataQueue.Enqueue(data);
      }
    }

    private void DoWork()
    {
      while (this.IsScanning)
      {
        // Polls every 100 ms rather than blocking, so the loop notices IsScanning turning false
        // within about that time.
        BonjourResolveData resolveData = null;
        lock (_resolveDataQueue)
        {
          if (_resolveDataQueue.Count > 0)
          {
            resolveData = _resolveDataQueue.Dequeue();
          }
        }
        if (resolveData != null)
        {
          Device dev = new Device();
          // HostnameToIP returns an empty string when lookup fails, so a device may be reported
          // with an empty IP.
          string ip = this.HostnameToIP(resolveData.IP);
          dev.IP = ip.Trim();
          string tmpManufacturer = ResolveManufacturer(resolveData.FullName);
          // Without a known manufacturer, Manufacturer and Type stay empty, so ModelName is empty
          // too.
          if (tmpManufacturer != string.Empty)
          {
            dev.Manufacturer = tmpManufacturer;
            // For example a full name like "acme-cam1._http._tcp.local." with key "acme" and value
            // "acme" leaves "-cam1" as the type; the replace uses the dictionary value, not the
            // matched key.
            string tmpType = resolveData.FullName.Replace(tmpManufacturer, "");
            tmpType = tmpType.Replace("._http._tcp.local.", "");
            dev.Type = tmpType;
          }
          dev.ModelName = dev.Type;
          NewDevicesProperty.Add(dev);
          FireNewDevicesFound();
        }
        else
        {
          Thread.Sleep(100);
        }
      }
    }

    /// <summary>
    /// Fired when a service got found
    /// </summary>
    /// <param name="browser">The browser instance</param>
    /// <param name="flags">The flags</param>
    /// <param name="ifIndex">The index of the interface</param>
    /// <param name="serviceName">The servicename</param>
    /// <param name="regType">The regtype</param>
    /// <param name="domain">The domain of the service</param>
    private void BonjourManager_ServiceFound(DNSSDService browser, DNSSDFlags flags, uint ifIndex, String serviceName, String regType, String domain)
    {
      // Callbacks that arrive after Stop are ignored so no new resolve is started.
      if (IsScanning == true)
      {
        BonjourBrowseData data = new BonjourBrowseData();
        data.InterfaceIndex = ifIndex;
        data.Name = serviceName;
        data.Type = regType;
        data.Domain = domain;
        try
        {
          // Each found service's resolve operation is kept so Stop can stop all of them.
          _resolver = _service.Resolve(0, data.InterfaceIndex, data.Name, data.Type, data.Domain, _manager);
          _resolvers.Add(_resolver);
        }
        catch (Exception e)
        {
          Log.Error("BonjourManager_ServiceFound", "Failed to resolve the data because of the following error: " + e);
        }
      }
    }

    /// <summary>
    /// Returns the value of the first key contained in the lower-cased name, or an empty string;
    /// keys must be lower case to match, and with several matching keys the dictionary order
    /// decides.
    /// </summary>
    private string ResolveManufacturer(String s)
    {
      string ret = string.Empty;

      if ((s != null) && (s != string.Empty) && (s != ""))
      {
        string serviceLower = s.ToLower().Trim();

        foreach (string key in _manufacturerDictionary.Keys)
        {
          if (serviceLower.Contains(key))
          {
            return _manufacturerDictionary[key];
          }
        }
      }

      return ret;
    }

    #endregion Private Method(s)

    #region Public Method(s)

    /// <summary>
    /// Creates the finder for the given manufacturers; a service name is matched against their lower-case names.
    /// </summary>
    public BonjourDeviceFinder(List<string> manufacturers) : base(manufacturers)
    {
      _context = SynchronizationContext.Current ?? new SynchronizationContext();
      _resolveDataQueue = new Queue<BonjourResolveData>();
      _manufacturerDictionary = new Dictionary<string, string>();
      foreach (string manufacturer in Manufacturers)
      {
        _manufacturerDictionary[manufacturer.ToLower().Trim()] = manufacturer;
      }
      _manager = new DNSSDEventManager();
    }

    /// <summary>
    /// Stops the scanning device procedure and emits finished event
    /// </summary>
    public override void Stop()
    {
      // Cleared first so DoWork leaves its loop and late ServiceFound callbacks are dropped.
      this.IsScanning = false;

      try
      {
        if (_browser != null)
        {
          _browser.Stop();
          _browser = null;
        }
      }
      catch (Exception e)
      {
        Log.Error("Stop", "Failed to stop 'browser' because of the following error: " + e);
      }

      foreach (DNSSDService resolver in _resolvers)
      {
        try
        {
          resolver.Stop();
        }
        catch (Exception e)
        {
          Log.Error("Stop", "Failed to stop 'resolver' because of the following error: " + e);
        }
      }
      _resolvers.Clear();
      _resolver = null;

      try
      {
        if (_service != null)
        {
          _service.Stop();
          _service = null;
        }
      }
      catch (Exception e)
      {
        Log.Error("Stop", "Failed to stop 'service' because of the following error: " + e);
      }

      // Raised even when Stop runs again after a timeout, so listeners may see more than one
      // ScanningDone per scan.
      this.FireScanningDone();

      if (_timeoutTimer != null)
      {
        // Disarms the timer so a pending timeout does not call Stop a second time.
        _timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
      }

      base.Stop();
    }

    /// <summary>
    /// Starts local network scan asyncronously
    /// </summary>
    public override void ScanAsync()
    {
      this.IsScanning = true;

      try
      {
        // The timer is created once and re-armed on each scan.
        if (_timeoutTimer == null)
        {
          _timeoutTimer = new Timer(TimeoutTimerCallback);
        }

        // The worker starts before the browse so no resolved entry waits unprocessed; it ends when
        // IsScanning is false.
        Task.Factory.StartNew(() => DoWork());

        // DeadTime is in seconds; 5 gives a single timeout after 5000 ms.
        _timeoutTimer.Change(this.DeadTime * 1000, Timeout.Infinite);

        // Create the DNSSD service instance which is needed to search your desired service
        _service = new DNSSDService();

        // Start the searching proccess
        _browser = _service.Browse(0, 0, "_http._tcp", null, _manager);
      }
      catch (Exception e)
      {
        if (_timeoutTimer != null)
        {
          _timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        this.IsScanning = false;
        Log.Error("ScanAsync", "Failed to start scanning with the following error: " + e);
      }
    }

    private string HostnameToIP(string hostName)
    {
      try
      {
        // Only the first address is used; with several addresses the one chosen depends on
        // resolver order.
        IPHostEntry hostEntry = Dns.GetHostEntry(hostName);

        if (hostEntry.AddressList.Length > 0)
        {
          return hostEntry.AddressList[0].ToString();
        }
        else
        {
          return "";
        }
      }
      catch (Exception ex)
      {
        Log.Info("HostnameToIP", string.Format("Failed to retreive IP for hostname {0} with the following error: {1}", hostName, ex));
        return "";
      }
    }

    public override void Dispose()
    {
      if (_timeoutTimer != null)
      {
        // Disposed first so its callback cannot post a Stop during teardown.
        _timeoutTimer.Dispose();
        _timeoutTimer = null;
      }

      try
      {
        if (_browser != null)
        {
          _browser.Stop();
          _browser = null;
        }
      }
      catch (Exception e)
      {
        Log.Error("Dispose", "Failed to stop 'browser' because of the following error: " + e);
      }

      foreach (DNSSDService resolver in _resolvers)
      {
        try
        {
          resolver.Stop();
        }
        catch (Exception e)
        {
          Log.Error("Dispose", "Failed to stop 'resolver' because of the following error: " + e);
        }
      }
      _resolvers.Clear();
      _resolver = null;

      try
      {
        if (_service != null)
        {
          _service.Stop();
          _service = null;
        }
      }
      catch (Exception e)
      {
        Log.Error("Dispose", "Failed to stop 'service' because of the following error: " + e);
      }

      base.Dispose();
    }

    #endregion Public Method(s)
  }
}
