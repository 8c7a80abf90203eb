using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    /// <summary>
    /// Configuration page to edit (view) gnd inputs
    /// </summary>
    public class GNDInputsConfigPageViewModel
        : GNDPortsConfigPageViewModel<GNDInput, GNDInputViewModel>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GNDInputsConfigPageViewModel()
        {
            IgnoreModified = true;

            // The caption is set while IgnoreModified is on, so it does not count as a user
            // change.
            PageCaption = Resource1.Configuration_GND_Inputs;

            IgnoreModified = false;
        }

        /// <summary>
        /// See <see cref="ConfigPageViewModel.UpdateEntity"/><br/>
        /// Just empty, as this is only a view for inputs
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            //Empty, just listing inputs
        }
    }
}
