/*
 * Backs a group configuration page for editing admin rights through an AdminRightsTreeViewModel.
 * UpdateViewModel replaces the tree, initialises it for the layer's installation and branch, and
 * loads the group's rights into it. UpdateEntity writes the tree's rights back into the group.
 * Edits in the tree call OnChange, which raises the page's change notification. IgnoreModified is
 * set to true around each setup and set back to false afterwards.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Configpage to administer the rights of a group
    /// </summary>
    public class GroupAdminRightsConfigPageViewModel : GroupConfigPageViewModel
    {
        /// <summary>
        /// Gets the tree of <see cref="AdminRightViewModel"/> objects. 
        /// </summary>
        public AdminRightsTreeViewModel Tree { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupAdminRightsConfigPageViewModel"/> class.
        /// </summary>
        public GroupAdminRightsConfigPageViewModel()
            : base()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Group_AdminRights;

            IgnoreModified = false;
        }

        private void OnChange()
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private Color GroupIDToColor(long id)
        {
            // Every group ID maps to black, whatever its value.
            return Color.Black;
        }

        public override void UpdateViewModel()
        {
            base.UpdateViewModel();
            IgnoreModified = true;

            // A new tree is built on every update, so edits held in the previous tree are dropped.
            Tree = new AdminRightsTreeViewModel(GroupIDToColor, OnChange);
            // Init must run before LoadRights, because the rights are loaded into the nodes it
            // creates.
            Tree.Init(LayerLightweightEntity.InstallationID, LayerLightweightEntity.GetBranchID());

            LoadRights();

            IgnoreModified = false;
        }

        /// <summary>
        /// Load the rights from the group
        /// </summary>
        public void LoadRights()
        {
            // Resetting first keeps attributes from an earlier load from lingering; administrators
            // are left with the reset tree.
            Tree.ResetRightsAttributes();

            if (!IsAdministrator)
            {
                Tree.LoadRightAttributes(LayerHeavyweightEntity as Group);
            }
        }

        public override void UpdateEntity()
        {
            base.UpdateEntity();

            // The rights the tree reports as removable are dropped from the group and the list is
            // appended, so rights the tree does not cover are kept; for administrators nothing is
            // added back.
            var list = new List<Right>();

            if (!IsAdministrator)
            {
                list.AddRange(Tree.SaveRightAttributes());
            }

            (LayerHeavyweightEntity as Group).Rights.RemoveAll(r => { return Tree.IsRemovable(r); });
            (LayerHeavyweightEntity as Group).Rights.AddRange(list);
        }
    }
}
