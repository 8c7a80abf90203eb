using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Super class of all group configuration page view models
    /// </summary>
    public class GroupConfigPageViewModel : SolneDor.Controls.ConfigPageViewModel
    {
        /// <summary>
        /// Gets or sets the <see cref="SolneDor.BusinessLogic.HeavyweightEntities.User"/>'s administrator property as dependency property
        /// </summary>
        public bool IsAdministrator
        {
            get { return (bool)GetValue(IsAdministratorProperty); }
            set { SetValue(IsAdministratorProperty, value); }
        }

        /// <summary>
        /// Dependency property for <see cref="IsAdministrator"/>
        /// </summary>
        public static readonly DependencyProperty IsAdministratorProperty = DependencyProperty.Register("IsAdministrator", typeof(bool), typeof(GroupConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets the <see cref="SolneDor.BusinessLogic.HeavyweightEntities.Group"/>'s administrator property as dependency property
        /// </summary>
        public bool IsAdministratorGroup
        {
            get { return (bool)GetValue(IsAdministratorGroupProperty); }
            set { SetValue(IsAdministratorGroupProperty, value); }
        }

        /// <summary>
        /// Dependency property for <see cref="IsAdministratorGroup"/>
        /// </summary>
        public static readonly DependencyProperty IsAdministratorGroupProperty = DependencyProperty.Register("IsAdministratorGroup", typeof(bool), typeof(GroupConfigPageViewModel), new UIPropertyMetadata(false, OnIsAdministratorGroupChange));

        private static void OnIsAdministratorGroupChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Assumes the property is only registered on this type, so the cast never yields null
            // here.
            var model = source as GroupConfigPageViewModel;
            model.OnIsAdministratorGroupChange();
        }

        /// <summary>
        /// By default an administrator group marks the page as administrator; derived pages can
        /// override this to react differently.
        /// </summary>
        protected virtual void OnIsAdministratorGroupChange()
        {
            IsAdministrator = IsAdministratorGroup;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupConfigPageViewModel"/> class.
        /// </summary>
        public GroupConfigPageViewModel() : base()
        {
            IgnoreModified = true;

            IgnoreModified = false;
        }

        public override void UpdateViewModel()
        {
            base.UpdateViewModel();

            // Suppressing the modified flag keeps the programmatic change below from counting as a
            // user edit.
            IgnoreModified = true;

            if (LayerHeavyweightEntity != null)
            {
                // The group with ID 1022 is treated as the administrator group; setting the flag
                // also raises the change callback, which sets IsAdministrator.
                if (LayerHeavyweightEntity.ID == 1022)
                {
                    IsAdministratorGroup = true;
                }
            }

            IgnoreModified = false;
        }
    }
}
