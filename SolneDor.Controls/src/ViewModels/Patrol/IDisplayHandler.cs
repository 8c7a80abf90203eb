using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.Patrol
{
    /// <summary>
    /// Interface to control the display by the rules engine.
    /// </summary>
    public interface IDisplayHandler
    {
        /// <summary>
        /// Returns a list with all open grid layers.
        /// </summary>
        IEnumerable<IGridLayerViewModel> GetAllOpenGridLayers();

        /// <summary>
        /// True when this client acts as a video wall dispatcher.
        /// </summary>
        bool IsVideowallDispatcherMode { get; }

        /// <summary>
        /// Changes the displayed entity to the specified camera.
        /// </summary>
        /// <param name="installationID">Installation ID of camera</param>
        /// <param name="entityId">Id of camera / gridlayer entity</param>
        /// <param name="window">Number of window / index of tile</param>
        void ShowGridLayer(Guid installationID, long entityId, int window);

        /// <summary>
        /// Removes and disposes the grid layer
        /// </summary>
        /// <param name="installationID">Installation ID of camera</param>
        /// <param name="entityID">ID of the grid layer entity</param>
        void RemoveAndDisposeGridLayer(Guid installationID, long entityID);

        /// <summary>
        /// Changes to the specified digital preset.
        /// </summary>
        /// <param name="installationID">Installation ID of camera</param>
        /// <param name="entityID">Id of the camera, gridlayer or alarm window</param>
        /// <param name="digitalPresetID">Id of the digital preset</param>
        /// <param name="windowIndex">Number of window / index of tile</param>
        void ShowDigitalPreset(Guid installationID, long entityID, long digitalPresetID, int windowIndex);

        /// <summary>
        /// Creates a video wall dispatcher window based on the specified grid layer, and sends it to the specified video wall.
        /// </summary>
        /// <param name="gridLayerEntity">The grid layer.</param>
        /// <param name="installationID">Installation ID of video wall</param>
        /// <param name="alarmID">The alarm ID associated with the video wall, even if none exists (ensures confidentiality). Required to eventually hide the window again.</param>
        /// <param name="videowallScreenModuleID">Module ID of the videowall screen</param>
        void SendLayerToVideoWall(GridLayerEntity gridLayerEntity, Guid installationID, long alarmID, long videowallScreenModuleID);

        /// <summary>
        /// Shows the entity in a focus tile.
        /// </summary>
        /// <param name="installationId">Installation ID of camera</param>
        /// <param name="entityId">Camera ID</param>
        /// <param name="digitalPresetId">Digital preset ID</param>
        void ShowEntityInFocusTile(Guid installationId, long entityId, long digitalPresetId);

        /// <summary>
        /// Closes all focus tiles with the given Installation ID
        /// </summary>
        void CloseAllFocusTiles(Guid installationId);
    }
}
