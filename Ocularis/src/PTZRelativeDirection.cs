namespace Ocularis
{
    /// <summary>
    /// Down = 0 through ZoomOut = 10; COM callers pass these integers, so append new values at the
    /// end.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum PTZRelativeDirection { Down=0, Up, Left, Right, Home, UpLeft, UpRight, DownLeft, DownRight, ZoomIn, ZoomOut,
        // the adapters' compass spellings of the same directions
        N = Up, NE = UpRight, E = Right, SE = DownRight, S = Down, SW = DownLeft, W = Left, NW = UpLeft, ZP = ZoomIn, ZN = ZoomOut }
}
