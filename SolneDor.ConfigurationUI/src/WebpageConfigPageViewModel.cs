using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
#pragma warning disable CS0618
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    ///     This class represents the view model for the general configuration page of the webpage configuration view.
    /// </summary>
    public class WebpageConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        ///     Property: Name.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof (string),
            typeof (WebpageConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        ///     Property: URL.
        /// </summary>
        public static readonly DependencyProperty URLProperty = DependencyProperty.Register("URL", typeof (string),
            typeof (WebpageConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        ///     Property: AvailableMediadIDs.
        /// </summary>
        public static readonly DependencyProperty AvailableMediadIDsProperty = DependencyProperty.Register(
            "AvailableMediadIDs", typeof (GenericListViewModel<ImageIdentifier>), typeof (WebpageConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        ///     Logger.
        /// </summary>
        private static readonly Base.ILogger Log =
            Base.LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Field: ImageIdentifierList.
        /// </summary>
        private List<ImageIdentifier> _imageIdentifierList;
        private List<CustomMediaEntry> _customIcons;

        /// <summary>
        ///     Initializes a new instance of the <see cref="WebpageConfigPageViewModel" /> class.
        /// </summary>
        public WebpageConfigPageViewModel()
        {
            // Suppresses the modified flag while the list and its change handler are set up, so
            // building the page never marks it as edited.
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            AvailableMediadIDs = new GenericListViewModel<ImageIdentifier>();

            // Selecting a different icon in the list raises OnPropertyChanged, which is how an
            // icon change counts as an edit of the page.
            AvailableMediadIDs.SelectionChanged += item => OnPropertyChanged(AvailableMediadIDs, EventArgs.Empty);

            IgnoreModified = false;
        }

        /// <summary>
        ///     Gets or sets the URL.
        /// </summary>
        public string URL
        {
            get { return (string) GetValue(URLProperty); }
            set { SetValue(URLProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        ///     Gets or sets AvailableMediadIDs.
        /// </summary>
        public GenericListViewModel<ImageIdentifier> AvailableMediadIDs
        {
            get { return (GenericListViewModel<ImageIdentifier>) GetValue(AvailableMediadIDsProperty); }
            set { SetValue(AvailableMediadIDsProperty, value); }
        }


        /// <summary>
        ///     Gets or sets ImageIdentifierList.
        /// </summary>
        public List<ImageIdentifier> ImageIdentifierList
        {
            get { return _imageIdentifierList; }
            set
            {
                if (Equals(_imageIdentifierList, value))
                {
                    return;
                }

                _imageIdentifierList = value;
                RaisePropertyChanged("ImageIdentifierList");
            }
        }

        public List<CustomMediaEntry> CustomIcons
        {
            get { return _customIcons; }
            set { 
                if (Equals(_customIcons, value))
                {
                    return;
                }

                _customIcons = value;
                RaisePropertyChanged("CustomIcons");
            }
        }

        /// <internal />
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Loading values from the entity must not mark the page modified; the flag is reset
            // only at the end, so an exception before then leaves it set.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = LayerHeavyweightEntity.Name;
            // Assumes the layer entity is a WebPage; any other type makes the cast null and this
            // line throws.
            URL = (LayerHeavyweightEntity as WebPage).URL;

            AvailableMediadIDs.Elements.Clear();

            // Retrieve custom icons
            Base.MethodResult<CustomMediaInfo> imagesResult = EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067);
            // Custom icons are optional: on an error or a null result the list holds only the
            // built-in icon added below.
            if (imagesResult.Result == Base.Error.OK && imagesResult.ReturnValue != null)
            {
                CustomIcons = new List<CustomMediaEntry>(imagesResult.ReturnValue.Images);

                if (CustomIcons != null && CustomIcons.Count > 0)
                {
                    // Custom icons go into AvailableMediadIDs, not into this list, which stays
                    // empty.
                    ImageIdentifierList = new List<ImageIdentifier>();

                    foreach (CustomMediaEntry elem in CustomIcons)
                    {
                        // Each custom icon is added at size 16 with its blob ID as media ID;
                        // elements are appended to the list cleared above.
                        AvailableMediadIDs.Elements.Add(new ImageIdentifier(ConfigLayerViewModel.InstallationID, elem.BlobID, elem.Name, 16));
                    }
                }
            }
            // The built-in icon is always offered, even when no custom icons exist.
            AvailableMediadIDs.Elements.Add(new ImageIdentifier(ConfigLayerViewModel.InstallationID, 111, string.Empty, 16));
            // Selects the entry whose MediaID matches the stored one; with no match the selection
            // is null and UpdateEntity keeps the stored MediaID.
            AvailableMediadIDs.SelectedItem = AvailableMediadIDs.Elements.Find(t => t.MediaID == LayerHeavyweightEntity.MediaID);

            IgnoreModified = false;
        }

        /// <internal />
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Copies name, URL and chosen icon back; requires a WebPage entity. Without a selected
            // icon the stored one is kept.
            LayerHeavyweightEntity.Name = Name;
            (LayerHeavyweightEntity as WebPage).URL = URL;
            if (AvailableMediadIDs.SelectedItem != null)
            {
                (LayerHeavyweightEntity as WebPage).MediaID = AvailableMediadIDs.SelectedItem.MediaID;
            }
        }

        /// <internal />
        public override DataValidResult DataValid()
        {
            // The name check runs before the base checks, so a name error is reported first.
            DataValidResult nameCheck = NameValid(Name);

            if (!nameCheck.IsValid)
            {
                // An empty check message is replaced by a text naming the duplicate web page name.
                bool isMessageempty = nameCheck.Message == null || nameCheck.Message.Equals(string.Empty);
                string defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueWebpage, Name);
                string msg = isMessageempty ? defaultMessage : nameCheck.Message;

                return new DataValidResult(false, msg);
            }

            return base.DataValid();
        }

    }
}
