/*
 * Picks the service request name for each entity operation. When TEntity is exactly
 * RestrictedEntity, the Restricted variant is returned; for any other type, including a subtype of
 * RestrictedEntity, the Shared variant is returned. The type is captured once per closed generic
 * type.
 */
using SolneDor.Base;
using System;

namespace SolneDor.DataAccess
{
    internal static class CoreServiceRequestNameTranslator<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
        private static readonly Type EntityType = typeof(TEntity);

        internal static string CreateEntities
        {
            get { return (EntityType == typeof(RestrictedEntity)) ? "CreateRestrictedEntities" : "CreateSharedEntities"; }
        }
        internal static string EditEntity
        {
            get { return (EntityType == typeof(RestrictedEntity)) ? "EditRestrictedEntity" : "EditSharedEntity"; }
        }
        internal static string GetEntity
        {
            get { return (EntityType == typeof(RestrictedEntity)) ? "GetRestrictedEntities" : "GetSharedEntities"; }
        }
        internal static string GetEntityBy
        {
            get { return (EntityType == typeof(RestrictedEntity)) ? "GetRestrictedEntitiesBy" : "GetSharedEntitiesBy"; }
        }
    }
}
