using System;
using System.Windows;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.ListViewModels
{
    /// <summary>
    /// One entity of a selection list: its shown text, whether it is selected, may be selected, and is shown by the
    /// list's search. A change of any of these is passed to the list.
    /// </summary>
    public class EntitySelectionViewModel : AbstractViewModel, IDisposable
    {
        private readonly Action _onChange;

        public LightweightEntity Entity { get; }

        public long ID => Entity.ID;

        public Guid InstallationID => Entity.InstallationID;

        /// <summary>
        /// The entity's type, by name, as the list's search matches it.
        /// </summary>
        public string Type => Entity.Type.ToString();

        public string FullPath => Entity.GetFullPath();

        public string PathWithinBranch => Entity.GetPathWithinBranch();

        /// <summary>
        /// A second text of the row, which the search also matches; none by default.
        /// </summary>
        public string Text2 { get; set; }

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(EntitySelectionViewModel), new PropertyMetadata(true, OnChange));

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// showSite adds the name of the entity's branch to its text, which tells apart entities of the same name in
        /// several branches.
        /// </summary>
        public EntitySelectionViewModel(LightweightEntity entity, bool isSelected, bool isSelectedEnabled, bool showSite, Action onChange)
        {
            Entity = entity;
            LightweightEntity branch = showSite ? entity.GetBranch() : null;
            Text = branch != null && branch.ID != entity.ID ? $"{entity.LocalizedName} ({branch.LocalizedName})" : entity.LocalizedName;
            IsSelected = isSelected;
            IsSelectedEnabled = isSelectedEnabled;
            _onChange = onChange;
        }

        protected override void OnChange()
        {
            _onChange?.Invoke();
        }

        public void Dispose()
        {
        }
    }
}
