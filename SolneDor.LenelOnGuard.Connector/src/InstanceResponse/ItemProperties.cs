/*
 * Empty abstract base shared by the per-type item property classes.
 */
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public abstract class ItemProperties
    {
    }
}
