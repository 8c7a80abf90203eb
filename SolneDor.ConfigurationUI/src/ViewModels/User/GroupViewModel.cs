using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using GalaSoft.MvvmLight;
namespace SolneDor.ConfigurationUI.ViewModels.User
{
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;

    /// <summary>
    /// One group as the user pages list it: whether the edited user is to be a member (IsSelected), and whether that
    /// may be changed. The layer writes the membership to the group when it saves.
    /// </summary>
    public class GroupViewModel : ObservableObject
    {
        /// <summary>
        /// The background colours a group can give its users; the default, no colour, leaves the users' own.
        /// </summary>
        public static readonly Color GroupBackgroundColorDefault = Color.Empty;

        public static readonly IEnumerable<Color> GroupBackgroundColors = new[]
        {
            GroupBackgroundColorDefault, Color.LightGray, Color.LightBlue, Color.LightGreen, Color.LightYellow, Color.LightPink,
            Color.LightSalmon, Color.Lavender,
        };

        private readonly Action _changed;
        private bool _isSelected;

        public GroupViewModel(Group group, bool isSelected, bool isSelectedEnabled, Action changed)
        {
            Group = group;
            _isSelected = isSelected;
            IsSelectedEnabled = isSelectedEnabled;
            _changed = changed;
        }

        public Group Group { get; private set; }

        public long ID => Group.ID;

        public string Name => Group.Name;

        public Color BackgroundColor => Group.BackgroundColor;

        public bool IsSelectedEnabled { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (Set(ref _isSelected, value))
                {
                    _changed?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// The groups of the user pages; a change of the list is reported like a change of a membership.
    /// </summary>
    public class GroupListViewModel : ObservableObject
    {
        public GroupListViewModel(IEnumerable<GroupViewModel> elements, Action changed)
        {
            Elements = new ObservableCollection<GroupViewModel>(elements);
            Elements.CollectionChanged += (sender, e) => changed?.Invoke();
        }

        public ObservableCollection<GroupViewModel> Elements { get; private set; }
    }
}
