using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic.Actions.Display;
using SolneDor.BusinessLogic.CustomEventArgs;
using SolneDor.BusinessLogic.CustomExceptions;
using SolneDor.BusinessLogic.Data.Cameras;
using SolneDor.BusinessLogic.Data.Display;
using SolneDor.BusinessLogic.Data.Grids;
using SolneDor.BusinessLogic.Data.LogisticsMode.Snapshots;
using SolneDor.BusinessLogic.Events;
using SolneDor.BusinessLogic.Global;
using SolneDor.Controls.BVI;
using SolneDor.Controls.Display.PTZAction;
using SolneDor.Controls.GridContent;
using SolneDor.Controls.GridView;
using SolneDor.Controls.LogisticsModeView;
using SolneDor.Controls.PlayControl;
using SolneDor.DataAccess.Caches;
using SolneDor.Media.PlayBack.Display;
using SolneDor.Media.Playback.ArchiveClient.Replay.Scaling;
using SolneDor.Media.Utils;
using SolneDor.Media.VideoStreaming.TimeStamps;
using SolneDor.TextResources.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AccessControlModeBU.xaml
    /// </summary>
    public partial class AccessControlModeBU : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Wraps a single AccessControlModeControlContent, which restores its own collapse stage
        /// from configuration when this control is constructed.
        /// </summary>
        public AccessControlModeBU()
        {
            InitializeComponent();
        }
    }
}
