/*
 * Config layer for custom media: it adds an icon page and then a sound page, and supplies the
 * view, delete and add right types, in that order.
 */
namespace SolneDor.ConfigurationUI
{
    using Base;
    using ViewModels.CustomMedia;

    public class CustomMediaLayerViewModel : ConfigLayerViewModel
    {
        protected override void CreateConfigPages()
        {
            var icons = new CustomIconConfigPageViewModel();
            var sound = new CustomSoundConfigPageViewModel();

            AddConfigPage(icons);
            AddConfigPage(sound);
        }

        protected override System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new System.Tuple<RightType, RightType, RightType>(
                RightType.MANAGE_CUSTOM_MEDIA_VIEW,
                RightType.MANAGE_CUSTOM_MEDIA_DELETE,
                RightType.MANAGE_CUSTOM_MEDIA_ADD);
        }
    }
}
