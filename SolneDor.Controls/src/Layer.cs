/*
 * Declares a display layer that reports selection through events and can be shown, hidden and
 * deselected. It can also set its archive position, may hand out single images, and runs an export
 * to a client directory.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System;
using System.Windows.Controls;
using System.Security.Policy;
using Error = SolneDor.Base.Error;

namespace SolneDor.Controls
{
    public interface Layer
    {
        event Action<Layer> LayerSelected;

        event Action<Layer> LayerDeselected;

        void FireLayerSelected();

        void FireLayerDeselected();

        /// <summary>
        /// Called when layer will be shown
        /// </summary>
        void LayerShow();

        /// <summary>
        /// Called when layer will be hidden
        /// </summary>
        void LayerHide();

        void LayerDeselect();

        bool KeepAspectRatio { get; set; }
        
        void SetArchivePosition(int position);

        bool CanDeliverSingleImages { get; }

        Image GetSingleImage();

        /// <summary>
        /// Does not return a result: it ends through onExportEnded with an Error, and reports
        /// progress as a float through onProgressUpdate.
        /// </summary>
        void BeginExportToClient(string exportDirectory, string password, System.DateTime start,
            System.DateTime stop, bool exportStandardRecordings, bool exportAlarmRecordings, int bandwidthLimit, 
            Action<Error> onExportEnded, Action<float> onProgressUpdate);

        void CancelExportToClient();
        void SetArchiveRestriction(DateTime start, DateTime stop);
        void ClearArchiveRestriction();
    }
}
