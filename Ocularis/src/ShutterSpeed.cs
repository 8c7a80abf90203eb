namespace Ocularis
{
    /// <summary>
    /// A shutter speed that ICamera.GetShutterSpeeds lists and SetShutterSpeed takes back.
    /// </summary>
    public class ShutterSpeed
    {
    }
}
