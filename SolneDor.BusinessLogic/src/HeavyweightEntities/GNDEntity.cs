/*
 * Device entity for a general network device. Its string constants name the protocol, value-type
 * and control-character choices that the GND input and output ports default to, and its fields
 * hold the API, allowed addresses and proxy settings. IsAffectedBy widens the base check so the
 * entity also counts as affected by the entity whose ID equals REID.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  [Serializable]
  public class GNDEntity : DeviceEntity
  {
    public const string NETWORKPROTOCOLTCP = "TCP";
    public const string NETWORKPROTOCOLTCPPERMANENTLY = "TCP (permanently)";
    public const string NETWORKPROTOCOLHTTP = "HTTP";
    public const string NETWORKPROTOCOLHTTPGET = "HTTP-GET";
    public const string NETWORKPROTOCOLHTTPPOST = "HTTP-POST";
    public const string NETWORKPROTOCOLHTTPS = "HTTPS";
    public const string VALUETYPEASCII = "ASCII";
    public const string VALUETYPEHEX = "HEX";
    public const string CONTROLCHARACTERNONE = "NONE";
    public const string CONTROLCHARACTERCR = "CR";
    public const string CONTROLCHARACTERLF = "LF";
    public const string CONTROLCHARACTERCRLF = "CR/LF";

    private const string ClassName = "GNDEntity";
    public string API = "";
    public string AllowedIPAddresses;
    public string ProxyHost = "";
    public string ProxyUser = "";
    public string ProxyPassword = "";
    public bool UseProxy;
    public int ProxyPort;

    ILogger _log = LoggerFactory.GetLogger(typeof (GNDEntity));

    /// <summary>
    /// The only constructor fixes ID -1, name "GND", type GeneralNetworkDevice and media ID 56.
    /// </summary>
    public GNDEntity() : base(-1, "GND", EntityType.GeneralNetworkDevice, 56)
    {
    }

    protected override string GetName()
    {
      return ("GNDEntity<" + Name + "/" + ID + ">");
    }

    /// <inheritdoc />
    public override bool IsAffectedBy(long entityID)
    {
      var methodName = "[" + GetName() + ".IsAffectedBy]";
      _log.Debug(methodName, entityID.ToString());
      // The base rule is checked first; only if it fails does REID decide, and only the false path
      // is logged.
      if (base.IsAffectedBy(entityID))
      {
        return true;
      }
      if (REID == entityID)
      {
        return true;
      }
      _log.Debug(methodName, "return false");
      return false;
    }
  }
}
