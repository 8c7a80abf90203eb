using System; 
using System.Collections.Generic;
using System.Xml.Serialization;

using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>
  /// Describes one access-control plug-in along with its device quota and the connection settings
  /// it supports.
  /// </summary>
  public class GenericAccessControlPluginInfo
  {
    public string PluginName { get;set; }
    public string PluginManufacture;
    public string PluginVersion;
    public int NumMaximumDevices { get; set; }
    public int NumUsedDevices { get; set; }
    public string PluginPath;
    public Guid PluginUUID;

    public string DefaultUser;
    public string DefaultPassword;
    public int DefaultPort;

    public bool CanSetHostOrIP;
    public bool CanSetPort;
    public bool CanAuthenticate;
    public List<GenericAccessControlModel> SupportedAccessControlModels = new List<GenericAccessControlModel>();

    public override string ToString()
    { 
        // Gives, for example, "Name (1.2)". A null PluginName or PluginVersion is concatenated as
        // an empty string.
        return PluginName + " (" + PluginVersion + ")"; 
    }

  }


  // Entity between a camera and its generic acces point
  // acces points are either cameras (as external camer) or a director access such as QSCIF (includes the are relation ship)
  public class GenericAccessPoint : HeavyweightEntity
  {
    /// <summary>
    /// New access points start with ID -1, which is the same unset marker used by ExternalID and
    /// CameraID.
    /// </summary>
    public GenericAccessPoint()
        : base(-1, "Generic Access Control Point", EntityType.GENERIC_ACCESS_CONTROL, 10057 )
    {
    }

    // The External ID is the AccessPoint ID in the QSCIFapp (DB)
    // so we can directly esablish the connectino between QSC events and the access points by ExternalID
    public long ExternalID = -1;

    // if external camera is used, this is the ID of the camera which links to a access point (TOP level access point)
    public long CameraID = -1;

    /// <summary>
    /// LayerID only exposes the first entry of Layers and reads -1 when the list is null or empty.
    /// XmlIgnore keeps it out of the XML, so Layers alone carries the value.
    /// </summary>
    [XmlIgnore]
    public long LayerID { get { if (Layers == null || Layers.Count == 0) return -1; return Layers[0]; }
                          // Assigning LayerID replaces the whole Layers list with a single entry,
                          // so any other layers are lost.
                          set { Layers = new List<long>(); Layers.Add(value); }
    }

    public bool UseDefaultEvents = true;

    public bool SaveEvents = false;

    public List<long> Cams = new List<long>();
    public List<long> Layers = new List<long>();
    public List<EntityType> EventIDs = new List<EntityType>();
  }

  // ********************** Generic Event *********************************
  public class GenericEventTriggerInput : TriggerEntity
  {
    /// <summary>
    /// All three constructors lead to the three-argument one. Each sets GenericEventType to "none",
    /// so it is never left null after construction.
    /// </summary>
    public GenericEventTriggerInput() : this( -1, "unnamed" )
    {
      GenericEventType = "none";
    }

    public GenericEventTriggerInput( long id, string name ) : this( id, name, MediaType.VIDEO_MPEG4_GENERIC_EVENT )
    {
      GenericEventType = "none";
    }

    public GenericEventTriggerInput( long id, string name, long mediaID )
      : base( id, name, EntityType.EV_APPLICATION_GENERIC_EVENT, mediaID )
    {
      GenericEventType = "none";
    }

    /// <summary>
    /// DeadTime is 15000 by default. The unit is not given here.
    /// </summary>
    public long DeadTime = 15000;

    public bool RecordOnMotion;

    public string GenericEventType;

    public int SourceNumber;

  }
}
