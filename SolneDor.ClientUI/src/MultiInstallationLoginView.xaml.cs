using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The installations the client logs in to at once: shown by the multi-installation login command, which saves the
    /// changes when it closes.
    /// </summary>
    public partial class MultiInstallationLoginView : DefaultWindowBase
    {
        public MultiInstallationLoginView()
        {
            InitializeComponent();
        }
    }
}
