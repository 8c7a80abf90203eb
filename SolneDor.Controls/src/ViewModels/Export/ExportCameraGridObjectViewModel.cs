using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.Media.ImageProcessor;
using VMS.Contract.Controller;
using Lanratra.Export.Advanced.UI.ViewModels;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Export
{
    /// <summary>
    /// Adapts a live camera grid object to the export UI, adding or removing the timestamp overlay
    /// on the preview.
    /// </summary>
    public class ExportCameraGridObjectViewModel : ViewModelBase, IExportVideoSourceViewModel, IDisposable
    {
        private CameraGridObjectViewModel _cameraGridObjectViewModel;
        private DrawTimeCodeImageProcessor _drawTimeCodeImageProcessor;

        private bool _drawTimeCode;

        /// <summary>
        /// No media source is provided; the preview goes through the wrapped grid object.
        /// </summary>
        public IVideoSource VideoSource => null;

        public event Action CameraInitialized;

        public ExportCameraGridObjectViewModel(CameraGridObjectViewModel cameraGridObjectViewModel,
            IVideoSourceProperties camera)
        {
            CameraGridObjectViewModel = cameraGridObjectViewModel ??
                          throw new ArgumentNullException(nameof(cameraGridObjectViewModel));
            // The first frame time marks the camera as ready; the handler then removes itself.
            CameraGridObjectViewModel.CameraGridObject.FrameTimeChanged += CameraGridObject_FrameTimeChanged;
            Camera = camera ?? throw new ArgumentNullException(nameof(camera));
        }

        private void CameraGridObject_FrameTimeChanged(long time)
        {
            CameraInitialized?.Invoke();
            CameraGridObjectViewModel.CameraGridObject.FrameTimeChanged -= CameraGridObject_FrameTimeChanged;

            // Applies an overlay request made before the video size was known, since
            // SetDrawTimeCode does nothing while width or height is 0.
            SetDrawTimeCode(_drawTimeCode);
        }

        public void Dispose()
        {
            CameraGridObjectViewModel.CameraGridObject.FrameTimeChanged -= CameraGridObject_FrameTimeChanged;
            CameraGridObjectViewModel.Dispose();
        }

        public CameraGridObjectViewModel CameraGridObjectViewModel
        {
            get { return _cameraGridObjectViewModel; }
            set { Set(ref _cameraGridObjectViewModel, value); }
        }

        public string CameraName => _cameraGridObjectViewModel.CameraGridObject.Entity.Name;

        public long CameraId => _cameraGridObjectViewModel.CameraID;

        public long MediaId => _cameraGridObjectViewModel.GridObject.Entity.MediaID;

        public Guid InstallationID => _cameraGridObjectViewModel.InstallationID;
        
        public void SetDrawTimeCode(bool showTimeCode)
        {
            _drawTimeCode = showTimeCode;
            ICameraGridObject cameraGridObject = CameraGridObjectViewModel.CameraGridObject;
            if (cameraGridObject != null &&
                CameraGridObjectViewModel.VideoWidth > 0 &&
                CameraGridObjectViewModel.VideoHeight > 0)
            {
                // Enabling twice adds a second processor and loses the reference to the first.
                if (_drawTimeCode)
                {
                    _drawTimeCodeImageProcessor = new DrawTimeCodeImageProcessor("yyyy'-'MM'-'dd HH:mm:ss.fff");
                    cameraGridObject.AddImageProcessor(_drawTimeCodeImageProcessor);
                }
                else
                {
                    cameraGridObject.RemoveImageProcessor(_drawTimeCodeImageProcessor);
                    _drawTimeCodeImageProcessor = null;
                }
                // Seeks one step past the current frame so the change shows on a still image.
                cameraGridObject.Goto(GotoMode.TOLERANCE, cameraGridObject.FrameTime +1, 1);
            }
        }

        public ImageSource GetImage()
        {
            return _cameraGridObjectViewModel.CameraGridObject.GetCurrentImage();
        }

        public IVideoSourceProperties Camera { get; }

        public void AddControlToOSD(UserControl control)
        {
            _cameraGridObjectViewModel.AddControlToOSD(control);
        }

        public void RegisterVideoSizeChangedHandler(Action<Size, int, int> onVideoSizeChangedAction)
        {
            _cameraGridObjectViewModel.RenderVideoSizeChangedAction = onVideoSizeChangedAction;
        }

        /// <summary>
        /// Clears whatever handler is set, regardless of the argument.
        /// </summary>
        public void DeregisterVideoSizeChangedHandler(Action<Size, int, int> onVideoSizeChangedAction)
        {
            _cameraGridObjectViewModel.RenderVideoSizeChangedAction = null;
        }
    }
}
