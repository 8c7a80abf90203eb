/*
 * Base class for rights tree nodes, built on the entity tree node view model. It keeps the
 * group-ID-to-colour lookup and the change callback passed in by subclasses. It exposes an All
 * dependency property whose changes go to the subclass's OnAllChange. The subclass's rights check
 * runs in two cases: after a model is set, and whenever the branch group ID changes.
 */
using System;
using System.Drawing;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    public abstract class AbstractRightsTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        protected Func<long, Color> GroupIDToColor;
        protected Action OnChangeCallback;
        protected RightsUpdateLock Lock;

        public bool Loading;


        #region DependencyProperties
        /// <summary>
        /// Any change to All, whether set from code or through a binding, calls the subclass's
        /// OnAllChange on that instance. The default is false.
        /// </summary>
        public static readonly DependencyProperty AllProperty = DependencyProperty.Register("All", typeof(bool), typeof(AbstractRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => ((AbstractRightsTreeNodeViewModel)s).OnAllChange()));
        public bool All
        {
            get { return (bool)GetValue(AllProperty); }
            set { SetValue(AllProperty, value); }
        }

        public static readonly DependencyProperty AllAvailableProperty = DependencyProperty.Register("AllAvailable", typeof(bool), typeof(AbstractRightsTreeNodeViewModel), new UIPropertyMetadata(false));
        public bool AllAvailable
        {
            get { return (bool)GetValue(AllAvailableProperty); }
            set { SetValue(AllAvailableProperty, value); }
        }
        #endregion

        /// <summary>
        /// Counts ancestors by walking Parent links: a root node gives 0, its child 1, and a
        /// grandchild 2.
        /// </summary>
        public int Tab
        {
            get
            {
                var count = 0;
                var parent = Parent;
                while (parent != null)
                {
                    count++;
                    parent = parent.Parent;
                }
                return count;
            }
        }
        protected AbstractRightsTreeNodeViewModel(Func<long, Color> groupIDToColor, Action onChangeCallback)
        {
            GroupIDToColor = groupIDToColor;
            OnChangeCallback = onChangeCallback;
        }

        protected abstract void OnAllChange();

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            // The base call must run first so the rights check sees the new model and parent.
            base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);

            DoUserOrAdminRightsCheck();
        }

        protected override void OnBranchGroupIDChanged()
        {
            // Reruns the same rights check that SetModel runs, so the node reflects the new branch
            // group.
            DoUserOrAdminRightsCheck();
        }

        protected abstract void DoUserOrAdminRightsCheck();
    }
}
