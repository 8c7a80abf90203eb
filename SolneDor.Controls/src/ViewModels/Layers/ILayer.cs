/*
 * Contract for a displayed layer. It raises selection events through its Fire methods and can be
 * shown, hidden or deselected. It can keep aspect ratio and seek an archive position, and may
 * deliver single images when CanDeliverSingleImages says so. It starts and cancels exports to the
 * client and sets or clears an archive time restriction.
 */
using System;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Layers
{
    public interface ILayer
    {
        event Action<ILayer> LayerSelected;
        event Action<ILayer> LayerDeselected;

        void FireLayerSelected();
        void FireLayerDeselected();

        /// <summary>
        /// Shows the grid layer.
        /// </summary>
        void LayerShow();

        /// <summary>
        /// Hides the grid layer.
        /// </summary>
        void LayerHide();

        void LayerDeselect();

        /// <summary>
        /// Specifies whether aspect ratio is maintained.
        /// </summary>
        bool KeepAspectRatio { get; set; }

        void SetArchivePosition(int position);

        bool CanDeliverSingleImages { get; }
        Image GetSingleImage();

        /// <summary>
        /// Results come back only through callbacks: onExportEnded receives an Error,
        /// onProgressUpdate a float. CancelExportToClient is the matching stop call.
        /// </summary>
        void BeginExportToClient(string exportDirectory, string password, DateTime start, DateTime stop, bool exportStandardRecordings, bool exportAlarmRecordings, int bandwidthLimit, Action<Base.Error> onExportEnded, Action<float> onProgressUpdate);
        void CancelExportToClient();
        void SetArchiveRestriction(System.DateTime start, System.DateTime stop);
        void ClearArchiveRestriction();
    }
}
