/*
 * Serializable description of a station's screens: the list constructor copies the rectangles into
 * an array in list order, and ToString renders the desired X/Y offset and each rectangle as an
 * indented multi-line report, which GetStatus returns unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace OcularisNet.Messages.VideoWall.Server
{
  [Serializable]
  public class ScreenInfo
  {
    public Rectangle[] _screens;
    public int _desiredOffsetX;
    public int _desiredOffsetY;

    public ScreenInfo()
    {
      _screens = null;
    }

    public ScreenInfo(IList<Rectangle> screenBoundsRects)
    {
      _screens = new Rectangle[screenBoundsRects.Count];
      int index = 0;
      foreach (Rectangle screen in screenBoundsRects)
      {
        _screens[index] = screen;
        index++;
      }
    }

    public string GetStatus()
    {
      return ToString();
    }

    public override string ToString()
    {
      StringBuilder status = new StringBuilder();
      status.AppendLine("     desiredOffsetX : " + _desiredOffsetX.ToString());
      status.AppendLine("     desiredOffsetY : " + _desiredOffsetY.ToString());
      // Reads _screens.Length, so the array must be set before a report is built.
      status.AppendLine("     screens        : " + _screens.Length.ToString());
      foreach (Rectangle screen in _screens)
      {
        status.AppendLine("       screen : " + screen.ToString());
      }
      return status.ToString();
    }
  }
}
