using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// A stream category that an adapter offers (its id and display name), which streams are
    /// matched against.
    /// </summary>
    [ComVisible(true)]
    public interface IStreamClassification : IDevice
    {
    }
}
