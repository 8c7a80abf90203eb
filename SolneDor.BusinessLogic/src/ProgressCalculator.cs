/*
 * Combines the progress of the current camera and the number of cameras already done into one
 * overall export progress value.
 */
namespace SolneDor.BusinessLogic
{
  public class ProgressCalculator
  {
    public double GetProgress(ManualExportState manualExportState)
    {
      double totalProgress = (float) manualExportState.CurrentCameraProgress;
      if (manualExportState.CameraCount > 1)
      {
        double cameraProgress = manualExportState.CurrentCameraProgress;
        double currentCameraIndexProgress = 100 * manualExportState.CurrentCameraIndex;
        // Each finished camera counts as 100. Example: 4 cameras, index 2, current 50 gives
        // (200+50)/4 = 62.5. With one camera or fewer, the current camera's progress is returned
        // as it is.
        totalProgress = (currentCameraIndexProgress + cameraProgress) / manualExportState.CameraCount;
      }

      return totalProgress;
    }
  }
}
