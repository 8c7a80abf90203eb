/*
 * User-rights page for a group. It builds a UserRightsTreeViewModel once, on the first update, and
 * loads the group's rights into it unless the group is an administrator. On save it replaces the
 * group's removable rights with the ones read back from the tree. Tree edits call OnChange, which
 * runs the shared page-changed handler.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Group
{
    using global::System.Collections.Generic;
    using global::System.Drawing;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using BusinessLogic;
    using BusinessLogic.HeavyweightEntities;
    using BusinessLogic.LightweightEntities;
    using Controls.ViewModels.Configuration;
    using Controls.ViewModels.Layers;
    using Controls.ViewModels.TreeViews;
    using ViewModels.TreeViewModels;

    public class GroupUserRightsConfigPageViewModel : GroupConfigPageViewModel
    {
        private UserRightsTreeViewModel _tree;
        public UserRightsTreeViewModel Tree
        {
            get { return _tree; }
            private set
            {
                if (Equals(_tree, value))
                {
                    return;
                }
                _tree = value;
                RaisePropertyChanged("Tree");
            }
        }

        public GroupUserRightsConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = TextResources.Resource1.Configuration_Group_UserRights;

            IgnoreModified = false;
        }

        public override void Dispose()
        {
            if (Tree != null)
            {
                Tree.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// No specific dependency property changed, so default event args are passed.
        /// </summary>
        private void OnChange()
        {
            ConfigPageViewModel.OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// Every group ID maps to black.
        /// </summary>
        private Color GroupIDToColor(long id)
        {
            return Color.Black;
        }

        public override ScrollBarVisibility IsResizeable => ScrollBarVisibility.Visible;

        /// <summary>
        /// IgnoreModified is set only after base.UpdateViewModel returns, so just the tree setup
        /// and rights load are suppressed. The tree is created and initialised with the
        /// installation and branch once, then reused on later updates.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            if (Tree == null)
            {
                Tree = new UserRightsTreeViewModel(GroupIDToColor, OnChange);
                Tree.Init(LayerLightweightEntity.InstallationID, LayerLightweightEntity.GetBranchID());
            }

            LoadRights();

            IgnoreModified = false;
        }

        /// <summary>
        /// The reset runs first so rights from an earlier load are cleared. Administrators end with
        /// only the reset tree. This needs Tree, created by UpdateViewModel, and an entity that is
        /// a Group.
        /// </summary>
        public void LoadRights()
        {
            Tree.ResetRightsAttributes();
            if (!IsAdministrator)
            {
                Tree.LoadRightAttributes((Group)LayerHeavyweightEntity);
            }
        }

        /// <summary>
        /// Rights the tree reports as removable are dropped before the saved ones are added, and
        /// any other rights stay. For administrators the list is empty, so removable rights are
        /// only removed.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            List<Right> rights = [];

            if (!IsAdministrator)
            {
                rights.AddRange(Tree.SaveRightAttributes());
            }

            if (LayerHeavyweightEntity is Group group)
            {
                group.Rights.RemoveAll(r => Tree.IsRemovable(r));
                group.Rights.AddRange(rights);
            }
        }
    }
}
