/*
 * Contract with a single call that signals the click-to-track configuration was modified.
 */
namespace SolneDor.Controls.ViewModels.Click2Track
{
    public interface IClick2TrackConfig
    {
        void Click2TrackConfigModified();
    }
}
