/*
 * Creates an ExtensionDevice for an ID, always passing true to its base.
 */
using SolneDor.DataAccess;

namespace SolneDor.VersatileApplicationBase
{
    public class ExtensionDeviceCCR : ExtensionDevice
    {
        public ExtensionDeviceCCR(long ID) : base(ID, true)
        { }
    }
}
