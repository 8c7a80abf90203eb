using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// One stream of a camera with several streams: it has its own id, name and URLs, as every
    /// adapter's stream class supplies them.
    /// </summary>
    [ComVisible(true)]
    public interface IMultistream : IDevice, IStreamer
    {
    }
}
