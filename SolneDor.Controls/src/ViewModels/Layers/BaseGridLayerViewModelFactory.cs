/*
 * Builds grid layer view models and gives each one a newly created view as its ContentWindow.
 * Subclasses supply the concrete view model through the two abstract Create overloads and the view
 * through CreateView. The live/config and playback CreateGridLayer overloads share one path. An
 * entity that is not a grid layer is wrapped in an unsaved 1x1 layer, then turned into a GridLayer
 * and passed to Create. After that IsConfigMode is set, and the view is created and attached.
 * CreateAlarmWindowGridLayer follows the same order for a layer built from configuration.
 */
#region Usings...

using System;
using System.Reflection;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using SolneDor.Media.GridObjects;

#endregion

namespace SolneDor.Controls.ViewModels.Layers
{
    public abstract class BaseGridLayerViewModelFactory<TGridLayerViewModel> : IGridLayerViewModelFactory<TGridLayerViewModel>
       where TGridLayerViewModel : IGridLayerViewModel
    {
        /// <summary>
        /// The field is static in a generic class, so each closed factory type gets its own logger,
        /// keyed to the type that declares the static initializer.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Called once for every view model built here, always after Create and after IsConfigMode
        /// has been set.
        /// </summary>
        protected abstract UserControl CreateView();

        /// <summary>
        /// The live/config paths pass true for canBeLazy. The alarm window path passes false.
        /// </summary>
        protected abstract TGridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, bool canBeLazy);

        /// <summary>
        /// Playback variant, which receives the media time and speed instead of config and play
        /// flags.
        /// </summary>
        protected abstract TGridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, System.DateTime mediaTime, float speed);

        #region IGridLayerViewModelFactory Members

        /// <summary>
        /// Live or config entry point: forwards with no digital preset (-1) and no zoom position.
        /// The caller's suppressPlay is passed on.
        /// </summary>
        public TGridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay)
        {
            return CreateGridLayer(ent, gridObjectManager, configMode, suppressPlay, -1, null);
        }

        /// <summary>
        /// Playback entry point. The view model always ends up with IsConfigMode false.
        /// </summary>
        public TGridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, long digitalPresetID, System.DateTime mediaTime, float speed)
        {
            GridLayer gridLayer;
          
            // if the entity is of type GridLayer create the object directly, else create a new gridlayer with one element of the provided entity 
            // the new 1x1 gridlayer is not saved and only used temporarily for playback
            if (ent.Type == (EntityType)EntityTypes.GridLayer)
            {
                gridLayer = new GridLayer(ent);
                // When the entity is already a grid layer, digitalPresetID is not used.
                TGridLayerViewModel vm = Create(gridLayer, gridObjectManager, mediaTime, speed);
                vm.IsConfigMode = false;
                Log.Debug("GetInstance", string.Format("IGridObject.GetInstance({0}): GridLayer loaded", ent.Name));
                UserControl c = CreateView();
                vm.ContentWindow = c;
                return vm;
            }
            // The wrapping layer holds exactly one element, so index 0 below is that element.
            GridLayerEntity gridLayerEntity = GridLayerEntity.Create1X1Layer(ent, null);
            
            // The value -1 leaves the element's preset as Create1X1Layer set it. Any other ID, for
            // example 42, replaces it.
            if (digitalPresetID != -1)
            {
                gridLayerEntity.GridElements[0].DigitalPresetID = digitalPresetID;

            }
            gridLayer = new GridLayer(gridLayerEntity);
            TGridLayerViewModel viewModel = Create(gridLayer, gridObjectManager, mediaTime, speed);
            viewModel.IsConfigMode = false;
            Log.Debug("GetInstance", string.Format("IGridObject.GetInstance({0}): GridLayer loaded", ent.Name));
            UserControl control = CreateView();
            viewModel.ContentWindow = control;
            return viewModel;


        }

        public TGridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, long digitalPresetID, DigitalPresetPosition digitalZoomPosition = null)
        {
          
            // When DelegateUtils.CheckAccess reports false, the method calls itself again through
            // DelegateUtils.Invoke with the same six arguments and casts the returned object back
            // to the view model type.
            if (!DelegateUtils.CheckAccess())
            {
                return (TGridLayerViewModel)DelegateUtils.Invoke((Func<HeavyweightEntity, IGridObjectManager, bool, bool, long, DigitalPresetPosition, TGridLayerViewModel>)CreateGridLayer, new object[] { ent, gridObjectManager, configMode, suppressPlay, digitalPresetID, digitalZoomPosition });
            }

            GridLayer gridLayer;
          
            // if the entity is of type GridLayer create the object directly, else create a new gridlayer with one element of the provided entity 
            // the new 1x1 gridlayer is not saved and only used temporarily
            if (ent.Type == (EntityType)EntityTypes.GridLayer)
            {
                gridLayer = new GridLayer(ent);
                // An existing layer ignores digitalPresetID and digitalZoomPosition.
                TGridLayerViewModel vm = Create(gridLayer, gridObjectManager, configMode, suppressPlay, true);
                vm.IsConfigMode = configMode;
                Log.Debug("GetInstance", string.Format("IGridObject.GetInstance({0}): GridLayer loaded", ent.Name));
                UserControl c = CreateView();
                vm.ContentWindow = c;
                return vm;
            }
            GridLayerEntity gridLayerEntity = GridLayerEntity.Create1X1Layer(ent, null);
            // Unlike the playback path, the preset ID and zoom position are written
            // unconditionally, so -1 and null are stored as given.
            gridLayerEntity.GridElements[0].DigitalPresetID = digitalPresetID;
            gridLayerEntity.GridElements[0].DigitalPresetPosition = digitalZoomPosition;
            gridLayer = new GridLayer(gridLayerEntity);
            TGridLayerViewModel viewModel = Create(gridLayer, gridObjectManager, configMode, suppressPlay, true);
            viewModel.IsConfigMode = configMode;
            Log.Debug("GetInstance", string.Format("IGridObject.GetInstance({0}): GridLayer loaded", ent.Name));
            UserControl control = CreateView();
            viewModel.ContentWindow = control;
            return viewModel;


        }

        #endregion

        /// <summary>
        /// Builds a layer for the alarm window rather than for an entity. Its ID is the negated
        /// AlarmWindowIndex, so index 3 gives ID -3. Its size comes from the configured maximum
        /// rows and columns, and it uses the first installation ID returned.
        /// </summary>
        public TGridLayerViewModel CreateAlarmWindowGridLayer()
        {

            var gridLayer = new GridLayer(GridLayerDefinitions.CreateRegularRowsxColumnsLayer(
                                            ApplicationViewModel.AlarmWindowIndex * -1, "Alarm Layer", EntityTypes.AlarmWindowLayerConfig,
                                            ConfigurationManager.Conf.MaxAlarmWindowRows, ConfigurationManager.Conf.MaxAlarmWindowColumns,
                                        InstallationManager.GetInstance().GetInstallationIDs()[0]));
            // No grid object manager is passed, and canBeLazy is false. The view model is then
            // marked as an alarm window layer with drag and drop turned off.
            TGridLayerViewModel vm = Create(gridLayer, null, false, false, false);
            vm.IsConfigMode = false;
            vm.IsDragDropAllowed = false;
            vm.IsAlarmWindowLayer = true;
            UserControl c = CreateView();
            vm.ContentWindow = c;
            return vm;
        }
    }
}
