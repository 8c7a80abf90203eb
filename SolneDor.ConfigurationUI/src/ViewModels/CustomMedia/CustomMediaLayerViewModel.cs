/*
 * Sets up the configuration layer for custom media. It holds an icon page and a sound page and is
 * guarded by the rights to view, add and remove custom media.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.ViewModels.CustomMedia
{
    public class CustomMediaLayerViewModel : ConfigLayerViewModel
    {
        public CustomMediaLayerViewModel()
            : base((IDispatcherWrapper)null)
        {
        }

        protected override void CreateConfigPages()
        {
            var customIconConfigPageViewModel = new CustomIconConfigPageViewModel();
            var customSoundConfigPageViewModel = new CustomSoundConfigPageViewModel();
            // Pages are added icon first, then sound.
            AddConfigPage(customIconConfigPageViewModel);
            AddConfigPage(customSoundConfigPageViewModel);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.ViewCustomMedia, RightType.AddCustomMedia, RightType.RemoveCustomMedia);
        }
    }
}
