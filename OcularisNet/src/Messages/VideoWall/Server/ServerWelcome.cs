/*
 * Serializable welcome message carrying a station id and a ScreenInfo built from the given screen
 * rectangles; the parameterless constructor leaves both unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace OcularisNet.Messages.VideoWall.Server
{
  [Serializable]
  public class ServerWelcome : VideoWallServerMessage
  {
    public ScreenInfo _screenInfos;
    public Guid _stationID;

    public ServerWelcome()
    {
    }

    public ServerWelcome(IList<Rectangle> screenBoundsRects)
    {
      _screenInfos = new ScreenInfo(screenBoundsRects);
    }
  }
}
