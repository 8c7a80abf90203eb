/*
 * Creates an ExtensionDevice for an ID, always passing true to its base.
 */
using SolneDor.DataAccess;

namespace SolneDor.VersatileApplicationBase
{
    public class ExtensionDeviceCPA : ExtensionDevice
    {
        public ExtensionDeviceCPA(long ID) : base(ID, true)
        { }
    }
}
