/*
 * Serializable record for one region of a monitor layout: an id, two corner points, a camera URL,
 * a display name and a kind, which the constructor defaults to Camera with every other field zero
 * or null.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Server
{
  [Serializable]
  public class ViewPort
  {
    public enum ViewPortTypes
    {
      Camera,
      HotSpot,
      PushVideo,
      BlackScreen,
      Web
    }

    public int _viewportId;
    public float _x;
    public float _y;
    public float _x2;
    public float _y2;
    public string _cameraUrl;
    public string _cameraName;
    public ViewPortTypes _type;

    public ViewPort()
    {
      _viewportId = 0;
      _x = 0;
      _y = 0;
      _x2 = 0;
      _y2 = 0;
      _cameraUrl = null;
      _cameraName = null;
      _type = ViewPortTypes.Camera;
    }
  }
}
