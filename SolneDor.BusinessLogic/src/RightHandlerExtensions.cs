/*
 * Copies a right handler's rights into a new handler that starts with all rights prohibited,
 * granting each RightType the source holds except those in RightTypeExtensions.AdminRights.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{

    public static class RightHandlerExtensions
    {
        public static IRightHandler GetOnlyUserRights(this IRightHandler handler)
        {
            var onlyUserHandler = RightHandlerFactory.CreateAllProhibited();
            foreach (RightType rightType in Enum.GetValues(typeof(RightType)))
            {
                // Admin rights stay prohibited even when the source grants them.
                if (RightTypeExtensions.AdminRights.Contains(rightType))
                {
                    continue;
                }
                if (handler.HasRight(rightType))
                {
                    onlyUserHandler.Grant(rightType);
                }
            }
            return onlyUserHandler;
        }
    }
}
