using System;
using System.ComponentModel;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Abstract base class for ViewModels that correspond to entities in the database
    /// and show some information about those entities.
    /// </summary>
    public abstract class AbstractEntityViewModel : AbstractViewModel, IDisposable
    {
        /// <summary>
        /// Gets or sets the entity that this ViewModel belongs to.
        /// </summary>
        public LightweightEntity LightweightEntity { get; private set; }

        /// <summary>
        /// Gets installation ID of this entity.
        /// </summary>
        public Guid InstallationID
        {
            get
            {
                return LightweightEntity.InstallationID;
            }
        }

        /// <summary>
        /// Gets id of this entity.
        /// </summary>
        public long ID
        {
            get
            {
                return LightweightEntity.ID;
            }
        }

        /// <summary>
        /// Gets media id of this entity, which is either equal to the entity if the entity is a camera,
        /// or is the id of an assigned camera if there is one, or is 0 if the entity is not a camera and has no
        /// assigned camera.
        /// </summary>
        public long MediaID
        {
            get
            {
                return LightweightEntity.MediaID;
            }
        }

        /// <summary>
        /// Images of list entries are always requested at size 16.
        /// </summary>
        private readonly int imageSize = 16;
        private int ImageSize
        {
            get { return this.imageSize; }
        }

        private ImageIdentifier imageIdentifier = ImageIdentifier.Empty;
        public ImageIdentifier ImageIdentifier
        {
            get { return this.imageIdentifier; }
            set
            {
                // OnChange fires only when Set reports an actual change, so reassigning an equal
                // identifier raises nothing.
                if (this.Set(ref this.imageIdentifier, value, nameof(ImageIdentifier)))
                {
                    this.OnChange();
                }
            }
        }

        /// <summary>
        /// Standard Constructor.
        /// </summary>
        /// <param name="entity">The <see cref="LightweightEntity"></see> that this ViewModel
        /// corresponds to.</param>
        public AbstractEntityViewModel(LightweightEntity entity)
        {
            LightweightEntity = entity;
            // The handler is removed again in Dispose; without that the entity keeps this view
            // model alive.
            LightweightEntity.PropertyChanged += OnNotifyPropertyChanged;
            // Runs in the constructor, so derived overrides of UpdateProperties see their own
            // fields still unset.
            UpdateAll();
        }

        /// <summary>
        /// Disposes this EntityViewModel.
        /// </summary>
        public void Dispose()
        {
            // Guards against a missing entity, though the constructor already subscribes without a
            // null check.
            if (LightweightEntity != null)
            {
                LightweightEntity.PropertyChanged -= OnNotifyPropertyChanged;
            }
        }

        private void OnNotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateAll();
        }

        private void UpdateAll()
        {
            // Property changes can come from background threads, so the update is queued
            // asynchronously to the UI thread.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(
                    (Action)(() =>
                    {
                        this.UpdateAll();
                    }));
                return;
            }
            this.UpdateText();
            this.UpdateImageIdentifier();
            // UpdateProperties runs last so derived classes can override the Text set just before.
            this.UpdateProperties();
        }

        private void UpdateText()
        {
            this.Text = LightweightEntity.Name;
        }

        private void UpdateImageIdentifier()
        {
            this.ImageIdentifier = new ImageIdentifier { InstallationID = this.InstallationID, MediaID = this.MediaID, Size = this.ImageSize };
        }

        protected virtual void UpdateProperties()
        {
        }
    }
}
