/*
 * Base view model for profile configuration pages. After the base class loads an entity, it sets
 * IsAdministratorProfile to whether the entity's ID is one of two fixed values. That property's
 * change callback then copies the flag into IsAdministrator, and subclasses can override the
 * callback to react differently.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Viewmodel for an <see cref="ConfigPage{Profile}"/>.
	/// </summary>
	public class ProfileConfigPageViewModel : ConfigPageViewModel
	{
		/// <summary>
		/// The profile the page edits.
		/// </summary>
		protected new Profile LayerHeavyweightEntity => (Profile)base.LayerHeavyweightEntity;

		/// <summary>
		/// Defaults to false and has no change callback, so it changes only through a direct set or
		/// through OnIsAdministratorProfileChange.
		/// </summary>
		public static readonly DependencyProperty IsAdministratorProperty = DependencyProperty.Register(nameof(IsAdministrator), typeof(Boolean), typeof(ProfileConfigPageViewModel), new UIPropertyMetadata(false));
		/// <summary>
		/// The change callback fires only when the stored value actually changes, so reloading an
		/// entity with the same result does not re-run it.
		/// </summary>
		public static readonly DependencyProperty IsAdministratorProfileProperty = DependencyProperty.Register(nameof(IsAdministratorProfile), typeof(Boolean), typeof(ProfileConfigPageViewModel), new UIPropertyMetadata(false, OnIsAdministratorProfileChange));

		public bool IsAdministrator
		{
			get { return (bool)GetValue(IsAdministratorProperty); }
			set { SetValue(IsAdministratorProperty, value); }
		}

		public bool IsAdministratorProfile
		{
			get { return (bool)GetValue(IsAdministratorProfileProperty); }
			set { SetValue(IsAdministratorProfileProperty, value); }
		}

		/// <summary>
		/// WPF change callbacks must be static, so this forwards to the virtual instance method on
		/// the object whose property changed.
		/// </summary>
		private static void OnIsAdministratorProfileChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			(source as ProfileConfigPageViewModel).OnIsAdministratorProfileChange();
		}

		/// <summary>
		/// The base behaviour mirrors the flag, so IsAdministrator is true exactly when the
		/// profile's ID matches one of the two fixed IDs, unless a subclass overrides this.
		/// </summary>
		protected virtual void OnIsAdministratorProfileChange()
		{
			this.IsAdministrator = this.IsAdministratorProfile;
		}

		public ProfileConfigPageViewModel()
		{
			// to prevend messages for the messagebox on closing if the model wasn't touched
			IgnoreModified = true;
			IgnoreModified = false;
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			// The base call has returned, and the flag is raised again so that setting
			// IsAdministratorProfile below is not counted as a user edit.
			IgnoreModified = true;

			// Only the IDs 1000 and 1020 give true, and any other ID gives false.
			this.IsAdministratorProfile = (base.LayerHeavyweightEntity.ID == 1000L || base.LayerHeavyweightEntity.ID == 1020L);

			IgnoreModified = false;
		}

		/// <summary>
		/// Writes nothing to the entity; subclasses copy their own fields back after calling this.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
		}
	}
}
