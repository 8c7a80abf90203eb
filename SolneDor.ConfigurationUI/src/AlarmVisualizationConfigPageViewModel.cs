/*
 * Builds the alarm visualization page around a VisualizationListViewModel. UpdateViewModel wraps
 * the alarm's ClientActions and ClientLayerActions in five lookup delegates and passes them, with
 * the root entity of the layer's branch, to that list view model. UpdateEntity later clears both
 * alarm lists and rebuilds them from the list's elements. The delegates read
 * LayerHeavyweightEntity each time they run, and edits inside the list reach the page through
 * VisualizationsChange. Visualizations is assigned only in UpdateViewModel, so that method has to
 * run before UpdateEntity.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.TreeViews;
using System;

namespace SolneDor.ConfigurationUI
{
    public class AlarmVisualizationConfigPageViewModel : ConfigPageViewModel
    {
        private VisualizationListViewModel _visualizations;
        public override ScrollBarVisibility IsResizeable { get { return ScrollBarVisibility.Visible; } }
        public override ScrollBarVisibility IsVerticalScrollable { get { return ScrollBarVisibility.Disabled; } }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public AlarmVisualizationConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Alarm_Visualization;
            IgnoreModified = false;
        }

        public VisualizationListViewModel Visualizations
        {
            get { return _visualizations; }

            private set
            {
                if (Equals(_visualizations, value)) return;
                _visualizations = value;
                RaisePropertyChanged("Visualizations");
            }
        }

        /// <summary>
        /// Change callback handed to the list view model; it raises the page's property-change
        /// handler with empty event args, so edits in the list count as page changes.
        /// </summary>
        private void VisualizationsChange()
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // True only when the first ClientAction whose Cam equals the entity ID is marked.
            Func<LightweightEntity, bool> isVisualization =
                entity =>
                {
                    ClientAction action = ((Alarm)LayerHeavyweightEntity).ClientActions.Find(ca => ca.Cam == entity.ID);
                    return action != null && action.Mark;
                };

            // This and the next three delegates use the first ClientLayerAction whose CameraID or
            // LayerID equals the entity ID, so cameras and layers are matched by one rule.
            Func<LightweightEntity, bool> detailedAlarmView =
                entity =>
                {
                    ClientLayerAction action =
                        ((Alarm)LayerHeavyweightEntity).ClientLayerActions.Find(cla => cla.CameraID == entity.ID || cla.LayerID == entity.ID);
                    return action != null && action.DetailedAlarmView;
                };

            // 0 means no action, 1 a windowed one and 2 a fullscreen one; UpdateEntity reverses
            // this, writing an action only for WindowMode above 0 and setting fullscreen when it
            // is 2.
            Func<LightweightEntity, int> showAlarmWindow =
                entity =>
                {
                    ClientLayerAction action =
                        ((Alarm)LayerHeavyweightEntity).ClientLayerActions.Find(cla => cla.CameraID == entity.ID || cla.LayerID == entity.ID);
                    if (action == null) return 0;
                    return action.Fullscreen ? 2 : 1;
                };

            Func<LightweightEntity, int> popupDisplay =
                entity =>
                {
                    ClientLayerAction action =
                        ((Alarm)LayerHeavyweightEntity).ClientLayerActions.Find(cla => cla.CameraID == entity.ID || cla.LayerID == entity.ID);
                    if (action == null) return 0;
                    return action.PopupDisplay;
                };

            Func<LightweightEntity, long> presetDigitalID =
                entity =>
                {
                    ClientLayerAction action =
                        ((Alarm)LayerHeavyweightEntity).ClientLayerActions.Find(cla => cla.CameraID == entity.ID || cla.LayerID == entity.ID);
                    // -1 matches the preset ID that UpdateEntity writes when no
                    // DigitalPresetPosition is chosen.
                    if (action == null) return -1;
                    return action.DigitalPresetID;
                };

            long branchID = LayerLightweightEntity.GetBranchID();
            LightweightEntity rootEntity = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent
                .GetLightweightEntity(branchID);

            int checkDBCounter = 0;

            // When the branch root is not found yet, it sleeps, re-reads both the branch ID and
            // the entity, and tries again; once checkDBCounter reaches 8 the method gives up by
            // throwing.
            while (rootEntity == null)
            {
                ThreadUtils.SleepAfterCreateNewEntity();
                branchID = LayerLightweightEntity.GetBranchID();
                rootEntity = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent
                    .GetLightweightEntity(branchID);
                checkDBCounter++;
                if (checkDBCounter >= 8)
                {
                    // Lowered before throwing so the page is not left with IgnoreModified still
                    // true from the top of the method.
                    IgnoreModified = false;
                    throw new Exception();
                }
            }

            Visualizations = new VisualizationListViewModel(rootEntity, isVisualization,
                detailedAlarmView, showAlarmWindow, popupDisplay, presetDigitalID, VisualizationsChange);

            IgnoreModified = false;
        }

        /// <summary>
        /// Rebuilds the alarm's actions from scratch: both lists are cleared, so any element not
        /// re-added below is removed from the alarm.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((Alarm)LayerHeavyweightEntity).ClientActions.Clear();
            ((Alarm)LayerHeavyweightEntity).ClientLayerActions.Clear();

            foreach (VisualizationViewModel visualization in Visualizations.Elements)
            {
                // Only marked, non-layer video sources give a ClientAction; a marked layer or an
                // unmarked camera adds none.
                if (visualization.IsVideoSource && !visualization.IsLayer && visualization.Mark)
                {
                    ((Alarm)LayerHeavyweightEntity).ClientActions.Add(new ClientAction(visualization.ID, visualization.Mark, false));
                }

                // WindowMode 1 or 2 adds a ClientLayerAction with the element ID in the layer slot
                // and/or the camera slot according to IsLayer and IsVideoSource, -1 in a slot
                // whose flag is false, and preset -1 when there is no DigitalPresetPosition.
                if (visualization.WindowMode > 0)
                {
                    long ptzPreset = -1;
                    if (visualization.DigitalPresetPosition != null)
                    {
                        ptzPreset = visualization.DigitalPresetPosition.ID;
                    }
                    ((Alarm)LayerHeavyweightEntity).ClientLayerActions.Add(new ClientLayerAction(visualization.IsLayer ? visualization.ID : -1,
                        visualization.IsVideoSource ? visualization.ID : -1, visualization.Window, visualization.WindowMode == 2, visualization.DetailedAlarmView, ptzPreset));
                }
            }
        }
    }
}
