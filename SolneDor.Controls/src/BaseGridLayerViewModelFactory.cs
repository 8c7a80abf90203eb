/*
 * Builds grid layer view models and pairs each one with a fresh view. A subclass supplies the
 * concrete view model and view types through CreateView and three Create overloads, for live,
 * time-positioned and sequence-based display. An entity that is already a grid layer is wrapped as
 * it is; any other entity is first put into a one-by-one layer, so the same view model types can
 * show it. Each public method sets IsConfigMode, creates the view and assigns it as the layer's
 * ContentWindow before returning. A separate method builds the alarm window layer from the
 * configured row and column limits.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using ConfigurationManager = SolneDor.Base.Configuration.ConfigurationManager;
using SolneDor.Media;

namespace SolneDor.Controls
{
    public abstract class BaseGridLayerViewModelFactory<TGridLayerViewModel> : IGridLayerViewModelFactory<TGridLayerViewModel>
        where TGridLayerViewModel : IGridLayerViewModel
    {
        private static readonly ILogger LOG = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected abstract UserControl CreateView();

        protected abstract TGridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, bool canBeLazy);
        protected abstract TGridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, DateTime mediaTime, float speed);
        protected abstract TGridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, Sequence sequence);

        public TGridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay)
        {
            // Delegates with no digital preset (-1) and passes on the caller's suppressPlay.
            return CreateGridLayer(ent, gridObjectManager, configMode, suppressPlay, -1);
        }

        /// <summary>
        /// Builds a layer positioned at mediaTime with the given speed, and never in config mode.
        /// The preset ID reaches the single cell only for a non-layer entity, and only when it is
        /// not -1. A grid layer entity keeps its own cell settings.
        /// </summary>
        public TGridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, long digitalPresetID, DateTime mediaTime, float speed)
        {
            GridLayer gridLayerObject;
            if (ent.Type == SolneDor.Base.EntityType.GridLayer)
            {
                gridLayerObject = new GridLayer(ent);
            }
            else
            {
                var gridLayerEntity = GridLayerEntity.Create1X1Layer(ent);
                if (digitalPresetID != -1)
                {
                    gridLayerEntity.GridElements[0].DigitalPresetID = digitalPresetID;
                }
                gridLayerObject = new GridLayer(gridLayerEntity);
            }
            IGridLayerViewModel gridLayer = Create(gridLayerObject, gridObjectManager, mediaTime, speed);
            gridLayer.IsConfigMode = false;
            LOG.Debug("GetInstance", "IGridObject.GetInstance(" + ent.Name + "): GridLayer loaded");
            UserControl gridLayerView = CreateView();
            gridLayer.ContentWindow = gridLayerView;
            // Create returns TGridLayerViewModel, but the value is held here as
            // IGridLayerViewModel, so it is cast back.
            return (TGridLayerViewModel)gridLayer;
        }

        public TGridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, long digitalPresetID, DigitalPresetPosition digitalZoomPosition = null)
        {
            // When DelegateUtils.CheckAccess reports false, the method re-runs itself through
            // DelegateUtils.Invoke with the same arguments and returns that result. The
            // four-argument overload delegates here and gets the same behaviour; the other public
            // methods do not re-dispatch.
            if (!DelegateUtils.CheckAccess())
            {
                return (TGridLayerViewModel)DelegateUtils.Invoke(
                    new Func<HeavyweightEntity, IGridObjectManager, bool, bool, long, DigitalPresetPosition, TGridLayerViewModel>(CreateGridLayer),
                    new object[] { ent, gridObjectManager, configMode, suppressPlay, digitalPresetID, digitalZoomPosition });
            }

            if (ent.Type == SolneDor.Base.EntityType.GridLayer)
            {
                var gridLayerObject = new GridLayer(ent);
                // Layers built here are created with canBeLazy set to true, unlike the alarm
                // window layer.
                var gridLayer = Create(gridLayerObject, gridObjectManager, configMode, suppressPlay, true);
                gridLayer.IsConfigMode = configMode;
                LOG.Debug("GetInstance", "IGridObject.GetInstance(" + ent.Name + "): GridLayer loaded");
                UserControl gridLayerView = CreateView();
                gridLayer.ContentWindow = gridLayerView;
                return gridLayer;
            }
            else
            {
                var gridLayerEntity = GridLayerEntity.Create1X1Layer(ent);
                // Unlike the time-positioned overload, this path assigns the preset ID and zoom
                // position unconditionally, so -1 and a null position are written to the cell
                // exactly as passed.
                gridLayerEntity.GridElements[0].DigitalPresetID = digitalPresetID;
                gridLayerEntity.GridElements[0].DigitalPresetPosition = digitalZoomPosition;
                var gridLayerObject = new GridLayer(gridLayerEntity);
                var gridLayer = Create(gridLayerObject, gridObjectManager, configMode, suppressPlay, true);
                gridLayer.IsConfigMode = configMode;
                LOG.Debug("GetInstance", "IGridObject.GetInstance(" + ent.Name + "): GridLayer loaded");
                UserControl gridLayerView = CreateView();
                gridLayer.ContentWindow = gridLayerView;
                return gridLayer;
            }
        }

        /// <summary>
        /// Builds a layer bound to a recorded sequence. Like the time-positioned path, it never
        /// enters config mode.
        /// </summary>
        public TGridLayerViewModel CreateOfflineGridLayer(Sequence seq, HeavyweightEntity ent, IGridObjectManager gridObjectManager)
        {
            if (ent.Type == SolneDor.Base.EntityType.GridLayer)
            {
                var gridLayerObject = new GridLayer(ent);
                var gridLayer = Create(gridLayerObject, gridObjectManager, seq);
                gridLayer.IsConfigMode = false;
                LOG.Debug("GetInstance", "IGridObject.GetInstance(" + ent.Name + "): GridLayer loaded");
                UserControl gridLayerView = CreateView();
                gridLayer.ContentWindow = gridLayerView;
                return gridLayer;
            }
            else
            {
                var gridLayerObject = new GridLayer(GridLayerEntity.Create1X1Layer(ent));
                var gridLayer = Create(gridLayerObject, gridObjectManager, seq);
                gridLayer.IsConfigMode = false;
                LOG.Debug("GetInstance", "IGridObject.GetInstance(" + ent.Name + "): GridLayer loaded");
                UserControl gridLayerView = CreateView();
                gridLayer.ContentWindow = gridLayerView;
                return gridLayer;
            }
        }


        public TGridLayerViewModel CreateAlarmWindowGridLayer()
        {
            // The layer ID is the negated alarm window index, and the installation is the first
            // one returned. At least one installation must therefore exist, or the indexing
            // throws.
            var gridLayerObject = new GridLayer(GridLayerEntity.CreateRegularRowsxColumnsLayer(ApplicationViewModel.AlarmWindowIndex * -1, "Alarm Layer", 40,
                ConfigurationManager.Conf.MaxAlarmWindowRows, ConfigurationManager.Conf.MaxAlarmWindowColumns,
                InstallationManager.GetInstance().GetInstallationIDs()[0]));
            // The layer is created with no grid object manager, with play not suppressed, and with
            // canBeLazy set to false.
            var gridLayer = Create(gridLayerObject, null, false, false, false);
            gridLayer.IsConfigMode = false;
            // Drag and drop is turned off for the alarm layer, and it is flagged with
            // IsAlarmWindowLayer.
            gridLayer.IsDragDropAllowed = false;
            gridLayer.IsAlarmWindowLayer = true;
            UserControl gridLayerView = CreateView();
            gridLayer.ContentWindow = gridLayerView;
            return gridLayer;
        }
    }
}
