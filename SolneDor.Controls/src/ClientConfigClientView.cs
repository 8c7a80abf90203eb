/*
 * Code-behind for a user control that does nothing beyond loading its markup.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Xml.Serialization;
    using System.Windows.Controls;

    public partial class ClientConfigClientView : UserControl
    {
        public ClientConfigClientView()
        {
            InitializeComponent();
        }
    }
}
