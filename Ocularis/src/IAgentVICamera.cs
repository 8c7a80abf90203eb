/*
 * Exposes to COM callers one method that returns a camera's AgentVI URL string.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IAgentVICamera
    {
        string GetAgentVIUrl();
    }
}
