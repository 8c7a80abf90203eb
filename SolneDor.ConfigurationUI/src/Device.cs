using System;
namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Generic Device class
  /// </summary>
  public class Device
  {
    #region Propert(y/ies)

    /// <summary>
    /// Gets or sets if the device is a known device
    /// </summary>
    public bool IsKnownDevice { get; set; }

    /// <summary>
    /// Gets or sets the name of the manufacturer
    /// </summary>
    public string Manufacturer { get; set; }

    /// <summary>
    /// Gets or sets the ip of the device
    /// </summary>
    public string IP { get; set; }

    /// <summary>
    /// Gets or sets the model/device name
    /// </summary>
    public string ModelName { get; set; }

    /// <summary>
    /// Gets or sets the type.nativ.camera.
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets the serial number of the device
    /// </summary>
    public string SerialOrMac { get; set; }

    #endregion Propert(y/ies)

    /// <summary>
    /// All strings start empty so callers can compare or call string methods on them without null
    /// checks.
    /// </summary>
    public Device()
    {
      Manufacturer = string.Empty;
      IP = string.Empty;
      ModelName = string.Empty;
      Type = string.Empty;
      SerialOrMac = string.Empty;
    }
  }
}
