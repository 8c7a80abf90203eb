/*
 * Pairs a factory for IVideoHookFrame objects with a callback that receives one.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IVideoHookCallback
    {
        void Callback(IVideoHookFrame frame);

        IVideoHookFrame CreateFrame();
    }
}
