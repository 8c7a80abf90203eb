/*
 * Config page that shows an administration-rights tree for a user and writes the tree's rights
 * back into the user's Rights list. UpdateViewModel builds a new tree for the user's installation
 * and branch and loads it. LoadRights can be run again when the group selection changes, and
 * UpdateEntity needs the tree that UpdateViewModel built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.ConfigurationUI.ViewModels.TreeViewModels;
using SolneDor.ConfigurationUI.ViewModels.User;

namespace SolneDor.ConfigurationUI
{
    public class UserAdminRightsConfigPageViewModel : UserConfigPageViewModel
    {
        public AdminRightsTreeViewModel Tree { get; private set; }

        public UserAdminRightsConfigPageViewModel(User model) : base(model)
        {
            IgnoreModified = true;

            PageCaption = Resource1.Configuration_User_AdminRights;

            IgnoreModified = false;
        }

        private void OnChange()
        {
            ConfigPageViewModel.OnPagePropertyChanged(this);
        }

        /// <summary>
        /// Colour callback for the tree: IDs of zero or below map to black, and other IDs take the
        /// background colour of the group with that ID in GroupsVM.
        /// </summary>
        private System.Drawing.Color GroupIDToColor(long id)
        {
            if (id <= 0)
            {
                return System.Drawing.Color.Black;
            }
            return GroupsVM.Elements.ToList().Find(g => g.ID == id).BackgroundColor;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // A new tree is built on every call, and OnChange passes the tree's edits on as a page
            // property change.
            Tree = new AdminRightsTreeViewModel(GroupIDToColor, OnChange);
            Tree.Init(LayerLightweightEntity.InstallationID, LayerLightweightEntity.GetBranchID());

            LoadRights();

            IgnoreModified = false;
        }

        /// <summary>
        /// Clears the tree first; administrators get no loaded attributes, while other users get
        /// those from the user together with the currently selected groups.
        /// </summary>
        public void LoadRights()
        {
            Tree.ResetRightsAttributes();

            if (!IsAdministrator)
            {
                Tree.LoadRightAttributes(LayerHeavyweightEntity as User, GroupsVM.Elements.FindAll(g => g.IsSelected).ToList().ConvertAll(g => g.Group));
            }
        }

        /// <summary>
        /// Rights the tree marks as removable are dropped before the new set is appended, so the
        /// tree's rights are replaced rather than doubled; for administrators nothing is appended.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            List<Right> rights = new List<Right>();

            if (!IsAdministrator)
            {
                rights.AddRange(Tree.SaveRightAttributes());
            }

            (LayerHeavyweightEntity as User).Rights.RemoveAll(r => Tree.IsRemovable(r));
            (LayerHeavyweightEntity as User).Rights.AddRange(rights);
        }
    }
}
