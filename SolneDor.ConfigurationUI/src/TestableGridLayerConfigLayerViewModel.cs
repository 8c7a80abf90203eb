/*
 * Overrides loading, rights updating and page creation so the config layer view model runs without
 * a backend. It loads a fixed in-memory grid layer entity and registers one testable general page.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using NUnit.Framework;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.Tests;
using SolneDor.Media;

namespace SolneDor.ConfigurationUI
{
    public class TestableGridLayerConfigLayerViewModel : GridLayerConfigLayerViewModel
    {
        protected override MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            GridLayerEntity Entity = new GridLayerEntity(33, "Test", 22, new List<GridElement>(), 0, 0);

            // The fixed entity is wrapped with Error.OK, so the load always reports success.
            var Result = new MethodResult<HeavyweightEntity>(Error.OK, Entity);

            return Result;
        }

        /// <summary>
        /// Left empty, so no rights evaluation runs when the view model is set up.
        /// </summary>
        protected override void UpdateRights()
        {
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = SolneDor.TextResources.Resource1.ConfigLayersView_ConfigModeNameLayers;

            // The page is stored in generalConfigPage before it is registered, so the field and
            // the page list hold the same object for tests to inspect.
            generalConfigPage = new TestableGridLayerGeneralConfigPageViewModel();
            AddConfigPage(generalConfigPage);
        }
    }
}
