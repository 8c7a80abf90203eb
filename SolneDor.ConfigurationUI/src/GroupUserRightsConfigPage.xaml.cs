/*
 * Shows a group's user rights in a UserRightsTreeViewModel and writes them back to the Group.
 * UpdateViewModel builds a new tree for the installation and branch and then runs LoadRights.
 * LoadRights clears the tree and fills it from the Group unless the group is an administrator.
 * UpdateEntity removes each right the tree marks as removable and appends the rights the tree
 * produces. The tree reports edits through OnChange, and Dispose releases it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.LightweightEntities;
using System.Windows;
using System.Windows.Controls.Primitives;
using SolneDor.Controls;
using SolneDor.TextResources;
using System.Windows.Media;
using System.Windows.Threading;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class GroupUserRightsConfigPageViewModel : GroupConfigPageViewModel
    {        
        public UserRightsTreeViewModel Tree { get; private set; }

        public GroupUserRightsConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Group_UserRights;
            IgnoreModified = false;
        }

        public override void Dispose()
        {
            // Tree stays null until UpdateViewModel has run, so it is checked before disposal.
            if (Tree != null)
                Tree.Dispose();
            base.Dispose();
        }

        private void OnChange()
        {
            // Runs the same handler as the dependency-property callbacks, with empty event args,
            // so tree edits count as page edits.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private System.Drawing.Color GroupIDToColor(long id)
        {
            // Returns black for every id.
            return System.Drawing.Color.Black;
        }

        public override System.Windows.Controls.ScrollBarVisibility IsResizeable { get { return ScrollBarVisibility.Visible; } }

        public override void UpdateViewModel()
        {
            base.UpdateViewModel();
            IgnoreModified = true;

            Tree = new UserRightsTreeViewModel(GroupIDToColor, OnChange);
            Tree.Init(LayerLightweightEntity.InstallationID, this.LayerLightweightEntity.GetBranchID());

            LoadRights();            

            IgnoreModified = false;
        }

        public void LoadRights()
        {
            // The reset comes first, so an administrator group is left with no loaded attributes.
            Tree.ResetRightsAttributes();

            if (this.IsAdministrator == false)
            {
                Tree.LoadRightAttributes((Group)LayerHeavyweightEntity);
            }
        }

        public override void UpdateEntity()
        {
            base.UpdateEntity();

            // For an administrator, the list stays empty, so the removable rights are taken away
            // and nothing is added.
            var newRightAttributes = new List<Right>();
            if (!IsAdministrator)
                newRightAttributes.AddRange(Tree.SaveRightAttributes());

            ((Group)LayerHeavyweightEntity).Rights.RemoveAll(r => Tree.IsRemovable(r));
            ((Group)LayerHeavyweightEntity).Rights.AddRange(newRightAttributes);
        }        
    }
}
