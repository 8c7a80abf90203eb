using System;
using System.Collections;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary> Enthält die Preset- und PTZ-Wechselzeiten </summary>
  [Serializable]
  public class TourTime
  {
    /// <summary> Enthält die PTZ- und Preset-Wechselzeiten </summary>
    [XmlElement(typeof(TourEntry))]
    [XmlElement(typeof(TourDaysAndTime))]
    public ArrayList TourDaysAndTime;

    /// <summary> Der Standardkonstruktor </summary>
    public TourTime()
    {
      // An empty list. Only TourEntry and TourDaysAndTime are declared for XML serialization.
      this.TourDaysAndTime = new ArrayList();
    }
  }
}
