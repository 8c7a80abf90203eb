/*
 * Shows one user or group entity as a checkable list row. The name, type and ID are taken from the
 * entity once, when the row is built. Afterwards only IsChecked can change, and it notifies
 * bindings through the MvvmLight Set helper.
 */
using System;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.ListViewModels
{
    public class UserGroupListViewModel : ObservableObject
    {
        private bool _isChecked;
        public string Name { get; }
        public EntityType EntityType { get; }
        public Int64 Id { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set => Set(ref _isChecked, value);
        }

        public UserGroupListViewModel(HeavyweightEntity entity)
        {
            this.Name = entity.Name;
            this.EntityType = entity.Type;
            this.Id = entity.ID;
        }

        public UserGroupListViewModel(HeavyweightEntity entity, bool isChecked) : this(entity)
        {
            this.IsChecked = isChecked;
        }
    }
}
