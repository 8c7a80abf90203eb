using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The window that converts a camera to another manufacturer and type.
    /// </summary>
    public partial class CameraConverterWindow : Window
    {
        public CameraConverterWindow()
        {
            InitializeComponent();
        }
    }
}
