/*
 * Declares a read-only view of an entity: identity, names, type, enabled and status flags, and its
 * installation. It also gives navigation along two separate trees, logical and physical, through
 * parent IDs, parents and children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Extends INotifyPropertyChanged, so these getter values can change and raise notifications.
    /// </summary>
    public interface ILightweightEntity : INotifyPropertyChanged
    {
        long ID { get; }
        int LogicalIndex { get; }
        long LogicalParentID { get; }
        string Name { get; }
        string LocalizedName { get; }
        EntityType Type { get; }
        bool InheritedEnabled { get; }
        bool Enabled { get; }
        int InheritedStatus { get; }
        long MediaID { get; }
        Guid InstallationID { get; }
        long PhysicalParentID { get; }
        string Description { get; }

        long GetBranchID();
        ILightweightEntity GetLogicalParentInterface();
        IEnumerable<ILightweightEntity> GetLogicalChildrenInterfaces();
        ILightweightEntity GetPhysicalParentInterface();
        IEnumerable<ILightweightEntity> GetPhysicalChildrenInterfaces();
        bool IsEqualOrSubtypeOf(EntityType type);
        bool CurrentUserHasRight(RightType rightType);
    }
}
