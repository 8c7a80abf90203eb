namespace Ocularis
{
    /// <summary>
    /// Down = 0 through ZoomOut = 10; COM callers pass these integers, so append new values at the
    /// end.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum PTZRelativeDirection { Down=0, Up, Left, Right, Home, UpLeft, UpRight, DownLeft, DownRight, ZoomIn, ZoomOut }
}
