namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public enum EdgeStorageType
  {
    /// <summary>
    /// EdgeStorageType will be ignored 
    /// </summary>
    Undefined = -1,
    Disabled = 0,
    // Sync all gaps
    FillGaps = 1,
    // Sync only specified ranges
    SyncSelectedRange = 2,
  }
}
