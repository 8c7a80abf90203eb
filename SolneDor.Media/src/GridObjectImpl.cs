using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    /// <summary>
    /// Base of the objects behind the tiles of a grid (camera, map, web page, video wall, empty tile): it holds the
    /// entity, the tile state whose changes it reports through the IGridObject events, the alarm mode, and follows the
    /// rights of the current user on the entity.
    /// </summary>
    public abstract class GridObjectImpl : IGridObject
    {
        private static long _lastGridObjectID;

        private bool _isSelected;
        private bool _isEnabled = true;
        private bool _isFocusTile;
        private bool _visibility = true;
        private bool _alarmMode;
        private LightweightEntity _rightsEntity;

        public event Action<IGridObject, bool> IsSelectedChangedEvent;
        public event Action<bool> AlarmModeChangedEvent;
        public event Action<bool> IsEnabledChangedEvent;
        public event Action<bool> IsFocusTileChangedEvent;
        public event Action<bool> VisibilityChangedEvent;
        public event Action AuthGrantedChangedEvent;

        protected GridObjectImpl(HeavyweightEntity entity)
        {
            EntityProperty = entity;
            GridObjectID = Interlocked.Increment(ref _lastGridObjectID);
            UpdateLogIdentifier();
        }

        /// <summary>Names the tile's entity in log lines.</summary>
        protected string LogIdentifier { get; private set; }

        protected bool IsDisposed { get; private set; }

        /// <summary>The entity as the tile shows it; subclasses replace it when its content changes.</summary>
        protected HeavyweightEntity EntityProperty { get; set; }

        public long GridObjectID { get; }

        public HeavyweightEntity Entity => EntityProperty;

        public LightweightEntity LightEntity { get; protected set; }

        public GridPosition GridPosition { get; set; }

        public bool IsArchiveMode { get; set; }

        public bool IsAlarmTile { get; set; }

        public virtual bool IsAudioOnly { get; set; }

        public bool AuthGranted { get; protected set; } = true;

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                IsSelectedChangedEvent?.Invoke(this, value);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                IsEnabledChangedEvent?.Invoke(value);
            }
        }

        public bool IsFocusTile
        {
            get { return _isFocusTile; }
            set
            {
                if (_isFocusTile == value)
                {
                    return;
                }
                _isFocusTile = value;
                IsFocusTileChangedEvent?.Invoke(value);
            }
        }

        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility == value)
                {
                    return;
                }
                _visibility = value;
                VisibilityChangedEvent?.Invoke(value);
            }
        }

        public bool AlarmMode
        {
            get { return _alarmMode; }
            set
            {
                if (_alarmMode == value)
                {
                    return;
                }
                _alarmMode = value;
                AlarmModeChangedEvent?.Invoke(value);
            }
        }

        /// <summary>
        /// Looks the entity up in the entity tree of its installation and follows the rights of the current user on it.
        /// </summary>
        public virtual Error Init()
        {
            if (EntityProperty == null)
            {
                return new Error(ErrorCode.MediaResult_InvalidArgument);
            }
            if (LightEntity == null)
            {
                LightEntity = GetEntityAgent()?.GetLightweightEntity(EntityProperty.ID);
            }
            if (_rightsEntity != LightEntity)
            {
                if (_rightsEntity != null)
                {
                    _rightsEntity.RightChanged -= OnAuthDataChanged;
                }
                _rightsEntity = LightEntity;
                if (_rightsEntity != null)
                {
                    _rightsEntity.RightChanged += OnAuthDataChanged;
                }
            }
            return Error.OK;
        }

        /// <summary>The entity agent of the entity's installation.</summary>
        protected virtual IEntityAgent GetEntityAgent()
        {
            return EntityProperty == null ? null : InstallationManager.GetInstance().GetInstallationFacade(EntityProperty.InstallationID)?.EntityAgent;
        }

        /// <summary>The rights of the current user on the entity changed: listeners look at AuthGranted again.</summary>
        protected virtual void OnAuthDataChanged(Guid installationId, long id)
        {
            AuthGrantedChangedEvent?.Invoke();
        }

        public virtual bool IsAffected(HeavyweightEvent ev)
        {
            return EntityProperty != null && ev != null && ev.InstallationID == EntityProperty.InstallationID && EntityProperty.IsAffectedBy(ev.SourceID);
        }

        public virtual void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
        {
            AlarmMode = true;
        }

        public virtual void EndAlarm()
        {
            AlarmMode = false;
        }

        public virtual void BeginUpdate(EventType ev)
        {
        }

        public virtual void Update(EventType ev)
        {
        }

        public virtual void UpdateContent(HeavyweightEntity entity, EventType ev)
        {
            if (entity != null)
            {
                EntityProperty = entity;
            }
        }

        /// <summary>The picture the tile shows now; tiles without video have none.</summary>
        public virtual BitmapSource GetCurrentImage()
        {
            return null;
        }

        public virtual void RequestPTZLock()
        {
        }

        public virtual void ReleasePTZLock()
        {
        }

        /// <summary>Names the entity again after it was replaced.</summary>
        protected void UpdateLogIdentifier()
        {
            LogIdentifier = EntityProperty == null ? "[GridObject " + GridObjectID + "]" : "[" + EntityProperty.Name + "/" + EntityProperty.ID + "]";
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
            if (_rightsEntity != null)
            {
                _rightsEntity.RightChanged -= OnAuthDataChanged;
                _rightsEntity = null;
            }
        }
    }
}
