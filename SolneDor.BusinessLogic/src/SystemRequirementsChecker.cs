using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// Checks display bounds against a size; the helpers that take screens or rectangles let the
  /// checks run without real displays.
  /// </summary>
  public static class SystemRequirementsChecker
  {
    /// <summary>
    /// Client has valid display resolution (At least 1280x768)
    /// </summary>
    public static readonly Size MiniumScreenResolution = new Size(1280, 768);

    /// <summary>
    /// Recommended resolution (1280 x 1024)
    /// </summary>
    public static readonly Size RecommendedScreenResolution = new Size(1280,1024);

    
    /// <summary>
    /// Gets a value indicating whether the current system has any display with at least smallest screen resolution.
    /// </summary>
    /// <param name="minimumSize"></param>
    /// <returns></returns>
    public static bool HasAnyValidScreens(Size minimumSize)
    {
      return HasAnyValidScreens(minimumSize, Screen.AllScreens);
    }

    internal static bool HasAnyValidScreens(Size minimumSize, IEnumerable<Screen> screens)
    {
      // Screen.Bounds is the full display area including the taskbar, so the working area may be
      // smaller than what passes here.
      return HasAnyLargerRectangles(minimumSize, screens.Select(screen => screen.Bounds));
    }

    internal static bool HasAnyLargerRectangles(Size minimumSize, IEnumerable<Rectangle> bounds)
    {
      foreach (Rectangle bound in bounds)
      {
        // Both dimensions must reach the minimum; 1280x720 fails against 1280x768 even though the
        // width matches.
        if (bound.Width >= minimumSize.Width && bound.Height >= minimumSize.Height)
        {
          return true;
        }
      }

      // An empty list yields false, so a system with no screens counts as having no valid display.
      return false;
    }

    /// <summary>
    /// Gets a value indicating whether the current system has any display using a smaller screen resolution than smallest screen resolution.
    /// </summary>
    /// <param name="minimumSize"></param>
    /// <returns></returns>
    public static bool HasAnyInvalidScreens(Size minimumSize)
    {
      return HasAnyInvalidScreens(minimumSize, Screen.AllScreens);
    }

    internal static bool HasAnyInvalidScreens(Size minimumSize, Screen[] screens)
    {
      return HasAnySmallerRectangles(minimumSize, screens.Select(screen => screen.Bounds));
    }

    internal static bool HasAnySmallerRectangles(Size minimumSize, IEnumerable<Rectangle> bounds)
    {
      foreach (Rectangle bound in bounds)
      {
        // One short dimension is enough to count a screen as invalid; an empty list yields false.
        if (bound.Width < minimumSize.Width || bound.Height < minimumSize.Height)
        {
          return true;
        }
      }

      return false;
    }
  }
}
