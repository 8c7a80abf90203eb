using System.Windows;
using SolneDor.ConfigurationUI;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The configuration mode's views, which the configuration UI has.
    /// </summary>
    public partial class App
    {
        partial void SetConfigurationViews(ApplicationViewModel applicationViewModel)
        {
            // An entity opened in the configuration mode gets the configuration layer of its type, which the main
            // window's configuration tabs show in the configuration UI's layer view (the pages' tree and the page).
            applicationViewModel.GetConfigLayerViewModel = ConfigLayerViewModelFactory.CreateViewModel;
            Resources.Add(new DataTemplateKey(typeof(ConfigLayerViewModel)),
                new DataTemplate(typeof(ConfigLayerViewModel)) { VisualTree = new FrameworkElementFactory(typeof(ConfigLayerView)) });
        }
    }
}
