/*
 * Lets an item expose its MapObjectViewModel through a read-only property.
 */
namespace SolneDor.Controls
{
    public interface MapObjectItemInterface
    {
        MapObjectViewModel MapObjectViewModel { get; }
    }
}
