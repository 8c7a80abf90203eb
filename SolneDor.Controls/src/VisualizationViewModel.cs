/*
 * Represents one entity's visualization settings. It wraps a LightweightEntity and holds choices
 * for marking, detailed alarm view, window mode, window and, for cameras, a digital preset
 * position. Every setter that changes a value raises PropertyChanged and then OnChange, which
 * forwards to the callback given to the constructor. DetailedAlarmView and WindowMode adjust each
 * other so that a detailed alarm view is never kept with window mode 0. Entity-derived properties
 * read the entity on each access and raise no notifications.
 */
using SolneDor.BusinessLogic;
using System;
using SolneDor.Controls.ViewModels;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System.Collections.ObjectModel;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class VisualizationViewModel : AbstractViewModel
    {
        private Action _onChangeCallback;
        private bool _mark;
        private bool _detailedAlarmView;
        private int _windowMode;
        private LightweightEntity _digitalPresetPosition;
        private int _window;

        public LightweightEntity Entity { get; private set; }

        public Guid InstallationID
        {
            get
            {
                return Entity.InstallationID;
            }
        }

        public long ID
        {
            get
            {
                return Entity.ID;
            }
        }

        public long MediaID
        {
            get
            {
                return Entity.MediaID;
            }
        }

        /// <summary>
        /// Builds a new identifier on each read, for this entity's media with Size 16.
        /// </summary>
        public ImageIdentifier ImageIdentifier
        {
            get
            {
                return new ImageIdentifier { InstallationID = this.InstallationID, MediaID = this.MediaID, Size = 16 };
            }
        }

        public bool IsEnabled
        {
            get
            {
                return Entity.InheritedEnabled;
            }
        }

        public bool IsError
        {
            get
            {
                // A negative inherited status counts as an error; zero and positive values do not.
                return Entity.InheritedStatus < 0;
            }
        }

        public bool IsVideoSource
        {
            get
            {
                return Entity.IsEqualOrSubtypeOf(EntityType.CAMERA);
            }
        }

        public bool IsLayer
        {
            get
            {
                return Entity.IsEqualOrSubtypeOf(EntityType.VIRTUAL);
            }
        }

        public bool Mark
        {
            get
            {
                return _mark;
            }

            set
            {
                if (Set(ref _mark, value, "Mark"))
                {
                    OnChange();
                }
            }
        }

        /// <summary>
        /// Marking applies only to camera-type entities that are not also of the virtual type.
        /// </summary>
        public bool MarkVisible
        {
            get
            {
                return IsVideoSource && !IsLayer;
            }
        }

        public bool DetailedAlarmView
        {
            get
            {
                return _detailedAlarmView;
            }

            set
            {
                if (Set(ref _detailedAlarmView, value, "DetailedAlarmView"))
                {
                    OnChange();

                    OnDetailedAlarmViewChange();
                }
            }
        }

        /// <summary>
        /// Turning the detailed view on while WindowMode is 0 moves it to 1, so IsWindowModeValid
        /// stays true whenever the detailed view is on.
        /// </summary>
        private void OnDetailedAlarmViewChange()
        {
            if (DetailedAlarmView && this.WindowMode == 0)
            {
                this.WindowMode = 1;
            }
        }

        public bool DetailedAlarmViewVisible
        {
            get
            {
                return IsVideoSource && !IsLayer;
            }
        }

        public int WindowMode
        {
            get
            {
                return this._windowMode;
            }

            set
            {
                if (Set(ref _windowMode, value, "WindowMode"))
                {
                    OnWindowModeChange();
                    // IsWindowModeValid is derived, so its change has to be announced explicitly.
                    RaisePropertyChanged(nameof(IsWindowModeValid));
                    OnChange();
                }
            }
        }

        public bool IsWindowModeValid
        {
            get
            {
                return WindowMode != 0;
            }
        }

        public LightweightEntity DigitalPresetPosition
        {
            get
            {
                return this._digitalPresetPosition;
            }

            set
            {
                if (Set(ref _digitalPresetPosition, value, "DigitalPresetPosition"))
                {
                    OnChange();
                }
            }
        }

        /// <summary>
        /// The reverse rule: setting WindowMode to 0 turns the detailed view off.
        /// </summary>
        private void OnWindowModeChange()
        {
            if (DetailedAlarmView && WindowMode == 0)
            {
                DetailedAlarmView = false;
            }
        }

        public int Window
        {
            get
            {
                return this._window;
            }

            set
            {
                if (Set(ref _window, value, "Window"))
                {
                    OnChange();
                }
            }
        }

        public ObservableCollection<LightweightEntity> DigitalPresetPositions
        {
            get; set;
        }

        public VisualizationViewModel(LightweightEntity entity, bool mark, bool detailedalarmview, int windowmode, int window, Action onChange)
            :this(entity, mark, detailedalarmview, windowmode, window, -1, onChange)
        {
        }

        /// <summary>
        /// A digitalPresetID of -1 means no preset.
        /// </summary>
        public VisualizationViewModel(LightweightEntity entity, bool mark, bool detailedalarmview, int windowmode, int window, long digitalPresetID, Action onChange)
        {
            Entity = entity;
            // Only cameras get a preset list; for other entities both DigitalPresetPositions and
            // DigitalPresetPosition stay null.
            if(entity.IsEqualOrSubtypeOf(EntityType.CAMERA))
            {
                DigitalPresetPositions = new ObservableCollection<LightweightEntity>();
                InitDigitalPresets();
                if (digitalPresetID == -1)
                {
                    DigitalPresetPosition = null;
                }
                else
                {
                    DigitalPresetPosition = DigitalPresetPositions.Find(item => item.ID == digitalPresetID);
                }
            }
            // These properties are assigned while _onChangeCallback is still null, so construction
            // calls OnChange without reaching the callback. Their order matters. Passing
            // detailedalarmview true with windowmode 0 first sets WindowMode to 1 through the
            // detailed rule. The windowmode of 0 then turns the detailed view back off, ending
            // with false and 0.
            Text = entity.LocalizedName;
            Mark = mark;
            DetailedAlarmView = detailedalarmview;
            WindowMode = windowmode;
            Window = window;
            _onChangeCallback = onChange;
        }

        /// <summary>
        /// Collects the entity's logical children of type DIGITALPRESETPOSITION. It runs only for
        /// cameras, after the collection has been created.
        /// </summary>
        private void InitDigitalPresets()
        {
            var children = Entity.GetLogicalChildren();
            DigitalPresetPositions.AddRange(children.FindAll(item => item.Type == EntityType.DIGITALPRESETPOSITION));
        }

        protected override void OnChange ()
        {
            if(_onChangeCallback != null)
            {
                _onChangeCallback();
            }
        }
    }
}
