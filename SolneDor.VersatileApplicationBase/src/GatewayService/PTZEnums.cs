namespace SolneDor.GatewayService
{
    /// <summary>The direction a PTZ camera moves in (NONE stops the movement).</summary>
    public enum PTZDirection
    {
        NONE,
        UP,
        UPRIGHT,
        RIGHT,
        DOWNRIGHT,
        DOWN,
        DOWNLEFT,
        LEFT,
        UPLEFT
    }

    /// <summary>Zooming in or out, or not at all.</summary>
    public enum PTZZoom
    {
        NONE,
        ZOOMIN,
        ZOOMOUT
    }

    /// <summary>The speed of a PTZ movement.</summary>
    public enum PTZSpeed
    {
        SLOW,
        MEDIUM,
        FAST
    }
}
