/*
 * Holds connection settings for an alarm watchdog server entity, plus static helpers that turn
 * strings into hex-encoded AES-128 ciphertext and back through CryptUtils. The entity-style
 * constructors fill every field with defaults, while the nine-argument constructor takes all
 * values from the caller. Both helpers report failure as an empty string instead of throwing.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class AlarmWatchdogServerInfo : HeavyweightEntity
  {
    private static ILogger Log = LoggerFactory.GetLogger(typeof(AlarmWatchdogServerInfo));

    public string AlarmWatchdogTcpHost;
    public int AlarmWatchdogTcpPort;
    public string SolneDorHost;
    public int SolneDorPort;
    public string SolneDorProfile;
    public string SolneDorUser;
    public string SolneDorPass;
    public string SolneDorDescription;
    public bool NAT;

    /// <summary>
    /// Chains to the entity constructor with ID -1, name "unnamed" and media ID -1.
    /// </summary>
    public AlarmWatchdogServerInfo() : this(-1, "unnamed", -1)
    {
    }

    public AlarmWatchdogServerInfo(long id, string name, long mediaID) : base(id, name, EntityType.ALARM_WATCHDOG_SERVER, mediaID)
    {
      AlarmWatchdogTcpHost = string.Empty;
      AlarmWatchdogTcpPort = 12000;
      SolneDorHost = string.Empty;
      SolneDorPort = 60000;
      SolneDorProfile = string.Empty;
      SolneDorUser = string.Empty;
      SolneDorPass = string.Empty;
      SolneDorDescription = string.Empty;
      NAT = false;
    }

    /// <summary>
    /// Implicitly calls the base type's parameterless constructor, so ID, name and entity type are
    /// whatever that constructor sets.
    /// </summary>
    public AlarmWatchdogServerInfo(string tcpHost, int tcpPort, string solneDorHost, int solneDorPort, string profile, string user, string passwd, string descr, bool nat)
    {
      AlarmWatchdogTcpHost = tcpHost;
      AlarmWatchdogTcpPort = tcpPort;

      SolneDorHost = solneDorHost;
      SolneDorPort = solneDorPort;
      SolneDorProfile = profile;
      SolneDorUser = user;
      SolneDorPass = passwd;
      SolneDorDescription = descr;

      NAT = nat;
    }

    /// <summary>
    /// Expression-bodied, so each read builds a new array.
    /// </summary>
    [XmlIgnore]
    private static byte[] Key => new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    /// <summary>
    /// Turns the text into UTF-8 bytes, encrypts them with Key, and returns the result as hex text.
    /// Null or empty input, a nonzero error code or empty ciphertext all give an empty string.
    /// </summary>
    public static string Encrypt(string plain)
    {
      if (string.IsNullOrEmpty(plain))
      {
        return string.Empty;
      }
      var data = Encoding.UTF8.GetBytes(plain);

      var errorcode = CryptUtils.EncryptAES128(Key, data, out var encrypted);

      if (errorcode != 0)
      {
        return string.Empty;
      }

      if (encrypted == null || encrypted.Length == 0)
      {
        return string.Empty;
      }

      return StringUtils.ByteArrayToStringHex(encrypted);
    }

    /// <summary>
    /// Reverses Encrypt: hex to bytes, decrypt, then UTF-8 decode. Any exception, such as one from
    /// malformed hex, is logged with its stack trace and becomes an empty string, so callers cannot
    /// tell a failure from empty plain text.
    /// </summary>
    public static string Decrypt(string encrypted)
    {
      if (string.IsNullOrEmpty(encrypted))
      {
        return string.Empty;
      }

      try
      {
        var bytes = StringUtils.StringToByteArrayHex(encrypted);

        var errorcode = CryptUtils.DecryptAES128(Key, bytes, out var data);
        if (errorcode != 0)
        {
          return string.Empty;
        }

        if (data == null || data.Length == 0)
        {
          return string.Empty;
        }

        var plain = Encoding.UTF8.GetString(data);

        // remove trailing '\0's
        var trimed = plain.TrimEnd('\0');

        return trimed;
      }
      catch (Exception e)
      {
        Log.Warn("Decrypt", e.StackTrace);
        return string.Empty;
      }
    }
  }
}
