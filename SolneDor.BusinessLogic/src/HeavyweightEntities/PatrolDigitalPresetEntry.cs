using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>
  /// A patrol step that shows a digital preset in a tile.
  /// </summary>
  [Serializable]
  public class PatrolDigitalPresetEntry : PatrolEntry
  {  
    /// <summary>
    /// Just for XMl Serialization because the default constructor was removed
    /// </summary>
    public PatrolDigitalPresetEntry()
      : this(-1, 0)
    {
    }

    /// <summary>
    /// The constructor if the preset should be paused in standard windows
    /// </summary>
    /// <param name="id"></param>
    /// <param name="window"></param>
    public PatrolDigitalPresetEntry(long id, int window) : this(id, window, false)
    {
    }

    /// <summary>
    /// The constructor on been able to pause in focus tile
    /// </summary>
    /// <param name="id"></param>
    /// <param name="window"></param>
    /// <param name="showInFocusTile"></param>
    public PatrolDigitalPresetEntry(long id, int window, bool showInFocusTile)
    {
        // The ID is the digital preset's entity ID, not a PTZ preset's.
        DigitalPresetID = id;
        Window = window;
        ShowInFocusTile = showInFocusTile;
    }

    public long DigitalPresetID;
    public int Window;
    public bool ShowInFocusTile;
  }
}
