/*
 * EntityNumberEntry pairs an entity ID with an assigned number. EntityNumbers groups these pairs
 * by kind (video sources, layers, clients, maps, webpages and patrols), together with tile number
 * ranges and display agent prefixes. The constructor creates every collection, so a fresh instance
 * can be filled without null checks. The setters can still replace any of them.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class EntityNumberEntry
  {
    /// <summary>
    /// A value of -1 in both fields marks an entry that has not been assigned yet.
    /// </summary>
    public EntityNumberEntry()
    {
      EntityID = -1;
      Number = -1;
    }

    public EntityNumberEntry(long entityID, int number)
    {
      EntityID = entityID;
      Number = number;
    }

    public long EntityID;
    public int Number;
  }
  public class EntityNumbers : HeavyweightEntity
  {
    public DisplayAgentPrefixes DisplayAgentPrefixes { get; set; }
    public List<EntityNumberEntry> VideoSourceNumbers { get; set; }
    public List<EntityNumberEntry> LayerNumbers { get; set; }
    public List<EntityNumberEntry> ClientNumbers { get; set; }
    public List<TileNumberEntry> TileNumbers { get; set; }
    public List<EntityNumberEntry> MapNumbers { get; set; }
    public List<EntityNumberEntry> WebpageNumbers { get; set; }
    public List<EntityNumberEntry> PatrolNumbers { get; set; }

    public EntityNumbers()
    {
      DisplayAgentPrefixes = new DisplayAgentPrefixes();
      VideoSourceNumbers = new List<EntityNumberEntry>();
      LayerNumbers = new List<EntityNumberEntry>();
      ClientNumbers = new List<EntityNumberEntry>();
      TileNumbers = new List<TileNumberEntry>();
      MapNumbers = new List<EntityNumberEntry>();
      WebpageNumbers = new List<EntityNumberEntry>();
      PatrolNumbers = new List<EntityNumberEntry>();
    }
  }
}
