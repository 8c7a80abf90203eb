using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Configuraton Page of a Grid.
    /// </summary>
    public class GridLayerGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Name"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(GridLayerGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));
        

        /// <summary>
        /// Identifies the <see cref="AvailableMediaIDs"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AvailableMediaIDsProperty = DependencyProperty.Register("AvailableMediaIDs", typeof(GenericListViewModel<ImageIdentifier>),
            typeof(GridLayerGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The Grid Layer VM property
        /// </summary>
        private static readonly DependencyProperty GridLayerVMProperty = DependencyProperty.Register("GridLayerVM",
                typeof(GridLayerViewModel), typeof(GridLayerGeneralConfigPageViewModel));

        #endregion

        #region Private Members

        /// <summary>
        /// Logger is keyed to the declaring type, found by reflection at type initialization.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region NonLiveViewLayerViewModelTemplate Members

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the available media i ds.
        /// </summary>
        /// <value>
        /// The available media i ds.
        /// </value>
        public GenericListViewModel<ImageIdentifier> AvailableMediaIDs
        {
            get { return (GenericListViewModel<ImageIdentifier>)GetValue(AvailableMediaIDsProperty); }
            set { SetValue(AvailableMediaIDsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the grid layer vm.
        /// </summary>
        /// <value>
        /// The grid layer vm.
        /// </value>
        public GridLayerViewModel GridLayerVM
        {
            get { return (GridLayerViewModel)GetValue(GridLayerVMProperty); }
            set { SetValue(GridLayerVMProperty, value); }
        }
        #endregion

        #region Inherited properties

        private List<CustomMediaEntry> _customIconsList;
        private GridLayerTreeViewModel _treeViewModel;

        /// <summary>
        /// Gets or sets the tree view model.
        /// </summary>
        /// <value>
        /// The tree view model.
        /// </value>
        public GridLayerTreeViewModel TreeViewModel
        {
            get { return _treeViewModel; }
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

        #endregion


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridLayerGeneralConfigPageViewModel"/> class.
        /// </summary>
        public GridLayerGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common_General;

            AvailableMediaIDs = new GenericListViewModel<ImageIdentifier>();
            // Watches SelectedItem of the nested list, so choosing another icon marks the page as
            // modified.
            DependencyPropertyDescriptor.FromProperty(GenericListViewModel<ImageIdentifier>.SelectedItemProperty, typeof(GenericListViewModel<ImageIdentifier>))
                .AddValueChanged(AvailableMediaIDs, OnPropertyChanged);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Creates the grid layer.
        /// </summary>
        /// <returns></returns>
        protected virtual GridLayerViewModel CreateGridLayer()
        {
            return GridLayerViewModel.CreateGridLayer(LayerHeavyweightEntity, null, true);
        }

        /// <summary>
        /// Update the view model entries.
        /// </summary>
        /// <param name="entityAgent">The entity agent that is used to get the entities.</param>
        /// <param name="ignoreModified">Indicator if the modified should be called.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Suppresses modified notifications while loading; it is reset only at the end of the
            // method.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = LayerHeavyweightEntity.Name;

            // A wrong entity type is only logged; loading goes on, and UpdateEntity's cast would
            // fail later.
            if (!(LayerHeavyweightEntity is GridLayerEntity))
            {
                Log.Error("UpdateEntity", "The Entity is not a Grid");
            }

            // Create a new Layer
            GridLayerVM = CreateGridLayer();
            // A new grid view replaces the previous one on each update, without disposing it.
            GridLayerVM.IsSelected = true;

            // Edits to camera positions or grid objects mark the page modified through these
            // callbacks.
            GridLayerVM.DigitalPTZPositionChanged = FireModified;
            GridLayerVM.GridObjectChanged = FireModified;
            GridLayerVM.LayerShow();

            // tree view to select digital ptz cameras.
            LightweightEntity dataServer = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());
            TreeViewModel = new GridLayerTreeViewModel(dataServer);

            // Custom icons are loaded only if the lookup succeeds and returns a value; otherwise
            // only the built-in grid icons are listed.
            var result = EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067);
            if (result.Result == Error.OK && result.ReturnValue != null)
            {
                if (_customIconsList == null)
                {
                    _customIconsList = new List<CustomMediaEntry>();
                }

                // The list is rebuilt only when the image count has changed, so a second update
                // with the same count adds no duplicate custom icons.
                if (result.ReturnValue.Images.Count != _customIconsList.Count)
                {
                    _customIconsList = new List<CustomMediaEntry>(result.ReturnValue.Images);

                    foreach (var info in _customIconsList)
                    {
                        // The trailing 16 is passed the same way for custom and built-in icons.
                        AvailableMediaIDs.Elements.Add(new ImageIdentifier(LayerLightweightEntity.InstallationID, info.BlobID, info.Name, 16));
                    }
                }
            }

            // Built-in grid icons are appended on every call without clearing, so repeated updates
            // add them again.
            foreach (GridLayerEntity entity in GridLayerEntity.GetGridLayerDefinitions())
            {
                AvailableMediaIDs.Elements.Add(new ImageIdentifier(entity.InstallationID, entity.MediaID, entity.Name, 16));
            }

            // Null when no listed icon matches the layer's MediaID; UpdateEntity then keeps the
            // stored MediaID.
            AvailableMediaIDs.SelectedItem = AvailableMediaIDs.Elements.Find(t => t.MediaID == LayerHeavyweightEntity.MediaID);

            IgnoreModified = false;
        }

        /// <summary>
        /// The page has been displayed in the ConfigView. Can be used to update currently 
        /// displayed view models to reflect the state of the entities.
        /// </summary>
        public override void PageShow()
        {
            Log.Debug("PageShow", "Show GridLayer: " + Name);
            base.PageShow();
            if (GridLayerVM != null)
            {
                GridLayerVM.LayerShow();
            }
        }

        /// <summary>
        ///  The page has been hidden in the ConfigView. Hides the grid layer.
        /// </summary>
        public override void PageHide()
        {
            // The tag reads PageShow, although this logs a hide.
            Log.Debug("PageShow", "Hide GridLayer: " + Name);
            base.PageHide();
            if (GridLayerVM != null)
            {
                GridLayerVM.LayerHide();
            }
        }

        /// <summary>
        /// Method to inherit from to update the entities from the view model.
        /// </summary>
        /// <param name="entityAgent">The entity agent that is used to set the entities.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Name = Name;
            // The stored MediaID is kept when no icon is selected.
            if (AvailableMediaIDs.SelectedItem != null)
            {
                LayerHeavyweightEntity.MediaID = AvailableMediaIDs.SelectedItem.MediaID;
            }

            // Each grid element is passed to the grid view so its full camera position can be
            // gathered before saving.
            foreach (GridElement element in ((GridLayerEntity)LayerHeavyweightEntity).GridElements)
            {
                GridLayerVM.GetCompleteCameraPosition(element);
            }
        }

        /// <summary>
        /// Fires the event if a modified value has been changed in the configuration.
        /// </summary>
        private void FireModified()
        {
            // Assumes a handler is attached; raising Modified with no subscribers throws
            // NullReferenceException.
            Modified(this, new EventArgs());
        }

        /// <summary>
        /// Checks if the Configuration Page has valid Data. If not, a status message is displayed.
        /// </summary>
        /// <returns>Is the data currently valid or not</returns>
        /// <remarks>Can be overwritten</remarks>
        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);

            if (!nameValid.IsValid)
            {
                // A null or empty message from NameValid is replaced by the layer not-unique text
                // with the name filled in.
                bool messageEmpty = (nameValid.Message == null) || nameValid.Message.Equals(String.Empty);
                string defaultMessage = String.Format(Resource1.AddEntityNameNotUniqueLayer, Name);
                string errorMessage = messageEmpty ? defaultMessage : nameValid.Message;

                return new DataValidResult(false, errorMessage);
            }

            return base.DataValid();
        }
        #endregion
    }
}
