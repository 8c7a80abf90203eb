using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SolneDor.Base
{
  [DebuggerDisplay("{ToString()}")]
  public class LprEventData : TimeInfo, ICloneable
  {
    public long TriggerId { get; set; } = -1;

    /// <summary>
    /// Recognized licenseplate
    /// </summary>
    public string LP { get; }

    /// <summary>
    /// Id of the Camera which generated this event
    /// </summary>
    public long CameraId { get; }

    /// <summary>
    /// Name of the Camera which generated this event
    /// </summary>
    public string CameraName { get; }

    /// <summary>
    /// Confidence Value of the result.
    /// </summary>
    public int Confidence { get; set; }

    /// <summary>
    /// Flag if Package unknown.
    /// </summary>
    public bool Unknown { get; set; }

    /// <summary>
    /// Country name.
    /// </summary>
    public string CountryName { get; set; } = "";

    public int Country { get; set; } = -1;

    public string LaneName { get; }
    public long LaneId { get; }

    /// <summary>
    /// Codes not defined in the enum read back as -1.
    /// </summary>
    public CountryCode CountryCode
    {
      get
      {
        var code = (CountryCode)(-1);

        if (Enum.IsDefined(typeof(CountryCode), Country))
          code = (CountryCode)Country;

        return code;
      }
      set
      {
        Country = (int)value;
      }
    }

    /// <summary>
    /// List of the IDs of assoziated groups.
    /// </summary>
    public List<long> GroupIds { get; set; } = new List<long>();

    /// <summary>
    /// List of names of assoziated groups.
    /// </summary>
    public List<string> GroupNames { get; set; } = new List<string>();

    public LprEventData(string licensePlate, long camId, string cameraName, long laneId, string laneName, long time)
    {
      LP = licensePlate;
      LaneId = laneId;
      LaneName = laneName;
      CameraId = camId;
      CameraName = cameraName;
      TimeAsLongProperty = time;
    }


    public override string ToString()
    {
      return string.Format("{0} {1} {2}", GetType().Name, Time, LP);
    }

    /// <summary>
    /// Equal when camera, time and plate match; other fields are ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
      var data = obj as LprEventData;
      if (data == null)
        return false;
      
      if (this.CameraId != data.CameraId)
        return false;
      
      return TimeAsLong == data.TimeAsLong && string.Equals(this.LP, data.LP);
    }

    public override int GetHashCode()
    {
      // The sum may overflow and be cut down to int, which still agrees with Equals.
      return (int)(TimeAsLong + CameraId + LP.GetHashCode());
    }

    public object Clone()
    {
      // The group lists are copied, so the clone does not share them.
      var clone = new LprEventData(this.LP, this.CameraId, this.CameraName, this.LaneId, this.LaneName, this.TimeAsLong)
      {
        GroupIds = new List<long>(this.GroupIds),
        GroupNames = new List<string>(this.GroupNames),
        TriggerId = this.TriggerId,
        Confidence = this.Confidence,
        Unknown = this.Unknown,
        CountryName = this.CountryName,
        Country = this.Country
      };

      return clone;
    }
  }
}
