/*
 * A device that is fired by a single parameterless Trigger call.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ITrigger : IDevice
    {
        void Trigger();
    }
}
