/*
 * Converts the grid elements of a layout layer into normalized cell data and hands each cell to a
 * caller-supplied callback. Derived handlers share this base for the gateway logic and the
 * installation facade it resolves. Each element's entity type is looked up through the
 * installation's entity agent and reduced to a GeneralEntityType.
 */
using System;
using System.Net.Sockets;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.ServiceModel;


namespace SolneDor.GatewayService
{
	internal abstract class Handling
    {
        protected readonly IGatewayServiceLogic GatewayServiceLogic;
        protected readonly IInstallationFacade Installation;
        protected readonly ILogger Log = LoggerFactory.GetLogger(typeof(Handling));
        protected IEntityAgent EntityAgent => Installation.EntityAgent;
        protected IAuthorizationAgent AuthAgent => Installation.AuthAgent;
        /// <summary>
        /// Resolves the installation facade through InstallationManager from the logic's
        /// InstallationID, then delegates to the two-argument constructor.
        /// </summary>
        protected Handling(IGatewayServiceLogic gatewayServiceLogic)
            : this(gatewayServiceLogic, InstallationManager.GetInstance().GetInstallation(gatewayServiceLogic.InstallationID)) { }

        protected Handling(IGatewayServiceLogic gatewayServiceLogic, IInstallationFacade installationFacade)
        {
            GatewayServiceLogic = gatewayServiceLogic;
            Installation = installationFacade;
        }

        internal void UpdateGridElementInformation(GridLayerEntity layer, Action<long, GeneralEntityType, float, float, float, float, string> addGridElementAction)
        {
            foreach (GridElement element in layer.GridElements)
            {
                EntityType type = Installation.EntityAgent.GetType(element.ID);
                // Any type the agent reports as Camera or a subtype of it is treated as Camera.
                // Types that match no case below keep the Camera default.
                if (Installation.EntityAgent.IsEqualOrSubtypeOf(EntityType.Camera, type))
                    type = EntityType.Camera;

                GeneralEntityType entityType = GeneralEntityType.Camera;
                switch (type)
                {
                    case EntityType.WebPage:
                        entityType = GeneralEntityType.WebPage;
                        break;
                    case EntityType.Map:
                        entityType = GeneralEntityType.Map;
                        break;
                    case EntityType.Camera:
                        entityType = element.IsAudioOnly ? GeneralEntityType.AudioOnly : GeneralEntityType.Camera;
                        break;
                    default:
                        break;
                }

                int maxRows = layer.NumberRows;
                int maxColums = layer.NumberColums;

                // Positions and spans become fractions of the layer. For example, 4 columns and 3
                // rows with column 1, row 2, column span 2 and row span 1 give x 0.25, y 0.667,
                // width 0.5 and height 0.333. Zero rows or columns yield infinity or NaN rather
                // than an exception.
                float x = (float)element.ColumIndex / (float)maxColums;
                float y = (float)element.RowIndex / (float)maxRows;
                float width = (float)element.ColumSpan / (float)maxColums;
                float height = (float)element.RowSpan / (float)maxRows;

                // Negative IDs are written back to the element itself, so the layer is changed
                // even when no callback is given.
                if (element.ID < 0)
                    element.ID = 0;

                String color = element.BorderColor;
                addGridElementAction?.Invoke(element.ID, entityType, x, y, width, height, color);
            }
        }
	}
}
