using System.IO.Abstractions;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic.ViewerCore;
using SolneDor.Controls.ViewModels.TreeViews;
using Forms = System.Windows.Forms;

namespace SolneDor.Controls
{
    /// <summary>
    /// In the offline viewer, adds the exported recordings of a folder the user picks as offline
    /// cameras; they appear below the archive tree's root.
    /// </summary>
    public class OfflineCameraHandler
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(OfflineCameraHandler));

        public void Add(Window owner, EntityTreeNodeViewModel archiveTreeRoot)
        {
            using (var dialog = new Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != Forms.DialogResult.OK)
                {
                    return;
                }
                var fileSystem = new FileSystem();
                var sequences = new ContentCreator(fileSystem).CreateSequences(fileSystem.DirectoryInfo.New(dialog.SelectedPath));
                if (sequences.Result != Error.OK || sequences.ReturnValue.Count == 0)
                {
                    Log.Info(nameof(Add), "No recordings found in " + dialog.SelectedPath + ": " + sequences.Result);
                    return;
                }
                MultiSequence.AddOfflineSequences(sequences.ReturnValue);
                archiveTreeRoot.IsExpanded = true;
            }
        }
    }
}
