/*
 * Heavyweight event that holds plate recognitions. It is serialized as an eventlist of event
 * elements, and the list starts empty rather than null.
 */
using SolneDor.Base;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class LprRecognition : HeavyweightEvent
  {       
    [XmlArray("eventlist")]
    [XmlArrayItem(typeof(LprRecognitionEntry), ElementName = "event")]
    public List<LprRecognitionEntry> RecognitionList { get; set; } = new List<LprRecognitionEntry>();
  }
}
