namespace SolneDor.BusinessLogic.MediaStream
{
  /// <summary>
  /// Interface for information callback
  /// </summary>
  public interface InvalidSessionManager
  {
    /// <summary>
    /// Mediastreamagent calls this when a media channel is not found
    /// </summary>
    /// <param name="host">the hosting video mediaserver</param>
    /// <param name="sessionID">the not found sessionID</param>
    void AddInvalidSession(string host, ulong sessionID);
  }
}
