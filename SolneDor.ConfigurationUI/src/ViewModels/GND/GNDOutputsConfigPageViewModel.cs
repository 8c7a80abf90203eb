using SolneDor.BusinessLogic;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    /// <summary>
    /// Configuration page to edit (view) gnd outputs
    /// </summary>
    public class GNDOutputsConfigPageViewModel
        : GNDPortsConfigPageViewModel<GNDOutput, GNDOutputViewModel>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GNDOutputsConfigPageViewModel()
        {
            IgnoreModified = true;

            // The caption is set while IgnoreModified is on, so it does not count as a user
            // change.
            PageCaption = Resource1.Configuration_GND_Outputs;

            IgnoreModified = false;
        }

        /// <summary>
        /// See <see cref="ConfigPageViewModel.UpdateEntity"/><br/>
        /// Just empty, as this is only a view for outputs
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            //Empty, just listing outputs
        }
    }
}
