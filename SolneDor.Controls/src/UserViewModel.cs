using System;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    /// <summary>
    /// A user in a group's member list: selected when the user belongs to the group.
    /// </summary>
    public class UserViewModel : AbstractViewModel
    {
        private readonly Action _onChangeCallback;

        public User User { get; }

        public UserViewModel(User user, bool isSelected, bool isSelectedEnabled, Action onChange)
        {
            User = user;
            Text = user.Name;
            IsSelected = isSelected;
            IsSelectedEnabled = isSelectedEnabled;
            // Set last, so the initial values do not reach the callback.
            _onChangeCallback = onChange;
        }

        protected override void OnChange()
        {
            _onChangeCallback?.Invoke();
        }
    }
}
