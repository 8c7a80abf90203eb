/*
 * Callback with no arguments that implementers receive when something changed.
 */
namespace SolneDor.BusinessLogic.LightweightEntities
{
    public interface IChangeNotificationHandler
    {
        void OnChanged();
    }
}
