using System.Windows.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Group;
using SolneDor.Controls.ViewModels;

// ReSharper disable once CheckNamespace
namespace SolneDor.ConfigurationUI.Group
{
    /// <summary>
    ///     USer control that contains the UI for group general configuartion page
    /// </summary>
    public partial class GroupGeneralConfigPageView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GroupGeneralConfigPageView()
        {
            // This page has no code-behind logic; its behaviour comes from XAML bindings.
            InitializeComponent();
        }
    }
}
