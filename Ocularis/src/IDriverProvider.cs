/*
 * Looks up an INVRAdapter from a driver string, exposed to COM.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IDriverProvider
    {
        INVRAdapter GetAdapter(string driver);
    }

}
