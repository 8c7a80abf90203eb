/*
 * Groups the general, inputs and outputs pages under one layer for a GNDEntity and writes their
 * port lists back to the entity store when saved. CreateConfigPages builds the pages and keeps the
 * inputs and outputs page references that SaveConfiguration reads later, so pages must exist
 * before a save. SaveConfiguration moves itself onto the dispatcher thread and lets the base class
 * save first. It then adds the items from both pages as child entities and deletes existing
 * children whose ID appears in neither page's item list.
 */
namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Windows;
    using BusinessLogic;
    using BusinessLogic.HeavyweightEntities;
    using Base;
    using Controls.ViewModels.Configuration;
    using TextResources;

    /// <summary>
    /// GND Configuration layer view model are responsible for synchronization of all GND (I/OPort) configuration pages.
    /// </summary>
    public class GNDConfigLayerViewModel : ConfigLayerViewModel
    {
        private GNDGeneralConfigPageViewModel _generalConfigPage;

        /// <summary>
        /// The inputs and outputs page references are read by SaveConfiguration and stay null until
        /// CreateConfigPages runs.
        /// </summary>
        private GNDInputsConfigPageViewModel _inputsConfigPage;

        private GNDOutputsConfigPageViewModel _outputsConfigPage;

        public GNDConfigLayerViewModel()
            : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = global::System.Windows.Controls.ScrollBarVisibility.Visible;
        }

        /// <summary>
        /// Creates the configuration pages.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new GNDGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _inputsConfigPage = new GNDInputsConfigPageViewModel();
            AddConfigPage(_inputsConfigPage);

            _outputsConfigPage = new GNDOutputsConfigPageViewModel();
            AddConfigPage(_outputsConfigPage);

            // The scroll and resize settings from the constructor are applied again once the pages
            // have been added.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = global::System.Windows.Controls.ScrollBarVisibility.Visible;
        }

        /// <summary>
        /// Gets the right types.
        /// </summary>
        /// <returns></returns>
        protected override global::System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // Returns the edit, preview and PTZ control rights for GND, in that order, as one
            // tuple.
            return new global::System.Tuple<RightType, RightType, RightType>(
                RightType.GND_Edit,
                RightType.GND_Preview,
                RightType.GND_PTZCntrl);
        }

        protected override Error SaveConfiguration()
        {
            // Called off the UI thread, the method re-invokes itself synchronously on the
            // application dispatcher and returns that call's result, so the rest runs on the
            // dispatcher thread.
            if (Application.Current.Dispatcher != null && 
                !Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(new global::System.Func<Error>(SaveConfiguration));
            }

            // The base save runs first, and any error returns here before a child entity is added
            // or deleted.
            Error ret = base.SaveConfiguration();

            if (ret != Error.OK)
            {
                return ret;
            }

            // HeavyweightEntityProperty must hold a GNDEntity; any other entity type makes this
            // cast throw InvalidCastException.
            GNDEntity gnd = (GNDEntity)HeavyweightEntityProperty;

            //to add new entities
            IEnumerable<HeavyweightEntity> entities = _inputsConfigPage.Items.Convert<GNDInputViewModel, GNDInput>(true).Concat<HeavyweightEntity>(_outputsConfigPage.Items.Convert<GNDOutputViewModel, GNDOutput>(true));

            foreach (HeavyweightEntity entity in entities)
            {
                // An ID of -1 is what ToTrigger gives a newly created port entity, so such
                // entities get a fresh ID before being added.
                if (entity.ID == -1)
                {
                    entity.ID = EntityAgent.NextId;
                }
                // A failed add returns at once, and entities added earlier in this loop stay
                // added.
                ret = EntityAgent.AddEntity(entity, this.Entity.ID, -1, this.Entity.ID);
                if (ret != Error.OK)
                {
                    return ret;
                }
                gnd.AddChild(entity);
            }

            //to delete unnecessary entities 
            entities = _inputsConfigPage.Items.Convert<GNDInputViewModel, GNDInput>(false).Concat<HeavyweightEntity>(_outputsConfigPage.Items.Convert<GNDOutputViewModel, GNDOutput>(false));

            // Deletes each current child whose ID matches no item from the second Convert call;
            // e.g. children 5, 7 and 9 against items 5 and 9 delete only 7.
            foreach (var entity in this.Entity.Children.FindAll(
                e => entities.All(c => c.ID != e.ID)))
            {
                ret = EntityAgent.DeleteEntity(entity.ID);
                // The child is removed from gnd.Children before the result is checked, so it
                // leaves the list even when DeleteEntity reports an error.
                gnd.Children.Remove(entity);
                if (ret != Error.OK)
                {
                    return ret;
                }
            }

            return ret;
        }
    }
}
