/*
 * WPF user control code-behind; its constructor only loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for GenericDVRConfigPageView.xaml
    /// </summary>
    public partial class GenericDVRConfigPageView : UserControl
    {
        public GenericDVRConfigPageView()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
