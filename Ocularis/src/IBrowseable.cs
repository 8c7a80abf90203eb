/*
 * Exposes to COM callers a single method returning a timeline URL string.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IBrowseable
    {
        string GetTimelineUrl();
    }
}
