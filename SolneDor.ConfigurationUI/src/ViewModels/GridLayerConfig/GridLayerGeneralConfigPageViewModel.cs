/*
 * Edits a grid layer's name and icon and shows a live grid layer preview. UpdateViewModel loads
 * from LayerHeavyweightEntity with modification tracking suppressed. It builds the grid layer view
 * model and the branch tree, and fills the icon list from custom media and grid layer definitions.
 * Grid edits and icon selection report changes. UpdateEntity writes the name, the selected icon
 * and each grid element back. PageShow and PageHide forward to the preview's show and hide.
 */
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.ImageResources;

namespace SolneDor.ConfigurationUI.ViewModels.GridLayerConfig
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Linq;
    using TextResources;
    using static global::System.String;

    public class GridLayerGeneralConfigPageViewModel : ConfigPageViewModel
    {
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public GenericListViewModel<ImageIdentifier> AvailableMediaIDs
        {
            get => (GenericListViewModel<ImageIdentifier>)GetValue(AvailableMediaIDsProperty);
            set => SetValue(AvailableMediaIDsProperty, value);
        }

        public GridLayerViewModel GridLayerVM
        {
            get => (GridLayerViewModel)GetValue(GridLayerVMProperty);
            set => SetValue(GridLayerVMProperty, value);
        }

        private GridLayerTreeViewModel _treeViewModel;

        public GridLayerTreeViewModel TreeViewModel
        {
            get => _treeViewModel;
            set
            {
                if (Equals(_treeViewModel, value))
                {
                    return;
                }

                _treeViewModel = value;
                RaisePropertyChanged("TreeViewModel");
            }
        }

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(
                "Name",
                typeof(string),
                typeof(GridLayerGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty AvailableMediaIDsProperty =
             DependencyProperty.Register(
                 "AvailableMediaIDs",
                 typeof(GenericListViewModel<ImageIdentifier>),
                 typeof(GridLayerGeneralConfigPageViewModel),
                 new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// This property registers no change callback, so replacing the preview view model does not
        /// go through OnPagePropertyChanged.
        /// </summary>
        private static readonly DependencyProperty GridLayerVMProperty =
            DependencyProperty.Register(
                "GridLayerVM",
                typeof(GridLayerViewModel),
                typeof(GridLayerGeneralConfigPageViewModel));

        public GridLayerGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common_General;
            
            AvailableMediaIDs = new GenericListViewModel<ImageIdentifier>();

            // Selecting an icon leaves the AvailableMediaIDs property value unchanged, so
            // selection changes are passed to OnPropertyChanged explicitly.
            AvailableMediaIDs.SelectionChanged += item => OnPropertyChanged(AvailableMediaIDs, EventArgs.Empty);
        }

        

        /// <summary>
        /// Virtual, so a derived page can supply a different grid layer view model.
        /// </summary>
        protected virtual GridLayerViewModel CreateGridLayer()
        {
            return GridLayerViewModel.CreateGridLayer(LayerHeavyweightEntity, null, true);//neue erzeugung der vm
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// IgnoreModified stays true for the whole load and is cleared only at the end. Filling
        /// Name, the preview and the icon list therefore does not count as a user edit.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = LayerHeavyweightEntity.Name;

            // A non-grid entity is only logged; loading continues.
            if (!(LayerHeavyweightEntity is GridLayerEntity))
            {
                Log.Error("UpdateEntity", "The Entity is not a Grid");
            }

            // Each call builds a new preview from the current entity.
            GridLayerVM = CreateGridLayer();
            GridLayerVM.IsSelected = true;

            // Digital PTZ and grid object edits in the preview call FireModified, which raises
            // Modified directly.
            GridLayerVM.DigitalPTZPositionChanged = FireModified;
            GridLayerVM.GridObjectChanged = FireModified;

            GridLayerVM.LayerShow();

            // The tree is built from the lightweight entity of the layer's branch, in the layer's
            // own installation.
            LightweightEntity installation = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());

            TreeViewModel = new GridLayerTreeViewModel(installation);

            // If the lookup fails or returns null, custom icons are skipped and only the
            // definition icons are added.
            MethodResult<CustomMediaInfo> methodResult = EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067);
            if (methodResult.Result == Error.OK && methodResult.ReturnValue != null)
            {
                if (_customIconsList == null)
                {
                    _customIconsList = [];

                }

                // Custom icons are reloaded only when the image count differs from the cached
                // list. For example, the first load with 3 images adds 3 entries. A later load
                // that still has 3 images adds none. New entries are appended to Elements, which
                // is not cleared.
                if (methodResult.ReturnValue.Images.Count != _customIconsList.Count)
                {
                    _customIconsList = [.. methodResult.ReturnValue.Images];
                    foreach (CustomMediaEntry customMediaEntry in _customIconsList)
                    {
                        AvailableMediaIDs.Elements.Add(new ImageIdentifier(LayerLightweightEntity.InstallationID, customMediaEntry.BlobID, customMediaEntry.Name, 16));
                    }
                }
            }

            // Each grid layer definition's media is also offered as an icon.
            foreach (GridLayerEntity gridla in GridLayerEntity.GetGridLayerDefinitions())
            {
                AvailableMediaIDs.Elements.Add(new ImageIdentifier(gridla.InstallationID, gridla.MediaID, gridla.Name, 16));
            }
            // Null when no icon matches the entity's MediaID; UpdateEntity then keeps the
            // entity's MediaID.
            AvailableMediaIDs.SelectedItem = AvailableMediaIDs.Elements.Find(t => t.MediaID == LayerHeavyweightEntity.MediaID);

            IgnoreModified = false;
        }

        /// <summary>
        /// A cached copy of the custom images. Its count decides whether UpdateViewModel appends
        /// custom icons again.
        /// </summary>
        private List<CustomMediaEntry> _customIconsList;

        public override void PageShow()
        {
            Log.Debug("PageShow", "Show GridLayer: " + Name);
            base.PageShow();
            if (GridLayerVM != null)
            {
                GridLayerVM.LayerShow();
            }
        }

        public override void PageHide()
        {
            Log.Debug("PageShow", "Hide GridLayer: " + Name);
            base.PageHide();
            if (GridLayerVM != null)
            {
                GridLayerVM.LayerHide();
            }
        }

      
        /// <summary>
        /// The media ID is overwritten only when an icon is selected. This needs a GridLayerEntity
        /// and a GridLayerVM built by UpdateViewModel.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Name = Name;
            if (AvailableMediaIDs.SelectedItem != null)
            {
                LayerHeavyweightEntity.MediaID = AvailableMediaIDs.SelectedItem.MediaID;
            }
            // Each grid element is passed to the preview's GetCompleteCameraPosition before
            // saving.
            foreach (GridElement gridElement in ((GridLayerEntity)LayerHeavyweightEntity).GridElements)
            {
                GridLayerVM.GetCompleteCameraPosition(gridElement);
            }
        }

        private void FireModified()
        {
            Modified(this, new EventArgs());
        }

        /// <summary>
        /// A failed name check with a null or empty message gets the not-unique text with the name
        /// filled in. For example, an invalid "Floor 1" with no message returns
        /// AddEntityNameNotUniqueLayer formatted with "Floor 1". A valid name falls through to the
        /// base checks.
        /// </summary>
        public override DataValidResult DataValid()
        {
            DataValidResult dataValidResult = NameValid(Name);
            if (!dataValidResult.IsValid)
            {
                bool emptyMessage = dataValidResult.Message == null || dataValidResult.Message.Equals(Empty);
                string emptyMessageText = string.Format(Resource1.AddEntityNameNotUniqueLayer, Name);
                string message = emptyMessage ? emptyMessageText : dataValidResult.Message;
                return new DataValidResult(false, message);
            }
            return base.DataValid();
        }
    }
}
