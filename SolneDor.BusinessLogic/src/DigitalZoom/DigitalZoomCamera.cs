namespace SolneDor.BusinessLogic.DigitalZoom
{
  using SolneDor.BusinessLogic.HeavyweightEntities;

  /// <summary>
  /// Represents a camera, in which a dewarping process has started.
  /// </summary>
  public interface DigitalZoomCamera
  {
    /// <summary>
    /// Gets the zoom information.
    /// </summary>
    /// <returns>Current zoom settings.</returns>
    ZoomInfo GetZoomInfo();

    /// <summary>
    /// Zooms to matrix. The ZoomInfo contains all needed position information.
    /// </summary>
    /// <param name="info">Zoom settings.</param>
    void ZoomToMatrix(ZoomInfo info);

    /// <summary>
    /// Zooms to digital preset.
    /// </summary>
    /// <param name="id">Digital preset Id.</param>
    void ZoomToDigitalPreset(long id);

    /// <summary>
    /// Zooms to digital preset.
    /// </summary>
    /// <param name="entity">Digital preset entity.</param>
    void ZoomToDigitalPreset(DigitalPresetPositionEntity entity);

    /// <summary>
    /// Returns the current dewarping position of the camera, where the dewarping process has
    /// already started, next to the zoom settings that GetZoomInfo returns.
    /// </summary>
    DewarpingPosition GetDewarpingPosition();
  }
}
