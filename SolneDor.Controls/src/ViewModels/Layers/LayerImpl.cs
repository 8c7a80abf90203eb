/*
 * Provides a base layer view model for the grid that stores the heavyweight entity passed to Init.
 * It relays selection, deselection, camera change, close and update notifications through events,
 * and answers the archive and export members of ILayer with no-ops or fixed values. Subclasses
 * override the virtual hooks. FireGridObjectSelect and FireGridObjectDeselect raise the grid
 * object event first and then the layer-level event. Dispose drops the selection listeners but
 * keeps the close, update and camera-change subscribers.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Layers
{
    public class LayerImpl : GridObjectViewModel, ILayer
    {
        private const string CLASS_NAME = "Layer";

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set only by Init with a non-null entity; it is read through Entity, which logs a warning
        /// while the field is still null.
        /// </summary>
        protected HeavyweightEntity HeavyweightEntityProperty;

        /// <summary>
        /// The grid object a layer without tiles plays itself (the archive audio panel's audio source); null for
        /// the others.
        /// </summary>
        protected IGridObject GridObjectProperty { get; set; }

        private int _numRowsProperty;
        private int _numColumsProperty;

        public event Action<ILayer> LayerSelected;
        public event Action<HeavyweightEntity> CloseLayerEvent;
        public event Action<HeavyweightEntity> EntityUpdatedEvent;
        public event Action<HeavyweightEntity> GridObjectDeselectEvent;
        public event Action<HeavyweightEntity> GridObjectSelectEvent;
        public event Action<ILayer> LayerDeselected;

        public int NumRows
        {
            get { return _numRowsProperty; }
            set { Set(ref _numRowsProperty, value, "NumRows"); }
        }

        public int NumColums
        {
            get { return _numColumsProperty; }
            set { Set(ref _numColumsProperty, value, "NumColums"); }
        }

        public LayerImpl(GridLayer gridLayer) : base(gridLayer)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            GridObjectSelectEvent = null;
            GridObjectDeselectEvent = null;
            LayerSelected = null;
            LayerDeselected = null;
        }

        protected virtual string GetName()
        {
            // Checks the field rather than Entity because the Entity getter's null warning itself
            // calls GetName, which would recurse.
            return "Layer<" + ((HeavyweightEntityProperty == null) ? "null" : Entity.Name) + ">";
        }

        public HeavyweightEntity Entity
        {
            get
            {
                if (HeavyweightEntityProperty == null)
                {
                    string logPrefix = "[" + GetName() + ".Entity.get]";
                    Log.Warn("Entity", logPrefix + " entity is null");
                }
                return HeavyweightEntityProperty;
            }
        }

        #region Fire..Event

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
        /// A null entity raises nothing, not even LayerSelected. Otherwise subscribers receive the
        /// entity first and then this layer.
        /// </summary>
        protected virtual void FireGridObjectSelect(HeavyweightEntity entity)
        {
            if (entity == null) return;

            if (GridObjectSelectEvent != null) GridObjectSelectEvent(entity);

            FireLayerSelected();
        }

        protected virtual void FireGridObjectDeselect(HeavyweightEntity entity)
        {
            if (entity == null) return;

            if (GridObjectDeselectEvent != null) GridObjectDeselectEvent(entity);

            FireLayerDeselected();
        }

        #endregion Fire..Event

        #region ILayer Members

        public virtual Error Init(HeavyweightEntity ent)
        {
            return Init(ent, false);
        }

        /// <summary>
        /// suppressPlay is not used here, but overrides receive it. The debug line reads Entity
        /// before it is replaced, so on the first call the getter also logs its null warning. A
        /// null entity returns error E33008 and keeps any previous entity.
        /// </summary>
        public virtual Error Init(HeavyweightEntity entity, bool suppressPlay)
        {
            string logPrefix = "[" + GetName() + ".Init]";
            Log.Debug("Init", logPrefix + " entity = " + ((Entity == null) ? "null" : Entity.ToString()));
            if (entity == null)
            {
                Log.Warn("Init", logPrefix + " Entity is null");
                return new Error(ErrorCode.E33008);
            }
            HeavyweightEntityProperty = entity;
            return Error.OK;
        }

        public virtual void LayerHide()
        {
            // Requires a prior successful Init, since Entity.ID and Entity.Name are read directly;
            // the same holds for LayerShow.
            string logPrefix = "[" + GetName() + ".LayerHide]";
            Log.Debug("LayerHide", logPrefix + " Entity = " + Entity.ID + " / " + Entity.Name);
        }

        public virtual void LayerShow()
        {
            string logPrefix = "[" + GetName() + ".LayerShow]";
            Log.Debug("LayerShow", logPrefix + " Entity = " + Entity.ID + " / " + Entity.Name);
        }

        //Suppress the call, if it is not a VideoSource layer

        public void SetArchivePosition(int position)
        {
        }

        public virtual void SetArchiveRestriction(DateTime start, DateTime stop)
        {
        }

        /// <summary>
        /// Always returns null, matching CanDeliverSingleImages being false.
        /// </summary>
        public Image GetSingleImage()
        {
            return null;
        }

        public virtual void ClearArchiveRestriction()
        {
        }

        public bool CanDeliverSingleImages
        { get { return false; } }

        public void CancelExportToClient()
        {
        }

        /// <summary>
        /// Never exports. The callback, if given, receives NotImplemented at once on the calling
        /// thread, and no progress is reported.
        /// </summary>
        public void BeginExportToClient(string exportDirectory, string password, DateTime start, DateTime stop, bool exportStandardRecordings, bool exportAlarmRecordings, int bandwidthLimit, Action<Error> onExportEnded, Action<float> onProgressUpdate)
        {
            if (onExportEnded != null)
                onExportEnded(new Error(ErrorCode.NotImplemented));
        }

        /// <summary>
        /// The close chain is LayerClose, then CloseLayer, then FireLayerClosed, which raises
        /// CloseLayerEvent with the current Entity. Overrides of any step must keep the chain for
        /// listeners to be notified.
        /// </summary>
        public virtual void LayerClose()
        {
            CloseLayer();
        }

        // Called from Layer Manager
        // is called if layer will be deselected for any reason
        public virtual void LayerDeselect()
        {
        }

        // Called from LayerClose
        protected virtual void CloseLayer()
        {
            FireLayerClosed();
        }

        protected virtual void FireLayerClosed()
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".FireLayerClosed]", CloseLayerEvent, Entity);
        }

        /// <summary>
        /// Raises EntityUpdatedEvent with the current Entity through the same DelegateUtils helper
        /// as the close notification, labelled with this layer's name.
        /// </summary>
        protected void EntityUpdated()
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".EntityUpdated]", EntityUpdatedEvent, Entity);
        }

        #endregion ILayer Members
    }
}
