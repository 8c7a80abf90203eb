/*
 * Edits the general settings of a videowall map: its name and a screen-layout grid view model that
 * can load a new background image. UpdateViewModel loads the name and fetches the grid view model
 * for the entity through GridObjectViewModel.GetInstance. It then wires the grid's Modified
 * callback to this page and builds a map tree from the root of the layer's branch. The background
 * command opens a file dialog and passes the chosen path to the grid. UpdateEntity lets the grid
 * write its own state before copying the name back, and DataValid checks the name before the base
 * checks run.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Microsoft.Win32;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.VideowallMap;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class VideowallMapGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Private Fields

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private Fields

        #region Dependency Properties

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string),
            typeof(VideowallMapGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Registered without a change callback; edits inside the grid reach the page through its
        /// Modified delegate instead.
        /// </summary>
        public static readonly DependencyProperty VideowallScreenLayoutGridObjectViewModelProperty = DependencyProperty.Register(
            "VideowallScreenLayoutGridObjectViewModel", typeof(VideowallScreenLayoutGridObjectViewModel),
            typeof(VideowallMapGeneralConfigPageViewModel));

        #endregion Dependency Properties

        #region Private Fields

        private ICommand _loadBackgroundCommand;

        private ExtendedEntityTreeViewModel _mapTreeViewModel;

        #endregion Private Fields

        #region Public Constructors

        public VideowallMapGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common_General;
        }

        #endregion Public Constructors

        #region Public Properties

        public ICommand LoadBackgroundCommand
        {
            get { return _loadBackgroundCommand; }

            set
            {
                if (Equals(_loadBackgroundCommand, value))
                {
                    return;
                }
                _loadBackgroundCommand = value;
                RaisePropertyChanged("LoadBackgroundCommand");
            }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public VideowallScreenLayoutGridObjectViewModel VideowallScreenLayoutGridObjectViewModel
        {
            get { return (VideowallScreenLayoutGridObjectViewModel)GetValue(VideowallScreenLayoutGridObjectViewModelProperty); }
            set { SetValue(VideowallScreenLayoutGridObjectViewModelProperty, value); }
        }

        public ExtendedEntityTreeViewModel MapTreeViewModel
        {
            get { return _mapTreeViewModel; }

            set
            {
                if (Equals(_mapTreeViewModel, value))
                {
                    return;
                }
                _mapTreeViewModel = value;
                RaisePropertyChanged("MapTreeViewModel");
            }
        }

        public ObservableCollection<BitmapImage> IconList { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// All loading runs with IgnoreModified true, so
        /// VideowallScreenLayoutGridObjectViewModelModified suppresses any Modified callbacks the
        /// grid raises during setup.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            #region Commands

            // A new RelayCommand is created on every update, so the property setter raises
            // PropertyChanged each time because the instance differs.
            LoadBackgroundCommand = new RelayCommand(delegate (object obj) { LoadBackgroundImage(); });

            #endregion Commands

            #region Name

            Name = LayerHeavyweightEntity.Name;

            #endregion Name


            #region VideowallScreenLayoutGridObjectViewModel

            // The cast requires GetInstance to return a VideowallScreenLayoutGridObjectViewModel
            // for this entity; any other type throws an InvalidCastException.
            VideowallScreenLayoutGridObjectViewModel =
                (VideowallScreenLayoutGridObjectViewModel)GridObjectViewModel.GetInstance(LayerHeavyweightEntity);

            // The callback is attached before IsSelected and ColorizeBorders are reset, so any
            // Modified raised by those resets arrives while IgnoreModified is still true.
            VideowallScreenLayoutGridObjectViewModel.Modified = VideowallScreenLayoutGridObjectViewModelModified;
            VideowallScreenLayoutGridObjectViewModel.IsSelected = false;
            VideowallScreenLayoutGridObjectViewModel.ColorizeBorders = false;

            LightweightEntity rootEntity =
                InstallationManager.GetInstance()
                    .GetInstallation(LayerLightweightEntity.InstallationID)
                    .EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());

            // The tree is built from the root entity of the layer's branch, looked up in the
            // layer's installation.
            MapTreeViewModel = new VideowallMapTreeViewModel(rootEntity);

            #endregion VideowallScreenLayoutGridObjectViewModel

            IgnoreModified = false;
        }

        /// <summary>
        /// The grid writes its state to the entity before the name is copied over.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideowallScreenLayoutGridObjectViewModel.UpdateEntity();
            LayerHeavyweightEntity.Name = Name;
        }

        public void LoadBackgroundImage()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".png";
            // The filter offers an all-images entry plus separate PNG, GIF and JPG entries, with
            // .png as the default extension.
            openFileDialog.Filter =
                "All images (*.bmp, *.jpg, *.png, *.gif)|*.bmp;*.png;*.jpg;*.gif|PNG (.png)|*.png |GIF (.gif)|*.gif|JPG (.jpg)|*.jpg";

            bool? result = openFileDialog.ShowDialog();

            // Stops when the dialog is cancelled or closed (result false or null) or returns no
            // file name, so the grid is asked to load only an actual selection.
            if ((result != true) || (openFileDialog.FileName.Length == 0))
            {
                return;
            }

            VideowallScreenLayoutGridObjectViewModel.LoadNewBackgroundImage(openFileDialog.FileName);
        }

        /// <summary>
        /// Forwards grid changes to the page's Modified event unless a programmatic update is in
        /// progress.
        /// </summary>
        public void VideowallScreenLayoutGridObjectViewModelModified()
        {
            if (!IgnoreModified)
            {
                Modified(this, null);
            }
        }

        public override DataValidResult DataValid()
        {
            // Name validation comes first, and the base checks run only when the name is valid.
            DataValidResult nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                // If NameValid gave no message (null or no characters), the videowall-specific
                // not-unique text formatted with the current name is used; otherwise NameValid's
                // own message is returned.
                bool addRessourceString = (nameValid.Message == null || nameValid.Message.Equals(string.Empty));
                string addMessage = string.Format(Resource1.AddEntityNameNotUniqueVideowall, Name);

                string text = addRessourceString ? addMessage : nameValid.Message;
                return new DataValidResult(false, text);
            }

            return base.DataValid();
        }

        #endregion Public Methods
    }
}
