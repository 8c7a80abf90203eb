/*
 * Backs the configuration page for a group entity and exposes two boolean dependency properties,
 * IsAdministrator and IsAdministratorGroup. Whenever IsAdministratorGroup changes, the registered
 * change callback copies its value into IsAdministrator. Showing the page reloads the view model
 * from the entity agent. UpdateViewModel sets IsAdministratorGroup to true when the layer entity's
 * ID equals the administrators group ID. Other property changes mark the owning layer as modified
 * unless IgnoreModified is set. Modified then calls UpdateEntity only while that layer reports
 * itself modified.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.ViewModels.Group
{
    public class GroupConfigPageViewModel : ConfigPageViewModel
    {
        public bool IsAdministrator
        {
            get { return (bool)GetValue(IsAdministratorProperty); }
            set { SetValue(IsAdministratorProperty, value); }
        }

        public static readonly DependencyProperty IsAdministratorProperty = DependencyProperty.Register(
            "IsAdministrator", typeof(bool), typeof(GroupConfigPageViewModel), new UIPropertyMetadata(false));

        public bool IsAdministratorGroup
        {
            get { return (bool)GetValue(IsAdministratorGroupProperty); }
            set { SetValue(IsAdministratorGroupProperty, value); }
        }

        public static readonly DependencyProperty IsAdministratorGroupProperty = DependencyProperty.Register(
            nameof(IsAdministratorGroup), typeof(bool), typeof(GroupConfigPageViewModel), new UIPropertyMetadata(false, OnIsAdministratorGroupChange));

        /// <summary>
        /// Static dependency-property callback. It casts the sender and forwards to the instance
        /// virtual, so subclasses can override the reaction. A sender of any other type is ignored.
        /// </summary>
        private static void OnIsAdministratorGroupChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (!(source is GroupConfigPageViewModel obj))
            {
                return;
            }

            obj.OnIsAdministratorGroupChange();
        }

        protected override void Modified(object sender, global::System.EventArgs args)
        {
            base.Modified(sender, args);

            // Changes are written back only when a layer exists and has been flagged as modified,
            // which OnPropertyChanged below does.
            if (ConfigLayerViewModel != null && ConfigLayerViewModel.IsModified)
            {
                UpdateEntity(EntityAgent);
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {

        }

        public override void PageShow()
        {
            base.PageShow();

            UpdateViewModel(EntityAgent, false);
        }

        /// <summary>
        /// Mirrors the group flag into IsAdministrator, so setting IsAdministratorGroup to true
        /// also sets IsAdministrator to true.
        /// </summary>
        protected virtual void OnIsAdministratorGroupChange()
        {
            IsAdministrator = IsAdministratorGroup;
        }

        public GroupConfigPageViewModel()
        {
            // Leaves IgnoreModified false once construction ends.
            IgnoreModified = true;
            IgnoreModified = false;
        }

        protected override void OnPropertyChanged(bool ignoreModified = false, [CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(ignoreModified, propertyName);

            // Both the instance flag and the per-call parameter must be false before the layer is
            // marked as modified.
            if (ConfigLayerViewModel != null && !IgnoreModified && !ignoreModified)
            {
                ConfigLayerViewModel.IsModified = true;
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // IgnoreModified is raised around the entity-driven assignment and lowered afterwards.
            // The flag is only ever set to true here, so an entity with another ID leaves the
            // previous value unchanged.
            IgnoreModified = true;
            
            if (LayerHeavyweightEntity != null && LayerHeavyweightEntity.ID == (long)SolneDor.Base.EntityID.AdministratorsGroup)
            {
                IsAdministratorGroup = true;
            }

            IgnoreModified = false;
        }
    }
}
