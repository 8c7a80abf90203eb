using Bonjour;
using System;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Holds one resolve result until DoWork turns it into a Device; IP holds the host name as
  /// reported, not yet resolved.
  /// </summary>
  internal class BonjourResolveData
  {
    #region Public Attributes

    /// <summary>
    /// The Index of the interface
    /// </summary>
    public uint InterfaceIndex;

    /// <summary>
    /// The full name
    /// </summary>
    public string FullName;

    /// <summary>
    /// The IP of the service
    /// </summary>
    public string IP;

    /// <summary>
    /// The port number
    /// </summary>
    public int Port;

    /// <summary>
    /// The TXT record of the service
    /// </summary>
    public TXTRecord TxtRecord;

    #endregion //Attributes

    /// <summary>
    /// Used for logging; lines are separated with CRLF.
    /// </summary>
    public override string ToString()
    {
      return "Fullname: " + FullName +
                       "\r\nHostName:" + IP +
                       "\r\nPort:" + Port +
                       "\r\nTxtRecord:" + TxtRecord;
    }
  }
}
