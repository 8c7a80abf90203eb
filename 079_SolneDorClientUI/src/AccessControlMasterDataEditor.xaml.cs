using System.ComponentModel;
using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The persons of the installation's access-control system (the Access control data menu command).
    /// </summary>
    public partial class AccessControlMasterDataEditor : DefaultWindowBase
    {
        public AccessControlMasterDataEditor()
        {
            InitializeComponent();
        }
    }
}
