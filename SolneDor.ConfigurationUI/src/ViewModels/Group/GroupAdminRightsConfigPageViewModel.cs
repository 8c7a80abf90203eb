/*
 * Shows and edits a group's administration rights as a tree. UpdateViewModel builds the tree on
 * its first call and reloads the rights on every call. UpdateEntity writes the tree's rights back
 * into the group. For administrators no rights are loaded into the tree or taken from it, although
 * rights the tree counts as removable are still stripped from the group.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.TreeViewModels;
using SolneDor.Controls;
using SolneDor.TextResources;
using System.Diagnostics.CodeAnalysis;

namespace SolneDor.ConfigurationUI.ViewModels.Group
{
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;

    public class GroupAdminRightsConfigPageViewModel : GroupConfigPageViewModel
    {
        private AdminRightsTreeViewModel _tree;

        public AdminRightsTreeViewModel Tree
        {
            get { return _tree; }
            private set
            {
                // Assigning the same tree again raises no Tree change notification.
                if (Equals(_tree, value))
                {
                    return;
                }

                _tree = value;
                RaisePropertyChanged("Tree");
            }
        }

        public GroupAdminRightsConfigPageViewModel() : base()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Group_AdminRights;
            IgnoreModified = false;
        }

		private void OnChange()
        {
            // Every edit in the tree is reported as a page property change with empty event args,
            // so it counts as a change to this page.
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }
        
        private Color GroupIDToColor(long id)
        {
            // Returns black for every id; it is handed to the tree as its colour callback.
            return Color.Black;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            
            IgnoreModified = true;
            
            
            // The tree is built only once per page instance; later calls reuse it and only reload
            // the rights.
            if (Tree == null)
            {
                Tree = new AdminRightsTreeViewModel(GroupIDToColor, OnChange);
                Tree.Init(LayerLightweightEntity.InstallationID, LayerLightweightEntity.GetBranchID());
            }

            LoadRights();
            
            IgnoreModified = false;
        }

        public void LoadRights()
        {
            // Attributes are reset first so that rights loaded for an earlier group do not stay in
            // the tree.
            Tree.ResetRightsAttributes();

            if (!IsAdministrator)
            {
                Tree.LoadRightAttributes((Group)LayerHeavyweightEntity);
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            var rightList = new List<Right>();

            if (!IsAdministrator)
            {
                rightList.AddRange(Tree.SaveRightAttributes());
            }
            if (LayerHeavyweightEntity is Group group)
            {
                // Removing every right the tree treats as removable before appending the saved
                // list replaces the tree's share of the rights instead of duplicating it; if the
                // entity is not a Group, the collected rights are not used.
                group.Rights.RemoveAll(r => Tree.IsRemovable(r));
                group.Rights.AddRange(rightList);
            }
        }
    }
}
