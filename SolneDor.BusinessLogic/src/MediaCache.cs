namespace SolneDor.BusinessLogic
{
  using SolneDor.Base;

  /// <summary>
  /// The MediaCache interface.
  /// </summary>
  public interface MediaCache
  {
    /// <summary>
    /// Gets the base path of the media cache.
    /// </summary>
    /// <returns>The base path without separator ('/' or '\\') at the end.</returns>
    string GetBasePath();

    /// <summary>
    /// Stores the specified data as a file under the specified mediaID with the specified file extension.
    /// </summary>
    /// <param name="mediaID">The identifier of the media.</param>
    /// <param name="data">The binary data of the media.</param>
    /// <param name="fileExtension">The file extension of the media as lower case without the separator '.'.
    /// E. g.: "bmp", "jpg", "png".</param>
    /// <returns>The result of the store process.</returns>
    Error Set(long mediaID, byte[] data, string fileExtension);

    /// <summary>
    /// Checks if a file under the specified mediaID exists.
    /// </summary>
    /// <param name="mediaID">The identifier of the media.</param>
    /// <returns>true if file exists, otherwise false.</returns>
    bool Exists(long mediaID);

    /// <summary>
    /// Gets the timestamp of the file under the specified mediaID.
    /// </summary>
    /// <param name="mediaID">The identifier of the media.</param>
    /// <returns>The timestamp of the media file.</returns>
    long GetTimeStamp(long mediaID);

    /// <summary>
    /// Gets the full filename of the file under the specified mediaID.
    /// </summary>
    /// <param name="mediaID">The identifier of the media.</param>
    /// <returns>The full filename of the media file.</returns>
    string GetFullFilename(long mediaID);

    /// <summary>
    /// Gets the data of the file under the specified mediaID.
    /// </summary>
    /// <param name="mediaID">The identifier of the media.</param>
    /// <returns>The data of the media file.</returns>
    byte[] GetData(long mediaID);

    /// <summary>
    /// Deletes the file under the specified mediaID.
    /// </summary>
    /// <param name="mediaID">The identifier of the media.</param>
    /// <returns>The result of the delete process.</returns>
    Error Delete(long mediaID);
  }
}
