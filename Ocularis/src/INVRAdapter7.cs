/*
 * Adds one COM-visible switch, UseDoEvents, which an adapter receives as a bool.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface INVRAdapter7
    {
        [System.Runtime.InteropServices.ComVisible(true)]
        void UseDoEvents(bool bUse);
    }
}
