/*
 * Holds the configuration layer for an SPS entity, which owns a general page, an inputs page and
 * an outputs page, and saves their combined state. The inputs and outputs pages only collect
 * wrapper objects; their UpdateEntity does nothing, and SaveConfiguration here reads both wrapper
 * lists and writes them back. Saving first runs the base save, then adds the first Convert pass of
 * inputs and outputs, then the second pass, and finally deletes children of Entity missing from
 * the list just added. Every step stops at the first failing Error and returns it.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.SPS
{
    /// <summary>
    /// Viewmodel for SPS layer.
    /// </summary>
    public class SPSConfigLayerViewModel : ConfigLayerViewModel
    {
        #region fields

        private SPSGeneralConfigPageViewModel _generalConfigPage;
        private SPSInputsConfigPageViewModel _inputsConfigPage;
        private SPSOutputsConfigPageViewModel _outputsConfigPage;

        #endregion

        #region properties

        /// <summary>
        /// True when the layer's lightweight entity is SPS or one of its subtypes; both child pages
        /// read this through a cast to gate their add and delete commands.
        /// </summary>
        public bool CanCreateDeleteInputsOutputs
        {
            get { return LightweightEntity.IsEqualOrSubtypeOf(EntityType.SPS); }
        }

        #endregion

        #region constructor

        /// <summary>
        /// The base is given null, and the scroll flag is set here and again in CreateConfigPages.
        /// </summary>
        public SPSConfigLayerViewModel()
            : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
        }

        #endregion

        #region overrides

        /// <summary>
        /// The page fields are kept because SaveConfiguration reads the wrapper lists straight from
        /// the inputs and outputs pages.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new SPSGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _inputsConfigPage = new SPSInputsConfigPageViewModel();
            AddConfigPage(_inputsConfigPage);

            _outputsConfigPage = new SPSOutputsConfigPageViewModel();
            AddConfigPage(_outputsConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
        }

        /// <summary>
        /// The rights are passed in the fixed order delete, create, modify.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.SPS_DELETE,
                RightType.SPS_CREATE,
                RightType.SPS_MODIFY);
        }

        /// <summary>
        /// Returns the first Error that is not OK, or Error.OK once every add and delete has
        /// succeeded.
        /// </summary>
        protected override Error SaveConfiguration()
        {
            // for creating/deleting heavyweight entities
            List<HeavyweightEntity> entities;

            // Off the UI thread, the whole save is rerun synchronously on the dispatcher thread,
            // where CheckAccess is true, so it does not recurse again.
            if (global::System.Windows.Application.Current.Dispatcher != null
                && !global::System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // datacontext is in another thread (GUI)
                return global::System.Windows.Application.Current.Dispatcher.Invoke<Error>(SaveConfiguration);
            }

            // The base save runs first; if it fails, no child entity is touched.
            Error error = base.SaveConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            SolneDor.BusinessLogic.HeavyweightEntities.SPS heavyweightEntity = (SolneDor.BusinessLogic.HeavyweightEntities.SPS) HeavyweightEntityProperty;

            // Both lists are copied, so the Convert calls below work on a fixed snapshot of the
            // page collections.
            List<SPSInputWrapper> inputWrappers = new List<SPSInputWrapper>(_inputsConfigPage.Inputs);
            List<SPSOutputWrapper> outputWrappers = new List<SPSOutputWrapper>(_outputsConfigPage.Outputs);

            // REMARK: Convert(input, true) handles On entities, Convert(input, false) handles Off entities.
            // This order is important for reliability. Without it, we may get conflicts in the BusinessLogic,
            // that would result in a SQL exceptions because of unique index violation regarding InputNumber.

            // add "On" inputs first
            Tuple<List<SPSInputOn>, List<SPSInputOff>> inputs = SPSInputWrapper.Convert(inputWrappers, true);
            Tuple<List<SPSOutputOn>, List<SPSOutputOff>> outputs = SPSOutputWrapper.Convert(outputWrappers, true);

            entities = new List<HeavyweightEntity>();

            entities.AddRange(inputs.Item1);
            entities.AddRange(inputs.Item2);
            entities.AddRange(outputs.Item1);
            entities.AddRange(outputs.Item2);

            // save new
            foreach (HeavyweightEntity c in entities)
            {
                // An ID of -1 marks a wrapper-created entity that has no ID yet, so it takes the
                // agent's next ID before it is added.
                if (c.ID == -1)
                {
                    c.ID = EntityAgent.NextId;
                }

                // A failed add stops the save before the entity is added as a child.
                error = EntityAgent.AddEntity(c, Entity.ID, -1, Entity.ID, -1);
                if (error != Error.OK)
                {
                    return error;
                }


                heavyweightEntity.AddChild(c);
            }

            // now we can safely add "Off" inputs/outputs
            inputs = SPSInputWrapper.Convert(inputWrappers, false);
            outputs = SPSOutputWrapper.Convert(outputWrappers, false);

            entities = new List<HeavyweightEntity>();

            entities.AddRange(inputs.Item1);
            entities.AddRange(inputs.Item2);
            entities.AddRange(outputs.Item1);
            entities.AddRange(outputs.Item2);

            // save new
            foreach (HeavyweightEntity c in entities)
            {
                if (c.ID == -1)
                {
                    c.ID = EntityAgent.NextId;
                }

                error = EntityAgent.AddEntity(c, Entity.ID, -1, Entity.ID, -1);
                if (error != Error.OK)
                {
                    return error;
                }


                heavyweightEntity.AddChild(c);
            }

            // check old entities for "Delete" flag and delete them
            foreach (HeavyweightEntity cd in Entity.Children.FindAll(
                delegate(HeavyweightEntity d)
                {
                    // A child of Entity is deleted when no entity in the current entities list has
                    // its ID; at this point entities holds only the results of the second Convert
                    // pass.
                    return entities.Exists(
                        delegate(HeavyweightEntity c)
                        {
                            return c.ID == d.ID;
                        }) == false;
                }))
            {
                // The child leaves heavyweightEntity.Children before the delete result is checked,
                // so it is removed even when the delete fails.
                error = EntityAgent.DeleteEntity(cd.ID);


                heavyweightEntity.Children.Remove(cd);
                if (error != Error.OK)
                {
                    return error;
                }
            }

            // Every earlier failure has already returned, so this is Error.OK.
            return error;
        }

        #endregion
    }
}
