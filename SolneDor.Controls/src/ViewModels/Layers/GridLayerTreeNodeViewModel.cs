/*
 * Filters which entities appear in a grid layer selection tree. CreateNewTreeNodeViewModel returns
 * nodes of this same type, so the filter applies at every level of the tree. CheckVisibility runs
 * its checks in a fixed order. First come two hiding checks: an unlicensed advanced map, and a
 * node that sits under a SiPass ancestor. Then come the allowing checks: folders, video devices
 * and monitoring ports, credential profiles, and grid layer configs. Every other type is hidden.
 */
#region Usings...

using System;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Base.Configuration;

#endregion

namespace SolneDor.Controls.ViewModels.Layers
{
    public class GridLayerTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
                
        public GridLayerTreeNodeViewModel()
            : base() 
        {
           
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new GridLayerTreeNodeViewModel();
        }

        /// <summary>
        /// A null entity counts as visible. Because the hiding checks run first, a folder or device
        /// can still be hidden by them.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null) return true;

            if ((!CheckVisibilityAdvancedMap(entity)))
            {
                return false;
            }

            if (!CheckVisibilityPaths(requester, entity))
            {
                return false;
            }
            
            if (entity.Type.Equals(EntityTypes.Folder))
            {
                return true;
            }

            if (CheckVisibilityVideoDevice(entity))
                return true;


            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.CredentialProfile))
            {
                return true;
            }
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.GridLayerConfig))
            {
                return true;
            }

            return false;


        }
        
        /// <summary>
        /// Hides an entity only when it shares the requester's installation and ID and an ancestor,
        /// starting with the requester itself, is a SiPass entity or a subtype of one. Nodes with
        /// no EntityModel are skipped. The walk stops at the root, where Parent is null.
        /// </summary>
        private bool CheckVisibilityPaths(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (requester.InstallationID.Equals(entity.InstallationID))
            {
                
                if ((requester.ID == entity.ID))
               
                {
                    var parent = requester;
                    while (parent != null)
                    {
                        if (parent.EntityModel == null)
                        {
                            parent = parent.Parent;
                            continue;
                        }
                        if (parent.EntityModel.IsEqualOrSubtypeOf((EntityType)EntityTypes.SiPass))
                        {
                            return false;
                        }
                        else
                        {
                            parent = parent.Parent;
                        }
                    }
                }
         
            }
            return true;
        }


        private bool CheckVisibilityVideoDevice(LightweightEntity entity)
        {
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.PhysicalVideoDevice) ||
                          entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.MonitoringPort))
            {
                return true;
            }
            return false;
        }

        private bool CheckVisibilityAdvancedMap(LightweightEntity entity)
        {
            // Matches the exact AdvancedMap type, not subtypes, and reads the license of the
            // entity's own installation.
            if ((long)entity.Type == (long)EntityTypes.AdvancedMap &&
                !InstallationManager.GetInstance().GetInstallationFacade(entity.InstallationID).LicenseAgent.CurrentLicense.EnableAdvancedMap)
            {
                return false;
            }

            return true;
        }
      

    }
}
