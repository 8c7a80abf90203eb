/*
 * Resizable dialog whose bounds come from a WindowPositioningViewModel data context. Each
 * data-context change initialises it from the configured alarm selection dialog size, and closing
 * writes it back to configuration. Any other data context is ignored, and the window registers
 * itself with ColorUpdater.
 */
using System.ComponentModel;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls.ArchiveMode
{
    public partial class ArchiveAlarmQueryDialog : ResizableWindowBase
    {
        public ArchiveAlarmQueryDialog()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => LoadBounds();
            ColorUpdater.RegisterUpdate(this);
        }

        private void LoadBounds()
        {
            var viewmodel = DataContext as WindowPositioningViewModel;
            viewmodel?.Init(ConfigurationManager.Conf.ArchiveAlarmSelectionDialogSize);
        }

        private void SaveBounds()
        {
            var viewmodel = DataContext as WindowPositioningViewModel;
            viewmodel?.UpdateConfiguration();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            SaveBounds();
        }
    }
}
