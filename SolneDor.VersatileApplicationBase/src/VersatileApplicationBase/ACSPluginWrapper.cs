/*
 * Adapts a plugin that implements only ACSPlugin to the ACSPluginVersion02 interface. Door,
 * credential, connection, lifecycle and metadata members are forwarded to the wrapped plugin. Area
 * and zone features are not forwarded: their dictionaries come back empty, their state queries
 * report UNKNOWN, and their calls return NOT_SUPPORTED. The constructor subscribes to the wrapped
 * plugin's log and error events and re-raises them from the wrapper, so listeners should attach to
 * the wrapper.
 */
using System;
using System.Collections.Generic;

using SolneDor.ACSPluginAPI;

namespace SolneDor.VersatileApplicationBase
{
  internal class ACSPluginWrapper : ACSPluginVersion02, ACSPlugin
  {
    public Dictionary<long, ACSArea> Areas
    {
      get
      {
        // A new empty dictionary is built on every get, so anything a caller adds is gone on the
        // next read.
        return new Dictionary<long, ACSArea>();
      }
    }

    public Dictionary<long, ACSZone> Zones
    {
      get
      {
        return new Dictionary<long, ACSZone>();
      }
    }

    public string PluginManufacturer
    {
      get
      {
        return this.OriginalPlugin.PluginManufacturer;
      }
    }

    public string PluginName
    {
      get
      {
        return this.OriginalPlugin.PluginName;
      }
    }

    public string PluginVersion
    {
      get
      {
        return this.OriginalPlugin.PluginVersion;
      }
    }

    public string PluginUUID
    {
      get
      {
        return this.OriginalPlugin.PluginUUID;
      }
    }

    public bool CanAuthenticate
    {
      get
      {
        return this.OriginalPlugin.CanAuthenticate;
      }
    }

    public string DefaultUsername
    {
      get
      {
        return this.OriginalPlugin.DefaultUsername;
      }
    }

    public string DefaultPassword
    {
      get
      {
        return this.OriginalPlugin.DefaultPassword;
      }
    }

    public bool CanSetHostOrIP
    {
      get
      {
        return this.OriginalPlugin.CanSetHostOrIP;
      }
    }

    public bool CanSetPort
    {
      get
      {
        return this.OriginalPlugin.CanSetPort;
      }
    }

    public int DefaultPort
    {
      get
      {
        return this.OriginalPlugin.DefaultPort;
      }
    }

    public Dictionary<long, ACSDoor> Doors
    {
      get
      {
        return this.OriginalPlugin.Doors;
      }
    }

    public event Action<string> LogEvent;
    public event Action<ACSError> ErrorEvent;

    internal ACSPluginWrapper(ACSPlugin plugin)
    {
      this.OriginalPlugin = plugin;
      // The wrapped plugin's events now reference the wrapper, which keeps the wrapper reachable
      // as long as the plugin is. Nothing here unsubscribes.
      this.OriginalPlugin.LogEvent += this.RaiseLogEvent;
      this.OriginalPlugin.ErrorEvent += this.RaiseErrorEvent;
    }



    public ACSError ControlDoor(long doorID, ACSDoorControl doorControl)
    {
      return this.OriginalPlugin.ControlDoor(doorID, doorControl);
    }

    /// <summary>
    /// Area and zone callbacks are never stored, so they are never invoked and deregistration has
    /// nothing to remove.
    /// </summary>
    public ACSError DeregisterForAreaEvents(long areaID, ACSAreaEvent areaEvent, Action<long, ACSAreaEvent, string, long> callback)
    {
      return ACSError.NOT_SUPPORTED;
    }

    public ACSError DeregisterForZoneEvents(long zoneID, ACSZoneEvent zoneEvent, Action<long, ACSZoneEvent, string, long> callback)
    {
      return ACSError.NOT_SUPPORTED;
    }

    public ACSError DeregisterForDoorEvents(long doorID, ACSDoorEvent doorEvent,
      Action<long, ACSDoorEvent, string, string, long, long> callback)
    {
      return this.OriginalPlugin.DeregisterForDoorEvents(doorID, doorEvent, callback);
    }

    public ACSError GetAreaState(long areaID, out ACSAreaState areaState)
    {
      // The out parameter must be assigned even though the call is unsupported.
      areaState = ACSAreaState.UNKNOWN;
      return ACSError.NOT_SUPPORTED;
    }

    public ACSError GetZoneState(long zoneID, out ACSZoneState zoneState)
    {
      zoneState = ACSZoneState.UNKNOWN;
      return ACSError.NOT_SUPPORTED;
    }

    public ACSError GetDoorState(long doorID, out ACSDoorState doorState)
    {
      return this.OriginalPlugin.GetDoorState(doorID, out doorState);
    }

    public ACSError Init()
    {
      return this.OriginalPlugin.Init();
    }

    public ACSError RegisterForAreaEvents(long areaID, ACSAreaEvent areaEvent, Action<long, ACSAreaEvent, string, long> callback)
    {
      return ACSError.NOT_SUPPORTED;
    }

    public ACSError RegisterForZoneEvents(long zoneID, ACSZoneEvent zoneEvent, Action<long, ACSZoneEvent, string, long> callback)
    {
      return ACSError.NOT_SUPPORTED;
    }

    public ACSError RegisterForDoorEvents(long doorID, ACSDoorEvent doorEvent,
      Action<long, ACSDoorEvent, string, string, long, long> callback)
    {
      return this.OriginalPlugin.RegisterForDoorEvents(doorID, doorEvent, callback);
    }

    public void SetCredentials(string username, string password)
    {
      this.OriginalPlugin.SetCredentials(username, password);
    }

    public void SetExternalServiceParameters(string hostOrIP, int port)
    {
      this.OriginalPlugin.SetExternalServiceParameters(hostOrIP, port);
    }

    public ACSError Shutdown()
    {
      return this.OriginalPlugin.Shutdown();
    }

    /// <summary>
    /// Assigned once in the constructor and read by every forwarding member.
    /// </summary>
    private ACSPlugin OriginalPlugin;

    private void RaiseLogEvent(string message)
    {
      // If nobody has subscribed to the wrapper, messages from the wrapped plugin are dropped.
      this.LogEvent?.Invoke(message);
    }

    private void RaiseErrorEvent(ACSError error)
    {
      // Same re-raise pattern as RaiseLogEvent, applied to errors.
      this.ErrorEvent?.Invoke(error);
    }
  }
}
