/*
 * Builds the presets menu, adding style resources before loading its markup and then applying
 * colors to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public partial class PresetsMenu
    {
        public PresetsMenu()
        {
            // The style resources must be present before InitializeComponent so the markup can
            // resolve style references to them.
            this.Resources.AddStyleResources();

            InitializeComponent();
            ColorUpdater.Update(this);
        }
    }
}
