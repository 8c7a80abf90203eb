/*
 * Serializable messages for joining or leaving a video-wall site: JoinSite carries site and
 * station identity, the station offset and one panel definition per panel with offset, size and
 * DPI, while LeaveSite names only the station.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Server
{
  [Serializable]
  public class JoinSite : VideoWallServerMessage
  {
    public int SiteID;
    public Guid StationID;
    public String StationLabel;

    public int OffsetX;
    public int OffsetY;

    public JoinSitePanelDef[] Panels;

    public JoinSite()
    {
      
    }

  }

  [Serializable]
  public class JoinSitePanelDef
  {
    public int PanelID;
    public int OffsetX;
    public int OffsetY;

    public int Width;
    public int Height;
    public int DPI;
  }

  [Serializable]
  public class LeaveSite : VideoWallMessage
  {
    public Guid StationID;
  }
}
