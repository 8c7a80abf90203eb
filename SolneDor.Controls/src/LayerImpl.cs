using System;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Windows.Controls;


namespace SolneDor.Controls
{
    /// <summary>
    /// Layers are views for individual views shown e.g. in Video walls, scenarios etc.
    /// </summary>
    public class LayerImpl : GridObjectViewModel, ILayer
    {
        #region Member-Variables
        private const string ClassName = "Layer";
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the entity passed to Init; it stays null until Init succeeds, and the Entity
        /// getter, GetName and the Fire methods all read it.
        /// </summary>
        protected HeavyweightEntity HeavyweightEntityProperty = null;

        private int _numRowsProperty = 0;
        private int _numColumsProperty = 0;

        /// <summary>
        /// This event will be raised if the layer is selected in a view window.
        /// </summary>
        public event Action<ILayer> LayerSelected;

        /// <summary>
        /// This event will be raised if the layer has to close.
        /// </summary>
        public event Action<HeavyweightEntity> CloseLayerEvent;

        /// <summary>
        /// This event will be raised if the entity has been updated.
        /// </summary>
        public event Action<HeavyweightEntity> EntityUpdatedEvent;

        /// <summary>
        /// This event is thrown, when the Grid object was deselected in the videowall.
        /// </summary>
        public event Action<HeavyweightEntity> GridObjectDeselectEvent;

        /// <summary>
        /// This event is thrown, when the Grid object was selected in the videowall.
        /// </summary>
        public event Action<HeavyweightEntity> GridObjectSelectEvent;

        /// <summary>
        /// This event will be raised if the layer is deselected in a view window.
        /// </summary>
        public event Action<ILayer> LayerDeselected;
        #endregion

        #region Common Properties
        /// <summary>
        /// Gets or sets the num rows.
        /// </summary>
        /// <value>
        /// The num rows.
        /// </value>
        public int NumRows
        {
            get { return _numRowsProperty; }
            set { this.Set(ref _numRowsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the num columns.
        /// </summary>
        /// <value>
        /// The num columns.
        /// </value>
        public int NumColums
        {
            get { return _numColumsProperty; }
            set { this.Set(ref _numColumsProperty, value); }
        }

        #endregion

        #region Construction\Destruction

        public LayerImpl(Media.GridLayer gridLayer)
            : base(gridLayer)
        {

        }

        /// <summary>
        /// The base is disposed first, then these four event lists are dropped so subscribers are
        /// no longer held by this layer. CloseLayerEvent, EntityUpdatedEvent and CameraChangedEvent
        /// are not cleared here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.GridObjectSelectEvent = null;
            this.GridObjectDeselectEvent = null;
            this.LayerSelected = null;
            this.LayerDeselected = null;
        }
        #endregion

        protected virtual string GetName()
        {
            // Checks the backing field rather than Entity, so building a name for a layer that has
            // not been initialised never goes through the getter's warning.
            return "Layer<" + (HeavyweightEntityProperty == null ? "null" : this.Entity.Name) + ">" ;
        }

        #region Gut
        /// <summary>
        /// Gets the Entity
        /// </summary>
        public HeavyweightEntity Entity
        {
            get
            {
                // A null entity is logged but still returned, so callers that read Entity before
                // Init receive null and must check for it themselves.
                if (HeavyweightEntityProperty == null)
                {
                    string methodName = "[" + GetName() + ".Entity.get]";
                    Log.Warn("Entity", methodName + " entity is null");
                }
                return HeavyweightEntityProperty;
            }
        }

        /// <summary>
        /// This event will be raised if the camera has changed.
        /// </summary>
        public event Action<HeavyweightEntity> CameraChangedEvent;
        public void FireCameraChangedEvent(HeavyweightEntity ent)
        {
            if (CameraChangedEvent != null)
            {
                CameraChangedEvent(ent);
            }
        }

        public void FireLayerSelected()
        {
            if (LayerSelected != null)
            {
                LayerSelected(this);
            }
        }

        public void FireLayerDeselected()
        {
            if (LayerDeselected != null)
            {
                LayerDeselected(this);
            }
        }

        /// <summary>
        /// Fires the grid object select.
        /// </summary>
        /// <param name="entity">The entity.</param>
        protected virtual void FireGridObjectSelect(HeavyweightEntity entity)
        {

            // A null entity raises neither GridObjectSelectEvent nor LayerSelected, so the two
            // events always fire together or not at all.
            if (entity is null)
            {
                return;
            }
            GridObjectSelectEvent?.Invoke(entity);
            // The layer-level event fires after the grid-object event, so LayerSelected handlers
            // see the grid selection already announced.
            this.FireLayerSelected();
        }

        /// <summary>
        /// Fires the grid object deselect.
        /// </summary>
        /// <param name="entity">The entity.</param>
        protected virtual void FireGridObjectDeselect(HeavyweightEntity entity)
        {
            if (entity is null)
            {
                return;
            }
            GridObjectDeselectEvent?.Invoke(entity);
            // As with selection, the grid-object deselect is announced before the layer-level
            // LayerDeselected.
            this.FireLayerDeselected();
        }

        /// <summary>
        /// Initializes the specified ent.
        /// </summary>
        /// <param name="ent">The ent.</param>
        /// <returns>The result of the initialization.</returns>
        public virtual Error Init(HeavyweightEntity ent)
        {
            // Delegates with suppressPlay false; subclasses overriding only the two-argument
            // overload still get calls made through this one.
            return this.Init(ent, false);
        }

        /// <summary>
        /// Initializes the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="suppressPlay">If true, the new layer shall suppress automatic stream start</param>
        /// <returns>The result of the initialization.</returns>
        public virtual Error Init(HeavyweightEntity entity, bool suppressPlay)
        {
            string methodName = "[" + GetName() + ".Init]";
            // Logs Entity, not the argument, so on a first Init this prints "null" and triggers
            // the getter's warning.
            Log.Debug("Init", methodName + " entity = " + (Entity == null ? "null" : Entity.ToString()));

            //Check the entity
            if (entity is null)
            {
                Log.Warn("Init", methodName + " Entity is null");
                return new Error(ErrorCode.LAYER_INVALID_ENTITY);
            }

            //Init the data
            HeavyweightEntityProperty = entity;

            return Error.OK;
        }
        #endregion  

        #region Layer Interface Implementation
        /// <summary>
        /// Initiates stream start if applayer. This function call might be skipped based on user command
        /// </summary>
        public virtual void LayerShow()
        {
            string methodName = "[" + GetName() + ".LayerShow]";
            // Dereferences Entity without a null check, so calling this before a successful Init
            // throws.
            Log.Debug("LayerShow", methodName + " Entity = " + this.Entity.ID + " / " + this.Entity.Name);
        }

        /// <summary>
        /// Initiates stream stop.
        /// </summary>
        public virtual void LayerHide()
        {
            string methodName = "[" + GetName() + ".LayerHide]";
            Log.Debug("LayerHide", methodName + " Entity = " + this.Entity.ID + " / " + this.Entity.Name);
        }

        /// <summary>
        /// This function is a helper for the export playback UI
        /// </summary>
        /// <param name="position"></param>
        public void SetArchivePosition(int position) { }

        /// <summary>
        /// This function sets an archive restriction for this layer.
        /// </summary>
        /// <param name="start">Start time</param>
        /// <param name="stop">End time</param>
        public virtual void SetArchiveRestriction(DateTime start, DateTime stop) { }

        public Image GetSingleImage()
        {
            return null;
        }

        public virtual void ClearArchiveRestriction() { }

        public bool CanDeliverSingleImages { get { return false; } }

        public void CancelExportToClient() { }

        public void BeginExportToClient(string exportDirectory, string password, DateTime start, DateTime stop, bool exportStandardRecordings, bool exportAlarmRecordings, int bandwidthLimit, Action<Error> onExportEnded, Action<float> onProgressUpdate)
        {
            // This base layer never exports; the callback is invoked at once with a not-allowed
            // error and progress is never reported.
            onExportEnded?.Invoke(new Error(ErrorCode.LAYER_EXPORT_TO_CLIENT_NOT_ALLOWED));
        }

        /// <summary>
        /// Closes a layer. Use this function instead of plain close to ensure that layers are removed from videowalls, etc.
        /// </summary>
        public virtual void LayerClose()
        {
            // Public close entry point; subclasses override CloseLayer to tear down, and
            // CloseLayerEvent is raised from FireLayerClosed.
            this.CloseLayer();
        }

        /// <summary>
        /// Deselects a layer.
        /// </summary>
        public virtual void LayerDeselect()
        {

        }

        /// <summary>
        /// Closes the layer.
        /// </summary>
        protected virtual void CloseLayer()
        {
            FireLayerClosed();
        }

        /// <summary>
        /// Notifies listeners that the layer was closed.
        /// </summary>
        protected virtual void FireLayerClosed()
        {
            // Raises CloseLayerEvent with the current entity, which is null when Init never
            // succeeded.
            DelegateUtils.CallDelegate("[" + GetName() + ".FireLayerClosed]", CloseLayerEvent, Entity);
        }

        protected void EntityUpdated()
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".EntityUpdated]", EntityUpdatedEvent, Entity);
        }

        #endregion
    }
}
