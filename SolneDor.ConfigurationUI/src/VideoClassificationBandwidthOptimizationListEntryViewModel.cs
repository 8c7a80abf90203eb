using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// View model for an entry of a list of bandwidth optimization entries.
    /// </summary>
    public class VideoClassificationBandwidthOptimizationListEntryViewModel : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Name of this bandwidth optimization.
        /// </summary>
        public string Name
        {
            get
            {
                return (string) GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Name.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(VideoClassificationBandwidthOptimizationListEntryViewModel));

        /// <summary>
        /// Bandwidth optimization resolution.
        /// </summary>
        public BandwidthOptimizationResolution BandwidthOptimizationResolution
        {
            get
            {
                return (BandwidthOptimizationResolution) GetValue(BandwidthOptimizationResolutionProperty);
            }
            set
            {
                SetValue(BandwidthOptimizationResolutionProperty, value);
                // ResolutionName is a read-only CLR property with its own registered dependency
                // property; writing it here keeps bindings on that property in step with the
                // resolution. Setting a null resolution throws here, before the name is written.
                SetValue(ResolutionNameProperty, value.Name);
            }
        }

        /// <summary>
        /// Name of the bandwidth optimization resolution.
        /// </summary>
        public string ResolutionName
        {
            get
            {
                // Reads the resolution directly rather than ResolutionNameProperty; both agree
                // only while the resolution is changed through the setter above.
                return BandwidthOptimizationResolution.Name;
            }
        }

        /// <summary>
        /// Dependency property for BandwidthOptimizationResolution.
        /// </summary>
        public static readonly DependencyProperty BandwidthOptimizationResolutionProperty =
            DependencyProperty.Register("BandwidthOptimizationResolution", typeof(BandwidthOptimizationResolution),
                typeof(VideoClassificationBandwidthOptimizationListEntryViewModel));

        /// <summary>
        /// Dependency property for ResolutionName.
        /// </summary>
        public static readonly DependencyProperty ResolutionNameProperty =
            DependencyProperty.Register("ResolutionName", typeof(string),
                typeof(VideoClassificationBandwidthOptimizationListEntryViewModel));

        /// <summary>
        /// Frame rate. Unit: Fps.
        /// </summary>
        public int FrameRate
        {
            get
            {
                return (int) GetValue(FrameRateProperty);
            }
            set
            {
                SetValue(FrameRateProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for FrameRate.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty =
            DependencyProperty.Register("FrameRate", typeof(int), typeof(VideoClassificationBandwidthOptimizationListEntryViewModel));

        /// <summary>
        /// Quality.
        /// </summary>
        public int Quality
        {
            get
            {
                return (int) GetValue(QualityProperty);
            }
            set
            {
                SetValue(QualityProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Quality.
        /// </summary>
        public static readonly DependencyProperty QualityProperty =
            DependencyProperty.Register("Quality", typeof(int), typeof(VideoClassificationBandwidthOptimizationListEntryViewModel));

        /// <summary>
        /// If true, this entry shall be deleted.
        /// </summary>
        public bool Delete
        {
            get
            {
                return (bool) GetValue(DeleteProperty);
            }
            set
            {
                SetValue(DeleteProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Delete.
        /// </summary>
        public static readonly DependencyProperty DeleteProperty =
            DependencyProperty.Register("Delete", typeof(bool), typeof(VideoClassificationBandwidthOptimizationListEntryViewModel));

        /// <summary>
        /// Command to edit this entry.
        /// </summary>
        public RelayCommand Edit
        {
            get;
            private set;
        }

        /// <summary>
        /// Bandwidth optimization entity model.
        /// </summary>
        private VideoClassificationBandwidthOptimization VideoClassificationBandwidthOptimization
        {
            // Entries built by CreateNew keep this placeholder with ID -1, so the entity returned
            // for them carries ID -1 until something else assigns one.
            get;
            set;
        } = new VideoClassificationBandwidthOptimization { ID = -1 };

        /// <summary>
        /// Action to execute when this entry shall be edited.
        /// </summary>
        private readonly Action<VideoClassificationBandwidthOptimizationListEntryViewModel> _onEditCallback;

        /// <summary>
        /// Function to check if a new name is valid.
        /// </summary>
        private readonly Func<string, bool> _checkName;

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoClassificationBandwidthOptimizationListEntryViewModel"/> class.
        /// </summary>
        /// <param name="onEdit">Called when this entry shall be edited.</param>
        private VideoClassificationBandwidthOptimizationListEntryViewModel(Action<VideoClassificationBandwidthOptimizationListEntryViewModel> onEdit)
        {
            // The command is created before either public constructor body runs, so Edit is never
            // null on any instance.
            Edit = new RelayCommand(obj => OnEdit());
            _onEditCallback = onEdit;
        }

        /// <summary>
        /// Creates a new instance with default data.
        /// </summary>
        /// <param name="checkName">Function to check if a new name is valid.</param>
        /// <param name="onEdit">Called when this entry shall be edited.</param>
        /// <returns>The new instance.</returns>
        public static VideoClassificationBandwidthOptimizationListEntryViewModel CreateNew(Func<string, bool> checkName, Action<VideoClassificationBandwidthOptimizationListEntryViewModel> onEdit)
        {
            // This overload has no entity, so the default entity with ID -1 stays in place.
            return new VideoClassificationBandwidthOptimizationListEntryViewModel(checkName, onEdit);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoClassificationBandwidthOptimizationListEntryViewModel"/> class
        /// with default data.
        /// </summary>
        /// <param name="checkName">Function to check if a new name is valid.</param>
        /// <param name="onEdit">Called when this entry shall be edited.</param>
        private VideoClassificationBandwidthOptimizationListEntryViewModel(Func<string, bool> checkName, Action<VideoClassificationBandwidthOptimizationListEntryViewModel> onEdit)
            : this(onEdit)
        {
            Name = string.Empty;
            // A new entry starts with the first resolution in the constants list; an empty list
            // makes First throw.
            BandwidthOptimizationResolution = Constants.BandwidthOptimization.Resolutions.First();
            FrameRate = Constants.BandwidthOptimization.DEFAULT_FRAME_RATE;
            Quality = Constants.BandwidthOptimization.DEFAULT_QUALITY;
            // Assigned after the properties, but no property setter calls the check, so the order
            // has no effect on validation.
            _checkName = checkName;
        }

        /// <summary>
        /// Converts a list of video bandwidth profile entities to a list of view models.
        /// </summary>
        /// <param name="entries">List of entities.</param>
        /// <param name="checkName">Function to check if a new name is valid.</param>
        /// <param name="onEdit">Called when this entry shall be edited.</param>
        /// <returns>List of view models that represents the passed entities.</returns>
        public static List<VideoClassificationBandwidthOptimizationListEntryViewModel> Convert(List<VideoClassificationBandwidthOptimization> entries, Func<string, bool> checkName, Action<VideoClassificationBandwidthOptimizationListEntryViewModel> onEdit)
        {
            // One view model per entity, in the same order; every entry shares the same name check
            // and edit callback.
            return entries.ConvertAll(e => new VideoClassificationBandwidthOptimizationListEntryViewModel(e, checkName, onEdit));
        }

        /// <summary>
        /// Convers a list of video bandwidth profile view models to a list of entities.
        /// </summary>
        /// <param name="entries">List of view models.</param>
        /// <returns>List of entities that represents the passed view models.</returns>
        public static List<VideoClassificationBandwidthOptimization> Convert(List<VideoClassificationBandwidthOptimizationListEntryViewModel> entries)
        {
            // Each view model writes its current values into its own entity and returns that same
            // object, so the returned list holds the view models' entities, not copies.
            return entries.ConvertAll(e => e.ToVideoClassificationBandwidthOptimization());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoClassificationBandwidthOptimizationListEntryViewModel"/> class
        /// with the data from a bandwidth optimization entity.
        /// </summary>
        /// <param name="entry">Entity to create this view model from.</param>
        /// <param name="checkName">Function to check if a new name is valid.</param>
        /// <param name="onEdit">Called when this entry shall be edited.</param>
        private VideoClassificationBandwidthOptimizationListEntryViewModel(VideoClassificationBandwidthOptimization entry, Func<string, bool> checkName, Action<VideoClassificationBandwidthOptimizationListEntryViewModel> onEdit)
            : this(onEdit)
        {
            Name = entry.Name;
            // The entity stores only the resolution ID; the resolution object is looked up so the
            // name can be shown.
            BandwidthOptimizationResolution = Constants.BandwidthOptimization.ResolutionByID(entry.ResolutionID);
            FrameRate = entry.FrameRate;
            Quality = entry.Quality;
            // The entity passed in is kept and later written back to, so edits in this view model
            // end up on the caller's object.
            VideoClassificationBandwidthOptimization = entry;
            _checkName = checkName;
        }

        /// <summary>
        /// Updates the entity model from the view properties.
        /// </summary>
        public void UpdateEntity()
        {
            VideoClassificationBandwidthOptimization.Name = Name;
            // Throws if no resolution has been set.
            VideoClassificationBandwidthOptimization.ResolutionID = BandwidthOptimizationResolution.ID;
            VideoClassificationBandwidthOptimization.FrameRate = FrameRate;
            VideoClassificationBandwidthOptimization.Quality = Quality;
        }

        /// <summary>
        /// Checks if a new name is valid. The check is skipped, if the old name is the same.
        /// </summary>
        /// <param name="newName">New name.</param>
        /// <returns>True, if the new name is invalid.</returns>
        public bool NameChangedAndInvalid(string newName)
        {
            // An unchanged name counts as valid even if the check would reject it, so an entry can
            // be saved under its own name. Example: an entry named "A" passes for "A" while the
            // check sees "A" as already taken. Throws if Name is null or if no check was given.
            return !Name.Equals(newName) && !_checkName(newName);
        }

        /// <summary>
        /// Converts the current state to its equivalent entity.
        /// </summary>
        /// <returns>Entity that represents the current state.</returns>
        private VideoClassificationBandwidthOptimization ToVideoClassificationBandwidthOptimization()
        {
            // The entity is refreshed first so the caller never gets values older than the view.
            UpdateEntity();
            return VideoClassificationBandwidthOptimization;
        }

        /// <summary>
        /// Calls the edit callback, if specified.
        /// </summary>
        private void OnEdit()
        {
            // A null callback makes Edit do nothing instead of throwing.
            _onEditCallback?.Invoke(this);
        }

    }
}
