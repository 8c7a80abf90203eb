namespace Ocularis
{
    /// <summary>
    /// Server = 0 and Camera = 1.
    /// </summary>
    public enum SystemType { Server, Camera }
}
