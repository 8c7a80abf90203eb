using System.Windows.Controls;

namespace SolneDor.Controls.TreeControl
{
    /// <summary>
    /// The camera tree of an export view (its CameraTree), each entity with the box that selects it.
    /// </summary>
    public partial class EntityTreeControl : UserControl
    {
        public EntityTreeControl()
        {
            InitializeComponent();
        }
    }
}
