/*
 * Wraps one recorded span of an entity for an archive details view. It exposes the entity's name,
 * icon and begin and end times as bindable properties. It also offers three commands that move the
 * application's shared archive controller to one of those times. The constructor takes a snapshot
 * of the entity's name and icon. It keeps the entity itself for the ID lookups that the entity
 * click uses.
 */
using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;

namespace SolneDor.Controls
{
    public class ArchiveDetailsRecordingViewModel : DependencyObject
    {

        #region ViewModel Properties

        /// <summary>
        /// Kept after construction so that InstallationID, EntityID, IsLayer and IsVideoSource can
        /// read from it later.
        /// </summary>
        private LightweightEntity _entity;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ImageIdentifier ImageIdentifier
        {
            get { return (ImageIdentifier)GetValue(ImageIdentifierProperty); }
            set { SetValue(ImageIdentifierProperty, value); }
        }

        public long TimeOfBegin
        {
            get { return (long)GetValue(TimeOfBeginProperty); }
            set { SetValue(TimeOfBeginProperty, value); }
        }

        public long TimeOfEnd
        {
            get { return (long)GetValue(TimeOfEndProperty); }
            set { SetValue(TimeOfEndProperty, value); }
        }

        /// <summary>
        /// Returns Guid.Empty when no entity is held. EntityClick passes this value to
        /// ShowGridLayer.
        /// </summary>
        private Guid InstallationID
        {
            get
            {
                if (null == this._entity)
                    return Guid.Empty;

                return this._entity.InstallationID;
            }
        }

        /// <summary>
        /// Returns -1 when no entity is held, and otherwise the entity's own ID.
        /// </summary>
        public long EntityID
        {
            get
            {
                if (null == this._entity)
                    return -1;

                return this._entity.ID;
            }
        }

        /// <summary>
        /// True only when an entity is held and it is a GridLayer or a subtype of it.
        /// </summary>
        public bool IsLayer
        {
            get
            {
                return null != this._entity && this._entity.IsEqualOrSubtypeOf(EntityType.GridLayer);
            }
        }

        /// <summary>
        /// True only when an entity is held and it is a RealVideoSource or a subtype of it.
        /// </summary>
        public bool IsVideoSource
        {
            get
            {
                return null != this._entity && this._entity.IsEqualOrSubtypeOf(EntityType.RealVideoSource);
            }
        }

        public RelayCommand EntityClickCommand
        {
            get;
            private set;
        }

        public RelayCommand StartTimeClickCommand
        {
            get;
            private set;
        }

        public RelayCommand EndTimeClickCommand
        {
            get;
            private set;
        }

        #endregion ViewModel Properties

        #region DependencyProperty Declarations

        private static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ArchiveDetailsRecordingViewModel));
        public static readonly DependencyProperty ImageIdentifierProperty = DependencyProperty.Register("ImageIdentifier", typeof(ImageIdentifier), typeof(ArchiveDetailsRecordingViewModel));
        private static readonly DependencyProperty TimeOfBeginProperty = DependencyProperty.Register("TimeOfBegin", typeof(long), typeof(ArchiveDetailsRecordingViewModel));
        private static readonly DependencyProperty TimeOfEndProperty = DependencyProperty.Register("TimeOfEnd", typeof(long), typeof(ArchiveDetailsRecordingViewModel));

        #endregion DependencyProperty Declarations

        #region Constructors

        /// <summary>
        /// The entity must not be null, because its LocalizedName, InstallationID and MediaID are
        /// read right away.
        /// </summary>
        public ArchiveDetailsRecordingViewModel(LightweightEntity entity, long timeOfBegin, long timeOfEnd)
        {
            this._entity = entity;

            this.Name = entity.LocalizedName;
            this.ImageIdentifier = new ImageIdentifier(entity.InstallationID, entity.MediaID, 16);
            this.TimeOfBegin = timeOfBegin;
            this.TimeOfEnd = timeOfEnd;

            // Each command wraps a private handler. The handlers ignore the command parameter.
            this.EntityClickCommand = new RelayCommand(EntityClick);
            this.StartTimeClickCommand = new RelayCommand(StartTimeClick);
            this.EndTimeClickCommand = new RelayCommand(EndTimeClick);
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Opens the entity's grid layer in archive display mode. It then sets the shared archive
        /// time to the start of the recording, so the view opens at the recorded span.
        /// </summary>
        private void EntityClick(object state)
        {
            ApplicationViewModel.ViewModel.ShowGridLayer(this.InstallationID, this.EntityID, DisplayMode.Archive, -1, false);
            ApplicationViewModel.ViewModel.ArchiveController.CurrentArchiveTime = this.TimeOfBegin;
        }

        /// <summary>
        /// Moves only the shared archive time. The displayed layer stays as it is.
        /// </summary>
        private void StartTimeClick(object state)
        {
            ApplicationViewModel.ViewModel.ArchiveController.CurrentArchiveTime = TimeOfBegin;
        }

        private void EndTimeClick(object state)
        {
            ApplicationViewModel.ViewModel.ArchiveController.CurrentArchiveTime = TimeOfEnd;
        }

        /// <summary>
        /// Formats the recording as "Name: begin - end". Both times go through
        /// TimeConversion.LongToDateTime and are written as long time strings, so the date part is
        /// left out.
        /// </summary>
        public override string ToString()
        {
            return this.Name + ": " + TimeConversion.LongToDateTime(this.TimeOfBegin).ToLongTimeString() + " - " + TimeConversion.LongToDateTime(this.TimeOfEnd).ToLongTimeString();
        }

        #endregion Event Handlers
    }
}
