/*
 * Assigns the number range NumberFrom to NumberTo to a videowall module entity within one grid
 * layer; the parameterless constructor marks every field unset.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class TileNumberEntry
  {
    public TileNumberEntry()
    {
      VideowallModuleEntityID = -1;
      NumberFrom = -1;
      NumberTo = -1;
      GridLayerID = -11;
    }

    public TileNumberEntry(long entityID, int numberFrom, int numberTo, long gridLayerID)
    {
      VideowallModuleEntityID = entityID;
      NumberFrom = numberFrom;
      NumberTo = numberTo;
      GridLayerID = gridLayerID;
    }

    public long VideowallModuleEntityID;
    public int NumberFrom;
    public int NumberTo;
    public long GridLayerID;
  }
}
