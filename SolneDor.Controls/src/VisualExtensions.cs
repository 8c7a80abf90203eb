using System.Windows;
using System.Windows.Media;

namespace SolneDor.Controls
{
  /// <summary>
  /// DPI helpers; 96 is the WPF reference DPI of one device-independent unit per pixel.
  /// </summary>
  public static class VisualExtensions
  {
    /// <summary>
    /// Get the dpi values that are returned by SystemParameters.PrimaryScreenWidth/Height
    /// </summary>
    /// <param name="visual"></param>
    /// <param name="dpiX"></param>
    /// <param name="dpiY"></param>
    public static void GetDpiValues(this Visual visual, out double dpiX, out double dpiY)
    {
      dpiX = 96;
      dpiY = 96;

      // A visual that is not yet shown has no presentation source and reports 96, which is scale
      // 1.
      PresentationSource mainWindowPresentationSource = PresentationSource.FromVisual(visual);
      if (mainWindowPresentationSource != null && mainWindowPresentationSource.CompositionTarget != null)
      {
        // M11 and M22 are the device scale factors: at 150 % scaling M11 is 1.5, giving 144 dpi.
        dpiX *= mainWindowPresentationSource.CompositionTarget.TransformToDevice.M11;
        dpiY *= mainWindowPresentationSource.CompositionTarget.TransformToDevice.M22;
      }
    }

    /// <summary>
    /// Get the width with Dpi Scaling 
    /// </summary>
    /// <param name="visual"></param>
    /// <param name="width">Width without Dpi Scaling</param>
    /// <returns>Width with Dpi Scaling</returns>
    public static double GetScaledWidth(this Visual visual, double width)
    {
      PresentationSource mainWindowPresentationSource = PresentationSource.FromVisual(visual);
      if (mainWindowPresentationSource != null && mainWindowPresentationSource.CompositionTarget != null)
      {
        // Converts device pixels to device-independent units: 1920 pixels at scale 1.5 gives 1280.
        return width / mainWindowPresentationSource.CompositionTarget.TransformToDevice.M11;
      }

      return width;
    }

    /// <summary>
    /// Get the Height with Dpi Scaling 
    /// </summary>
    /// <param name="visual"></param>
    /// <param name="height">Height without Dpi Scaling</param>
    /// <returns>Height with Dpi Scaling</returns>
    public static double GetScaledHeight(this Visual visual, double height)
    {
      PresentationSource mainWindowPresentationSource = PresentationSource.FromVisual(visual);
      if (mainWindowPresentationSource != null && mainWindowPresentationSource.CompositionTarget != null)
      {
        return height / mainWindowPresentationSource.CompositionTarget.TransformToDevice.M22;
      }

      return height;
    }

    /// <summary>
    /// Get witdh and height regarding dpi scaling
    /// </summary>
    /// <param name="visual">Visual to get dpi values from</param>
    /// <param name="width">Width without dpi scaling</param>
    /// <param name="height">Height without dpi scaling</param>
    /// <param name="widthWithDpiScaling">Width with regarding dpi scaling</param>
    /// <param name="heightWithDpiScaling">Height with regarding dpi scaling</param>
    public static void Scale(this System.Windows.Media.Visual visual, double width, double height, out double widthWithDpiScaling, out double heightWithDpiScaling)
    {
      double dpiX;
      double dpiY;
      visual.GetDpiValues(out dpiX, out dpiY);

      // Same as the GetScaled methods: 1920 at 144 dpi gives 1920 * 96 / 144 = 1280.
      widthWithDpiScaling = width * 96.0 / dpiX;
      heightWithDpiScaling = height * 96.0 / dpiY;
    }
  }
}
