/*
 * Answers gateway requests about grid view layers: it lists the layers a session may view and
 * describes one layer's grid elements. Both calls check LAYOUT_ACCESS_VIEW and that the layer and
 * its parents are enabled and error-free, and report the outcome as an error code on the returned
 * object. Exceptions are logged and become Gateway_UnknownError, with the list or element
 * collection set to null.
 */
using System;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    internal class LayerHandling : Handling
    {
        public LayerHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
        }

        /// <summary>
        /// Filters every GRIDLAYER entity by right and state, so layers the session cannot use are
        /// silently left out rather than reported. Ok is set even when no layer remains.
        /// </summary>
        public Entities Request_Layer_List(SessionContext context)
        {
            Entities layerlist = new Entities();

            try
            {
                // Get & iterate through all existing entities of type 'Grid View Layer'
                foreach (LightweightEntity enumLayer in Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.GRIDLAYER))
                {
                    // Check if the user has the required rights
                    if (GatewayServiceLogic.CheckUserRights(context, enumLayer.ID, RightType.LAYOUT_ACCESS_VIEW) &&
                        Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(enumLayer.ID))
                    {
                        layerlist.Entity.Add(new EntityInfo(enumLayer.Name, enumLayer.ID));
                    }
                }
                layerlist.SetError(ErrorCode.Ok, context.Culture);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Request_Layer_List), " Exception occured: " + ex.Message);
                layerlist.SetError(ErrorCode.Gateway_UnknownError);
                // The list is nulled on failure so that no partly filled list goes back to the
                // client.
                layerlist.Entity = null;
                return layerlist;
            }
            return layerlist;
        }

        /// <summary>
        /// Loads the layer as a heavyweight entity and confirms its type is GRIDLAYER or a subtype
        /// before checking rights. A missing entity reports Gateway_CameraEntityNotFound. A wrong
        /// type, or a layer that is disabled or has an error, sets no error and returns the initial
        /// LayerInfo.
        /// </summary>
        public LayerInfo Request_Layer_Info(SessionContext context, long layerEntityID)
        {
            LayerInfo layerInfo = new LayerInfo();

            try
            {
                MethodResult<GridLayerEntity> result = Installation.EntityAgent.GetHeavyweightEntityByID<GridLayerEntity>(layerEntityID);
                bool entityIsLayer = false;
                if (result != null && result.Result == Error.OK)
                {
                    entityIsLayer = Installation.EntityAgent.IsEqualOrSubtypeOf(EntityType.GRIDLAYER, result.ReturnValue.Type);
                }
                else
                {
                    layerInfo.SetError(ErrorCode.Gateway_CameraEntityNotFound, context.Culture);
                }

                if (entityIsLayer)
                {
                    // Check if the user has the required rights
                    if (this.GatewayServiceLogic.CheckUserRights(context, layerEntityID, RightType.LAYOUT_ACCESS_VIEW))
                    {
                        if (Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(layerEntityID))
                        {
                            // CalculateLayerInfo builds a new LayerInfo, so Ok is set on that new
                            // object, which replaces the one created at the start.
                            layerInfo = CalculateLayerInfo(result.ReturnValue);
                            layerInfo.SetError(ErrorCode.Ok, context.Culture);
                        }
                    }
                    else
                    {
                        layerInfo.SetError(ErrorCode.Gateway_UserAuthorizationProhibited, context.Culture);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Request_Layer_Info), " Exception occured: " + ex.Message);
                layerInfo.SetError(ErrorCode.Gateway_UnknownError);
                layerInfo.GridElements = null;
                return layerInfo;
            }
            return layerInfo;
        }

        /// <summary>
        /// Builds a LayerInfo with the layer's ID and name, adding one GridElementInfo for each set
        /// of id, type, position, size and border colour that UpdateGridElementInformation passes
        /// to the callback. A null layer gives an empty LayerInfo.
        /// </summary>
        private LayerInfo CalculateLayerInfo(GridLayerEntity layer)
        {
            if (layer == null)
            {
                return new LayerInfo();
            }

            LayerInfo info = new LayerInfo
            {
                LayerID = layer.ID,
                LayerName = layer.Name,
            };

            this.UpdateGridElementInformation(
                layer,
                (itemId, type, x, y, width, height, borderColor) =>
                {

                    GridElementInfo gridElement = new GridElementInfo(
                                                          itemId,
                                                          type,
                                                          x,
                                                          y,
                                                          width,
                                                          height,
                                                          borderColor);

                    info.GridElements.Add(gridElement);
                });

            return info;
        }
    }
}
