using System.Windows;
using System.Windows.Media;
using SolneDor.BusinessLogic.DigitalZoom;

namespace SolneDor.Controls.ViewModels.GridObject
{
    /// <summary>
    /// Digital zoom over a video image; the translate arguments are relative values from -1.0 to
    /// 1.0 and the sizes are in pixels.
    /// </summary>
    internal interface IDigitalZoomControl
    {
        /// <summary>
        /// Returns whether the control is being disposed or not.
        /// </summary>
        bool IsDisposing { get; }

        /// <summary>
        /// Returns whether the control is capable to zoom or not.
        /// </summary>
        bool CanZoom { get; }

        /// <summary>
        /// Moves the zoom window by given translation values.
        /// </summary>
        /// <param name="translateX">The translate value in x direction in relative values, from -1.0 to 1.0.</param>
        /// <param name="translateY">The translate value in y direction in relative values, from -1.0 to 1.0.</param>
        void MoveZoomWindow(double translateX, double translateY);

        /// <summary>
        /// Evaluates the actual scaling of the given size values.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="widthWithDpiScaling">The evaluated width.</param>
        /// <param name="heightWithDpiScaling">The evaluated height.</param>
        void Scale(double width, double height, out double widthWithDpiScaling, out double heightWithDpiScaling);

        /// <summary>
        /// Zooms to point.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="factor">The factor.</param>
        void ZoomToPoint(Point center, double factor);

        /// <summary>
        /// Zooms to rect.
        /// </summary>
        /// <param name="rect">The rect.</param>
        void ZoomToRectAbsolute(Rect rect);

        /// <summary>
        /// Returns the scaled height for the specific height.
        /// </summary>
        /// <param name="height">The height.</param>
        double GetScaledHeight(double height);

        /// <summary>
        /// Returns the scaled width for the specific width.
        /// </summary>
        /// <param name="width">The width.</param>
        double GetScaledWidth(double width);

        /// <summary>
        /// Returns the zoom limitation.
        /// </summary>
        double ZoomLimit { get; }

        /// <summary>
        /// Returns the absolute zoom factor and translation of the current state as cmp and x/y in pixels.
        /// </summary>
        /// <returns>ZoomInfo object.</returns>
        ZoomInfo GetAbsoluteZoom();

        /// <summary>
        /// Sets the absolute zoom factor and translation as cmp and x/y in pixels.
        /// </summary>
        void SetAbsoluteZoom(ZoomInfo zoomInfo);

        /// <summary>
        /// Returns the view width.
        /// </summary>
        double ViewWidth { get; }

        /// <summary>
        /// Returns the view height.
        /// </summary>
        double ViewHeight { get; }

        /// <summary>
        /// Returns the video image width.
        /// </summary>
        double VideoImageWidth { get; }

        /// <summary>
        /// Returns the video image height.
        /// </summary>
        double VideoImageHeight { get; }

        /// <summary>
        /// Gets or sets the render view matrix.
        /// </summary>
        Matrix RenderViewMatrix { get; set; }

        /// <summary>
        /// Gets or sets the click2track matrix.
        /// </summary>
        Matrix Click2TrackMatrix { get; set; }
    }
}
