/*
 * Configuration layer for an SPS device with general, inputs and outputs pages. Saving runs the
 * base save first, then aligns the device's children with the input and output lists edited on the
 * two pages. Converted entities are added and attached to the SPS, and existing children missing
 * from a second conversion are deleted. The first non-OK error stops the save and is returned.
 */
namespace SolneDor.ConfigurationUI
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.TextResources;
    using System;
    using System.Collections.Generic;

    public class SPSConfigLayerViewModel : ConfigLayerViewModel
    {
        private SPSGeneralConfigPageViewModel _generalConfigPage;

        private SPSInputsConfigPageViewModel _inputsConfigPage;

        private SPSOutputsConfigPageViewModel _outputsConfigPage;

        #region Custom properties

        public bool CanCreateDeleteInputsOutputs
        {
            get
            {
                // True when the layer's entity is an SPS or a subtype of it.
                return LightweightEntity.IsEqualOrSubtypeOf(EntityType.Entity_CMDevices_SPS);
            }
        }

        #endregion

        #region Construction and Initialization

        public SPSConfigLayerViewModel()
        {
            // The flag is set here and set again in CreateConfigPages after the pages are created.
            IsVerticalScrollableDisabledForLayer = true;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            _generalConfigPage = new SPSGeneralConfigPageViewModel();
            base.AddConfigPage(_generalConfigPage);
            _inputsConfigPage = new SPSInputsConfigPageViewModel();
            base.AddConfigPage(_inputsConfigPage);
            _outputsConfigPage = new SPSOutputsConfigPageViewModel();
            base.AddConfigPage(_outputsConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.SerialPortDevice_TemplateAccessControl_Presets,
                RightType.SerialPortDevice_TemplateAccessControl_BasicSettings,
                RightType.SerialPortDevice_TemplateAccessControl_Permissions);
        }

        protected override Error SaveConfiguration()
        {
            // Called off the UI thread, the whole save reruns synchronously on the dispatcher and
            // its error is returned. With no dispatcher, it runs on the calling thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<Error>(SaveConfiguration));
            }

            // Save general information
            Error err = base.SaveConfiguration();

            if (err != Error.OK)
            {
                return err;
            }

            SPS sps = (SPS)HeavyweightEntityProperty;
            // The page lists are copied before conversion. Convert with true yields the entities
            // that are then added, spread over both tuple items.
            var inputs = new List<SPSInputWrapper>(_inputsConfigPage.Inputs);
            var outputs = new List<SPSOutputWrapper>(_outputsConfigPage.Outputs);
            var newEntities = SPSInputWrapper.Convert(inputs, true);
            var newEntities2 = SPSOutputWrapper.Convert(outputs, true);

            List<HeavyweightEntity> entities = new List<HeavyweightEntity>();
            entities.AddRange(newEntities.Item1);
            entities.AddRange(newEntities.Item2);
            entities.AddRange(newEntities2.Item1);
            entities.AddRange(newEntities2.Item2);
            foreach (HeavyweightEntity entity in entities)
            {
                // An entity still carrying ID -1 gets the agent's next ID before it is added.
                if (entity.ID == -1)
                {
                    entity.ID = EntityAgent.NextId;
                }
                // An error from AddEntity stops the loop and is returned.
                err = EntityAgent.AddEntity(entity, Entity.ID, -1, Entity.ID, -1);
                if (err != Error.OK)
                {
                    return err;
                }
                sps.AddChild(entity);
            }

            // Delete removed entities
            newEntities = SPSInputWrapper.Convert(inputs, false);
            newEntities2 = SPSOutputWrapper.Convert(outputs, false);
            entities = new List<HeavyweightEntity>();
            entities.AddRange(newEntities.Item1);
            entities.AddRange(newEntities.Item2);
            entities.AddRange(newEntities2.Item1);
            entities.AddRange(newEntities2.Item2);
            foreach (HeavyweightEntity child in Entity.Children.FindAll(c => !entities.Exists(e => e.ID == c.ID)))
            {
                // Each child is deleted through the agent and removed from the SPS child list
                // before its error is checked.
                err = EntityAgent.DeleteEntity(child.ID);
                sps.Children.Remove(child);
                if (err != Error.OK)
                {
                    return err;
                }
            }

            return err;
        }

        #endregion
    }
}
