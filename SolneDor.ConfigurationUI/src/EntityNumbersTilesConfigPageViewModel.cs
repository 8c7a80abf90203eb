namespace SolneDor.ConfigurationUI
{
    using BusinessLogic.HeavyweightEntities;
    using Controls.ViewModels.Configuration;
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.TextResources;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Partly heavyweight configuration page view model to handle numbers for tile commands
    /// </summary>
    public partial class EntityNumbersTilesConfigPageViewModel : ConfigPageViewModel
    {
        #region Properties

        /// <summary>
        /// Gets the tile numbers view model
        /// </summary>
        public TileNumbersViewModel TileNumbers { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public EntityNumbersTilesConfigPageViewModel()
            : base()
        {
            PageCaption = GetPageCaption();

            TileNumbers = new TileNumbersViewModel();
            // Any property change in the tile numbers view model marks this page as modified.
            TileNumbers.PropertyChanged += (DependencyObject d, DependencyPropertyChangedEventArgs e) => { this.Modified(this, EventArgs.Empty); };
        }

        #endregion

        #region ConfigPageViewModel implementation

        /// <summary>
        /// Call from the base class PartlyHeavyweightEntityViewModel
        /// </summary>
        /// <param name="entityAgent"></param>
        /// <param name="ignoreModified">If true the modified state will be ignored. </param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Entries are loaded from the same list that UpdateEntity later clears and refills, so
            // both methods work on the entity's own list.
            TileNumbers.AddEntries(LayerHeavyweightEntity.InstallationID, GetEntityNumbersList(), GetEntityType());
        }

        /// <summary>
        /// Call from the base class PartlyHeavyweightEntityViewModel
        /// </summary>
        /// <param name="entityAgent"></param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            List<TileNumberEntry> tileNumbers = GetEntityNumbersList();
            // The entity list is rebuilt from scratch on every save. Rows that are removed from
            // the view therefore disappear from the entity as well.
            tileNumbers.Clear();

            foreach (TileNumberEntryViewModel entry in TileNumbers.Entries)
            {
                // Rows with a negative start or end number, or with no grid layer selected, are
                // dropped without any message. This is not checked in DataValid, so saving does
                // not fail on such rows.
                if (entry.NumberFrom >= 0 && entry.NumberTo >= 0 && entry.AvailableGridLayers.SelectedItem != null)
                {
                    tileNumbers.Add(new TileNumberEntry(entry.EntityID, entry.NumberFrom, entry.NumberTo, entry.AvailableGridLayers.SelectedItem.Entity.ID));
                }
            }
        }

        #endregion

        #region Entity specific methods

        /// <summary>
        /// The tile numbers of the entity numbers, which the page shows and saves.
        /// </summary>
        protected List<TileNumberEntry> GetEntityNumbersList()
        {
            return ((EntityNumbers)LayerHeavyweightEntity).TileNumbers;
        }

        /// <summary>
        /// Gets EntityType e.g. Camera.
        /// </summary>
        /// <returns></returns>
        protected EntityType GetEntityType()
        {
            return EntityType.CameraViews;
        }

        /// <summary>
        /// Gets the language depended page caption e.g. the translated string of Cameras
        /// </summary>
        /// <returns></returns>
        protected string GetPageCaption()
        {
            return Resource1.EntityNumbersTiles;
        }
        #endregion
    }
}
