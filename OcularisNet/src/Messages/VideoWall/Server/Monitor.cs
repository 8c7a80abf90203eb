/*
 * Turns a layout XML document into a Monitor message holding one ViewPort per screen region.
 * FromEltarelLayout collects viewport elements first, then webpage elements, each giving two
 * corner coordinates and an id. A third pass over custominfo entries re-marks viewports already
 * collected as black screens, matched by id. The list is then flattened into an array under the
 * given monitor id, and the station id stays at its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Xml;

namespace OcularisNet.Messages.VideoWall.Server
{
  [Serializable]
  public class Monitor : VideoWallServerMessage
  {
    public ViewPort[] _viewPorts;
    public int _monitorId;
    public Guid _stationID;

    public Monitor()
    {
    }

    public static Monitor FromEltarelLayout(int monitorId, XmlDocument eltarelLayout)
    {
      Monitor monitor = new Monitor();
      monitor._monitorId = monitorId;

      List<ViewPort> viewPorts = new List<ViewPort>();

      // Each viewport element must carry x, y, x2, y2, id, push and hotspot attributes and url and
      // label children; a missing one throws a NullReferenceException and the whole conversion
      // fails.
      foreach (XmlElement node in eltarelLayout.SelectNodes("/eltarel_layout/viewports/viewport"))
      {
        ViewPort viewPort = new ViewPort();
        // Coordinates parse with the invariant culture, so a value such as 0.5 reads the same on
        // any machine locale.
        viewPort._x = float.Parse(node.Attributes["x"].Value, CultureInfo.InvariantCulture);
        viewPort._y = float.Parse(node.Attributes["y"].Value, CultureInfo.InvariantCulture);
        viewPort._x2 = float.Parse(node.Attributes["x2"].Value, CultureInfo.InvariantCulture);
        viewPort._y2 = float.Parse(node.Attributes["y2"].Value, CultureInfo.InvariantCulture);
        viewPort._viewportId = int.Parse(node.Attributes["id"].Value);

        XmlElement url = (XmlElement)node.SelectSingleNode("url");
        // Text is URL-decoded as Windows-1252, so %E9 becomes é rather than being treated as a
        // lone UTF-8 byte.
        viewPort._cameraUrl = HttpUtility.UrlDecode(url.InnerText, Encoding.GetEncoding("windows-1252"));

        XmlElement label = (XmlElement)node.SelectSingleNode("label");
        viewPort._cameraName = HttpUtility.UrlDecode(label.InnerText, Encoding.GetEncoding("windows-1252"));

        string push = node.Attributes["push"].Value;
        if (push == "yes")
        {
          viewPort._type = ViewPort.ViewPortTypes.PushVideo;
          viewPort._cameraName = "Push video";
        }

        // Hotspot is tested after push, so an element with both set to yes ends up as HotSpot with
        // the name Hotspot.
        string hotspot = node.Attributes["hotspot"].Value;
        if (hotspot == "yes")
        {
          viewPort._type = ViewPort.ViewPortTypes.HotSpot;
          viewPort._cameraName = "Hotspot";
        }

        viewPorts.Add(viewPort);
      }

      foreach (XmlElement node in eltarelLayout.SelectNodes("/eltarel_layout/webpages/webpage"))
      {
        ViewPort viewPort = new ViewPort();
        viewPort._x = float.Parse(node.Attributes["x"].Value, CultureInfo.InvariantCulture);
        viewPort._y = float.Parse(node.Attributes["y"].Value, CultureInfo.InvariantCulture);
        viewPort._x2 = float.Parse(node.Attributes["x2"].Value, CultureInfo.InvariantCulture);
        viewPort._y2 = float.Parse(node.Attributes["y2"].Value, CultureInfo.InvariantCulture);
        viewPort._viewportId = int.Parse(node.Attributes["id"].Value);
        viewPort._type = ViewPort.ViewPortTypes.Web;
        viewPort._cameraName = "Web";

        viewPorts.Add(viewPort);
      }

      foreach (XmlElement node in eltarelLayout.SelectNodes("/eltarel_layout/custominfos/custominfo"))
      {
        string info = node.InnerText;
        // An entry such as "blackscreen:3,..." loses its prefix and the text before the first
        // comma, here 3, becomes the viewport id; Convert.ToInt32 throws if that text is not a
        // number.
        if (info.Contains("blackscreen"))
        {
          string[] parts = info.Replace("blackscreen:", "").Split(',');
          int viewportId = Convert.ToInt32(parts[0]);

          // Every entry with a matching id is changed, web entries included, because both earlier
          // passes put their ids into the same list.
          foreach (ViewPort viewPort in viewPorts)
          {
            if (viewPort._viewportId == viewportId)
            {
              viewPort._type = ViewPort.ViewPortTypes.BlackScreen;
              viewPort._cameraName = "Blankscreen";
            }
          }
        }
      }

      monitor._viewPorts = viewPorts.ToArray();
      return monitor;
    }
  }
}
