using System;

namespace EventTypes
{
  //-----------------------------------------------------------------------------------------------

  public class RestartEvent
  {
    /// <summary>
    /// Starts true, so a new instance asks for a restart unless the field is cleared.
    /// </summary>
    public bool m_bRestart =true;
  }

  //-----------------------------------------------------------------------------------------------

  public class EventData
  {
    public enum EventClass
    {
      NONE = 0,
      AGENTVI,
      NETDVMS,
      CUSTOM,
    }

    public enum STATE
    {
      OPEN = 0,
      BEING_HANDLED,
      CLOSED,
    }

    /// <summary>
    /// Static and not readonly, so one value is shared by every EventData and can be reassigned.
    /// </summary>
    public static Guid IMAGE_GUID = new Guid(0x8F7E3256,0xFFE2, 0x4FB1, 0x91, 0x3E, 0xE4, 0xBD, 0x29, 0xC5, 0xD9, 0x43);

    public EventClass   m_evtClass;
    public STATE        m_currentState;

    public int          m_iID;
    public string       m_strClassification;

    public string       m_strHandlerName;
    public Guid         m_customEventClass = Guid.Empty;
    public int          m_iUserEventCategory = -1;
    public Guid         m_secondaryInfoType = Guid.Empty;
    public string       m_strSecondaryInfo = "";
    public string       m_EventMetaData = "";
    public string       m_strSourceGuid = "";
    public string       m_strCameraUID = "";
    public string       m_strEventDesc = "";
    public int          m_iHandler=-1;
    public string       m_strCause="none given";
    /// <summary>
    /// Stamped in UTC when the object is constructed, not when the event happened at its source.
    /// </summary>
    public DateTime     m_dtReceived = DateTime.UtcNow;

    public override string ToString()
    {
      return m_strEventDesc;
    }

    /// <summary>
    /// Any exception is swallowed and the method returns "". That covers bad encoding, malformed
    /// XML, or a missing element whose null node throws on InnerText.
    /// </summary>
    public string GetMetadataURL()
    {
      try
      {
          if (m_evtClass == EventData.EventClass.AGENTVI)
          {
              return EventData.AgentVIEventMetadataParser.GetMetaDataUrl(m_EventMetaData);
          }
      }
      catch (Exception)
      {
      }
      return "";
    }

    /// <summary>
    /// Same guard as GetMetadataURL; the live URL differs only in its last segment.
    /// </summary>
    public string GetLiveMetadataURL() {
        try
        {
            if (m_evtClass == EventData.EventClass.AGENTVI)
            {
                return EventData.AgentVIEventMetadataParser.GetLiveMetaDataUrl(m_EventMetaData);
            }
        }
        catch (Exception)
        {
        }
        return "";
    }

    /// <summary>
    /// Both methods build the same address up to the final comma-separated field.
    /// </summary>
    private class AgentVIEventMetadataParser {
        public static string GetLiveMetaDataUrl(string strMetadata) {
            // Decoding comes before LoadXml because the metadata is stored URL-encoded. For
            // example, "%3CHost%3Eh%3C%2FHost%3E" becomes "<Host>h</Host>".
            string strDecoded = System.Web.HttpUtility.UrlDecode(strMetadata);
            System.Xml.XmlDocument eventMetaData = new System.Xml.XmlDocument();
            eventMetaData.LoadXml(strDecoded);

            System.Text.StringBuilder URL = new System.Text.StringBuilder();
            URL.Append("AgentVI://");
            // "//Username" matches the first element of that name anywhere in the document, and
            // the match is case-sensitive.
            URL.Append(eventMetaData.SelectSingleNode("//Username").InnerText);
            URL.Append(":");
            URL.Append(eventMetaData.SelectSingleNode("//Password").InnerText);
            URL.Append("@");
            URL.Append(eventMetaData.SelectSingleNode("//Host").InnerText);
            URL.Append(":");
            URL.Append(eventMetaData.SelectSingleNode("//Port").InnerText);
            URL.Append("/");
            URL.Append(eventMetaData.SelectSingleNode("//DB").InnerText);
            URL.Append(",");
            URL.Append(eventMetaData.SelectSingleNode("//AspectusSensorID").InnerText);
            URL.Append(",");
            URL.Append("-1");
            return URL.ToString();
        }

        public static string GetMetaDataUrl(string strMetadata) {
            string strDecoded = System.Web.HttpUtility.UrlDecode(strMetadata);
            System.Xml.XmlDocument eventMetaData = new System.Xml.XmlDocument();
            eventMetaData.LoadXml(strDecoded);

            System.Text.StringBuilder URL = new System.Text.StringBuilder();
            URL.Append("AgentVI://");
            URL.Append(eventMetaData.SelectSingleNode("//Username").InnerText);
            URL.Append(":");
            URL.Append(eventMetaData.SelectSingleNode("//Password").InnerText);
            URL.Append("@");
            URL.Append(eventMetaData.SelectSingleNode("//Host").InnerText);
            URL.Append(":");
            URL.Append(eventMetaData.SelectSingleNode("//Port").InnerText);
            URL.Append("/");
            URL.Append(eventMetaData.SelectSingleNode("//DB").InnerText);
            URL.Append(",");
            URL.Append(eventMetaData.SelectSingleNode("//AspectusSensorID").InnerText);
            URL.Append(",");
            URL.Append(eventMetaData.SelectSingleNode("//eventID").InnerText);
            return URL.ToString();
        }
    }
  }

  //-----------------------------------------------------------------------------------------------
  public class GenericEvent
  {
    public enum EventType
    {
      Legacy = 0,
      OCEvent,
      StatusUpdate,
    };

    /// <summary>
    /// Defaults to OCEvent, not Legacy, even though Legacy has the value 0.
    /// </summary>
    public  EventType           m_eType = EventType.OCEvent;

    public  string              m_strTimestamp;
    public  string              m_strServerGuid;
    public  string              m_strEventGuid;

    public  string              m_strDesc;


    public  int                 m_iMetaDataType;
    public  string              m_metaData;
  }

  public class GenericEvent2 : GenericEvent
  {
	  /// <summary>
	  /// Adds only a priority field; everything else is inherited from GenericEvent.
	  /// </summary>
	  public  int         _eventPriority;
  }

  //-----------------------------------------------------------------------------------------------
  public class HandleEvent
  {
    /// <summary>
    /// Both IDs default to -1 until they are assigned.
    /// </summary>
    public int m_iID=-1;
    public int m_iHandler=-1;
    public string m_strReason = "";

    public string m_strHandler = "";

    public string m_strClassification = "";

    public override string ToString()
    {
      // For ID 7 and reason "done", this returns "Event: 7 > done".
      return "Event: " + m_iID.ToString() + " > " + m_strReason;
    }
  }

  //-----------------------------------------------------------------------------------------------
  public class SourceSetup
  {
    public int    m_iSourceType;
    public string m_strGuid;
    public string m_strName;
    public string m_strConfig;

    /// <summary>
    /// Leaves every field at its default: 0 for the type and null for the strings.
    /// </summary>
    public SourceSetup()
    {

    }
    public SourceSetup(string strGuid, string strName, int iSourceType, string strConfig)
    {
      m_iSourceType = iSourceType;
      m_strGuid = strGuid;
      m_strName = strName;
      m_strConfig = strConfig;
    }
  }
  //-----------------------------------------------------------------------------------------------

  public class SubscriberNotification
  {
    public bool subscribe;
    public string Name = "?";
    public string QueuePath = "?";
    /// <summary>
    /// The two-argument constructor keeps this default filter and the "?" queue path.
    /// </summary>
    public string Filter="*.*.*.*";

    public SubscriberNotification()
    {

    }
    public SubscriberNotification(bool subscribe, string Name)
    {
      this.subscribe = subscribe;
      this.Name = Name;

    }
    public SubscriberNotification(bool subscribe, string Name, string QueuePath, string Filter)
    {
      this.subscribe = subscribe;
      this.Name = Name;
      this.QueuePath = QueuePath;
      this.Filter=Filter;
    }

  }
  //-----------------------------------------------------------------------------------------------
};
