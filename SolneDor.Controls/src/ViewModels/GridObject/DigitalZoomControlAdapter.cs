/*
 * Implements IDigitalZoomControl for a camera tile by forwarding to the tile view model, its
 * RenderView and its RenderWindowViewModel. View size comes from the RenderView's actual size, and
 * video size from the view model. The render matrix is read from and written to the media
 * container's RenderTransform. The click-to-track matrix is the click-to-track view model's
 * DigitalZoomRenderTransform.
 */
using System.Windows;
using System.Windows.Media;
using SolneDor.BusinessLogic.DigitalZoom;
using SolneDor.Media.DirectShowRenderer;

namespace SolneDor.Controls.ViewModels.GridObject
{
    internal class DigitalZoomControlAdapter : IDigitalZoomControl
    {
        private readonly CameraGridObjectViewModel _cameraGridObjectViewModel;
        private readonly RenderView _renderView;
        private readonly RenderWindowViewModel _renderViewModel;


        /// <summary>
        /// RenderView and RenderWindowViewModel are captured once here; later replacements on the
        /// view model are not seen by this adapter.
        /// </summary>
        public DigitalZoomControlAdapter(CameraGridObjectViewModel cameraGridObjectViewModel)
        {
            _cameraGridObjectViewModel = cameraGridObjectViewModel;
            _renderView = cameraGridObjectViewModel.RenderView;
            _renderViewModel = cameraGridObjectViewModel.RenderWindowViewModel;
        }

        public bool IsDisposing => _cameraGridObjectViewModel.IsDisposing;

        public bool CanZoom => _renderViewModel.CanZoom();

        public void MoveZoomWindow(double translateX, double translateY)
        {
            _renderViewModel.MoveZoomWindow(translateX, translateY);
        }

        public void Scale(double width, double height, out double widthWithDpiScaling,
            out double heightWithDpiScaling)
        {
            _renderView.Scale(width, height, out widthWithDpiScaling, out heightWithDpiScaling);
        }

        public void ZoomToPoint(Point center, double factor)
        {
            _renderViewModel.ZoomToPoint(center, factor);
        }

        public void ZoomToRectAbsolute(Rect rect)
        {
            _renderViewModel.ZoomToRectAbsolute(rect);
        }

        public double GetScaledHeight(double height)
        {
            return _renderView.GetScaledHeight(height);
        }

        public double GetScaledWidth(double width)
        {
            return _renderView.GetScaledWidth(width);
        }

        public ZoomInfo GetAbsoluteZoom()
        {
            return _renderViewModel.GetAbsoluteZoom();
        }

        public void SetAbsoluteZoom(ZoomInfo zoomInfo)
        {
            _renderViewModel.SetAbsoluteZoom(zoomInfo);
        }

        /// <summary>
        /// Fixed upper bound on the render matrix scale, used by LimitZoomFactor.
        /// </summary>
        public double ZoomLimit => 11.109876680368847;


        /// <summary>
        /// ActualWidth and ActualHeight stay 0 until the view has been laid out.
        /// </summary>
        public double ViewWidth => _renderView.ActualWidth;

        public double ViewHeight => _renderView.ActualHeight;


        public double VideoImageWidth => _cameraGridObjectViewModel.VideoImageWidth;

        public double VideoImageHeight => _cameraGridObjectViewModel.VideoImageHeight;

        /// <summary>
        /// Setting wraps the value in a new MatrixTransform; getting returns the Value of whatever
        /// transform the container holds.
        /// </summary>
        public Matrix RenderViewMatrix
        {
            get => _renderView.MediaElementContainer.RenderTransform.Value;
            set => _renderView.MediaElementContainer.RenderTransform = new MatrixTransform(value);
        }

        /// <summary>
        /// Same pattern as RenderViewMatrix, on the click-to-track view model's transform.
        /// </summary>
        public Matrix Click2TrackMatrix
        {
            get => _cameraGridObjectViewModel.Click2TrackViewModel.DigitalZoomRenderTransform.Value;
            set => _cameraGridObjectViewModel.Click2TrackViewModel.DigitalZoomRenderTransform = new MatrixTransform(value);
        }
    }
}
