using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Shows the camera under the mouse pointer in a small preview window beside the pointer; one
    /// preview at a time, hidden when the pointer leaves and replaced when it reaches another
    /// camera.
    /// </summary>
    public class PreviewWindowHandling
    {
        private const double PointerOffset = 16;
        private static readonly int[] PreviewWidths = { 225, 320, 480 };

        private PreviewWindow _previewWindow;
        private PreviewWindowViewModel _previewWindowViewModel;
        private long _cameraID = -1;

        /// <summary>
        /// Shows the preview of the setting's camera beside the pointer; EntityNotFound when no installation knows the
        /// camera (no preview then).
        /// </summary>
        public Error PreviewWindowMouseMove(PlaybackSetting playbackSetting, Point mousePosition, FrameworkElement view)
        {
            if (playbackSetting == null)
            {
                HidePreviewWindow();
                return Error.OK;
            }
            if (_previewWindow == null || _cameraID != playbackSetting.CameraID)
            {
                DisposeExistingPreviewWindows();
                var entity = playbackSetting.Entity ?? FindEntity(playbackSetting.CameraID);
                if (entity == null)
                {
                    return new Error(ErrorCode.EntityNotFound);
                }
                _cameraID = playbackSetting.CameraID;
                int width = PreviewWidths[System.Math.Max(0, System.Math.Min(PreviewWidths.Length - 1, ConfigurationManager.Conf.PreviewWindowSizeIndex))];
                _previewWindowViewModel = new PreviewWindowViewModel
                {
                    GridObjectViewModel = GridObjectViewModel.GetInstance(entity, null, false),
                    LabelText = entity.Name,
                    LabelBoxVisibility = true,
                    ContentWidth = width,
                    ContentHeight = width * 9 / 16
                };
                _previewWindowViewModel.GridObjectViewModel?.OnGridObjectShow();
                _previewWindow = new PreviewWindow { DataContext = _previewWindowViewModel };
            }
            Point screenPosition = view.PointToScreen(mousePosition);
            _previewWindow.Left = screenPosition.X + PointerOffset;
            _previewWindow.Top = screenPosition.Y + PointerOffset;
            _previewWindow.Show();
            return Error.OK;
        }

        public void HidePreviewWindow()
        {
            _previewWindow?.Hide();
        }

        public void DisposeExistingPreviewWindows()
        {
            _previewWindow?.Close();
            _previewWindow = null;
            _previewWindowViewModel?.GridObjectViewModel?.Dispose();
            _previewWindowViewModel = null;
            _cameraID = -1;
        }

        private static HeavyweightEntity FindEntity(long entityID)
        {
            var installationManager = InstallationManager.GetInstance();
            return installationManager.GetInstallationIDs()
                .Select(id => installationManager.GetInstallation(id)?.EntityAgent)
                .Where(agent => agent?.GetLightweightEntity(entityID) != null)
                .Select(agent => agent.GetHeavyweightEntityByID<HeavyweightEntity>(entityID).ReturnValue)
                .FirstOrDefault(entity => entity != null);
        }
    }
}
