namespace Ocularis
{
    /// <summary>
    /// Server = 0 and Camera = 1.
    /// </summary>
    public enum SystemType { Server, Camera,
        // a recorder's channel is its camera
        Channel = Camera }
}
